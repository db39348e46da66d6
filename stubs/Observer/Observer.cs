// A plain stand-in for the game's observer API: each endpoint answers with <name>.json from a
// folder, read again at every request, so a match moves on as its files change.
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;

public static class Observer
{
    static readonly string[] Endpoints = { "gettotalplayerlist", "getcircleinfo", "getgameglobalinfo" };

    public static HttpListener Serve(string prefix, string folder) =>
        HttpStub.Serve(prefix, (request, body) =>
        {
            string name = request.Url.AbsolutePath.Trim('/');
            string file = Path.Combine(folder, name + ".json");
            if (!Endpoints.Contains(name) || !File.Exists(file))
                return (404, "{}");
            return (200, File.ReadAllText(file));
        });

    /// <summary>
    /// Observer.exe FOLDER [PREFIX], by default http://localhost:10086/
    /// </summary>
    static void Main(string[] args)
    {
        Serve(args.Length > 1 ? args[1] : "http://localhost:10086/", args[0]);
        Thread.Sleep(Timeout.Infinite);
    }
}
