/*
 * Turns the polled player lists from TELMEVEL_Handler into per-team state. The first list builds
 * teamsDictionary, naming each team from the settings file, and raises the initialize event once.
 * Every later list overwrites players by uId, recomputes points and alive, knocked, dead counts
 * for teams not yet eliminated, sorts all teams by points and reassigns 1-based ranks. Events fire
 * in a fixed order per poll: live-state and elimination changes while stats are computed, then
 * rank changes, then the data-updated event with the whole dictionary.
 */
using Assets.Scripts;
using Assets.Scripts.InGame;
using Assets.Scripts.InGame.Types;
using Assets.Scripts.Types;
using System;
using System.Linq;
using UnityEngine;

public class InGameController : MonoBehaviour
{
    public delegate void TeamsDataEventHandler(TeamsDictionary teamsDictionary);
    public event TeamsDataEventHandler OnTeamsDataInitializedEvent;
    public event TeamsDataEventHandler OnTeamsDataUpdatedEvent;

    public event EventHandler<Team> OnTeamRankChanged;
    public event EventHandler<Team> OnTeamEliminated;
    public event EventHandler<Team> OnTeamLiveStateChanged;

    [SerializeField] private TELMEVEL_Handler telmeVel_Handler;
    public DeadAliveController DeadAliveController;

    /// <summary>
    /// Keyed by team id; each Team holds its players keyed by uId.
    /// </summary>
    [SerializeField] private TeamsDictionary teamsDictionary = new TeamsDictionary();

    public TeamsDictionary TeamsDictionary { get { return teamsDictionary; } }
    public Team[] sortedTeams { get; private set; }

    public int MaxPlayerPerTeam = 4;

    static InGameController instance;
    public static InGameController Instance { get { return instance; } }

    /// <summary>
    /// Teams are only added while this is true, so later lists are assumed to hold only teams from
    /// the first list.
    /// </summary>
    bool initialize_teams = true;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    [SerializeField] private Settings settings;

    public Utilities utilities { get; private set; }
    void Start()
    {
        utilities = new Utilities();
        utilities.LoadPlayerLogos();
        utilities.LoadCountryLogos();

        // Settings must load before the first player list, since InitTeams reads team names and
        // CalculateTeamStats reads placement points from them.
        settings = utilities.GetSettingsConf();

        telmeVel_Handler.OnGetTotalPlayerListEvent += OnGetTotalPlayerList;
        telmeVel_Handler.OnGetCircleAndGlobalInfoEvent += OnGetCircleAndGlobalInfo;
    }

    private void OnDestroy()
    {
        telmeVel_Handler.OnGetTotalPlayerListEvent -= OnGetTotalPlayerList;
        telmeVel_Handler.OnGetCircleAndGlobalInfoEvent -= OnGetCircleAndGlobalInfo;

        // Null when Start never ran, hence the null-conditional call.
        utilities?.Dispose();
    }

    void OnGetTotalPlayerList(TELMEVELPlayerData[] playerInfoList)
    {
        if (initialize_teams)
        {
            InitTeams(playerInfoList);
        }
        else
        {
            UpdateTeams(playerInfoList);
        }
    }

    void OnGetCircleAndGlobalInfo(GameGlobalInfo _gameGlobalInfo, CircleInfo _circleInfo)
    {

    }

