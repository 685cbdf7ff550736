// Stand-in for HOTween's Tweener, Sequence and their parameter builders (Holoville.HOTween is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
    public interface IHOTweenComponent { }

    // Shared clock: position t runs from 0 over loops * duration; cycles restart or yoyo.
    public abstract class ABSTweenComponent : IHOTweenComponent
    {
        internal string id;
        internal int intId;
        internal bool hasIntId, killed, started;
        internal int loops = 1, cycle;
        internal LoopType loopType;
        internal float elapsed;
        internal TweenDelegate.TweenCallback onComplete, onUpdate;
        internal Sequence owner;

        public bool isComplete { get; internal set; }
        public abstract float duration { get; }
        internal virtual object Target => null;
        internal float FullDuration => duration * Math.Max(loops, 1);

        internal abstract void Startup();
        internal abstract void Render(float time, bool newCycle);

        internal virtual void Rewind() { isComplete = false; cycle = 0; }

        internal void Advance(float dt)
        {
            elapsed += dt;
            Goto(elapsed);
        }

        // Puts the component at position t; completes it (end state, then OnComplete) once t reaches the end.
        internal void Goto(float t)
        {
            if (killed || isComplete) return;
            if (t < 0) return;
            if (!started) { started = true; Startup(); }
            float d = duration;
            bool done = loops >= 0 && t >= d * Math.Max(loops, 1) - 1e-4f;
            int c; float ct;
            if (d <= 0) { if (loops < 0) done = true; c = 0; ct = 0; }
            else if (done) { c = Math.Max(loops, 1) - 1; ct = d; }
            else { c = (int)(t / d); ct = t - c * d; }
            bool newCycle = c != cycle;
            if (newCycle && loopType == LoopType.Restart) Render(d, false); // finish the cycle being left
            cycle = c;
            bool back = loopType == LoopType.Yoyo && c % 2 == 1;
            Render(back ? d - ct : ct, newCycle);
            if (killed) return;
            Call(onUpdate);
            if (done)
            {
                isComplete = true;
                Call(onComplete);
            }
        }

        internal static void Call(TweenDelegate.TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); }
            catch (Exception ex) { UnityEngine.Engine.Error(ex); }
        }

        public void Play()
        {
            if (owner == null && !killed && !isComplete) HOTween.Register(this);
        }

        public void Kill() => killed = true;

        public void Complete()
        {
            if (killed || isComplete || loops < 0) return;
            elapsed = FullDuration;
            Goto(elapsed);
        }

        public IEnumerator WaitForCompletion()
        {
            while (!isComplete && !killed) yield return null;
        }
    }

    public class Tweener : ABSTweenComponent
    {
        readonly object target;
        readonly float seconds;
        readonly EaseType ease;
        readonly float easeParam;
        readonly List<TweenProp> props = new List<TweenProp>();

        internal Tweener(object target, float seconds, TweenParms p)
        {
            this.target = target;
            this.seconds = Math.Max(0f, seconds);
            id = p.id; intId = p.intId; hasIntId = p.hasIntId;
            loops = p.loops; loopType = p.loopType;
            onComplete = p.onComplete; onUpdate = p.onUpdate;
            ease = p.ease; easeParam = p.easeParam;
            if (target == null) { Console.WriteLine("[hotween] To() with a null target"); return; }
            foreach (var (name, value) in p.props)
            {
                var tp = TweenProp.Create(target, name, value);
                if (tp != null) props.Add(tp);
            }
        }

        public override float duration => seconds;
        internal override object Target => target;

        internal override void Startup()
        {
            foreach (var p in props) p.ReadStart();
        }

        internal override void Render(float time, bool newCycle)
        {
            float e = time >= seconds ? 1f : time <= 0 ? 0f : Easing.Eval(ease, time / seconds, easeParam);
            foreach (var p in props) p.Apply(e);
        }
    }

    public class Sequence : ABSTweenComponent
    {
        internal class Item { public float time; public ABSTweenComponent comp; public TweenDelegate.TweenCallback cb; }
        internal readonly List<Item> items = new List<Item>();
        float lastTime = -1f;

        public Sequence() : this(null) { }

        public Sequence(SequenceParms p)
        {
            if (p == null) return;
            id = p.id; intId = p.intId; hasIntId = p.hasIntId;
            loops = p.loops; loopType = p.loopType; onComplete = p.onComplete;
        }

        public override float duration
        {
            get
            {
                float d = 0;
                foreach (var i in items) d = Math.Max(d, i.time + (i.comp != null ? i.comp.FullDuration : 0));
                return d;
            }
        }

        public float Insert(float time, IHOTweenComponent c)
        {
            if (c is ABSTweenComponent a && a != this)
            {
                a.owner = this;
                a.elapsed = 0;
                HOTween.running.Remove(a);
                Add(new Item { time = time, comp = a });
            }
            return duration;
        }

        public float Append(IHOTweenComponent c) => Insert(duration, c);

        public void InsertCallback(float time, TweenDelegate.TweenCallback cb) => Add(new Item { time = time, cb = cb });

        void Add(Item it)
        {
            int i = items.Count;
            while (i > 0 && items[i - 1].time > it.time) i--;
            items.Insert(i, it);
        }

        internal override void Startup() { }

        internal override void Rewind()
        {
            base.Rewind();
            lastTime = -1f;
            foreach (var i in items) if (i.comp != null) { i.comp.Rewind(); i.comp.elapsed = 0; }
        }

        internal override void Render(float time, bool newCycle)
        {
            if (newCycle)
            {
                lastTime = -1f;
                foreach (var i in items) if (i.comp != null) { i.comp.Rewind(); i.comp.elapsed = 0; }
            }
            foreach (var i in items)
            {
                if (killed) return;
                if (i.cb != null)
                {
                    if (i.time > lastTime && i.time <= time) Call(i.cb);
                }
                else if (time >= i.time) i.comp.Goto(time - i.time);
            }
            lastTime = time;
        }
    }

    public class TweenParms
    {
        internal readonly List<(string, object)> props = new List<(string, object)>();
        internal string id;
        internal int intId, loops = 1;
        internal bool hasIntId;
        internal LoopType loopType;
        internal float easeParam = float.NaN;
        internal EaseType ease = EaseType.EaseOutQuad;
        internal TweenDelegate.TweenCallback onComplete, onUpdate;

        public TweenParms Prop(string propName, object endValueOrPlugin) { props.Add((propName, endValueOrPlugin)); return this; }
        public TweenParms Id(string value) { id = value; return this; }
        public TweenParms IntId(int value) { intId = value; hasIntId = true; return this; }
        public TweenParms Ease(EaseType type) { ease = type; return this; }
        public TweenParms Ease(EaseType type, float amplitudeOrOvershoot) { ease = type; easeParam = amplitudeOrOvershoot; return this; }
        public TweenParms Loops(int count, LoopType type) { loops = count; loopType = type; return this; }
        public TweenParms OnComplete(TweenDelegate.TweenCallback cb) { onComplete = cb; return this; }
        public TweenParms OnUpdate(TweenDelegate.TweenCallback cb) { onUpdate = cb; return this; }
    }

    public class SequenceParms
    {
        internal string id;
        internal int intId, loops = 1;
        internal bool hasIntId;
        internal LoopType loopType;
        internal TweenDelegate.TweenCallback onComplete;

        public SequenceParms Id(string value) { id = value; return this; }
        public SequenceParms IntId(int value) { intId = value; hasIntId = true; return this; }
        public SequenceParms Loops(int count) => Loops(count, LoopType.Restart);
        public SequenceParms Loops(int count, LoopType type) { loops = count; loopType = type; return this; }
        public SequenceParms OnComplete(TweenDelegate.TweenCallback cb) { onComplete = cb; return this; }
    }
}
