// Stand-in for FairyGUI's tween engine: GTween, GTweener, EaseType, TweenPropType, TweenManager; and GearBase's
// switch. Tweens move a value over game time (Time.deltaTime) and apply it to their target each frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI
{
    public delegate void GTweenCallback();
    public delegate void GTweenCallback1(GTweener tweener);

    /// <summary>
    /// This stub has only these two eases, while FairyGUI's EaseType has many more.
    /// </summary>
    public enum EaseType { Linear, QuadOut }

    public enum TweenPropType { None, X, Y }

    public static class GTween
    {
        internal static readonly List<GTweener> active = new List<GTweener>();

        public static GTweener To(float startValue, float endValue, float duration)
        {
            var t = new GTweener(startValue, endValue, duration);
            active.Add(t);
            Stage.inst.Add(t);
            return t;
        }
        public static GTweener DelayedCall(float delay) { return To(0, 0, 0).SetDelay(delay); }
    }

    public class TweenValue
    {
        public float x;
        public static implicit operator float(TweenValue v) { return v.x; }
    }

    public class GTweener : ITickable
    {
        readonly float start, end, duration;
        float delay, elapsed;
        bool ignoreTimeScale, killed;
        EaseType ease = EaseType.QuadOut;
        GTweenCallback onComplete;
        GTweenCallback1 onUpdate1;

        public object target { get; private set; }
        public TweenPropType propType { get; private set; }
        public TweenValue value { get; } = new TweenValue();
        public bool completed { get; private set; }

        internal GTweener(float start, float end, float duration)
        {
            this.start = start;
            this.end = end;
            this.duration = duration;
            value.x = start;
        }

        public GTweener SetDelay(float v) { delay = v; return this; }
        public GTweener SetEase(EaseType v) { ease = v; return this; }
        public GTweener SetIgnoreEngineTimeScale(bool v) { ignoreTimeScale = v; return this; }
        public GTweener SetTarget(object v) { target = v; return this; }
        public GTweener SetTarget(object v, TweenPropType p) { target = v; propType = p; return this; }
        public GTweener OnComplete(GTweenCallback callback) { onComplete = callback; return this; }
        public GTweener OnUpdate(GTweenCallback1 callback) { onUpdate1 = callback; return this; }

        /// <summary>Stops the tween; with complete it first jumps to the end and calls OnComplete.</summary>
        public void Kill(bool complete = false)
        {
            if (killed) return;
            killed = true;
            GTween.active.Remove(this);
            if (complete && !completed) Finish();
        }

        void Finish()
        {
            completed = true;
            Apply(end);
            onComplete?.Invoke();
        }

        void Apply(float v)
        {
            value.x = v;
            if (target is GObject g && !g.isDisposed)
            {
                switch (propType)
                {
                    case TweenPropType.X: g.x = v; break;
                    case TweenPropType.Y: g.y = v; break;
                }
            }
            onUpdate1?.Invoke(this);
        }

        float Ease(float t) { return ease == EaseType.Linear ? t : 1 - (1 - t) * (1 - t); }

        bool ITickable.Tick()
        {
            if (killed) return false;
            if (target is GObject g && g.isDisposed) { Kill(); return false; }
            elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
            if (elapsed < delay) return true;
            float t = duration <= 0 ? 1 : Math.Min((elapsed - delay) / duration, 1);
            if (t >= 1)
            {
                killed = true;
                GTween.active.Remove(this);
                Finish();
                return false;
            }
            Apply(start + (end - start) * Ease(t));
            return true;
        }
    }

    public static class TweenManager
    {
        /// <summary>Kills the target's tweens of that property (of every property for None).</summary>
        public static bool KillTweens(object target, TweenPropType propType, bool completed)
        {
            bool any = false;
            foreach (var t in GTween.active.ToArray())
                if (t.target == target && (propType == TweenPropType.None || t.propType == propType))
                {
                    t.Kill(completed);
                    any = true;
                }
            return any;
        }
    }

    public class GearBase
    {
        public static bool disableAllTweenEffect;
    }
}
