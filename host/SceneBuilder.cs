// The start: builds the play scene, the pool prefabs and the popups as the Unity scene and prefabs would hold them
// (no art: a sprite is a tk2dSprite whose renderer has a size), then enters PlaySceneHandler.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class SceneBuilder
{
    const BindingFlags F = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    static readonly Type[] Popups = { typeof(ResultPopupHandler), typeof(ContinuePopupHandler), typeof(PausePopupHandler),
        typeof(QuitPopupHandler), typeof(HavingFunPopupHandler), typeof(RateUsPopupHandler), typeof(GiveUsFeedbackPopupHandler),
        typeof(RewardAdPopupHandler), typeof(WarningPopupHandler) };

    // Call after Engine.Reset(). Screen 720x1280, view 11.25 x 20 world units (64 px per unit), origin at the centre.
    public static PlaySceneHandler Build()
    {
        DataContainer<Data.Root>.SetPostfix(PlayerPrefs.GetString("DATA_SET", "A"));
        DataContainer<Data.Root>.Reload();
        Screen.SetResolution(720, 1280, false);

        var camGO = Obj("Main Camera", null, 0, 0, -20);
        var cam = camGO.AddComponent<Camera>();
        cam.orthographic = true;
        cam.orthographicSize = 10;
        var tk2dCam = camGO.AddComponent<tk2dCamera>();
        Scene.SceneCamera = cam;

        RegisterPrefabs(cam);
        foreach (var t in Popups) Scene.RegisterPopup(t.Name.Replace("Handler", ""), () => Popup(t, cam));

        // The scene, inactive until wired.
        var root = Obj("PlayScene", null, active: false);
        var psh = root.AddComponent<PlaySceneHandler>();
        var bg = Leaf<tk2dSprite>("background", root.transform, 0, 0, 10);
        bg.gameObject.AddComponent<tk2dStretch>().cam = tk2dCam;
        var hexa = Obj("Hexa", root.transform).AddComponent<Hexa>();
        var topUI = Obj("topUI", root.transform, 0, 10 - 100 / 64f, -1).AddComponent<tk2dCameraAnchor>();
        var bottomUI = Obj("bottomUI", root.transform, 0, -10, -3);
        var bottomArea = Obj("bottomArea", bottomUI.transform, 0, 2.3f);
        var tutorial = Obj("TutorialManager", root.transform, 0, 0, -6).AddComponent<TutorialManager>();

        // Board: 8x8 tiles TILE_GAP apart from (0,0) in boardContainer (AlignBoard centres x); rows centred on y = +1.
        var board = Obj("Board", root.transform, 0, 1 - HexaConst.TILE_GAP * 3.5f).AddComponent<Board>();
        var boardContainer = Obj("boardContainer", board.transform).transform;

        // Tray: seats at local x -2, 1.4, 4.8 in blockContainer (x -1.4) -> world x -3.4, 0, 3.4 at y -7.
        var blockManager = Obj("BlockManager", bottomArea.transform, 0, 0.7f).AddComponent<BlockManager>();
        var blockContainer = Obj("blockContainer", blockManager.transform, -1.4f).transform;
        Set(blockManager, ("cam", cam), ("blockContainer", blockContainer));

        // Rotate gauge and button, bottom right (world 4.6, -9.2).
        var rotate = Obj("RotateHandler", bottomUI.transform, 4.6f, 0.8f).AddComponent<RotateHandler>();
        var rotateButton = Button("Rotate", rotate.transform, rotate.gameObject, "OnToggleRotate", 0, 0, -0.5f, 1.3f, 1.3f);
        Set(rotate, ("blockManager", blockManager), ("tutorialManager", tutorial), ("rotateButtonActive", rotateButton));
        Fill(rotate, cam);
        Set(board, ("cam", cam), ("boardContainer", boardContainer), ("rotateRoot", rotate.transform), ("tutorialManager", tutorial));

        var effects = Obj("scoreEffectContainer", root.transform, 0, 0, -5).transform;
        hexa.board = board; hexa.tutorialManager = tutorial; hexa.rotateHandler = rotate; hexa.blockManager = blockManager;
        Set(hexa, ("cam", cam), ("scoreEffectContainer", effects), ("topUI", topUI), ("bottomUI", bottomUI), ("bottomArea", bottomArea.transform),
            ("newBestImage", Leaf<tk2dSprite>("newBestImage", topUI.transform, 3, 1)));
        Fill(hexa, cam);
        Off(hexa.gameObject, "trophyShine");
        Off(topUI.gameObject, "newBestImage");
        Fill(tutorial, cam);

        // Top UI: score labels and the scene's buttons; the play-info panel (cheats only) starts hidden.
        foreach (var (n, x) in new[] { ("Pause", -4.8f), ("Restart", -3.5f), ("PlayInfo", 3.5f), ("DataSet", 4.8f) })
            Button(n, topUI.transform, root, "OnClick" + n, x, 0, -0.5f);
        var playInfo = Obj("playInfo", topUI.transform, 0, -1.6f, active: false);
        Set(psh, ("cam", cam), ("curtain", Obj("curtain", root.transform, active: false)), ("hexa", hexa), ("playInfo", playInfo),
            ("currentScoreLabel", Score("currentScoreLabel", topUI.transform, 0, -0.3f)),
            ("bestScoreLabel", Score("bestScoreLabel", topUI.transform, 0, 0.8f)),
            ("dataSetLabel", Leaf<TextMesh>("dataSetLabel", topUI.transform, 4.8f, -0.9f)));
        Fill(psh, cam, 1, playInfo.transform);

        root.SetActive(true);
        HexaAlarm.RegisterAlarm();
        Scene.EnterScene(psh);
        return psh;
    }

    static void RegisterPrefabs(Camera cam)
    {
        float s = HexaConst.TILE_GAP / HexaConst.TILE_SCALE;   // one tile, in the tile's local units
        BMPool.Register("boardTile", () => Prefab<BoardTile>("boardTile", cam, s, go =>
        {
            go.AddComponent<MeshRenderer>().size = new Vector3(s, s, 0);   // the cell frame (what AlignBoard measures)
            go.AddComponent<BoxCollider>().size = new Vector3(s, s, 0.2f);
            go.AddComponent<tk2dUIItem>();
        }, "shadow hint gray glowParticle"));
        Vector3 g = HexaConst.BLOCK_GEN_SIZE;
        // BlockManager keeps an abandoned block as an empty seat's placeholder, so the pool holds enough idle blocks
        // never to hand that placeholder straight back to the next seat.
        const int blockPoolSize = 8;
        BMPool.Register("block", () => Prefab<Block>("block", cam, s, go =>
            go.AddComponent<BoxCollider>().size = new Vector3(3.2f / g.x, 3f / g.y, 0.2f), "indicator indicatorAppear"), blockPoolSize);
        BMPool.Register("blockTile", () => Prefab<BlockTile>("blockTile", cam, s, null, "dropShadow blockShine"));
        BMPool.Register("star", () => Prefab<tk2dSprite>("star", cam));
        BMPool.Register("scoreEffectLine", () => Prefab<ScoreEffectLine>("scoreEffectLine", cam));
        BMPool.Register("wordEffect", () => Prefab<WordEffect>("wordEffect", cam));
        BMPool.Register("NewBestScore", () => Prefab<NewBestScore>("NewBestScore", cam));
        foreach (var c in HexaConst.COLOR.Distinct())
            foreach (var n in new[] { "crash_" + c + "01", "crash_" + c + "_continue" })
                BMPool.Register(n, () => Prefab<BlockCrash>(n, cam, 1, go => Leaf<ParticleSystem>("big", go.transform)));
    }

    // A pooled prefab: built inactive, its leaf fields filled, the named children switched off.
    static GameObject Prefab<T>(string name, Camera cam, float size = 1, Action<GameObject> extra = null, string off = "") where T : Component
    {
        var go = Obj(name, null, active: false);
        var c = go.AddComponent<T>();
        extra?.Invoke(go);
        Fill(c, cam, size);
        Off(go, off);
        return go;
    }

    // A popup root at z -10 with its handler, a curtain collider over the whole view, and one button (z -10.5) per
    // OnClick*/OnToggle* method of the handler, named after the method without the prefix.
    static GameObject Popup(Type handler, Camera cam)
    {
        var root = Obj(handler.Name.Replace("Handler", ""), null, 0, 0, -10, false);
        var h = (MonoBehaviour)root.AddComponent(handler);
        var curtain = Obj("curtain", root.transform);
        curtain.AddComponent<BoxCollider>().size = new Vector3(12, 21, 0.1f);
        Set(h, ("curtain", curtain));
        var buttons = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
        int i = 0;
        foreach (var m in handler.GetMethods(F | BindingFlags.DeclaredOnly).Where(m => m.Name.StartsWith("OnClick") || m.Name.StartsWith("OnToggle")))
        {
            string n = m.Name.Substring(m.Name.StartsWith("OnClick") ? 7 : 8);
            buttons[n] = Button(n, root.transform, root, m.Name, -3.6f + i % 3 * 3.6f, 3 - i / 3 * 2f, -0.5f, 3.2f, 1.6f);
            i++;
        }
        Fill(h, cam, 1, null, buttons);
        Off(root, "bg");
        return root;
    }

    // Fills every null GameObject/Component field (not the game's own classes) with a new child named after the field
    // carrying that component (or the button of that name, field name without "Button"/"Toggle"); Camera -> cam.
    static void Fill(Component c, Camera cam, float size = 1, Transform under = null, Dictionary<string, GameObject> buttons = null)
    {
        for (var t = c.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
            foreach (var f in t.GetFields(F | BindingFlags.DeclaredOnly))
            {
                Type ft = f.FieldType;
                if (f.GetValue(c) as UnityEngine.Object != null) continue;
                if (ft != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(ft) || ft.Assembly == typeof(Hexa).Assembly)) continue;
                object v = cam;
                if (ft != typeof(Camera))
                {
                    string key = f.Name.Replace("Button", "").Replace("Toggle", "");
                    var go = buttons != null && buttons.TryGetValue(key, out var b) ? b : Obj(f.Name, under ?? c.transform);
                    v = ft == typeof(GameObject) ? go : go.GetComponent(ft) ?? go.AddComponent(ft == typeof(Renderer) ? typeof(MeshRenderer) : ft);
                    var r = go.GetComponent<Renderer>();
                    if (r != null) r.size = new Vector3(size, size, 0);
                    if (f.Name == "progress") go.AddComponent<AngleAnimation>();
                    if (f.Name.EndsWith("ScoreLabel") && v is tk2dTextMesh tm) go.AddComponent<CountAnimation>().text = tm;
                }
                f.SetValue(c, v);
            }
    }

    static GameObject Obj(string name, Transform parent, float x = 0, float y = 0, float z = 0, bool active = true)
    {
        var go = new GameObject(name);
        if (!active) go.SetActive(false);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    static T Leaf<T>(string name, Transform parent, float x = 0, float y = 0, float z = 0) where T : Component
        => Obj(name, parent, x, y, z).AddComponent<T>();

    static tk2dTextMesh Score(string name, Transform parent, float x, float y)
    {
        var label = Leaf<tk2dTextMesh>(name, parent, x, y);
        label.gameObject.AddComponent<CountAnimation>().text = label;
        return label;
    }

    // A touchable button: BoxCollider + tk2dUIItem (+ tk2dUIToggleButton for OnToggle* methods) sending method to target.
    static GameObject Button(string name, Transform parent, GameObject target, string method, float x, float y, float z = 0, float w = 1.2f, float h = 1.2f)
    {
        var go = Obj(name, parent, x, y, z);
        go.AddComponent<BoxCollider>().size = new Vector3(w, h, 0.2f);
        go.AddComponent<tk2dSprite>().GetComponent<Renderer>().size = new Vector3(w, h, 0);
        var item = go.AddComponent<tk2dUIItem>();
        if (method.StartsWith("OnToggle"))
        {
            var toggle = go.AddComponent<tk2dUIToggleButton>();
            toggle.IsOn = true;   // as the prefabs hold them: settings start on
            toggle.SendMessageTarget = target;
            toggle.SendMessageOnToggleMethodName = method;
        }
        else { item.sendMessageTarget = target; item.SendMessageOnClickMethodName = method; }
        return go;
    }

    static void Set(object o, params (string field, object value)[] fields)
    {
        foreach (var (n, v) in fields)
            for (var t = o.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(n, F | BindingFlags.DeclaredOnly);
                if (f != null) { f.SetValue(o, v); break; }
                if (t.BaseType == null) throw new MissingFieldException(o.GetType().Name, n);
            }
    }

    static void Off(GameObject go, string names)
    {
        foreach (var n in names.Split(' ', StringSplitOptions.RemoveEmptyEntries)) go.transform.Find(n)?.gameObject.SetActive(false);
    }
}
