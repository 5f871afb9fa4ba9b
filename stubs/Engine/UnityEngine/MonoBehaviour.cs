// Stand-in for UnityEngine's MonoBehaviour, Transform, coroutines and the player loop that Unity runs:
// Awake/OnEnable on AddComponent, Start before the first Update, Update and coroutines every frame,
// FixedUpdate at a 0.02 s fixed step, all scaled by Time.timeScale.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool started, awoken;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        Action update, fixedUpdate, lateUpdate;

        internal void Bind()
        {
            update = Find("Update");
            fixedUpdate = Find("FixedUpdate");
            lateUpdate = Find("LateUpdate");
        }

        Action Find(string method)
        {
            for (Type t = GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) return () => m.Invoke(this, null);
            }
            return null;
        }

        internal void Call(string method)
        {
            var a = Find(method);
            if (a == null) return;
            // Exceptions from messages called through here, such as Awake or OnDestroy, are thrown
            // on to the caller, wrapped with the type and method name. Unity catches and logs such
            // exceptions instead of passing them to the code that caused the call.
            try { a(); }
            catch (TargetInvocationException e) { throw new Exception(GetType().Name + "." + method + ": " + e.InnerException.Message, e.InnerException); }
        }

        internal bool Live { get { return !destroyed && gameObject != null && !gameObject.destroyed && enabled && gameObject.activeInHierarchy; } }
        internal void RunUpdate() { if (update != null) Invoke(update, "Update"); }
        internal void RunFixedUpdate() { if (fixedUpdate != null) Invoke(fixedUpdate, "FixedUpdate"); }
        internal void RunLateUpdate() { if (lateUpdate != null) Invoke(lateUpdate, "LateUpdate"); }
        void Invoke(Action a, string what)
        {
            try { a(); }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }

        internal void CallEnable() { if (awoken) Call("OnEnable"); }
        internal void CallDisable() { Call("OnDisable"); }
        internal void CallDestroy()
        {
            if (destroyed) return;
            StopAllCoroutines();
            Call("OnDisable");
            Call("OnDestroy");
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine(routine, this);
            coroutines.Add(co);
            co.Advance(PlayerLoop.Phase.Now);
            return co;
        }
        public void StopCoroutine(Coroutine co)
        {
            if (co == null) return;
            co.done = true;
            coroutines.Remove(co);
        }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var co in coroutines.ToArray()) if (co.routine == routine) StopCoroutine(co);
        }
        public void StopAllCoroutines()
        {
            foreach (var co in coroutines) co.done = true;
            coroutines.Clear();
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly IEnumerator routine;
        internal readonly MonoBehaviour owner;
        internal bool done;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        PlayerLoop.Phase waitPhase;
        float waitUntil;
        Coroutine waitFor;

        internal Coroutine(IEnumerator routine, MonoBehaviour owner)
        {
            this.routine = routine;
            this.owner = owner;
            stack.Push(routine);
        }

        /// <summary>Runs the routine on while what it waits for has come in this phase.</summary>
        internal void Advance(PlayerLoop.Phase phase)
        {
            if (done) return;
            if (phase != PlayerLoop.Phase.Now)
            {
                if (waitFor != null) { if (!waitFor.done) return; waitFor = null; }
                else if (waitPhase != phase) return;
                if (waitPhase == PlayerLoop.Phase.Update && waitUntil > Time.time) return;
            }
            while (stack.Count > 0)
            {
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { PlayerLoop.Fail(e); stack.Clear(); break; }
                if (!more) { stack.Pop(); continue; }
                object y = top.Current;
                waitUntil = 0;
                switch (y)
                {
                    case null: waitPhase = PlayerLoop.Phase.Update; return;
                    case WaitForSeconds w: waitPhase = PlayerLoop.Phase.Update; waitUntil = Time.time + w.seconds; return;
                    case WaitForFixedUpdate _: waitPhase = PlayerLoop.Phase.Fixed; return;
                    case WaitForEndOfFrame _: waitPhase = PlayerLoop.Phase.EndOfFrame; return;
                    case Coroutine c: waitFor = c; waitPhase = PlayerLoop.Phase.Update; return;
                    case IEnumerator e: stack.Push(e); continue;
                    default: waitPhase = PlayerLoop.Phase.Update; return;
                }
            }
            done = true;
            owner.coroutines.Remove(this);
        }
    }

    /// <summary>What Unity's engine does each frame; the host calls Step.</summary>
    public static class PlayerLoop
    {
        public enum Phase { Now, Update, Fixed, EndOfFrame }
        public const float FixedStep = 0.02f;
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static float fixedAccumulator;

        internal static void Register(MonoBehaviour mb)
        {
            mb.Bind();
            behaviours.Add(mb);
            mb.awoken = true;
            mb.Call("Awake");
            if (mb.Live) mb.Call("OnEnable");
        }

        /// <summary>Drops every object and behaviour: a new scene, for a new start of the game.</summary>
        public static void Reset()
        {
            foreach (var go in GameObject.roots.ToArray()) go.DestroyAll();
            GameObject.roots.Clear();
            behaviours.Clear();
            errors.Clear();
            fixedAccumulator = 0;
            Time.Reset();
        }

        /// <summary>Runs one frame of the given real length.</summary>
        public static void Step(float realDelta)
        {
            Time.Advance(realDelta);
            Each(mb => { if (!mb.started) { mb.started = true; mb.Call("Start"); } });
            fixedAccumulator += Time.deltaTime;
            // Unity caps a frame's deltaTime at Time.maximumDeltaTime, a third of a second by
            // default, which bounds these catch-up steps. This stub has no cap, so a long frame
            // runs every fixed step it holds.
            while (fixedAccumulator >= FixedStep)
            {
                fixedAccumulator -= FixedStep;
                Time.fixedTime += FixedStep;
                // In Unity, Time.time and Time.deltaTime read fixedTime and fixedDeltaTime inside
                // FixedUpdate; here they keep the frame's values.
                Each(mb => mb.RunFixedUpdate());
                Each(mb => Resume(mb, Phase.Fixed));
            }
            Each(mb => mb.RunUpdate());
            // Each skips behaviours that are not live, so a disabled behaviour's coroutines pause
            // and go on when it is live again. Unity keeps them running while the behaviour is
            // disabled, and stops them for good when its object is deactivated.
            Each(mb => Resume(mb, Phase.Update));
            Each(mb => mb.RunLateUpdate());
            Each(mb => Resume(mb, Phase.EndOfFrame));
            Input.EndFrame();
            behaviours.RemoveAll(mb => mb.destroyed || mb.gameObject.destroyed);
        }

        /// <summary>Runs frames of the given length until that much real time has passed.</summary>
        public static void Run(float seconds, float frame = 1 / 30f)
        {
            for (float t = 0; t < seconds - 1e-4f; t += frame) Step(Math.Min(frame, seconds - t));
        }

        static void Resume(MonoBehaviour mb, Phase phase)
        {
            foreach (var co in mb.coroutines.ToArray()) co.Advance(phase);
        }

        static void Each(Action<MonoBehaviour> act)
        {
            foreach (var mb in behaviours.ToArray())
                if (mb.Live)
                    try { act(mb); } catch (Exception e) { Fail(e); }
        }

        /// <summary>What the game's scripts threw: Unity logs it and goes on with the next script.</summary>
        public static readonly List<Exception> errors = new List<Exception>();
        internal static void Fail(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            errors.Add(e);
            Debug.LogError(e);
        }
    }

    public static class Time
    {
        public static float timeScale = 1;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Unity reads a clock running from startup. Here it is only the sum of the frame lengths
        /// Step was given, and Time.Reset sets it back to zero.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float fixedTime { get; internal set; }
        /// <summary>
        /// Settable in Unity; fixed at FixedStep in this stub.
        /// </summary>
        public static float fixedDeltaTime { get { return PlayerLoop.FixedStep; } }
        public static int frameCount { get; private set; }

        internal static void Advance(float real)
        {
            unscaledDeltaTime = real;
            deltaTime = real * timeScale;
            unscaledTime += real;
            time += deltaTime;
            frameCount++;
        }
        internal static void Reset() { timeScale = 1; deltaTime = unscaledDeltaTime = time = unscaledTime = fixedTime = 0; frameCount = 0; }
    }
}
