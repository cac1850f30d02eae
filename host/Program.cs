// The start: builds the scene, runs Awake/Start and the player loop, and takes one command a line from stdin.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        string prefs = "prefs.txt", scene = "game";
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--prefs") prefs = args[i + 1];
            else if (args[i] == "--scene") scene = args[i + 1];
            else if (args[i] == "--screen")
            {
                string[] wh = args[i + 1].Split('x');
                Screen.SetResolution(int.Parse(wh[0]), int.Parse(wh[1]), true);
            }
        }
        PlayerPrefs.Open(prefs);
        if (scene == "launcher") Scene.BuildLauncher(); else Scene.BuildGame();
        Engine.StartScene();
        Engine.Step(1f / 60f);

        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            for (string line; (line = Console.ReadLine()) != null;) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();
        while (!lines.IsCompleted)
        {
            if (lines.TryTake(out string line))
            {
                if (!Commands.Execute(line, Console.Out)) break;
                Console.Out.Flush();
            }
            else Engine.Run(1f / 60f);
        }
        PlayerPrefs.Save();
        return 0;
    }
}
