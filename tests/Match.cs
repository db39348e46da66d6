/*
 * Serves a match for one test: a temporary folder of JSON files is served by Observer.Serve on a
 * free local port, and TELMEVEL_Handler is pointed at it. Players and Circles rewrite the endpoint
 * files whenever a test changes the match. The constructor writes default circles, so global and
 * circle info exist from the start while the player list does not. Dispose closes the listener and
 * deletes the folder.
 */
using System;
using System.IO;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// A match that the observer stand-in serves from a folder of this test's own files.
/// </summary>
sealed class Match : IDisposable
{
    readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
    readonly HttpListener observer;

    public Match()
    {
        Directory.CreateDirectory(folder);
        string prefix = Harness.LocalPrefix();
        observer = Observer.Serve(prefix, folder);
        TELMEVEL_Handler.TELMEVEL_URL = prefix;
        Circles(0, 0, (408000f, 408000f, 204000f), (408000f, 204000f, 102000f));
    }

    /// <summary>
    /// Property names follow the observer's JSON fields; the display name is P plus the ID, which
    /// is how tests find markers.
    /// </summary>
    public static object Player(long uId, int team, float x, float y, int state = 0, int kills = 0, int rank = 0, bool outside = false) =>
        new { uId, playerName = "P" + uId, teamId = team, location = new { x, y, z = 0f }, liveState = state, killNum = kills, rank, isOutsideBlueCircle = outside };

    public void Players(params object[] players) => Write("gettotalplayerlist", new { playerInfoList = players });

    /// <summary>
    /// The plane flies from (0, 0) to (816000, 408000).
    /// </summary>
    public void Circles(int status, int maxTime, params (float X, float Y, float Size)[] circles)
    {
        Write("getgameglobalinfo", new { gameGlobalInfo = new { CircleArray = Array.ConvertAll(circles, c => new { c.X, c.Y, c.Size }), PlaneStartLocX = 0f, PlaneStartLocY = 0f, PlaneStopLocX = 816000f, PlaneStopLocY = 408000f } });
        Write("getcircleinfo", new { circleInfo = new { CircleStatus = status, MaxTime = maxTime } });
    }

    /// <summary>
    /// Replaces the file whole, so the observer never serves half of it.
    /// </summary>
    void Write(string endpoint, object body)
    {
        string file = Path.Combine(folder, endpoint + ".json");
        File.WriteAllText(file + ".new", JsonConvert.SerializeObject(body));
        // File.Replace needs an existing target, so the first write of an endpoint moves the
        // temporary file into place instead.
        if (File.Exists(file)) File.Replace(file + ".new", file, null);
        else File.Move(file + ".new", file);
    }

    public void Dispose()
    {
        observer.Close();
        Directory.Delete(folder, true);
    }
}
