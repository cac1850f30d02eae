// Test helper: starts the game through the host's scene and drives it with the host's commands.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Play : IDisposable
{
    public readonly string Prefs = Path.Combine(Path.GetTempPath(), "test-prefs-" + Guid.NewGuid() + ".txt");
    public readonly StringWriter Log = new StringWriter();

    /// <summary>Constants' statics as a fresh process has them; a new start puts them back.</summary>
    static readonly FieldInfo[] statics = typeof(Constants).GetFields(BindingFlags.Static | BindingFlags.Public).Where(f => !f.IsLiteral).ToArray();
    static readonly object[] initial = statics.Select(f => Copy(f.GetValue(null))).ToArray();
    static object Copy(object v) => v is Array a ? a.Clone() : v is IList l ? Activator.CreateInstance(v.GetType(), l) : v;

    public Play() => Start();

    /// <summary>A fresh start of the app on the same prefs file, as after a restart.</summary>
    public void Start()
    {
        for (int i = 0; i < statics.Length; i++) statics[i].SetValue(null, Copy(initial[i]));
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

    public Kivo Kivo => GameObject.Find("Main").GetComponent<Kivo>();

    /// <summary>A new single-player game from the custom menu; pegs first, as the sliders' corrections depend on it.</summary>
    public string NewGame(int pegs = 5, int sockets = 4, bool duplicates = false, bool empties = false)
    {
        Do("click ButtonPlay", $"set ToggleDuplicates {duplicates}", $"set ToggleEmpties {empties}",
           $"set PegsSlider {pegs}", $"set SocketsSlider {sockets}", $"set ToggleDuplicates {duplicates}", "click ButtonNewGame", "wait 1");
        return Look();
    }

    /// <summary>Taps the station peg of each type in turn, filling the sockets from the left.</summary>
    public void Fill(params int[] types)
    {
        foreach (int t in types) Do(Tap(t - 1 - Constants.NumberOfPegs / 2f + 0.5f, Constants.socketsYStart - 1.2f));
    }

    public static string Tap(float x, float y) => FormattableString.Invariant($"tap {x} {y}");
    public static string Socket(int i) => Tap(i - Constants.NumberOfSockets / 2f + 0.5f, Constants.socketsYStart + Constants.numberOfGoes);

    /// <summary>Presses the check button and waits for the verdict.</summary>
    public string Check()
    {
        Vector3 p = GameObject.Find("ButtonCheck").transform.position;
        Do(Tap(p.x, p.y), "wait 2.6");
        return Look();
    }

    public void Quit() => PlayerPrefs.Save();

    public void Dispose() => File.Delete(Prefs);
}
