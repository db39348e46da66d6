/*
 * Builds a ranked list of team slots from InGameController's events and keeps it laid out on
 * screen. The initialize event creates one SlotController per team, stacked below the Header; each
 * new slot also moves the Footer under the last slot and re-centres the whole panel vertically.
 * Later events are routed by team id through teamsSlotDictionary to that team's slot, to refresh
 * data, change its live state, mark it eliminated or move it to a new rank row.
 */
using Assets.Scripts.InGame;
using Assets.Scripts.InGame.Types;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DeadAliveController : MonoBehaviour
{
    private RectTransform ThisRect;

    [SerializeField] private InGameController inGameController;

    [SerializeField] private RectTransform Header;
    [SerializeField] private RectTransform Footer;

    [SerializeField] private RectTransform SlotsParent;

    [SerializeField] private GameObject SlotPrefab;
    [SerializeField] private List<RectTransform> ActiveSlots;

    [SerializeField] private float Offset = 150f;
    [SerializeField] private float SlotSpaceing = 40f;
    [SerializeField] private float HeaderSpaceing = 40f;

    public Color AliveColor;
    public Color KnockedColor;
    public Color EliminatedColor;
    public Color TeamDeadColor;

    /// <summary>
    /// Keyed by team id and filled only by CreateSlot, so the update, rank and elimination handlers
    /// assume every id they receive arrived in the initialize event first.
    /// </summary>
    [SerializeField] private TeamsSlotDictionary teamsSlotDictionary = new TeamsSlotDictionary();

    [System.Serializable]
    public class TeamsSlotDictionary : SerializableDictionary<int, SlotController> { }

    // Start is called before the first frame update
    void Start()
    {
        ThisRect = GetComponent<RectTransform>();

        inGameController = InGameController.Instance;
        // InGameController.Instance is assigned in that class's Awake, which runs before this
        // Start, so the subscriptions find the singleton.
        inGameController.OnTeamsDataInitializedEvent += OnTeamsDataInitializedEvent;
        inGameController.OnTeamsDataUpdatedEvent += OnTeamsDataUpdatedEvent;

        inGameController.OnTeamRankChanged += OnTeamRankChanged;
        inGameController.OnTeamLiveStateChanged += OnTeamLiveStateChanged;
        inGameController.OnTeamEliminated += OnTeamEliminated;
    }

    private void OnDestroy()
    {
        inGameController.OnTeamsDataInitializedEvent -= OnTeamsDataInitializedEvent;
        inGameController.OnTeamsDataUpdatedEvent -= OnTeamsDataUpdatedEvent;

        inGameController.OnTeamRankChanged -= OnTeamRankChanged;
        inGameController.OnTeamLiveStateChanged -= OnTeamLiveStateChanged;
        inGameController.OnTeamEliminated -= OnTeamEliminated;
    }

    private void OnTeamsDataInitializedEvent(TeamsDictionary teamsDictionary)
    {
        // Initial ranks are 1-based and follow the dictionary's enumeration order, not points; the
        // first ranking by points arrives later through OnTeamRankChanged.
        int rank = 1;
        foreach (var team in teamsDictionary)
        {
            CreateSlot(team.Value, rank);
            rank++;
        }
    }

    private void OnTeamsDataUpdatedEvent(TeamsDictionary teamsDictionary)
    {
        foreach (var team in teamsDictionary)
        {
            // Eliminated teams are skipped, so their slot keeps the state KillTeam gave it.
            if(team.Value.Eliminated == false)
            {
                teamsSlotDictionary[team.Key].UpdateData(team.Value);
            }
        }
    }

    private void OnTeamEliminated(object s, Team team)
    {
        teamsSlotDictionary[team.TeamId].KillTeam(team);
    }

    private void OnTeamLiveStateChanged(object s, Team team)
    {
        teamsSlotDictionary[team.TeamId].UpdateLiveState(team);
    }

    private void CenterDeadAlivePos()
    {
        Vector3 pos = ThisRect.anchoredPosition;

        // Counts two rows beyond the slots: with 5 slots, spacing 40 and offset 150, y = (5 + 2) *
        // 40 * 0.5 + 150 = 290.
        pos.y = (ActiveSlots.Count + 2) * SlotSpaceing * 0.5f + Offset;

        ThisRect.anchoredPosition = pos;
    }

    public void ResetFooterPos()
    {
        // Last() on an empty list throws, so this relies on at least one slot existing; CreateSlot
        // only calls it after adding one.
        Vector3 pos = ActiveSlots.Last().position;
        pos.y -= SlotSpaceing;

        Footer.position = pos;
    }

    public void CreateSlot(Team team, int rank)
    {
        GameObject slot = Instantiate(SlotPrefab);
        RectTransform slotRect = slot.GetComponent<RectTransform>();
        SlotController slotController = slot.GetComponent<SlotController>();

        teamsSlotDictionary.Add(team.TeamId, slotController);

        ActiveSlots.Add(slotRect);
        Vector3 pos = Header.position;
        // The n-th slot goes n * SlotSpaceing + HeaderSpaceing below the Header: the 3rd slot with
        // both at 40 lands 160 below. The world position is set first and SetParent keeps world
        // position by default.
        pos.y -= SlotSpaceing * ActiveSlots.Count + HeaderSpaceing;
        slotRect.position = pos;
        slotRect.SetParent(SlotsParent);

        slotController.Init(team, rank);

        ResetFooterPos();

        CenterDeadAlivePos();
    }

    void PositionSlotByRank(SlotController slotController, int Rank)
    {
        RectTransform slotRect = slotController.rectTransform;
        Vector3 pos = Header.position;
        // Same formula as CreateSlot with the rank in place of the slot count, so rank r takes the
        // row where the r-th created slot was placed.
        pos.y -= SlotSpaceing * Rank + HeaderSpaceing;
        slotRect.position = pos;

        slotController.UpdateRank(Rank);
    }

    private void OnTeamRankChanged(object s, Team team)
    {
        // Raised by InGameController while it assigns ranks, before its data-updated event for the
        // same poll.
        SlotController slotController = teamsSlotDictionary[team.TeamId];
        PositionSlotByRank(slotController, team.Rank);
    }
}
