using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the example's scenes and drives them with its commands.
/// </summary>
static class Harness
{
    static readonly Player player = new Player(TextWriter.Null);

    static Harness() => Scenes.Register();

    public static int Scene => SceneManager.GetActiveScene().buildIndex;

    public static void Load(int scene) => Host.LoadScene(scene);

    public static void Do(params string[] commands)
    {
        foreach (string command in commands) player.Command(command);
        while (player.Busy) player.Frame();
    }

    /// <summary>
    /// Runs frames until the condition holds, for at most the given real seconds.
    /// </summary>
    public static bool Until(Func<bool> condition, float seconds = 10f)
    {
        var clock = Stopwatch.StartNew();
        while (!condition())
        {
            if (clock.Elapsed.TotalSeconds > seconds) return false;
            player.Frame();
            Thread.Sleep(1);
        }
        return true;
    }

    /// <summary>
    /// What the action logs as errors.
    /// </summary>
    public static string Errors(Action action)
    {
        var errors = new StringWriter();
        TextWriter stderr = Console.Error;
        Console.SetError(errors);
        try { action(); }
        finally { Console.SetError(stderr); }
        return errors.ToString();
    }

    public static T Find<T>(string name) => Host.Objects.First(o => o.name == name).GetComponent<T>();

    /// <summary>
    /// The component T on the active child NAME of the given object.
    /// </summary>
    public static T Part<T>(GameObject parent, string name) =>
        Host.Objects.First(o => o.name == name && o.transform.parent == parent.transform).GetComponent<T>();

    public static string LocalPrefix()
    {
        var socket = new TcpListener(IPAddress.Loopback, 0);
        socket.Start();
        int port = ((IPEndPoint)socket.LocalEndpoint).Port;
        socket.Stop();
        return $"http://localhost:{port}/";
    }
}
