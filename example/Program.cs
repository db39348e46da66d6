using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

/// <summary>
/// Example.exe [--portal URL]: loads scene 0, runs frames in real time and reads one command a
/// line from standard input until quit or the end of the input.
/// </summary>
static class Program
{
    static void Main(string[] args)
    {
        int portal = Array.IndexOf(args, "--portal");
        if (portal >= 0) Scenes.PortalUrl = args[portal + 1];
        Scenes.Register();
        Host.LoadScene(0);

        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            for (string line; (line = Console.ReadLine()) != null;) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        var player = new Player(Console.Out);
        var clock = Stopwatch.StartNew();
        for (long frame = 1; ; frame++)
        {
            if (!player.Busy)
            {
                if (lines.TryTake(out string line)) { if (line.Trim() == "quit") break; player.Command(line); }
                else if (lines.IsCompleted) break;
            }
            player.Frame();
            int ahead = (int)(frame * Player.FrameTime * 1000 - clock.ElapsedMilliseconds);
            if (ahead > 0) Thread.Sleep(ahead);
        }
    }
}
