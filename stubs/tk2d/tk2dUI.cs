// Stand-in for 2D Toolkit's UI (items, toggle buttons, the manager that turns taps into messages); 2D Toolkit is not available here.
using System;
using System.Collections.Generic;
using UnityEngine;

// A touchable item: needs a BoxCollider on its object. A tap sends SendMessageOnClickMethodName to sendMessageTarget.
public class tk2dUIItem : MonoBehaviour
{
    public GameObject sendMessageTarget;
    public string SendMessageOnClickMethodName;

    void Awake() { tk2dUIManager.Register(this); }
}

// Lives on the same object as a tk2dUIItem; a tap flips IsOn and sends SendMessageOnToggleMethodName(this).
public class tk2dUIToggleButton : MonoBehaviour
{
    public GameObject SendMessageTarget;
    public string SendMessageOnToggleMethodName;
    public bool IsOn { get; set; }
}

public class tk2dUIManager : MonoBehaviour
{
    static tk2dUIManager instance;
    static readonly List<tk2dUIItem> items = new List<tk2dUIItem>();
    tk2dUIItem pressed;

    static tk2dUIManager()
    {
        Engine.Resetting += () => { instance = null; items.Clear(); };
    }

    public static tk2dUIManager Instance
    {
        get
        {
            if (instance == null) instance = new GameObject("tk2dUIManager").AddComponent<tk2dUIManager>();
            return instance;
        }
    }

    internal static void Register(tk2dUIItem item)
    {
        if (!items.Contains(item)) items.Add(item);
        var _ = Instance;
    }

    // The tk2dUIItem nearest the camera (smallest z of its enabled collider's bounds) under the screen point, or null.
    public tk2dUIItem RaycastForUIItem(Vector2 screenPos)
    {
        Camera cam = Camera.main;
        if (cam == null) return null;
        Vector3 o = cam.ScreenPointToRay(new Vector3(screenPos.x, screenPos.y, 0f)).origin;
        tk2dUIItem best = null;
        float bestZ = float.MaxValue;
        items.RemoveAll(i => i == null);
        foreach (var item in items)
        {
            if (!item.enabled || !item.gameObject.activeInHierarchy) continue;
            var col = item.GetComponent<BoxCollider>();
            if (col == null || !col.enabled) continue;
            Bounds b = col.bounds;
            if (o.x < b.min.x || o.x > b.max.x || o.y < b.min.y || o.y > b.max.y) continue;
            if (b.min.z < bestZ) { bestZ = b.min.z; best = item; }
        }
        return best;
    }

    public tk2dUIItem RaycastForUIItem(Vector3 screenPos) { return RaycastForUIItem(new Vector2(screenPos.x, screenPos.y)); }

    // The item on the nearest collider under the pointer (anything in front, e.g. Scene's lock, hides it).
    static tk2dUIItem ItemUnderPointer()
    {
        Camera cam = Camera.main;
        if (cam == null) return null;
        RaycastHit hit;
        if (!Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit) || hit.collider == null) return null;
        var item = hit.collider.GetComponent<tk2dUIItem>();
        return item != null && item.enabled ? item : null;
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0)) pressed = ItemUnderPointer();
        if (!Input.GetMouseButtonUp(0)) return;
        tk2dUIItem released = ItemUnderPointer(), item = pressed;
        pressed = null;
        if (item == null || released != item) return;
        var toggle = item.GetComponent<tk2dUIToggleButton>();
        if (toggle != null)
        {
            toggle.IsOn = !toggle.IsOn;
            Send(toggle.SendMessageTarget ?? item.sendMessageTarget, toggle.SendMessageOnToggleMethodName, toggle);
        }
        else Send(item.sendMessageTarget, item.SendMessageOnClickMethodName, null);
    }

    static void Send(GameObject target, string method, object arg)
    {
        if (target == null || string.IsNullOrEmpty(method)) return;
        if (arg == null) target.SendMessage(method); else target.SendMessage(method, arg);
    }
}
