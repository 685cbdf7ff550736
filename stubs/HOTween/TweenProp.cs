// Stand-in for HOTween's property plugins and ease curves (Holoville.HOTween is not available here).
using System;
using System.Reflection;
using UnityEngine;
using Holoville.HOTween.Plugins;

namespace Holoville.HOTween
{
    // One animated member of the target: read by name through reflection, written each frame.
    internal class TweenProp
    {
        const BindingFlags BF = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        Func<object> get;
        Action<object> set;
        Type type;
        object start, end;
        Vector3[] path;

        internal static TweenProp Create(object target, string name, object end)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                var pi = t.GetProperty(name, BF);
                if (pi != null && pi.CanRead && pi.CanWrite && pi.GetIndexParameters().Length == 0)
                    return Make(pi.PropertyType, () => pi.GetValue(target), v => pi.SetValue(target, v), end, name);
                var fi = t.GetField(name, BF);
                if (fi != null)
                    return Make(fi.FieldType, () => fi.GetValue(target), v => fi.SetValue(target, v), end, name);
            }
            Console.WriteLine("[hotween] no property or field '" + name + "' on " + target.GetType().Name);
            return null;
        }

        static TweenProp Make(Type type, Func<object> get, Action<object> set, object end, string name)
        {
            var p = new TweenProp { type = type, get = get, set = set, end = end };
            if (end is PlugVector3Path ? type == typeof(Vector3)
                : type == typeof(Quaternion) ? end is Quaternion || end is Vector3
                : end != null && end.GetType() == type && (type == typeof(Vector3) || type == typeof(Vector2) || type == typeof(Color)))
                return p;
            if ((type == typeof(float) || type == typeof(int) || type == typeof(double)) && end is IConvertible)
            {
                p.end = Convert.ToDouble(end);
                return p;
            }
            // Only Vector3, Vector2, Color, Quaternion (from a Quaternion or a Vector3 end),
            // float, int, double and Vector3 paths are accepted here. Any other member type prints
            // this message and gives null, including Vector4, Rect and string, which HOTween
            // tweens through its own plugins.
            Console.WriteLine("[hotween] cannot tween '" + name + "' (" + type.Name + ") to " + (end == null ? "null" : end.GetType().Name));
            return null;
        }

        internal void ReadStart()
        {
            start = get();
            if (type == typeof(Quaternion) && end is Vector3) start = ((Quaternion)start).eulerAngles;
            else if (type == typeof(float) || type == typeof(int) || type == typeof(double)) start = Convert.ToDouble(start);
            if (end is PlugVector3Path pv)
            {
                path = new Vector3[pv.points.Length + 1];
                path[0] = (Vector3)start;
                Array.Copy(pv.points, 0, path, 1, pv.points.Length);
                if (pv.type == PathType.Curved) path = PlugVector3Path.Smooth(path);
            }
        }

        internal void Apply(float e)
        {
            object v;
            if (path != null) v = PlugVector3Path.Eval(path, e);
            else if (end is double d)
            {
                double x = e == 1f ? d : (double)start + (d - (double)start) * e;
                v = type == typeof(int) ? (object)(int)Math.Round(x) : type == typeof(float) ? (object)(float)x : x;
            }
            else if (end is Vector3 b)
            {
                Vector3 a = (Vector3)start;
                Vector3 r = e == 1f ? b : new Vector3(L(a.x, b.x, e), L(a.y, b.y, e), L(a.z, b.z, e));
                v = type == typeof(Quaternion) ? (object)Quaternion.Euler(r) : r;
            }
            else if (end is Vector2 b2)
            {
                Vector2 a = (Vector2)start;
                v = e == 1f ? b2 : new Vector2(L(a.x, b2.x, e), L(a.y, b2.y, e));
            }
            else if (end is Color c)
            {
                Color a = (Color)start;
                v = e == 1f ? c : new Color(L(a.r, c.r, e), L(a.g, c.g, e), L(a.b, c.b, e), L(a.a, c.a, e));
            }
            else v = e == 1f ? end : Slerp((Quaternion)start, (Quaternion)end, e);
            set(v);
        }

        static float L(float a, float b, float e) => a + (b - a) * e;

        // Spherical interpolation that also extrapolates (back/elastic eases overshoot past 1).
        static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            double dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
            float sign = 1f;
            if (dot < 0) { dot = -dot; sign = -1f; }
            double wa, wb;
            if (dot > 0.9995) { wa = 1 - t; wb = t; }
            else
            {
                double th = Math.Acos(Math.Min(1.0, dot)), s = Math.Sin(th);
                wa = Math.Sin((1 - t) * th) / s; wb = Math.Sin(t * th) / s;
            }
            wb *= sign;
            var q = new Quaternion((float)(wa * a.x + wb * b.x), (float)(wa * a.y + wb * b.y), (float)(wa * a.z + wb * b.z), (float)(wa * a.w + wb * b.w));
            float n = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return n > 0 ? new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n) : b;
        }
    }

    internal static class Easing
    {
        const float BackS = 1.70158f;

        // t in 0..1; p = amplitude (elastic) or overshoot (back), NaN for the default.
        internal static float Eval(EaseType ease, float t, float p)
        {
            switch (ease)
            {
                case EaseType.Linear: return t;
                case EaseType.EaseOutElastic: return OutElastic(t, p);
                case EaseType.EaseInOutBack:
                    float s = (float.IsNaN(p) ? BackS : p) * 1.525f;
                    return t < 0.5f ? In(2 * t, 5, s) / 2 : 1 - In(2 - 2 * t, 5, s) / 2;
            }
            int n = (int)ease - 1;
            int kind = n / 3, form = n % 3; // kind: sine, quad, cubic, quart, quint, back; form: in, out, inout
            float sp = float.IsNaN(p) ? BackS : p;
            switch (form)
            {
                case 0: return In(t, kind, sp);
                case 1: return 1 - In(1 - t, kind, sp);
                default: return t < 0.5f ? In(2 * t, kind, sp) / 2 : 1 - In(2 - 2 * t, kind, sp) / 2;
            }
        }

        static float In(float t, int kind, float s)
        {
            switch (kind)
            {
                case 0: return 1 - (float)Math.Cos(t * Math.PI / 2);
                case 1: return t * t;
                case 2: return t * t * t;
                case 3: return t * t * t * t;
                case 4: return t * t * t * t * t;
                case 5: return t * t * ((s + 1) * t - s); // back
                default: return t;
            }
        }

        // Decaying sine that settles on 1; amplitude a (>= 1), period 0.3 of the tween.
        static float OutElastic(float t, float a)
        {
            if (t <= 0) return 0;
            if (t >= 1) return 1;
            const double per = 0.3;
            if (float.IsNaN(a) || a < 1) a = 1;
            double s = per / (2 * Math.PI) * Math.Asin(1 / a);
            return (float)(a * Math.Pow(2, -10 * t) * Math.Sin((t - s) * (2 * Math.PI) / per) + 1);
        }
    }
}

