// The start: builds the play scene and drives it from standard input (see README), printing what changes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Engine.Reset();
        SceneBuilder.Build();
        Engine.Run(1f);
        var shown = new Dictionary<Component, string>();
        string popups = "";
        PrintLabels(shown, ref popups);
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            try { Do(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)); }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
            PrintLabels(shown, ref popups);
        }
    }

    // Press and release on the collider of the active object of that name nearest to the camera.
    public static void Tap(string name)
    {
        var col = UnityEngine.Object.FindObjectsOfType<BoxCollider>().Where(c => c.enabled && c.name == name)
            .OrderBy(c => c.bounds.min.z).FirstOrDefault() ?? throw new Exception("no active object with a collider named " + name);
        var p = Camera.main.WorldToScreenPoint(col.bounds.center);
        Engine.PointerDown(p.x, p.y); Engine.Run(0.1f);
        Engine.PointerUp(p.x, p.y); Engine.Run(0.2f);
    }

    static float N(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static void Do(string[] a)
    {
        switch (a[0])
        {
            case "down": Engine.PointerDown(N(a[1]), N(a[2])); Engine.Run(0.15f); break;
            case "move": Engine.PointerMove(N(a[1]), N(a[2])); Engine.Run(0.15f); break;
            case "up": Engine.PointerUp(N(a[1]), N(a[2])); Engine.Run(0.15f); break;
            case "tap": Tap(a[1]); break;
            case "key" when a.Length > 1 && a[1] == "escape": Engine.KeyDown(KeyCode.Escape); Engine.Run(0.2f); break;
            case "wait": Engine.Run(N(a[1])); break;
            case "pause": Engine.ApplicationPause(true); Engine.Run(0.1f); break;
            case "resume": Engine.ApplicationPause(false); Engine.Run(0.1f); break;
            case "show": Show(); break;
            default: Console.WriteLine("error: unknown command: " + string.Join(" ", a)); break;
        }
    }

    // The text stand-in for the renderer: the board top row first ('.' empty, 'o' block, '*' block with a star, 'h' hinted),
    // then the tray.
    public static void Show()
    {
        var hexa = UnityEngine.Object.FindObjectOfType<Hexa>();
        var tiles = hexa.board.Tiles;
        for (int y = 7; y >= 0 && tiles.Count == 64; y--)
            Console.WriteLine(string.Concat(tiles.GetRange(y * 8, 8).Select(t =>
                t.HasBlock ? (t.HasStar ? '*' : 'o') : t.transform.Find("hint").gameObject.activeSelf ? 'h' : '.')));
        Console.WriteLine("tray: " + string.Join(" ", hexa.blockManager.Blocks.Select(b => b.State == RECYCLE_STATE.OCCUPIED ? b.Type.ToString() : "-")));
    }

    // Prints the open popups when they change, and the active labels whose text changed since the last call
    // (popup labels prefixed with the popup's name).
    static void PrintLabels(Dictionary<Component, string> shown, ref string popups)
    {
        var open = string.Join(" ", UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Where(m => m is IPopupWnd).Select(m => m.name));
        if (open != popups) Console.WriteLine("[popups] open: " + ((popups = open) == "" ? "none" : open));
        var labels = UnityEngine.Object.FindObjectsOfType<tk2dTextMesh>().Select(l => ((Component)l, l.text))
            .Concat(UnityEngine.Object.FindObjectsOfType<TextMesh>().Select(l => ((Component)l, l.text)));
        foreach (var (c, text) in labels)
        {
            if (shown.TryGetValue(c, out var old) ? old == text : string.IsNullOrEmpty(text)) continue;
            shown[c] = text;
            string root = c.transform.root.name;
            Console.WriteLine("[label] " + (root == "PlayScene" ? "" : root + "/") + c.name + ": " + text);
        }
    }
}
