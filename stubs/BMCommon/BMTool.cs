// Stand-in for the maker's framework tools (BMTool, Point, LineOffset); the original is not available here.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public struct Point
{
    public int x, y;
    public Point(int x, int y) { this.x = x; this.y = y; }
}

namespace BMCommon
{
    public enum LineOffset { Centered }

    public static class BMTool
    {
        // The generator's whole state: saving Seed and setting it back replays the same draws.
        public static int Seed { get; set; }

        // min inclusive, max exclusive (an LCG step on Seed, scaled by its high bits).
        public static int Rand(int min, int max)
        {
            Seed = (int)(((uint)Seed * 1103515245u + 12345u) & 0x7fffffffu);
            if (max <= min) return min;
            return min + (int)(((long)Seed * (max - min)) >> 31);
        }

        public static float ConvertPixelToWorldLength(Camera cam, float pixels)
        {
            return pixels * 2f * cam.orthographicSize / Screen.height;
        }

        public static void ConvertToNonTransparent(Texture2D tex)
        {
            Color[] px = tex.GetPixels();
            for (int i = 0; i < px.Length; i++) px[i].a = 1f;
            tex.SetPixels(px);
            tex.Apply();
        }

        // Outline of the union of cells (size blockScale, centred on x*blockScale, y*blockScale), moved out by border:
        // one quad of lineWidth per straight run of boundary, square corners.
        // round, uvScale and the LineOffsets (only Centered exists) are ignored.
        public static Mesh CreateBoundMeshFromBlocks(Point[] blocks, float blockScale, float border, float round, float lineWidth,
            float uvScale, LineOffset offset, LineOffset holeOffset)
        {
            var cells = new HashSet<(int, int)>();
            if (blocks != null) foreach (var p in blocks) cells.Add((p.x, p.y));
            var b = new Builder(lineWidth, border);
            // each run: walk along direction d on the side of normal n of the cells
            (int dx, int dy, int nx, int ny)[] sides = { (1, 0, 0, -1), (1, 0, 0, 1), (0, 1, -1, 0), (0, 1, 1, 0) };
            foreach (var s in sides)
                foreach (var c in cells)
                {
                    if (cells.Contains((c.Item1 + s.nx, c.Item2 + s.ny))) continue;
                    if (IsEdge(cells, c.Item1 - s.dx, c.Item2 - s.dy, s.nx, s.ny)) continue; // not a run start
                    int len = 1;
                    while (IsEdge(cells, c.Item1 + s.dx * len, c.Item2 + s.dy * len, s.nx, s.ny)) len++;
                    bool convexStart = !cells.Contains((c.Item1 - s.dx + s.nx, c.Item2 - s.dy + s.ny));
                    bool convexEnd = !cells.Contains((c.Item1 + s.dx * len + s.nx, c.Item2 + s.dy * len + s.ny));
                    // the edge line: cell centre + n*half, from -d*half to (len-1)*d + d*half
                    var a = new Vector2((c.Item1 - s.dx * 0.5f + s.nx * 0.5f) * blockScale, (c.Item2 - s.dy * 0.5f + s.ny * 0.5f) * blockScale);
                    var d = new Vector2(s.dx, s.dy);
                    b.Run(a, a + d * (len * blockScale), new Vector2(s.nx, s.ny), convexStart, convexEnd);
                }
            return b.ToMesh();
        }

        public static Mesh CreateBoundMeshFromRect(Rect rect, float lineWidth, float round, float uvScale, LineOffset offset)
        {
            var b = new Builder(lineWidth, 0f);
            Vector2 p0 = new Vector2(rect.xMin, rect.yMin), p1 = new Vector2(rect.xMax, rect.yMin),
                p2 = new Vector2(rect.xMax, rect.yMax), p3 = new Vector2(rect.xMin, rect.yMax);
            b.Run(p0, p1, new Vector2(0, -1), true, true);
            b.Run(p1, p2, new Vector2(1, 0), true, true);
            b.Run(p3, p2, new Vector2(0, 1), true, true);
            b.Run(p0, p3, new Vector2(-1, 0), true, true);
            return b.ToMesh();
        }

        static bool IsEdge(HashSet<(int, int)> cells, int x, int y, int nx, int ny)
        {
            return cells.Contains((x, y)) && !cells.Contains((x + nx, y + ny));
        }

        class Builder
        {
            readonly List<Vector3> v = new List<Vector3>();
            readonly float lineWidth, border;
            public Builder(float lineWidth, float border) { this.lineWidth = lineWidth; this.border = border; }

            public void Run(Vector2 from, Vector2 to, Vector2 n, bool convexFrom, bool convexTo)
            {
                float len = (float)Math.Sqrt((to.x - from.x) * (to.x - from.x) + (to.y - from.y) * (to.y - from.y));
                Vector2 d = len > 0f ? (to - from) * (1f / len) : Vector2.zero;
                from -= d * (convexFrom ? border + lineWidth / 2f : lineWidth / 2f - border);
                to += d * (convexTo ? border + lineWidth / 2f : lineWidth / 2f - border);
                Vector2 inner = n * (border - lineWidth / 2f), outer = n * (border + lineWidth / 2f);
                V(from + inner); V(from + outer); V(to + outer); V(to + inner);
            }

            void V(Vector2 p) { v.Add(new Vector3(p.x, p.y, 0f)); }

            public Mesh ToMesh()
            {
                var m = new Mesh();
                m.vertices = v.ToArray();
                m.RecalculateBounds();
                return m;
            }
        }
    }
}
