// Stand-in for Unity's built-in components (Camera, Physics/colliders, renderers, materials, meshes, textures, particles); UnityEngine is not available here.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal static class Box
    {
        // World AABB of a local box (center, size) through the transform hierarchy.
        internal static Bounds World(Transform t, Vector3 c, Vector3 s)
        {
            var h = s * 0.5f;
            var b = new Bounds(t.TransformPoint(c - h), Vector3.zero);
            for (int i = 1; i < 8; i++)
                b.Encapsulate(t.TransformPoint(c + new Vector3((i & 1) != 0 ? h.x : -h.x, (i & 2) != 0 ? h.y : -h.y, (i & 4) != 0 ? h.z : -h.z)));
            return b;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }
    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero, size = Vector3.one;
        public Bounds bounds => Box.World(transform, center, size);
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
    }

    public static class Physics
    {
        // Orthographic pick: every enabled BoxCollider on an active object whose world bounds contain the ray's x,y, nearest (smallest z) first.
        public static RaycastHit[] RaycastAll(Ray ray)
        {
            // Only BoxColliders are tested and the ray's direction is ignored, unlike Unity, which
            // tests every collider along the ray and returns hits in no set order.
            var hits = new List<RaycastHit>();
            foreach (var g in Engine.objects)
            {
                if (!g.activeInHierarchy) continue;
                foreach (var c in g.components)
                {
                    if (!(c is BoxCollider bc) || !bc.enabled) continue;
                    var b = bc.bounds;
                    float x = ray.origin.x, y = ray.origin.y;
                    if (x < b.min.x || x > b.max.x || y < b.min.y || y > b.max.y) continue;
                    hits.Add(new RaycastHit { collider = bc, point = new Vector3(x, y, b.min.z) });
                }
            }
            return hits.OrderBy(h => h.point.z).ToArray();
        }
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            var all = RaycastAll(ray);
            hit = all.FirstOrDefault();
            return all.Length > 0;
        }
    }

    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f, nearClipPlane = 0.3f;

        public static Camera main
        {
            get
            {
                // Returns the first enabled camera on any active object, whatever its tag, unlike
                // Unity, which needs the MainCamera tag.
                foreach (var g in Engine.objects)
                    if (g.activeInHierarchy)
                        foreach (var c in g.components) if (c is Camera cam && cam.enabled) return cam;
                return null;
            }
        }
        public float aspect => (float)Screen.width / Screen.height;

        // Screen pixels (origin bottom-left, z = distance from the camera) <-> world, orthographic, camera not rotated.
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            // The orthographic field is never read: a perspective camera is mapped as orthographic
            // too.
            var p = transform.position; float hh = orthographicSize, hw = hh * aspect;
            return new Vector3(p.x + (s.x / Screen.width * 2f - 1f) * hw, p.y + (s.y / Screen.height * 2f - 1f) * hh, p.z + s.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            var p = transform.position; float hh = orthographicSize, hw = hh * aspect;
            return new Vector3(((w.x - p.x) / hw + 1f) * 0.5f * Screen.width, ((w.y - p.y) / hh + 1f) * 0.5f * Screen.height, w.z - p.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v) => ScreenToWorldPoint(new Vector3(v.x * Screen.width, v.y * Screen.height, v.z));
        public Ray ScreenPointToRay(Vector3 s) => new Ray(ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane)));
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Material() { name = "Default-Material"; props["_Color"] = Color.white; }
        T Get<T>(string n, T d) => props.TryGetValue(n, out var v) && v is T t ? t : d;
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public bool HasProperty(string n) => n == "_Color" || n == "_MainTex" || props.ContainsKey(n);
        public float GetFloat(string n) => Get(n, 0f);
        public void SetFloat(string n, float v) => props[n] = v;
        public Color GetColor(string n) => Get(n, Color.white);
        public void SetColor(string n, Color c) => props[n] = c;
        public Vector2 GetTextureOffset(string n) => Get(n + "_Offset", Vector2.zero);
        public void SetTextureOffset(string n, Vector2 o) => props[n + "_Offset"] = o;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Vector3 size = new Vector3(1, 1, 0), center = Vector3.zero;   // local box the bounds are made from
        Material shared = new Material();
        public Material sharedMaterial => shared;
        /// <summary>
        /// Gives the shared material itself, so a change through material also changes
        /// sharedMaterial; Unity's material gives the renderer its own copy.
        /// </summary>
        public Material material => shared;
        public Bounds bounds => Box.World(transform, center, size);
    }
    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Bounds bounds;
        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = default; return; }
            bounds = new Bounds(vertices[0], Vector3.zero);
            foreach (var v in vertices) bounds.Encapsulate(v);
        }
    }
    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public class ParticleSystem : Component
    {
        /// <summary>
        /// Empty: unlike Unity, nothing is emitted or stopped.
        /// </summary>
        public void Play() { }
        public void Stop() { }
    }

    public class Animator : Behaviour { }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }
    public class Texture2D : Texture
    {
        Color[] pixels;
        public Texture2D(int width, int height)
        {
            this.width = width; this.height = height;
            pixels = new Color[width * height];
        }
        public Color[] GetPixels() => (Color[])pixels.Clone();
        public void SetPixels(Color[] colors) => Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length));
        /// <summary>
        /// Empty: unlike Unity, nothing is uploaded to the GPU.
        /// </summary>
        public void Apply() { }
    }
}
