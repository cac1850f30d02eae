// The host's typed commands: a player's input into the running scene, and `look`, which prints the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Commands
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    /// <summary>Runs one command line; false once it was quit.</summary>
    public static bool Execute(string line, TextWriter output)
    {
        string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return true;
        float F(int i) => float.Parse(w[i], Inv);
        switch (w[0])
        {
            case "quit": return false;
            case "look": output.Write(Look()); break;
            case "wait": Engine.Run(F(1)); break;
            case "click":
            {
                Button b = Find<Button>(w.Length > 1 ? w[1] : "", output);
                if (b != null) { b.onClick.Invoke(); Engine.Run(0.35f); }
                break;
            }
            case "type":
            {
                InputField f = Find<InputField>(w.Length > 1 ? w[1] : "", output);
                if (f != null) f.text = string.Join(" ", w.Skip(2));
                break;
            }
            case "set":
            {
                var target = Visible().FirstOrDefault(g => g.name == (w.Length > 1 ? w[1] : ""));
                if (target?.GetComponent<Slider>() is Slider s) s.value = F(2);
                else if (target?.GetComponent<Toggle>() is Toggle t) t.isOn = new[] { "on", "true", "1" }.Contains(w[2].ToLowerInvariant());
                else output.WriteLine("no slider or toggle named " + (w.Length > 1 ? w[1] : ""));
                break;
            }
            case "tap": Touch(F(1), F(2), F(1), F(2)); break;
            case "drag": Touch(F(1), F(2), F(3), F(4)); break;
            default: output.WriteLine("unknown command: " + w[0]); break;
        }
        return true;
    }

    /// <summary>Presses at one world point, moves to the other over some frames, and lets go.</summary>
    static void Touch(float x1, float y1, float x2, float y2)
    {
        Vector3 Screen(float x, float y) => Camera.main.WorldToScreenPoint(new Vector3(x, y, 0));
        Vector3 a = Screen(x1, y1), b = Screen(x2, y2);
        int steps = x1 == x2 && y1 == y2 ? 1 : 12;
        for (int i = 0; i <= steps; i++)
        {
            float k = (float)i / steps;
            Input.SetMouse(a.x + (b.x - a.x) * k, a.y + (b.y - a.y) * k, true);
            Engine.Run(1f / 60f);
        }
        Input.SetMouse(b.x, b.y, false);
        Engine.Run(0.5f);
    }

    static IEnumerable<GameObject> Visible()
    {
        IEnumerable<GameObject> Walk(Transform t)
        {
            if (!t.gameObject.activeSelf || t.localScale.x == 0) yield break;
            yield return t.gameObject;
            foreach (Transform c in t) foreach (GameObject g in Walk(c)) yield return g;
        }
        return Scene.Canvas ? Walk(Scene.Canvas.transform) : Enumerable.Empty<GameObject>();
    }

    /// <summary>On-screen component by object name; "NAME#k" picks the k-th of several with that name.</summary>
    static T Find<T>(string name, TextWriter output) where T : Component
    {
        string[] p = name.Split('#');
        var all = Visible().Where(g => g.name == p[0] && g.GetComponent<T>() != null).ToList();
        int k = p.Length > 1 && int.TryParse(p[1], out int n) ? n - 1 : 0;
        if (k >= 0 && k < all.Count) return all[k].GetComponent<T>();
        output.WriteLine("nothing on screen named " + name);
        return null;
    }

    static string Fmt(float f) => f.ToString("0.0#", Inv);

    public static string Look()
    {
        var s = new StringWriter();
        var counts = Visible().Where(g => g.GetComponent<Button>() != null).GroupBy(g => g.name).ToDictionary(g => g.Key, g => g.Count());
        var seen = new Dictionary<string, int>();
        foreach (Transform panel in Scene.Canvas ? Scene.Canvas.transform : null)
        {
            var shown = Visible().Where(g => g == panel.gameObject || IsUnder(g.transform, panel)).ToList();
            if (shown.Count == 0) continue;
            s.WriteLine("[" + panel.name + "]");
            foreach (GameObject g in shown)
            {
                string text = g.GetComponent<TMP_Text>()?.text ?? g.GetComponent<Text>()?.text;
                if (g.GetComponent<InputField>() is InputField f) s.WriteLine($"  input {g.name}: \"{f.text}\"");
                else if (g.GetComponent<Slider>() is Slider sl) s.WriteLine($"  slider {g.name}: {sl.value}");
                else if (g.GetComponent<Toggle>() is Toggle t) s.WriteLine($"  toggle {g.name}: {(t.isOn ? "on" : "off")}");
                else if (g.GetComponent<Button>() != null)
                {
                    seen[g.name] = seen.TryGetValue(g.name, out int n) ? n + 1 : 1;
                    var labels = g.transform.Cast<Transform>().Select(t => t.gameObject).Where(l => shown.Contains(l) && !string.IsNullOrEmpty(l.GetComponent<TMP_Text>()?.text)).Select(l => " \"" + l.GetComponent<TMP_Text>().text + "\"");
                    s.WriteLine("  button " + g.name + (counts[g.name] > 1 ? "#" + seen[g.name] : "") + string.Concat(labels));
                }
                else if (!string.IsNullOrEmpty(text) && g.transform.parent?.GetComponent<InputField>() == null && g.transform.parent?.GetComponent<Button>() == null) s.WriteLine("  \"" + text.TrimEnd('\n').Replace("\n", " / ") + "\"");
            }
        }
        if (Advertisements.Instance.Banner != null) s.WriteLine("[banner ad: " + Advertisements.Instance.Banner + "]");
        Board(s);
        foreach (GameObject g in GameObject.FindGameObjectsWithTag("NetworkBoard"))
            s.WriteLine($"[network board {g.name}] view id {g.GetComponent<Photon.Pun.PhotonView>().ViewID}, colour {g.GetComponent<Renderer>().material.color}, at ({Fmt(g.transform.position.x)},{Fmt(g.transform.position.y)})");
        return s.ToString();
    }

    static bool IsUnder(Transform t, Transform ancestor)
    {
        for (Transform p = t.parent; p != null; p = p.parent) if (p == ancestor) return true;
        return false;
    }

    static string PegName(GameObject g)
    {
        Peg peg = g.GetComponent<Peg>();
        SpriteRenderer sr = g.GetComponentInChildren<SpriteRenderer>();
        return sr != null && sr.sprite != null ? sr.sprite.name : peg.type >= 0 && peg.type < Constants.PegColourNames.Length ? Constants.PegColourNames[peg.type] : "?";
    }

    static void Board(TextWriter s)
    {
        if (Constants.socketContainers.Count == 0 || !Constants.socketContainers[0]) return;
        s.WriteLine($"[board] background {Constants.background}, skill {Constants.skillLevel}, pack {Constants.currentPegPack}");
        var covers = GameObject.FindGameObjectsWithTag("SolutionPegCover");
        var solution = GameObject.FindGameObjectsWithTag("SolutionPeg");
        bool covered = covers.Any(c => c.GetComponentInChildren<Renderer>().material.color.a > 0.01f);
        s.WriteLine("  solution: " + string.Join(" ", covers.OrderBy(c => c.transform.position.x).Select(c => covered ? "[?]"
            : solution.Where(p => Math.Abs(p.transform.position.x - c.transform.position.x) < 0.3f).Select(PegName).FirstOrDefault() ?? "_")));
        var pegs = GameObject.FindGameObjectsWithTag("DroppedPeg").Concat(GameObject.FindGameObjectsWithTag("DeadPeg")).ToList();
        var sockets = GameObject.FindGameObjectsWithTag("Socket").Concat(GameObject.FindGameObjectsWithTag("DeadSocket")).ToList();
        for (int row = Constants.socketContainers.Count - 1; row >= 0; row--)
        {
            if (!Constants.socketContainers[row]) continue;
            float y = Constants.socketContainers[row].transform.position.y;
            var rowSockets = sockets.Where(g => Math.Abs(g.transform.position.y - y) < 0.3f).OrderBy(g => g.transform.position.x).ToList();
            var markers = Constants.verdictContainers.Count > row && Constants.verdictContainers[row]
                ? Constants.verdictContainers[row].transform.Cast<Transform>().Where(t => t.gameObject.tag == "Verdict").Select(t => t.GetComponentInChildren<Renderer>().material.color.g > 0.5f ? "white" : "red").ToList()
                : new List<string>();
            if (rowSockets.Count == 0 && markers.Count == 0) continue;
            var cells = rowSockets.Select(sk =>
            {
                var p = pegs.FirstOrDefault(g => Vector3.Distance(g.transform.position, new Vector3(sk.transform.position.x, sk.transform.position.y, g.transform.position.z)) < 0.3f);
                return (p ? PegName(p) : "_") + $"@({Fmt(sk.transform.position.x)},{Fmt(sk.transform.position.y)})";
            });
            string kind = rowSockets.Count > 0 ? rowSockets[0].name.Replace("(Clone)", "") : "";
            s.WriteLine($"  row {row + 1}{(row == Constants.numberOfGoes && GameObject.FindGameObjectsWithTag("Socket").Length > 0 ? " (current)" : "")}: {string.Join(" ", cells)} {kind} | markers: {(markers.Count == 0 ? "none" : string.Join(" ", markers))}");
        }
        var station = GameObject.FindGameObjectsWithTag("PlayerPeg").OrderBy(g => g.transform.position.x);
        s.WriteLine("  station: " + string.Join(" ", station.Select(g => $"{PegName(g)}@({Fmt(g.transform.position.x)},{Fmt(g.transform.position.y)})")));
        GameObject check = GameObject.Find("ButtonCheck");
        if (check && check.transform.localScale.x > 0.5f)
            s.WriteLine($"  check button @({Fmt(check.transform.position.x)},{Fmt(check.transform.position.y)})");
    }
}
