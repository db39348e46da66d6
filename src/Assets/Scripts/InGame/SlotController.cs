/*
 * Drives one team's row in a standings list: rank, name, logo, points, one status icon per player,
 * and a pulsing tint while any living player is outside the blue circle. Init fills the fixed
 * parts, and Start caches the row's RectTransform and background Image. Fresh Team data then
 * arrives through UpdateData, UpdateLiveState, UpdateRank and KillTeam. KillTeam is one-way: once
 * IsTeamAlive is false, further kills and blue-circle checks are ignored, and the background keeps
 * the dead color.
 */
using Assets.Scripts.InGame;
using Assets.Scripts.Types;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace Assets.Scripts.InGame
{
    public class SlotController : MonoBehaviour
    {
        private int TeamID;

        //inspector
        [SerializeField]
        Text Rank;
        [SerializeField]
        Image Logo;
        [SerializeField]
        Text TeamName;
        [SerializeField]
        Text PTS;
        /// <summary>
        /// One icon per roster slot; it must hold as many entries as the loops in Init and
        /// UpdateLiveState index.
        /// </summary>
        [SerializeField]
        private Image[] status;
        /// <summary>
        /// Set in Start; KillTeam recolors it, so KillTeam must not run before Start.
        /// </summary>
        private Image BGImg;
        private int MaxPlayerPerTeam;

        [SerializeField]
        private Color BlueCircleFadeInColor;
        [SerializeField]
        private Color BlueCircleFadeOutColor;
        [SerializeField]
        private float BlueCircleTransitionDuration;
        /// <summary>
        /// Alpha forced onto every blended tint color, so the pulse changes hue but not opacity.
        /// </summary>
        [SerializeField]
        private float BlueCircleTintAlpha;
        [SerializeField]
        private Image Tint;

        /// <summary>
        /// True while the pulse is meant to run; SetBlueZoneActive uses it to start or stop the
        /// pulse only on a change.
        /// </summary>
        private bool IsOutsideBlueCircleCoreActive = false;
        private Coroutine OutsideBlueCircleCore;

        /// <summary>
        /// Null until Start runs.
        /// </summary>
        public RectTransform rectTransform { get; private set; }

        private bool IsTeamAlive = true;


        public void Init(Types.Team team, int rank)
        {

            TeamID = team.TeamId;
            Rank.text = rank.ToString();
            TeamName.text = team.SName;

            InGameController controller = InGameController.Instance;
            MaxPlayerPerTeam = controller.MaxPlayerPerTeam;
            // Teams without a logo entry keep the Image's current sprite.
            if (controller.utilities.TeamLogos.ContainsKey(team.TeamId))
                Logo.sprite = controller.utilities.TeamLogos[team.TeamId].sprite;

            for (int i = 0; i < team.players_dictionary.Count; i++)
            {
                // Init lights at most four icons, while UpdateLiveState is capped by
                // MaxPlayerPerTeam instead.
                if (i >= 4) break;

                status[i].gameObject.SetActive(true);
            }
        }

        private void Start()
        {
            rectTransform = GetComponent<RectTransform>();
            BGImg = GetComponent<Image>();
        }

        public void UpdateData(Types.Team team)
        {
            UpdatePoints(team.PTS);

            CheckOutsideBlueCircle(team);
        }

        private void UpdatePoints(int points)
        {
            PTS.text = points.ToString();
        }

        //called when team gets eliminated
        //change color and update points on killfeed
        public void KillTeam(Types.Team team)
        {
            // The guard makes repeat kills no-ops, so points and dead color are set once.
            if (IsTeamAlive == false) return;

            UpdatePoints(team.PTS);
            // Stops the pulse before IsTeamAlive is cleared; afterwards CheckOutsideBlueCircle
            // returns early and cannot restart it.
            SetBlueZoneActive(false);
            BGImg.color = InGameController.Instance.DeadAliveController.TeamDeadColor;
            IsTeamAlive = false;
        }

        //called whenever input data changes and live status of team changes
        public void UpdateLiveState(Types.Team team)
        {
            // Counts are spent slot by slot in a fixed order: disconnected first (icon hidden),
            // then dead, knocked and alive. E.g. four players with disconnected 1, dead 1 and
            // knocked 0 give icon 0 hidden, icon 1 in the eliminated color and icons 2 and 3 in
            // the alive color. Icons reflect counts, not particular players.
            int TotalDead = team.TotalDead;
            int aliveCount = team.alive;
            int knockedCount = team.knocked;
            int deadCount = team.dead;
            int DisconnectedCount = team.disconnected;


            DeadAliveController deadAliveController = InGameController.Instance.DeadAliveController;
            Color EliminatedColor = deadAliveController.EliminatedColor;
            Color KnockedColor = deadAliveController.KnockedColor;
            Color AliveColor = deadAliveController.AliveColor;

            for (int i = 0; i < team.players_dictionary.Count; i++)
            {
                if (i >= MaxPlayerPerTeam)
                {
                    break;
                }

                // Re-shown on every pass, so a slot hidden for a disconnect on an earlier update
                // can reappear.
                status[i].gameObject.SetActive(true);

                if (DisconnectedCount > 0)
                {
                    status[i].gameObject.SetActive(false);
                    DisconnectedCount--;
                }
                else if (deadCount > 0)
                {
                    status[i].color = EliminatedColor;
                    deadCount--;
                    TotalDead++;
                }
                else if (knockedCount > 0)
                {
                    status[i].color = KnockedColor;
                    knockedCount--;
                }
                else
                {
                    status[i].color = AliveColor;
                    aliveCount--;
                }
            }
        }

        //called to play the outside bule circle animation
        private IEnumerator OutsideBlueCircleCoreFade()
        {
            // Pulses the tint back and forth: the first pass blends from BlueCircleFadeOutColor to
            // BlueCircleFadeInColor, the next reverses, with one second between passes. E.g. a 0.5
            // s duration with 0.25 s elapsed gives t 0.5, a half blend.
            bool isTransitioning = false;
            Color TintColor = Color.white;

            // The flag is only checked between passes, which is why SetBlueZoneActive also calls
            // StopCoroutine to halt it mid-pass.
            while (IsOutsideBlueCircleCoreActive)
            {
                float timeElapsed = 0f;
                Color startColor = isTransitioning ? BlueCircleFadeInColor : BlueCircleFadeOutColor;
                Color targetColor = isTransitioning ? BlueCircleFadeOutColor : BlueCircleFadeInColor;

                while (timeElapsed < BlueCircleTransitionDuration)
                {
                    timeElapsed += Time.deltaTime;
                    float t = Mathf.Clamp01(timeElapsed / BlueCircleTransitionDuration);
                    TintColor = Color.Lerp(startColor, targetColor, t);
                    TintColor.a = BlueCircleTintAlpha;
                    Tint.color = TintColor;
                    yield return null;
                }

                isTransitioning = !isTransitioning;
                yield return new WaitForSeconds(1f); // Delay before repeating the transition
            }
        }

        //check whether the player is outside the blue zone
        private void CheckOutsideBlueCircle(Types.Team team)
        {
            // Dead teams are never rechecked, so the tint cleared by KillTeam stays cleared.
            if (IsTeamAlive == false) return;

            bool isOutsideBlueZone = false;
            foreach (KeyValuePair<long, TELMEVELPlayerData> playerData in team.players_dictionary)
            {
                // Only dead players are excluded; liveState is compared with LiveState.Dead cast
                // to int, so any other state, DBNO included, still counts.
                if (playerData.Value.liveState != (int)LiveState.Dead &&
                    playerData.Value.isOutsideBlueCircle == true)
                {
                    isOutsideBlueZone = true;
                    break;
                }
            }

            SetBlueZoneActive(isOutsideBlueZone);
        }

        //used to start the blue circle animation if it's not ongoing already
        private void SetBlueZoneActive(bool isOutsideBlueZone)
        {
            // Starts the pulse only on a false-to-true change, so repeated updates do not stack
            // coroutines.
            if (IsOutsideBlueCircleCoreActive == false && isOutsideBlueZone == true)
            {
                IsOutsideBlueCircleCoreActive = true;
                OutsideBlueCircleCore = StartCoroutine(OutsideBlueCircleCoreFade());
                return;
            }

            if (IsOutsideBlueCircleCoreActive == true && isOutsideBlueZone == false)
            {
                IsOutsideBlueCircleCoreActive = false;
                if (OutsideBlueCircleCore != null)
                    StopCoroutine(OutsideBlueCircleCore);
                // Clears the tint to fully transparent once the pulse stops.
                Color color = Color.white;
                color.a = 0;
                Tint.color = color;
                return;
            }
        }

        public void UpdateRank(int rank)
        {
            Rank.text = rank.ToString();
        }

    }
}
