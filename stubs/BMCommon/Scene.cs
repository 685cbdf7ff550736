// Stand-in for the maker's framework scene manager (Scene, IPopupWnd, IGameScene): popups by name, input lock, back key.
using System;
using System.Collections.Generic;
using UnityEngine;

public interface IPopupWnd
{
    void DoDataExchange();
    void OnEnterPopup(object param);
    void OnLeavePopup();
}

public interface IGameScene
{
    void DoDataExchange();
    void OnEnterScene(object param);
    void OnLeaveScene();
}

public static class Scene
{
    class Open { public string name; public GameObject go; public Action<object> callback; }

    static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
    static readonly Dictionary<string, GameObject> built = new Dictionary<string, GameObject>();
    static readonly Dictionary<string, float> baseZ = new Dictionary<string, float>();
    static readonly List<Open> stack = new List<Open>();
    static IGameScene current;
    static Camera sceneCamera;
    static GameObject driver, lockGO;
    static bool locked;

    static Scene()
    {
        Engine.Resetting += () =>
        {
            prefabs.Clear(); built.Clear(); baseZ.Clear(); stack.Clear();
            current = null; sceneCamera = null; driver = null; lockGO = null; locked = false;
        };
    }

    public static Camera SceneCamera
    {
        get { return sceneCamera != null ? sceneCamera : Camera.main; }
        set { sceneCamera = value; }
    }

    public static bool IsLocked { get { return locked; } }

    // Not in the original (it loaded popup prefabs itself): the start registers a factory per popup name.
    public static void RegisterPopup(string name, Func<GameObject> prefab)
    {
        prefabs[name] = prefab;
        EnsureDriver();
    }

    public static void EnterScene(IGameScene scene)
    {
        EnsureDriver();
        IGameScene prev = current;
        current = scene;
        if (prev != null) prev.OnLeaveScene();
        scene.DoDataExchange();
        scene.OnEnterScene(null);
    }

    public static void ShowPopup(string name) { ShowPopup(name, null, null); }

    // Builds the popup on first use, moves it 1 unit nearer the camera per popup already open, activates it,
    // pushes it and calls OnEnterPopup(param).
    public static void ShowPopup(string name, object param, Action<object> callback)
    {
        EnsureDriver();
        GameObject go;
        if (!built.TryGetValue(name, out go) || go == null)
        {
            Func<GameObject> f;
            if (!prefabs.TryGetValue(name, out f))
                throw new InvalidOperationException("Scene: no popup registered under the name '" + name + "'");
            go = f();
            if (go == null) throw new InvalidOperationException("Scene: the popup '" + name + "' built nothing");
            built[name] = go;
            baseZ[name] = go.transform.position.z;
        }
        stack.RemoveAll(o => o.name == name);
        Vector3 p = go.transform.position;
        go.transform.position = new Vector3(p.x, p.y, baseZ[name] - stack.Count);
        go.SetActive(true);
        stack.Add(new Open { name = name, go = go, callback = callback });
        IPopupWnd wnd = Wnd(go);
        if (wnd != null) { wnd.DoDataExchange(); wnd.OnEnterPopup(param); }
    }

    public static void ClosePopup(string name) { ClosePopup(name, null); }

    // If open: OnLeavePopup, hide, pop, then the callback with the result (which may show another popup).
    public static void ClosePopup(string name, object result)
    {
        Open o = stack.Find(e => e.name == name);
        if (o == null) return;
        IPopupWnd wnd = Wnd(o.go);
        if (wnd != null) wnd.OnLeavePopup();
        o.go.SetActive(false);
        stack.Remove(o);
        if (o.callback != null) o.callback(result);
    }

    public static bool IsPopupOpen() { return stack.Count > 0; }

    static IPopupWnd Wnd(GameObject go)
    {
        foreach (var c in go.GetComponents<MonoBehaviour>()) if (c is IPopupWnd w) return w;
        return null;
    }

    public static void Lock() { SetLock(true); }
    public static void Lock(string text) { Console.WriteLine("[scene] lock: " + text); SetLock(true); }
    public static void Unlock() { SetLock(false); }

    // A BoxCollider covering the whole view around the camera, deep enough to be nearest of all colliders.
    static void SetLock(bool on)
    {
        locked = on;
        if (on && lockGO == null)
        {
            lockGO = new GameObject("BMSceneLock");
            lockGO.AddComponent<BoxCollider>();
        }
        if (lockGO == null) return;
        if (on)
        {
            Camera cam = SceneCamera;
            var col = lockGO.GetComponent<BoxCollider>();
            if (cam != null)
            {
                lockGO.transform.position = cam.transform.position;
                float h = cam.orthographicSize * 2f;
                col.size = new Vector3(h * Math.Max(cam.aspect, 1f) * 4f, h * 4f, 2000f);
            }
            else col.size = new Vector3(100000f, 100000f, 2000f);
        }
        lockGO.SetActive(on);
    }

    static void EnsureDriver()
    {
        if (driver == null) { driver = new GameObject("BMScene"); driver.AddComponent<SceneDriver>(); }
    }

    internal static void Escape()
    {
        if (stack.Count > 0) { stack[stack.Count - 1].go.SendMessage("OnEscape"); return; }
        var c = current as Component;
        if (c != null) c.gameObject.SendMessage("OnEscape");
    }

    public static Bounds GetBound(GameObject go) { return GetRenderBound(go); }

    // Union of the bounds of the active renderers in the object and its children; the object's position when none.
    public static Bounds GetRenderBound(GameObject go)
    {
        bool any = false;
        Bounds b = new Bounds(go.transform.position, Vector3.zero);
        foreach (var r in go.GetComponentsInChildren<Renderer>())
        {
            if (!r.enabled || !r.gameObject.activeInHierarchy) continue;
            if (!any) { b = r.bounds; any = true; } else b.Encapsulate(r.bounds);
        }
        return b;
    }
}

// Hidden driver of Scene: the back key.
public class SceneDriver : MonoBehaviour
{
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape)) Scene.Escape();
    }
}
