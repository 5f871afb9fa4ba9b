// Stand-in for FairyGUI's Controller (named pages of a component) and Transition (a timed animation that plays
// for its length in real time, ignoring Time.timeScale, then calls back).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI
{
    public class Controller
    {
        int _selectedIndex;
        EventListener _onChanged;

        public string name;
        public readonly List<string> pageNames = new List<string>();
        /// <summary>FairyGUI's display and text gears: a child shown only on some pages, or given a text per page.</summary>
        internal readonly List<(GObject obj, string[] pages, string[] texts)> gears = new List<(GObject, string[], string[])>();

        public Controller(string name, IEnumerable<string> pages)
        {
            this.name = name;
            pageNames.AddRange(pages);
        }

        internal void ApplyGears()
        {
            foreach (var g in gears)
                if (g.pages != null) g.obj.visible = Array.IndexOf(g.pages, pageNames[_selectedIndex]) >= 0;
                else g.obj.text = g.texts[_selectedIndex];
        }

        public EventListener onChanged { get { return _onChanged ?? (_onChanged = new EventListener(this, "onChanged")); } }
        public int pageCount { get { return pageNames.Count; } }

        public int selectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                if (_selectedIndex == value) return;
                SetSelectedIndex(value);
                onChanged.Call();
            }
        }
        /// <summary>Changes the page without firing onChanged.</summary>
        public void SetSelectedIndex(int value)
        {
            if (value < -1 || value >= pageCount) throw new IndexOutOfRangeException("controller " + name + ": page " + value);
            if (_selectedIndex == value) return;
            _selectedIndex = value;
            ApplyGears();
        }
    }

    public delegate void PlayCompleteCallback();

    public class Transition : ITickable
    {
        float elapsed, delay;
        int times;
        PlayCompleteCallback onComplete;

        public string name;
        public float duration;
        public GComponent owner { get; internal set; }
        public bool invalidateBatchingEveryFrame;
        public bool playing { get; private set; }
        /// <summary>A child the transition shows (its Visible keyframe, layout attribute show=).</summary>
        internal string show;

        public Transition(string name, float duration)
        {
            this.name = name;
            this.duration = duration;
        }

        public void Play() { Play(1, 0, null); }
        public void Play(PlayCompleteCallback onComplete) { Play(1, 0, onComplete); }
        /// <summary>Plays times times (-1: for ever) after delay seconds.</summary>
        public void Play(int times, float delay, PlayCompleteCallback onComplete)
        {
            Stop(true, true);
            this.times = times;
            this.delay = delay;
            this.onComplete = onComplete;
            elapsed = 0;
            playing = true;
            if (times != 0 && duration > 0 || delay > 0) Stage.inst.Add(this);
            else Complete();
        }

        public void Stop() { Stop(true, false); }
        public void Stop(bool setToComplete, bool processCallback)
        {
            if (!playing) return;
            playing = false;
            var cb = onComplete;
            onComplete = null;
            // Only the show child is set here, whereas FairyGUI's setToComplete puts every item of
            // the transition at its end value.
            if (setToComplete) Show();
            if (processCallback && cb != null) cb();
        }

        void Show()
        {
            GObject o = show == null ? null : owner.GetChild(show);
            if (o != null) o.visible = true;
        }

        void Complete()
        {
            playing = false;
            Show();
            var cb = onComplete;
            onComplete = null;
            if (cb != null) cb();
        }

        bool ITickable.Tick()
        {
            if (!playing) return false;
            elapsed += Time.unscaledDeltaTime;
            if (times < 0 || elapsed < delay + duration * times) return true;
            Complete();
            return playing;
        }
    }
}
