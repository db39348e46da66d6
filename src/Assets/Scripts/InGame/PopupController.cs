/*
 * Shows team-elimination popups on a UI canvas, queued and released one at a time. Elimination
 * events from the shared InGameController only enqueue a Popup, and nothing is shown until a later
 * teams-data update. Each update dequeues at most one popup, and only if no animation of the
 * matching kind is running. The started coroutine instantiates the prefab under the canvas and
 * fills it from the controller's current TeamsDictionary entry. It then animates the popup in,
 * holds it for PopupDuration seconds, animates it out and destroys it. The two running flags are
 * what hold back the next popup while one is on screen.
 */
using Assets.Scripts.InGame.Types;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.InGame
{
    internal class PopupController : MonoBehaviour
    {
        /// <summary>
        /// Cached from the singleton in Start; OnDestroy unsubscribes through this same reference.
        /// </summary>
        private InGameController inGameController;

        //from inspector
        [SerializeField]
        private Canvas canvas;
        [SerializeField]
        private GameObject EliminationPrefab;
        /// <summary>
        /// Seconds a popup stays fully shown between its in and out transitions.
        /// </summary>
        [SerializeField]
        private float PopupDuration;
        /// <summary>
        /// Seconds for each in or out transition; at zero the transition loops are skipped and the
        /// popup jumps straight to its end state.
        /// </summary>
        [SerializeField]
        private float PopupTransitionTime;
        /// <summary>
        /// Anchored position a sliding popup starts from and returns to before it is destroyed.
        /// </summary>
        [SerializeField]
        private Vector3 PopupStartPos;
        [SerializeField]
        private Vector3 PopupEndPos;
        /// <summary>
        /// Fixed anchored position for fading elimination popups, which do not move.
        /// </summary>
        [SerializeField]
        private Vector3 EliminationPopupPos;

        //animation check flags
        private bool PlayPopupAnimationRunning = false;

        //animation check flags
        private bool PlayFadeInOutRunning = false;

        //queue variable
        private Queue<Popup> Popups = new Queue<Popup>();

        private void Start()
        {
            // Instance must already be set when this Start runs, or the subscriptions below throw
            // on a null reference.
            inGameController = InGameController.Instance;
            inGameController.OnTeamsDataUpdatedEvent += OnTeamsDataUpdatedEvent;
            inGameController.OnTeamEliminated += OnTeamEliminated;
        }

        private void OnDestroy()
        {
            inGameController.OnTeamsDataUpdatedEvent -= OnTeamsDataUpdatedEvent;
            inGameController.OnTeamEliminated -= OnTeamEliminated;
        }

        /// <summary>
        /// Maps a popup kind to its prefab; unmapped kinds return null, which both coroutines log
        /// and then skip.
        /// </summary>
        private GameObject GetPopupPrefab(Popup.PopupType type)
        {
            switch (type)
            {
                case Popup.PopupType.Elimination:
                    return (EliminationPrefab);
                default:
                    return (null);
            }
        }

        IEnumerator PlayPopupAnimation(Popup popup)
        {
            PlayPopupAnimationRunning = true;
            GameObject prefab = GetPopupPrefab(popup.popupType);
            if (prefab == null)
            {
                Debug.LogError("Prefab for: " + popup.popupType.ToString() + " not found!");
                yield return (null);
            }
            else
            {
                yield return (null);
                float elapsedTime = 0f;
                GameObject PopupObject = Instantiate(prefab);
                RectTransform PopupObject_RectTransform = PopupObject.GetComponent<RectTransform>();
                // Placed under the canvas before positioning, so anchoredPosition is set relative
                // to it.
                PopupObject_RectTransform.parent = canvas.transform;
                PopupObject_RectTransform.anchoredPosition = PopupStartPos;

                IPopupObject popupObject = PopupObject.GetComponent<IPopupObject>();

                // Looks up the team's current entry by id rather than using the copy taken at
                // elimination, so the popup shows the latest data.
                Team teamData = inGameController.TeamsDictionary[popup.team_data.TeamId];

                popupObject.UpdateData(teamData);

                while (elapsedTime < PopupTransitionTime)
                {
                    // t runs from 0 toward 1 over the transition; e.g. PopupTransitionTime 0.5
                    // with 0.25 s elapsed gives t 0.5, halfway between start and end.
                    float t = elapsedTime / PopupTransitionTime;
                    PopupObject_RectTransform.anchoredPosition = Vector3.Lerp(PopupStartPos, PopupEndPos, t);
                    elapsedTime += Time.deltaTime;
                    yield return (null);
                }
                // Snaps to the exact end, since the last frame's t usually stops short of 1.
                PopupObject_RectTransform.anchoredPosition = PopupEndPos;
                yield return (new WaitForSeconds(PopupDuration));
                elapsedTime = 0f;
                while (elapsedTime < PopupTransitionTime)
                {
                    float t = elapsedTime / PopupTransitionTime;
                    PopupObject_RectTransform.anchoredPosition = Vector3.Lerp(PopupEndPos, PopupStartPos, t);
                    elapsedTime += Time.deltaTime;
                    yield return (null);
                }

                Destroy(PopupObject);
            }
            // Reached on both branches, so a missing prefab also frees this animation kind for the
            // next popup.
            PlayPopupAnimationRunning = false;
        }

        /// <summary>
        /// Fade-in, hold, fade-out sequence used for eliminations; the popup sits at
        /// EliminationPopupPos and only its CanvasGroup alpha changes.
        /// </summary>
        IEnumerator FadeInOut(Popup popup)
        {
            PlayPopupAnimationRunning = true;
            GameObject prefab = GetPopupPrefab(popup.popupType);
            if (prefab == null)
            {
                Debug.LogError("Prefab for: " + popup.popupType.ToString() + " not found!");
                yield return (null);
            }
            else
            {
                GameObject PopupObject = Instantiate(prefab);
                RectTransform PopupObject_RectTransform = PopupObject.GetComponent<RectTransform>();
                PopupObject_RectTransform.parent = canvas.transform;
                PopupObject_RectTransform.anchoredPosition = EliminationPopupPos;

                IPopupObject popupObject = PopupObject.GetComponent<IPopupObject>();

                Team teamData = inGameController.TeamsDictionary[popup.team_data.TeamId];

                popupObject.UpdateData(teamData);

                // The prefab needs a CanvasGroup, since FadeImage drives its alpha.
                CanvasGroup canvasGroup = PopupObject.GetComponent<CanvasGroup>();

                // Set only once a popup is actually on screen; the dispatcher checks this flag
                // before starting another elimination popup.
                PlayFadeInOutRunning = true;

                float startAlpha = 0f;
                float endAlpha = 1f;

                // Yielding the nested enumerator runs the whole fade before the hold begins.
                yield return FadeImage(canvasGroup, startAlpha, endAlpha, PopupTransitionTime);

                yield return (new WaitForSeconds(PopupDuration));

                yield return FadeImage(canvasGroup, endAlpha, startAlpha, PopupTransitionTime);

                PlayFadeInOutRunning = false;
                Destroy(PopupObject);
            }
        }

        /// <summary>
        /// Lerps a CanvasGroup's alpha over duration seconds of Time.time; with zero duration the
        /// loop never runs and alpha is set straight to endAlpha.
        /// </summary>
        IEnumerator FadeImage(CanvasGroup CG, float startAlpha, float endAlpha, float duration)
        {
            float startTime = Time.time;
            while (Time.time - startTime < duration)
            {
                float t = (Time.time - startTime) / duration;
                CG.alpha = Mathf.Lerp(startAlpha, endAlpha, t);
                yield return null;
            }
            CG.alpha = endAlpha;
        }

        //called when input is changed and teamsDictionary updated
        private void OnTeamsDataUpdatedEvent(TeamsDictionary teamsDictionary)
        {
            // Popups wait in the queue until a data update arrives; an empty queue means there is
            // nothing to show.
            if (Popups.Count == 0)
                return;

            // Peeked first so a popup stays queued while its animation kind is busy; it is retried
            // on the next update.
            Popup popup = Popups.Peek();
            switch (popup.popupType)
            {
                case Popup.PopupType.Elimination:
                    if (PlayFadeInOutRunning == true)
                        return;
                    // Dequeued only when actually started, so at most one popup leaves the queue
                    // per update event.
                    StartCoroutine(FadeInOut(Popups.Dequeue()));
                    break;
                default:
                    if (PlayPopupAnimationRunning == true)
                        return;
                    StartCoroutine(PlayPopupAnimation(Popups.Dequeue()));
                    break;
            }

        }

        //called when event fired to add team to the elimination pop up queue
        private void OnTeamEliminated(object sender, Team team)
        {
            // Only queues the popup; it is shown on a later OnTeamsDataUpdatedEvent.
            Popup popup = new Popup { popupType = Popup.PopupType.Elimination, team_data = team };
            Popups.Enqueue(popup);
        }

        //structure for popup to be added in popup queue
        private struct Popup
        {
            /// <summary>
            /// Elimination is the only kind, and the only one GetPopupPrefab maps to a prefab.
            /// </summary>
            public enum PopupType
            {
                Elimination
            };

            public PopupType popupType;
            /// <summary>
            /// Only TeamId is read later; the rest is refetched from TeamsDictionary when the popup
            /// is shown.
            /// </summary>
            public Team team_data;
        }
    }
}
