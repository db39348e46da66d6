/*
 * Runs the team board scene (index 3) against a Match and checks standings, slot layout and
 * elimination popups. In these tests live state 4 reads as knocked, 5 as dead and 6 as
 * disconnected, and a team is expected to be eliminated only when every member is dead. Slot finds
 * a team's slot by its short name text under a parent named Slot.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.InGame.Types;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Harness;
using static Match;

public class TeamBoardTests
{
    static GameObject Slot(string shortName) =>
        Host.Objects.Where(o => o.name == "TeamName" && o.GetComponent<Text>()?.text == shortName && o.transform.parent.gameObject.name == "Slot")
            .Select(o => o.transform.parent.gameObject).FirstOrDefault();

    [Fact]
    public void StandingsAddPlacementPointsToKillsRankByPointsAndEliminateWhenAllAreDead()
    {
        using (var match = new Match())
        {
            match.Players(Player(101, 1, 0f, 0f), Player(102, 1, 0f, 0f), Player(201, 2, 0f, 0f), Player(202, 2, 0f, 0f), Player(301, 3, 0f, 0f), Player(302, 3, 0f, 0f));
            Load(3);
            var game = Find<InGameController>("InGame");
            var eliminated = new List<int>();
            var live = new Dictionary<int, Team>();
            var ranks = new Dictionary<int, int>();
            game.OnTeamEliminated += (s, team) => eliminated.Add(team.TeamId);
            game.OnTeamLiveStateChanged += (s, team) => live[team.TeamId] = team;
            game.OnTeamRankChanged += (s, team) => ranks[team.TeamId] = team.Rank;
            Assert.True(Until(() => game.TeamsDictionary.Count == 3));
            // Creating a second copy of the controller must log nothing to error output.
            Assert.Equal("", Errors(() => { Object.Instantiate(game.gameObject); Do("wait 0.05"); }));
            Assert.Equal("Blue Wolves", game.TeamsDictionary[2].Name);
            Assert.Equal("BWV", game.TeamsDictionary[2].SName);

            // Blue reaches 9 points as 3 kills plus 6 for placing second; red has no placement
            // yet, so its 2 points are only its kills.
            match.Players(Player(101, 1, 0f, 0f, state: 4, kills: 1), Player(102, 1, 0f, 0f, state: 5, kills: 1),
                Player(201, 2, 0f, 0f, state: 5, kills: 3, rank: 2), Player(202, 2, 0f, 0f, state: 5, rank: 2),
                Player(301, 3, 0f, 0f, state: 6), Player(302, 3, 0f, 0f, state: 5));
            Assert.True(Until(() => game.TeamsDictionary[2].Eliminated));
            Team red = game.TeamsDictionary[1], blue = game.TeamsDictionary[2];
            Assert.Equal((2, 2, 0, 1, 1), (red.PTS, red.Elims, red.alive, red.knocked, red.dead));
            Assert.Equal((9, 3, 2), (blue.PTS, blue.Elims, blue.dead));
            // Team 3 has one dead and one disconnected member, so it is not eliminated and only
            // team 2 appears in the eliminated list.
            Assert.Equal(1, live[3].disconnected);
            Assert.Equal(new[] { 2 }, eliminated);
            // Ranking follows points: blue 9, red 2 and team 3 none give ranks 1, 2 and 3.
            Assert.Equal((1, 2, 3), (ranks[2], ranks[1], ranks[3]));
        }
    }

    [Fact]
    public void SlotsFollowRanksPointsStatesTheBlueCircleAndElimination()
    {
        using (var match = new Match())
        {
            match.Players(Player(101, 1, 0f, 0f), Player(102, 1, 0f, 0f), Player(201, 2, 0f, 0f), Player(202, 2, 0f, 0f));
            Load(3);
            Assert.True(Until(() => Slot("BWV") != null));
            // Slots sit 40 units apart with first place at 320; blue starts second at 280 and
            // moves to the top once its 5 kills put it ahead.
            Assert.Equal(280f, Slot("BWV").transform.position.y);
            var board = Find<DeadAliveController>("Board");

            match.Players(Player(101, 1, 0f, 0f, state: 4), Player(102, 1, 0f, 0f, outside: true), Player(201, 2, 0f, 0f, kills: 5), Player(202, 2, 0f, 0f));
            GameObject red = Slot("RHK"), blue = Slot("BWV");
            Assert.True(Until(() => blue.transform.position.y == 320f && Part<Text>(blue, "PTS").text == "5"));
            Assert.Equal("1", Part<Text>(blue, "Rank").text);
            Assert.Equal(280f, red.transform.position.y);
            // The knocked first member gives Status1 the knocked colour, the living member outside
            // the blue circle keeps Status2 alive, and that outside member fades the tint up to
            // 0.6.
            Assert.Equal(board.KnockedColor, Part<Image>(red, "Status1").color);
            Assert.Equal(board.AliveColor, Part<Image>(red, "Status2").color);
            Assert.True(Until(() => Part<Image>(red, "Tint").color.a == 0.6f));

            // With both red members dead the slot takes the dead colour, the tint clears and
            // Status2 shows eliminated.
            match.Players(Player(101, 1, 0f, 0f, state: 5), Player(102, 1, 0f, 0f, state: 5), Player(201, 2, 0f, 0f, kills: 5), Player(202, 2, 0f, 0f));
            Assert.True(Until(() => red.GetComponent<Image>().color.Equals(board.TeamDeadColor)));
            Assert.Equal(0f, Part<Image>(red, "Tint").color.a);
            Assert.Equal(board.EliminatedColor, Part<Image>(red, "Status2").color);
        }
    }

    [Fact]
    public void AnEliminatedTeamGetsAPopupThatFadesInAndIsDestroyed()
    {
        using (var match = new Match())
        {
            match.Players(Player(101, 1, 0f, 0f), Player(201, 2, 0f, 0f));
            Load(3);
            Assert.True(Until(() => Slot("RHK") != null));
            // A dead sole member with rank 2 and 2 kills eliminates red; the popup prints rank and
            // kills as two digits, fades in to full alpha and is then destroyed.
            match.Players(Player(101, 1, 0f, 0f, state: 5, kills: 2, rank: 2), Player(201, 2, 0f, 0f));
            Assert.True(Until(() => Host.Objects.Any(o => o.name == "EliminationPopup")));
            var popup = Find<CanvasGroup>("EliminationPopup");
            Assert.True(popup.alpha < 1f);
            Assert.Equal("Red Hawks", Part<TextMeshProUGUI>(popup.gameObject, "TeamName").text);
            Assert.Equal("#02", Part<TextMeshProUGUI>(popup.gameObject, "Rank").text);
            Assert.Equal("02", Part<TextMeshProUGUI>(popup.gameObject, "Elims").text);
            Assert.True(Until(() => popup.alpha == 1f));
            Assert.True(Until(() => popup == null));
        }
    }
}
