// Stand-in for Unity's player loop (frames, lifecycle, coroutines, Invoke, mouse routing) plus Time/Input/Screen/Application/Random/Debug/Handheld; UnityEngine is not available here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    // Non-Unity driver: the start and the tests run the game through this class.
    public static class Engine
    {
        /// <summary>
        /// Each frame advances the clock by this fixed step, unlike Unity, where deltaTime is the
        /// measured length of the last frame.
        /// </summary>
        public static readonly float DeltaTime = 1f / 30f;
        public static event Action Resetting;
        public static bool QuitRequested;
        public static bool ThrowOnError;   // rethrow exceptions from game messages instead of logging them

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static int frame;
        internal static double now;
        static GameObject mouseTarget;

        public static void Reset()
        {
            foreach (var g in objects.Where(o => o.transform.parent == null).ToArray()) g.SetActive(false);
            foreach (var g in objects.ToArray()) { foreach (var c in g.components) c.destroyed = true; g.destroyed = true; }
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear();
            frame = 0; now = 0; mouseTarget = null;
            Input.Clear();
            PlayerPrefs.Load();
            QuitRequested = false;
            Resetting?.Invoke();
        }

        public static void Frame()
        {
            frame++;
            now = frame * (double)DeltaTime;
            Input.BeginFrame();
            RouteMouse();
            var snap = behaviours.ToArray();
            foreach (var mb in snap)
                if (!mb.started && mb.awoken && mb.isActiveAndEnabled) { mb.started = true; Messages.Call(mb, "Start"); }
            foreach (var mb in snap) if (mb.started && mb.isActiveAndEnabled) Messages.Call(mb, "Update");
            RunInvokes();
            foreach (var c in coroutines.ToArray()) if (!c.done && c.Ready()) Step(c);
            Input.EndFrame();
        }

        public static void Run(float seconds)
        {
            int n = Math.Max(1, (int)Math.Ceiling(seconds / DeltaTime - 1e-4));
            for (int i = 0; i < n; i++) Frame();
        }

        public static void PointerDown(float x, float y) => Input.queue.Enqueue((1, x, y, KeyCode.None));
        public static void PointerMove(float x, float y) => Input.queue.Enqueue((2, x, y, KeyCode.None));
        public static void PointerUp(float x, float y) => Input.queue.Enqueue((3, x, y, KeyCode.None));
        public static void KeyDown(KeyCode key) => Input.queue.Enqueue((0, 0, 0, key));
        public static void ApplicationPause(bool paused)
        {
            foreach (var mb in behaviours.ToArray()) if (mb.gameObject.activeInHierarchy) Messages.Send(mb, "OnApplicationPause", paused);
        }

        public static void Error(Exception e)
        {
            if (ThrowOnError) ExceptionDispatchInfo.Capture(e).Throw();
            Console.Out.WriteLine("[exception] " + e);
        }

        static void RouteMouse()
        {
            if (Input.GetMouseButtonDown(0))
            {
                mouseTarget = null;
                var cam = Camera.main;
                if (cam != null && Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out var hit))
                {
                    mouseTarget = hit.collider.gameObject;
                    mouseTarget.SendMessage("OnMouseDown");
                }
            }
            else if (Input.GetMouseButton(0) && mouseTarget != null)
                mouseTarget.SendMessage("OnMouseDrag");
            if (Input.GetMouseButtonUp(0) && mouseTarget != null)
            {
                var t = mouseTarget; mouseTarget = null;
                t.SendMessage("OnMouseUp");
            }
        }

        // ---- Invoke ----
        internal sealed class Invocation { public MonoBehaviour owner; public double due; public Action act; }
        internal static void Schedule(MonoBehaviour owner, float delay, Action act)
            => invokes.Add(new Invocation { owner = owner, due = now + Math.Max(0, delay), act = act });
        static void RunInvokes()
        {
            foreach (var inv in invokes.Where(i => i.due <= now + 1e-6).OrderBy(i => i.due).ToArray())
            {
                if (!invokes.Contains(inv)) continue;
                invokes.Remove(inv);
                try { inv.act(); } catch (Exception e) { Error(e); }
            }
        }

        // ---- Coroutines ----
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, root = routine };
            if (routine == null) { c.done = true; return c; }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogWarning($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                c.done = true; return c;
            }
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }
        internal static void Stop(Predicate<Coroutine> which)
        {
            foreach (var c in coroutines.Where(x => which(x)).ToArray()) { c.done = true; coroutines.Remove(c); }
        }
        internal static void StopAll(GameObject go)
        {
            Stop(c => c.owner.gameObject == go);
            invokes.RemoveAll(i => i.owner != null && i.owner.gameObject == go);
        }
        internal static void StopAll(MonoBehaviour mb)
        {
            Stop(c => c.owner == mb);
            invokes.RemoveAll(i => i.owner == mb);
        }

        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { c.done = true; coroutines.Remove(c); Error(e); return; }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { c.done = true; coroutines.Remove(c); return; }
                    continue;
                }
                var y = top.Current;
                c.wait = y; c.frame = frame;
                if (y is CustomYieldInstruction cy) { if (cy.keepWaiting) return; }
                else if (y is IEnumerator e2) c.stack.Push(e2);
                else if (y is Coroutine o) { if (!o.done) return; }
                else if (y is WaitForSeconds w) { c.until = now + w.seconds; return; }
                else return;
            }
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> p; public WaitUntil(Func<bool> predicate) { p = predicate; }
        public override bool keepWaiting => !p();
    }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal object wait;
        internal double until;
        internal int frame;
        internal bool Ready() => wait switch
        {
            CustomYieldInstruction cy => !cy.keepWaiting,
            Coroutine o => o.done,
            WaitForSeconds _ => Engine.now >= until - 1e-6,
            _ => Engine.frame > frame,
        };
    }

    public static class Time
    {
        public static float deltaTime => Engine.DeltaTime;
        public static float time => (float)Engine.now;
    }

    public enum KeyCode
    {
        None = 0, Escape = 27,
    }

    public static class Input
    {
        internal static readonly Queue<(int kind, float x, float y, KeyCode key)> queue = new Queue<(int, float, float, KeyCode)>();
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static Vector3 pos;
        static bool held, down, up;

        public static Vector3 mousePosition => pos;
        /// <summary>
        /// Only button 0 is tracked and other buttons always read false, unlike Unity, which also
        /// tracks buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButton(int b) => b == 0 && held;
        public static bool GetMouseButtonDown(int b) => b == 0 && down;
        public static bool GetMouseButtonUp(int b) => b == 0 && up;
        /// <summary>
        /// Keys stay in the set only for the frame they were pressed, so unlike Unity, anyKey does
        /// not stay true while a key is held.
        /// </summary>
        public static bool anyKey => held || keys.Count > 0;
        public static bool GetKeyDown(KeyCode k) => keys.Contains(k);

        internal static void Clear() { queue.Clear(); keys.Clear(); held = down = up = false; pos = Vector3.zero; }
        // Applies queued input: any keys, and at most one pointer event per frame.
        internal static void BeginFrame()
        {
            bool pointer = false;
            while (queue.Count > 0)
            {
                var e = queue.Peek();
                if (e.kind == 0) { keys.Add(e.key); queue.Dequeue(); continue; }
                if (pointer) break;
                pointer = true; queue.Dequeue();
                pos = new Vector3(e.x, e.y, 0);
                if (e.kind == 1) { held = true; down = true; }
                else if (e.kind == 3 && held) { held = false; up = true; }
            }
        }
        internal static void EndFrame() { down = up = false; keys.Clear(); }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 720;
        public static int height { get; private set; } = 1280;
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
    }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;   // settable: the device's network
        /// <summary>
        /// Only prints and sets QuitRequested, and the program keeps running, unlike Unity's Quit,
        /// which closes the player.
        /// </summary>
        public static void Quit() { Console.Out.WriteLine("Application.Quit"); Engine.QuitRequested = true; }
    }

    public static class Random
    {
        static System.Random rng = new System.Random();   // seeded anew on each run, as the engine does
        /// <summary>
        /// System.Random gives other numbers than Unity's generator for the same seed.
        /// </summary>
        public static void InitState(int seed) => rng = new System.Random(seed);
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
        /// <summary>
        /// NextDouble is always below 1, so max itself is never returned, unlike Unity, whose float
        /// Range can return max.
        /// </summary>
        public static float Range(float min, float max) => min + (max - min) * (float)rng.NextDouble();
    }

    public static class Debug
    {
        public static void Log(object m) => Console.Out.WriteLine(m);
        public static void LogWarning(object m) => Console.Out.WriteLine("[warning] " + m);
    }

    public enum AndroidActivityIndicatorStyle { Large = 0 }
    public static class Handheld
    {
        /// <summary>
        /// Only printed: unlike Unity on a handheld device, no indicator is shown.
        /// </summary>
        public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) => Console.Out.WriteLine("[handheld] SetActivityIndicatorStyle " + style);
        public static void StartActivityIndicator() => Console.Out.WriteLine("[handheld] StartActivityIndicator");
        public static void StopActivityIndicator() => Console.Out.WriteLine("[handheld] StopActivityIndicator");
    }
}
