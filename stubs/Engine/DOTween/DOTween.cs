// Stand-in for DOTween (DG.Tweening): transform tweens that run over scaled game time and call OnComplete.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Linear, OutQuad }

    /// <summary>A tween of one transform's position: its start is read when the delay has run out, as DOTween does.</summary>
    public class Tweener
    {
        internal float delay, duration, elapsed, jumpPower;
        internal int jumps;
        internal Ease ease = Ease.OutQuad;
        internal Action onComplete;
        internal bool started;
        internal Transform target;
        internal Func<Vector3> getter;
        internal Action<Vector3> setter;
        internal Vector3 from, to;
        internal Func<Vector3, Vector3> endFrom;

        public Tweener SetDelay(float d) { delay = d; return this; }
        public Tweener SetEase(Ease e) { ease = e; return this; }
        public Tweener OnComplete(Action a) { onComplete = a; return this; }

        /// <summary>Moves the tween on by dt; true when it has ended.</summary>
        internal bool Tick(float dt)
        {
            if (target == null) return true;
            if (delay > 0) { delay -= dt; if (delay > 0) return false; dt = -delay; delay = 0; }
            if (!started) { started = true; from = getter(); if (endFrom != null) to = endFrom(from); }
            elapsed += dt;
            float p = duration <= 0 ? 1 : Math.Min(1, elapsed / duration);
            float e = ease == Ease.Linear ? p : p * (2 - p);
            Vector3 v = from + (to - from) * e;
            float j = p * jumps % 1;
            v.y += jumpPower * 4 * j * (1 - j);
            setter(v);
            if (p < 1) return false;
            onComplete?.Invoke();
            return true;
        }
    }

    /// <summary>Ticks every live tween each frame from a behaviour on the object "DOTween".</summary>
    class TweenRunner : MonoBehaviour
    {
        static TweenRunner inst;
        readonly List<Tweener> tweens = new List<Tweener>();

        internal static Tweener Add(Tweener t)
        {
            if (inst == null) inst = new GameObject("DOTween").AddComponent<TweenRunner>();
            inst.tweens.Add(t);
            return t;
        }

        void Update()
        {
            foreach (var t in tweens.ToArray()) if (t.Tick(Time.deltaTime)) tweens.Remove(t);
        }
    }

    public static class ShortcutExtensions
    {
        static Tweener Make(Transform t, float duration, bool local, Vector3 to, Func<Vector3, Vector3> endFrom = null)
        {
            var tw = new Tweener { target = t, duration = duration, to = to, endFrom = endFrom };
            if (local) { tw.getter = () => t.localPosition; tw.setter = v => t.localPosition = v; }
            else { tw.getter = () => t.position; tw.setter = v => t.position = v; }
            return TweenRunner.Add(tw);
        }

        /// <summary>
        /// snapping is ignored here; in DOTween, true rounds the tweened values to whole numbers.
        /// </summary>
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
        {
            return Make(t, duration, false, endValue);
        }

        /// <summary>
        /// snapping is ignored here too, unlike DOTween.
        /// </summary>
        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false)
        {
            return Make(t, duration, true, Vector3.zero, f => new Vector3(f.x, endValue, f.z));
        }

        /// <summary>Moves to endValue while hopping numJumps times jumpPower high.</summary>
        public static Tweener DOLocalJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            var tw = Make(t, duration, true, endValue);
            tw.jumpPower = jumpPower;
            tw.jumps = Math.Max(1, numJumps);
            tw.ease = Ease.Linear;
            return tw;
        }
    }
}