    void InitTeams(TELMEVELPlayerData[] playerInfoList)
    {
        foreach (var playerData in playerInfoList)
        {
            int TeamId = playerData.teamId;

            if (teamsDictionary.ContainsKey(TeamId) == false)
            {
                Team team = new Team
                {
                    players_dictionary = new PlayersDictionary ()
                };
                teamsDictionary.Add(TeamId, team);
            }

            Settings.TeamSettings teamSettings = settings.GetTeamByID(TeamId);

            Team targetTeam = teamsDictionary[TeamId];

            targetTeam.TeamId = TeamId;
            // Names are looked up by team id in the settings file, once per player, so each player
            // of a team sets the same values.
            targetTeam.Name = teamSettings.Name;
            targetTeam.SName = teamSettings.SName;
            targetTeam.Country = teamSettings.Country;

            targetTeam.players_dictionary.Add(playerData.uId, playerData);

            teamsDictionary[TeamId] = targetTeam;
        }

        // Fires only once; no stats or ranks are computed here, so listeners get teams with their
        // players but no points yet.
        OnTeamsDataInitializedEvent?.Invoke(teamsDictionary);

        initialize_teams = false;
    }
    void UpdateTeams(TELMEVELPlayerData[] playerInfoList)
    {
        foreach (var playerData in playerInfoList)
        {
            teamsDictionary[playerData.teamId].players_dictionary[playerData.uId] = playerData;
        }

        // Stats are written back into the dictionary inside the loop, so the loop walks a copy
        // rather than the live Values.
        var teamsCopy = teamsDictionary.Values.ToArray();
        foreach (var _team in teamsCopy)
        {
            if(_team.Eliminated == false)
            {
                // Eliminated teams keep their last stats and points but still take part in the
                // ranking below.
                teamsDictionary[_team.TeamId] = CalculateTeamStats(_team);
            }
        }

        // OrderByDescending is stable, so tied teams keep their dictionary order: points 12, 9, 9
        // give ranks 1, 2, 3 with the first-enumerated 9 ranked 2.
        sortedTeams = teamsDictionary.Values.OrderByDescending(team => team.PTS).ToArray();

        int Rank = 1;
        foreach (var team in sortedTeams)
        {
            Team t = teamsDictionary[team.TeamId];
            // Only teams whose rank actually moved raise OnTeamRankChanged.
            if (t.Rank != Rank)
            {
                t.Rank = Rank;
                teamsDictionary[t.TeamId] = t;

                OnTeamRankChanged?.Invoke(this, t);
            }
            Rank++;
        }

        OnTeamsDataUpdatedEvent?.Invoke(teamsDictionary);
    }

    Team CalculateTeamStats(Team team)
    {
        int Elims = 0;
        int EliminatedAmount = 0;

        int Alive = 0;
        int Knocked = 0;
        int Dead = 0;

        int Disconnected = 0;

        int PTS = 0;

        // Placement points are read once per team from the first player's rank, so all players of
        // a team are assumed to carry the same placement.
        PTS += settings.GetRankPointByPlace(team.players_dictionary.FirstOrDefault().Value.rank);

        foreach (var player in team.players_dictionary)
        {
            // Each kill is worth one point on top of placement: placement points P with kills 3
            // and 2 give P + 5.
            PTS += player.Value.killNum;
            Elims += player.Value.killNum;


            // If reading liveState throws, the player is counted as disconnected.
            int liveState = (int)LiveState.Disconnected;
            try
            {
                liveState = player.Value.liveState;
            }
            catch
            {
                Debug.LogError("Error at Team: " + team.TeamId.ToString() + " player num: " + player.Value.uId.ToString());
            }
            // Any state other than disconnected, dead or knocked counts as alive. Only Dead counts
            // toward elimination.
            switch (liveState)
            {
                case (int)LiveState.Disconnected:
                    Disconnected++;
                    break;
                case (int)LiveState.Dead:
                    Dead++;
                    EliminatedAmount++;
                    break;
                case (int)LiveState.DBNO:
                    Knocked++;
                    break;
                default:
                    Alive++;
                    break;
            }
        }

        team.PTS = PTS;
        team.Elims = Elims;

        // Only alive, dead and knocked are compared, so a change in the disconnected count alone
        // neither raises the event nor updates that field.
        if (team.alive != Alive || team.dead != Dead || team.knocked != Knocked)
        {
            team.alive = Alive;
            team.knocked = Knocked;
            team.dead = Dead;
            team.disconnected = Disconnected;

            OnTeamLiveStateChanged?.Invoke(this, team);
        }

        // Elimination needs every player Dead, so a disconnected player keeps the team in
        // play. Handlers run before Eliminated is set.
        if (EliminatedAmount >= team.players_dictionary.Count)
        {
            // Raised at most once per team, since UpdateTeams stops recalculating a team once
            // Eliminated is set on the returned copy.
            OnTeamEliminated?.Invoke(this, team);
            team.Eliminated = true;
        }

        return team;
    }
}
