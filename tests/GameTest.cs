using System;
using System.IO;
using System.Linq;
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

    // Starts the program as a player would; with tutorialCleared the record says the tutorial was played before.
    protected void Start(bool tutorialCleared = true, int seed = 1)
    {
        Engine.Reset();
        if (tutorialCleared)
        {
            DataContainer<Data.Root>.Reload();
            Record.didClearedTutorial = true;
            DataContainer<Data.Root>.Data.gameData.SaveContext();
        }
        UnityEngine.Random.InitState(seed);
        scene = SceneBuilder.Build();
        hexa = UnityEngine.Object.FindObjectOfType<Hexa>();
        Engine.Run(1f);
    }

    protected static Vector3 Screen(Vector3 world) { return Camera.main.WorldToScreenPoint(world); }

    // Drags the tray block so that its first tile lands on board tile `tile` (grabbed at full size, 3.5 units above the finger).
    protected void Drag(Block block, int tile)
    {
        Vector3 from = Screen(block.transform.position);
        float scale = block.transform.localScale.x;
        Vector3 offset = (block.Tiles[0].transform.position - block.transform.position) / scale;
        Vector3 to = Screen(hexa.board.Tiles[tile].transform.position - offset - new Vector3(0, 3.5f, 0));
        Engine.PointerDown(from.x, from.y); Engine.Run(0.1f);
        Engine.PointerMove(to.x, to.y); Engine.Run(0.2f);
        Engine.PointerUp(to.x, to.y); Engine.Run(0.5f);
    }

    protected void Tap(string name)
    {
        var col = UnityEngine.Object.FindObjectsOfType<BoxCollider>().Where(c => c.enabled && c.name == name).OrderBy(c => c.bounds.min.z).First();
        Vector3 p = Screen(col.bounds.center);
        Engine.PointerDown(p.x, p.y); Engine.Run(0.1f);
        Engine.PointerUp(p.x, p.y); Engine.Run(0.2f);
    }

    protected string Label(string name)
    {
        var t = GameObject.Find(name);
        var tk = t.GetComponent<tk2dTextMesh>();
        return tk != null ? tk.text : t.GetComponent<TextMesh>().text;
    }
}
