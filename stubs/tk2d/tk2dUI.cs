// Stand-in for 2D Toolkit's UI (items, toggle buttons, the manager that turns taps into messages); 2D Toolkit is not available here.
using System;
using UnityEngine;

// A touchable item: needs a BoxCollider on its object. A tap sends SendMessageOnClickMethodName to sendMessageTarget.
public class tk2dUIItem : MonoBehaviour
{
    public GameObject sendMessageTarget;
    public string SendMessageOnClickMethodName;

    void Awake() { _ = tk2dUIManager.Instance; }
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
    tk2dUIItem pressed;

    static tk2dUIManager()
    {
        Engine.Resetting += () => { instance = null; };
    }

    public static tk2dUIManager Instance
    {
        get
        {
            if (instance == null) instance = new GameObject("tk2dUIManager").AddComponent<tk2dUIManager>();
            return instance;
        }
    }

    // The item on the nearest collider under the screen point (anything in front, e.g. Scene's lock, hides it), or null.
    public tk2dUIItem RaycastForUIItem(Vector2 screenPos)
    {
        Camera cam = Camera.main;
        if (cam == null) return null;
        RaycastHit hit;
        if (!Physics.Raycast(cam.ScreenPointToRay(new Vector3(screenPos.x, screenPos.y, 0f)), out hit) || hit.collider == null) return null;
        var item = hit.collider.GetComponent<tk2dUIItem>();
        return item != null && item.enabled ? item : null;
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0)) pressed = RaycastForUIItem(Input.mousePosition);
        if (!Input.GetMouseButtonUp(0)) return;
        tk2dUIItem released = RaycastForUIItem(Input.mousePosition), item = pressed;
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
