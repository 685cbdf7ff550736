// Stand-in for HOTween's static entry point (Holoville.HOTween is not available here): starts, completes and kills tweens.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Holoville.HOTween
{
    public enum EaseType
    {
        Linear,
        EaseOutQuad = 5,
        EaseOutCubic = 8,
        EaseOutQuart = 11,
        EaseOutBack = 17, EaseInOutBack,
        EaseOutElastic = 20,
    }

    public enum LoopType { Restart, Yoyo }

    public enum PathType { Curved = 1 }

    public static class HOTween
    {
        internal static readonly List<ABSTweenComponent> running = new List<ABSTweenComponent>();
        static HOTweenDriver driver;

        static HOTween()
        {
            // Engine.Resetting is this program's own hook and has no counterpart in HOTween. On a
            // reset, each running tween is marked killed, the list is emptied and the driver
            // reference is dropped, so the next registered tween creates a new "HOTween" object.
            Engine.Resetting += () =>
            {
                foreach (var c in running) c.killed = true;
                running.Clear();
                driver = null;
            };
        }

        public static Tweener To(object target, float seconds, TweenParms parms)
        {
            var t = new Tweener(target, seconds, parms ?? new TweenParms());
            t.Play();
            return t;
        }

        internal static void Register(ABSTweenComponent c)
        {
            if (!running.Contains(c)) running.Add(c);
            if (driver == null)
            {
                var go = new GameObject("HOTween");
                driver = go.AddComponent<HOTweenDriver>();
            }
        }

        internal static void Update(float dt)
        {
            var snapshot = running.ToArray();
            foreach (var c in snapshot)
            {
                if (c.killed || c.isComplete || c.owner != null) continue;
                try { c.Advance(dt); }
                catch (Exception ex)
                {
                    c.killed = true;
                    Engine.Error(ex);
                }
            }
            running.RemoveAll(c => c.killed || c.isComplete || c.owner != null);
        }

        // Every running tween/sequence (and tween inside one) that matches, outermost first.
        static List<ABSTweenComponent> Find(Func<ABSTweenComponent, bool> match)
        {
            var found = new List<ABSTweenComponent>();
            foreach (var c in running.ToArray()) Collect(c, match, found);
            return found;
        }

        static void Collect(ABSTweenComponent c, Func<ABSTweenComponent, bool> match, List<ABSTweenComponent> found)
        {
            if (c.killed || c.isComplete) return;
            if (match(c)) { found.Add(c); return; }
            if (c is Sequence s)
                foreach (var e in s.items)
                    if (e.comp != null) Collect(e.comp, match, found);
        }

        // A match inside a sequence completes the whole (outermost) sequence.
        static int DoComplete(Func<ABSTweenComponent, bool> match)
        {
            var roots = new List<ABSTweenComponent>();
            foreach (var c in Find(match))
            {
                var r = c;
                while (r.owner != null) r = r.owner;
                if (!roots.Contains(r)) roots.Add(r);
            }
            int n = 0;
            foreach (var r in roots)
                if (!r.isComplete && !r.killed && r.loops >= 0) { r.Complete(); n++; }
            return n;
        }

        static int DoKill(Func<ABSTweenComponent, bool> match)
        {
            var found = Find(match);
            foreach (var c in found) c.Kill();
            return found.Count;
        }

        public static int Complete(int intId) => DoComplete(c => c.hasIntId && c.intId == intId);
        public static int Complete(string id) => DoComplete(c => id != null && c.id == id);
        public static int Complete(object target) => DoComplete(c => target != null && c.Target == target);
        public static int Kill(string id) => DoKill(c => id != null && c.id == id);
        public static int Kill(object target) => DoKill(c => target != null && c.Target == target);
    }

    // The hidden "HOTween" object's behaviour: advances every running tween each frame.
    public class HOTweenDriver : MonoBehaviour
    {
        void Update() => HOTween.Update(Time.deltaTime);
    }
}

namespace Holoville.HOTween.Core
{
    public static class TweenDelegate
    {
        public delegate void TweenCallback();
    }
}
