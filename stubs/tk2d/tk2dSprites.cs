// Stand-in for 2D Toolkit's sprites and text meshes (2D Toolkit is not available here): no art, the sprite name and colour are kept.
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class tk2dBaseSprite : MonoBehaviour
{
    Color _color = Color.white;
    public string CurrentSpriteName { get; private set; }
    public Color color
    {
        get { return _color; }
        set { _color = value; var r = GetComponent<Renderer>(); if (r != null) r.material.color = value; }
    }
    public void SetSprite(string spriteName) { CurrentSpriteName = spriteName; }
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite { }

[RequireComponent(typeof(MeshRenderer))]
public class tk2dTextMesh : MonoBehaviour
{
    Color _color = Color.white;
    public string text { get; set; } = "";
    public Color color
    {
        get { return _color; }
        set { _color = value; var r = GetComponent<Renderer>(); if (r != null) r.material.color = value; }
    }
}
