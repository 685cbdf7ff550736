using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Base of the tests: each test gets its own PlayerPrefs file, fresh stand-ins and the scene the start builds.
public abstract class GameTest : IDisposable
{
    protected readonly string prefsPath = Path.Combine(Path.GetTempPath(), "hexa-test-" + Guid.NewGuid() + ".txt");
    protected readonly StringWriter log = new StringWriter();
    readonly TextWriter console = Console.Out;
    protected PlaySceneHandler scene;
    protected Hexa hexa;

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("HEXA_PREFS", prefsPath);
        Console.SetOut(log);
        Engine.Reset();
        Engine.ThrowOnError = true;   // an exception in the game fails the test
    }

    public void Dispose()
    {
        Engine.ThrowOnError = false;
        Engine.Reset();
        Console.SetOut(console);
        File.Delete(prefsPath);
    }

    protected static Data.Record Record { get { return DataContainer<Data.Root>.Data.gameData.record; } }

    // Starts the program as a player would; with tutorialCleared the record says the tutorial was played before, and
    // `set` changes the record first, as a previous run would have left it.
    protected void Start(bool tutorialCleared = true, Action<Data.Record> set = null)
    {
        Engine.Reset();
        DataContainer<Data.Root>.Reload();
        Record.didClearedTutorial = tutorialCleared;
        if (set != null) set(Record);
        DataContainer<Data.Root>.Data.gameData.SaveContext();
        UnityEngine.Random.InitState(1);
        scene = SceneBuilder.Build();
        hexa = UnityEngine.Object.FindObjectOfType<Hexa>();
        Engine.Run(1f);
    }

    // Runs the start as its own process (no input) on this test's PlayerPrefs file, with the variables given
    // (name, value, ...), and returns what it printed.
    protected static string RunStart(params string[] env)
    {
        var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "hexa.dll")) { RedirectStandardInput = true, RedirectStandardOutput = true };
        for (int i = 0; i < env.Length; i += 2) info.Environment[env[i]] = env[i + 1];
        using (var p = Process.Start(info))
        {
            p.StandardInput.Close();
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output;
        }
    }

    protected static Vector3 Screen(Vector3 world) { return Camera.main.WorldToScreenPoint(world); }

    protected Block Tray(int i) { return hexa.blockManager.Blocks[i]; }

    protected static bool Open(string popup) { return GameObject.Find(popup) != null; }

    protected static string PopupLabel(string popup, string name) { return GameObject.Find(popup).transform.Find(name).GetComponent<tk2dTextMesh>().text; }

    // Where the finger goes so that the block's first tile lands on board tile `tile` (grabbed at full size, 3.5 units
    // above the finger).
    protected Vector3 Aim(Block b, int tile)
    {
        Vector3 offset = (b.Tiles[0].transform.position - b.transform.position) / b.transform.localScale.x;
        return Screen(hexa.board.Tiles[tile].transform.position - offset - new Vector3(0, 3.5f, 0));
    }

    protected void Press(Block b) { Vector3 p = Screen(b.transform.position); Engine.PointerDown(p.x, p.y); Engine.Run(0.1f); }
    protected static void Move(Vector3 p) { Engine.PointerMove(p.x, p.y); Engine.Run(0.3f); }
    protected static void Release(Vector3 p) { Engine.PointerUp(p.x, p.y); Engine.Run(0.5f); }

    protected void Drag(Block block, int tile)
    {
        Vector3 to = Aim(block, tile);
        Press(block); Move(to); Release(to);
    }

    protected static void Tap(string name) { Program.Tap(name); }

    protected string Label(string name)
    {
        var t = GameObject.Find(name);
        var tk = t.GetComponent<tk2dTextMesh>();
        return tk != null ? tk.text : t.GetComponent<TextMesh>().text;
    }
}
