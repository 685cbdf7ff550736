// Stand-in for the maker's framework object pool (BMPool, BMRecycler); the original is not available here.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum RECYCLE_STATE { IDLE, OCCUPIED }

public class BMRecycler : MonoBehaviour
{
    public RECYCLE_STATE State = RECYCLE_STATE.IDLE;
}

public static class BMPool
{
    static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
    static readonly Dictionary<string, Queue<GameObject>> idle = new Dictionary<string, Queue<GameObject>>();
    static readonly Dictionary<GameObject, string> pooled = new Dictionary<GameObject, string>();
    static readonly HashSet<GameObject> idleSet = new HashSet<GameObject>();

    static BMPool()
    {
        Engine.Resetting += () => { prefabs.Clear(); idle.Clear(); pooled.Clear(); idleSet.Clear(); };
    }

    // Not in the original (it used prefabs from the editor): the start registers a factory per prefab name.
    public static void Register(string name, Func<GameObject> prefab, int preload = 0)
    {
        prefabs[name] = prefab;
        if (!idle.ContainsKey(name)) idle[name] = new Queue<GameObject>();
        for (int i = 0; i < preload; i++)
        {
            GameObject go = Build(name);
            go.SetActive(false);
            MarkIdle(go, name);
        }
    }

    static GameObject Build(string name)
    {
        Func<GameObject> f;
        if (!prefabs.TryGetValue(name, out f))
            throw new InvalidOperationException("BMPool: no prefab registered under the name '" + name + "'");
        GameObject go = f();
        if (go == null) throw new InvalidOperationException("BMPool: the prefab '" + name + "' built nothing");
        if (string.IsNullOrEmpty(go.name) || go.name == "New Game Object" || go.name == "GameObject") go.name = name;
        pooled[go] = name;
        return go;
    }

    static void MarkIdle(GameObject go, string name)
    {
        var r = go.GetComponent<BMRecycler>();
        if (r != null) r.State = RECYCLE_STATE.IDLE;
        idleSet.Add(go);
        idle[name].Enqueue(go);
    }

    public static T GetItem<T>(string name, Transform parent) where T : Component
    {
        GameObject go = GetItem(name, parent);
        T c = go.GetComponent<T>();
        if (c == null) throw new InvalidOperationException("BMPool: the item '" + name + "' has no " + typeof(T).Name);
        return c;
    }

    // The item of that name idle longest, else a new one; parented (local values kept), OCCUPIED, active.
    public static GameObject GetItem(string name, Transform parent)
    {
        GameObject go = null;
        Queue<GameObject> q;
        if (idle.TryGetValue(name, out q))
            while (q.Count > 0 && go == null)
            {
                go = q.Dequeue();
                idleSet.Remove(go);
                if (go == null) pooled.Remove(go);
            }
        if (go == null) go = Build(name);
        go.transform.SetParent(parent, false);
        var r = go.GetComponent<BMRecycler>();
        if (r != null) r.State = RECYCLE_STATE.OCCUPIED;
        go.SetActive(true);
        return go;
    }

    // Deactivates the item and takes it back; abandoning an idle item does nothing. A non-pooled object is only deactivated.
    public static void Abandon(GameObject go)
    {
        if (go == null || idleSet.Contains(go)) return;
        string name;
        if (!pooled.TryGetValue(go, out name))
        {
            var r = go.GetComponent<BMRecycler>();
            if (r != null) r.State = RECYCLE_STATE.IDLE;
            go.SetActive(false);
            return;
        }
        go.SetActive(false);
        MarkIdle(go, name);
    }
}
