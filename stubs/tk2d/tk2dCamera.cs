// Stand-in for 2D Toolkit's camera and camera anchor (2D Toolkit is not available here).
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
    public Camera ScreenCamera
    {
        get { var c = GetComponent<Camera>(); return c != null ? c : Camera.main; }
    }

    // The camera's view in world units.
    public Rect ScreenExtents
    {
        get
        {
            Camera c = ScreenCamera;
            if (c == null) return new Rect(0, 0, Screen.width, Screen.height);
            float h = c.orthographicSize * 2f, w = h * c.aspect;
            Vector3 p = c.transform.position;
            return new Rect(p.x - w / 2f, p.y - h / 2f, w, h);
        }
    }
}

// Keeps the offset only; positioning against the screen edge is left to whoever builds the scene.
public class tk2dCameraAnchor : MonoBehaviour
{
    public Vector2 AnchorOffsetPixels { get; set; }
}
