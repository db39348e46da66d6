/*
 * Drives the live map scene (index 2) against a Match serving observer files and checks what it
 * draws. Observer coordinates are scaled by Unity, so 816000 spans 2048 scene units, and y is
 * negated: a player at (204000, 408000) lands at (512, -1024). Marker finds a player marker
 * through its Name text, and At compares positions within 0.01. Each test owns its Match, so the
 * served files and the handler URL are set afresh per test.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Types;
using TMPro;
using UnityEngine;
using Xunit;
using static Harness;
using static Match;

public class LiveMapTests
{
    const float Unity = 2048f / 816000f;

    static GameObject Marker(string name) =>
        Host.Objects.Where(o => o.name == "Name" && o.GetComponent<TextMeshPro>().text == name).Select(o => o.transform.parent.gameObject).FirstOrDefault();

    static bool At(Transform transform, float x, float y) =>
        Math.Abs(transform.position.x - x) < 0.01f && Math.Abs(transform.position.y - y) < 0.01f;

    [Fact]
    public void PollingRaisesBothEventsAndGoesOnAfterAFailedRequest()
    {
        // Stderr is captured for the whole test because both failure kinds are detected only by
        // text written there.
        var errors = new StringWriter();
        TextWriter stderr = Console.Error;
        Console.SetError(errors);
        try
        {
            using (var match = new Match())
            {
                string observer = TELMEVEL_Handler.TELMEVEL_URL;
                // A free port with nothing listening makes every request fail, yet the circle and
                // global event is still expected, with an empty circle array.
                TELMEVEL_Handler.TELMEVEL_URL = LocalPrefix();
                match.Circles(1, 7, (1f, 2f, 3f), (408000f, 204000f, 6f));
                Load(2);
                var handler = Find<TELMEVEL_Handler>("Observer");
                TELMEVELPlayerData[] players = null;
                CircleInfo? circle = null;
                GameGlobalInfo global = default;
                handler.OnGetTotalPlayerListEvent += list => players = list;
                handler.OnGetCircleAndGlobalInfoEvent += (g, c) => { global = g; circle = c; };
                Assert.True(Until(() => circle != null && errors.ToString().Contains(": Error: ")));
                Assert.Empty(global.CircleArray);

                // Back on the served folder the circle file gives MaxTime 7, while no player list
                // file has been written yet, and the test expects an HTTP error logged alongside
                // the new circle data.
                TELMEVEL_Handler.TELMEVEL_URL = observer;
                Assert.True(Until(() => circle.Value.MaxTime == 7 && errors.ToString().Contains("HTTP Error")));
                Assert.Equal(6f, global.CircleArray[1].Size);
                // The safe zone is the second circle: 408000 plus a shift of 5000 gives 413000,
                // and 204000 plus 5000 gives 209000, negated by the y flip.
                Assert.True(At(Find<Transform>("SafeZone"), 413000f * Unity, -209000f * Unity));

                // The list event carries raw observer coordinates, so y is still 2000 and not
                // scaled.
                match.Players(Player(101, 1, 1000f, 2000f));
                Assert.True(Until(() => players != null));
                Assert.Equal(2000f, players[0].location.y);
            }
        }
        finally
        {
            Console.SetError(stderr);
        }
    }

    [Fact]
    public void MarkersSpawnMoveShowTheirStateAndGoWhenDead()
    {
        using (var match = new Match())
        {
            match.Players(Player(101, 1, 0f, 0f), Player(102, 1, 0f, 0f), Player(201, 2, 0f, 0f));
            Load(2);
            Assert.True(Until(() => Marker("P201") != null));
            Assert.Equal(0.4f, Part<Transform>(Marker("P101"), "NameBG").localScale.x, 3);

            // State 2 shows the parachute sprite, state 4 the knock sprite, and state 5 removes
            // the marker.
            match.Players(Player(101, 1, 204000f, 408000f, state: 2), Player(102, 1, 0f, 0f, state: 5), Player(201, 2, 0f, 0f, state: 4));
            Assert.True(Until(() => Marker("P102") == null && At(Marker("P101").transform, 512f, -1024f)));
            Assert.Equal("Parachute", Part<SpriteRenderer>(Marker("P101"), "LiveState").sprite.name);
            Assert.Equal("Knock", Part<SpriteRenderer>(Marker("P201"), "LiveState").sprite.name);

            match.Players(Player(101, 1, 408000f, 408000f, state: 2), Player(201, 2, 0f, 0f, state: 4));
            // Waiting only until movement starts, then stepping 0.15 seconds of game time, shows
            // the marker glides toward 1024 instead of jumping there.
            Assert.True(Until(() => Marker("P101").transform.position.x > 512f));
            for (int frame = 0; frame < 5; frame++) Host.Step(0.03f);
            Assert.True(At(Marker("P101").transform, 1024f, -1024f));

            // At orthographic size 100 the marker scale is expected to be 10.
            Camera.main.orthographicSize = 100f;
            Do("wait 0.05");
            Assert.Equal(10f, Marker("P101").transform.localScale.x, 3);
        }
    }

    [Fact]
    public void ZonesAndPlanePathArePlacedTheBlueZoneShrinksAndOffsetsRedraw()
    {
        using (var match = new Match())
        {
            // Circle 0 feeds the dashed zone and circle 1 the safe zone; the expected scales equal
            // twice each size plus 5000, over 816000, for example 2 * 102000 + 5000 = 209000.
            match.Circles(1, 2, (408000f, 408000f, 204000f), (408000f, 204000f, 102000f));
            Load(2);
            Transform safe = Find<Transform>("SafeZone"), dashed = Find<Transform>("DashedZone"), blue = Find<Transform>("BlueZone");
            var path = Find<LineRenderer>("PlanePath");
            Assert.True(Until(() => At(safe, 413000f * Unity, -209000f * Unity)));
            Assert.Equal(209000f / 816000f, safe.localScale.x, 4);
            Assert.True(At(dashed, 413000f * Unity, -413000f * Unity));
            Assert.Equal(413000f / 816000f, dashed.localScale.x, 4);
            // The plane starts at the observer origin, so its first x is only the 5000 shift.
            Assert.Equal(5000f * Unity, path.GetPosition(0).x, 3);
            Assert.Equal(-413000f * Unity, path.GetPosition(1).y, 3);

            // The blue zone must shrink to a size between the dashed and safe zones and end
            // centred on the safe zone.
            Assert.True(Until(() => blue.localScale.x < dashed.localScale.x && blue.localScale.x > safe.localScale.x));
            Assert.True(Until(() => At(blue, safe.position.x, safe.position.y)));

            // P toggles the plane path; setting OffsetX to 0 drops the x shift, so the safe zone x
            // becomes 408000 * Unity = 1024.
            Do("key P");
            Assert.False(path.gameObject.activeSelf);
            Do("key P", "type OffsetX 0");
            Assert.True(path.gameObject.activeSelf);
            Assert.Equal(1024f, safe.position.x, 3);
        }
    }

    [Fact]
    public void MSwitchesTheMapAndItsSizeReachesTheMarkers()
    {
        using (var match = new Match())
        {
            match.Players(Player(101, 1, 0f, 0f));
            Load(2);
            Assert.True(Until(() => Marker("P101") != null));
            // The small map is 408000 across, half the large one, so scaling doubles: (204000,
            // 102000) lands at (1024, -512).
            Do("key M");
            Assert.Equal("SmallMap", Find<SpriteRenderer>("Map").sprite.name);
            Assert.Equal(408000f, TelemetryController.Instance.ActualMapSize_);
            match.Players(Player(101, 1, 204000f, 102000f));
            Assert.True(Until(() => At(Marker("P101").transform, 1024f, -512f)));
            Do("key M");
            Assert.Equal("LargeMap", Find<SpriteRenderer>("Map").sprite.name);
        }
    }

    [Fact]
    public void DragPansScrollZoomsAndFFocusesOnTheDashedZone()
    {
        using (new Match())
        {
            Load(2);
            var camera = Find<Camera>("Main Camera");
            // A 120 pixel drag moves the camera 2048 / Screen.height units per pixel from its
            // starting x of 1024.
            Do("drag 120 0");
            Assert.Equal(1024f + 120f * 2048f / Screen.height, camera.transform.position.x, 2);
            // One scroll step is expected to give 921.6, and twenty steps stop at 0.1 instead of
            // going lower.
            Do("scroll 1");
            Assert.Equal(921.6f, camera.orthographicSize, 2);
            Do("scroll 20");
            Assert.Equal(0.1f, camera.orthographicSize, 4);

            Transform dashed = Find<Transform>("DashedZone");
            Assert.True(Until(() => dashed.localScale.x > 0.5f));
            // A 0.7 second move fits inside the 0.8 second wait, after which the camera sits on
            // the dashed zone with size equal to its scale times 1024.
            camera.GetComponent<CameraController>().movementDuration = 0.7f;
            Do("key F", "wait 0.8");
            Assert.True(At(camera.transform, dashed.position.x, dashed.position.y));
            Assert.Equal(dashed.localScale.x * 1024f, camera.orthographicSize, 3);
        }
    }

    [Fact]
    public void LogosLoadFromDataAndOtherFilesAreSkipped()
    {
        // The scene reads Data beside the directory named by Application.dataPath, so pointing
        // dataPath at the temporary root's Assets makes it read the temporary folders.
        Load(1);
        string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        string logos = Path.Combine(root, "Data", "Team_Logo"), countries = Path.Combine(root, "Data", "Country");
        Directory.CreateDirectory(logos);
        Directory.CreateDirectory(countries);
        byte[] png = File.ReadAllBytes(Path.Combine(Path.GetDirectoryName(Application.dataPath), "Data", "Team_Logo", "1.png"));
        File.WriteAllBytes(Path.Combine(logos, "42.png"), png);
        // The text file in the logo folder must be ignored, while the country folder accepts an
        // upper-case .PNG, keyed by file name without extension.
        File.WriteAllBytes(Path.Combine(logos, "notes.txt"), png);
        File.WriteAllBytes(Path.Combine(countries, "XX.PNG"), png);
        string dataPath = Application.dataPath;
        try
        {
            Application.dataPath = Path.Combine(root, "Assets");
            Load(2);
            Do("wait 0.05");
            var utilities = TelemetryController.Instance.utilities;
            Assert.Equal(42, Assert.Single(utilities.TeamLogos).Key);
            // The copied image is expected as a 256 pixel wide sprite at 256 pixels per unit, so
            // it spans one scene unit.
            Assert.Equal(256f, utilities.TeamLogos[42].sprite.rect.width);
            Assert.Equal(256f, utilities.TeamLogos[42].sprite.pixelsPerUnit);
            utilities.LoadCountryLogos();
            Assert.Equal("XX", Assert.Single(utilities.CountryLogos).Key);

            // After adding these two files and reloading, the logged errors must name logo.png and
            // the keys must be exactly 0 and 42.
            File.WriteAllBytes(Path.Combine(logos, "logo.png"), png);
            File.WriteAllBytes(Path.Combine(logos, "042.png"), png);
            Assert.Contains("logo.png", Errors(utilities.LoadPlayerLogos));
            Assert.Equal(new[] { 0, 42 }, utilities.TeamLogos.Keys.OrderBy(k => k));
        }
        finally
        {
            // dataPath is restored before the menu reloads, so later tests read the real Data
            // folder, and only then is the temporary tree removed.
            Application.dataPath = dataPath;
            Load(1);
            Directory.Delete(root, true);
        }
    }
}
