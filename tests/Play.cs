// Test helper: starts the game through the host's scene and drives it with the host's commands.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Play : IDisposable
{
    public readonly string Prefs = Path.Combine(Path.GetTempPath(), "test-prefs-" + Guid.NewGuid() + ".txt");
    public readonly StringWriter Log = new StringWriter();

    public Play() => Start();

    /// <summary>A fresh start of the app on the same prefs file, as after a restart.</summary>
    public void Start()
    {
        typeof(Constants).TypeInitializer.Invoke(null, null);
        Console.SetError(Log);
        PlayerPrefs.Open(Prefs);
        Scene.BuildGame();
        Engine.StartScene();
        Engine.Step(1f / 60f);
    }

    public string Do(params string[] commands)
    {
        var output = new StringWriter();
        foreach (string c in commands) Commands.Execute(c, output);
        return output.ToString();
    }

    public string Look() => Commands.Look();

    public void Quit() => PlayerPrefs.Save();

    public void Dispose() => File.Delete(Prefs);
}