namespace Holoville.HOTween.Plugins
{
    // Moves a Vector3 from its current value through the given points (Catmull-Rom when Curved).
    public class PlugVector3Path
    {
        internal readonly Vector3[] points;
        internal readonly PathType type;

        public PlugVector3Path(Vector3[] path, PathType type = PathType.Curved)
        {
            points = path ?? new Vector3[0];
            this.type = type;
        }

        const int Steps = 12;

        // Samples the Catmull-Rom spline through pts into a dense polyline.
        internal static Vector3[] Smooth(Vector3[] pts)
        {
            int n = pts.Length;
            if (n < 3) return pts;
            var r = new Vector3[(n - 1) * Steps + 1];
            for (int i = 0; i < n - 1; i++)
            {
                Vector3 p0 = i > 0 ? pts[i - 1] : pts[0] * 2 - pts[1];
                Vector3 p1 = pts[i], p2 = pts[i + 1];
                Vector3 p3 = i + 2 < n ? pts[i + 2] : pts[n - 1] * 2 - pts[n - 2];
                for (int k = 0; k < Steps; k++)
                {
                    float u = (float)k / Steps, u2 = u * u, u3 = u2 * u;
                    r[i * Steps + k] = (p1 * 2 + (p2 - p0) * u + (p0 * 2 - p1 * 5 + p2 * 4 - p3) * u2 + (p1 * 3 - p0 - p2 * 3 + p3) * u3) * 0.5f;
                }
            }
            r[r.Length - 1] = pts[n - 1];
            return r;
        }

        // Point at fraction e of the polyline's length (constant speed).
        internal static Vector3 Eval(Vector3[] pts, float e)
        {
            if (pts.Length == 1 || e >= 1) return pts[pts.Length - 1];
            if (e <= 0) return pts[0];
            float total = 0;
            for (int i = 1; i < pts.Length; i++) total += Dist(pts[i - 1], pts[i]);
            float goal = total * e;
            for (int i = 1; i < pts.Length; i++)
            {
                float seg = Dist(pts[i - 1], pts[i]);
                if (goal <= seg && seg > 0) return pts[i - 1] + (pts[i] - pts[i - 1]) * (goal / seg);
                goal -= seg;
            }
            return pts[pts.Length - 1];
        }

        static float Dist(Vector3 a, Vector3 b)
        {
            float x = a.x - b.x, y = a.y - b.y, z = a.z - b.z;
            return (float)Math.Sqrt(x * x + y * y + z * z);
        }
    }
}
