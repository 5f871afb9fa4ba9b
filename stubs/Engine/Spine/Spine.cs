// Stand-in for the Spine runtime (Spine, Spine.Unity): skeleton data, tracks and events kept as names and times; nothing is drawn.
using System;
using System.Collections.Generic;

namespace Spine.Unity
{
    public class SkeletonDataAsset
    {
        readonly AnimationStateData stateData = new AnimationStateData { skeletonData = new SkeletonData() };
        public AnimationStateData GetAnimationStateData() { return stateData; }
    }
}

namespace Spine
{
    public class Animation
    {
        public string name;
        public float duration;
    }

    public class Skin { public string name; }
    public class EventData { public string name; }
    public class Event { public EventData Data; }

    /// <summary>A placeholder skeleton's data: an animation not yet known is made on first look-up,
    /// DefaultDuration long (set its duration to change that); there are no skins unless added.</summary>
    public class SkeletonData
    {
        public const float DefaultDuration = 1;
        public readonly List<Animation> animations = new List<Animation>();
        public readonly List<Skin> skins = new List<Skin>();

        public Animation FindAnimation(string name)
        {
            var a = animations.Find(x => x.name == name);
            if (a == null) animations.Add(a = new Animation { name = name, duration = DefaultDuration });
            return a;
        }
        public Skin FindSkin(string name) { return skins.Find(x => x.name == name); }
    }

    public class AnimationStateData
    {
        public SkeletonData skeletonData;
        public float DefaultMix;
    }

    public class Skeleton
    {
        public SkeletonData data;
        public bool flipX;
    }

    public class TrackEntry
    {
        public Animation animation;
        public bool loop;
        public float time, delay;
        internal TrackEntry next;
    }

    /// <summary>Tracks of animations. Each animation fires one event named as itself halfway through
    /// each play, and Complete at each end; a queued entry starts once the one before it has run its
    /// delay (a delay &lt;= 0 counts from that one's end); a non-looping entry with nothing queued stays
    /// current on its last frame.</summary>
    public class AnimationState
    {
        public delegate void StartEndDelegate(AnimationState state, int trackIndex);
        public delegate void EventDelegate(AnimationState state, int trackIndex, Spine.Event e);
        public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);
        public event StartEndDelegate Start, End;
        public event EventDelegate Event;
        public event CompleteDelegate Complete;
        public float TimeScale = 1;
        readonly AnimationStateData data;
        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        public AnimationState(AnimationStateData data) { this.data = data; }

        public TrackEntry GetCurrent(int trackIndex) { return trackIndex < tracks.Count ? tracks[trackIndex] : null; }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            while (tracks.Count <= trackIndex) tracks.Add(null);
            var old = tracks[trackIndex];
            var e = new TrackEntry { animation = data.skeletonData.FindAnimation(animationName), loop = loop };
            tracks[trackIndex] = e;
            if (old != null) End?.Invoke(this, trackIndex);
            Start?.Invoke(this, trackIndex);
            return e;
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            var last = GetCurrent(trackIndex);
            if (last == null) return SetAnimation(trackIndex, animationName, loop);
            while (last.next != null) last = last.next;
            if (delay <= 0) delay += last.animation.duration;
            return last.next = new TrackEntry { animation = data.skeletonData.FindAnimation(animationName), loop = loop, delay = delay };
        }

        public void Update(float delta)
        {
            delta *= TimeScale;
            for (int i = 0; i < tracks.Count; i++)
            {
                float left = delta;
                for (var e = tracks[i]; e != null; e = tracks[i])
                {
                    var next = e.next;
                    float end = e.time + left;
                    if (next == null || next.delay > end) { Run(i, e, end); break; }
                    float stop = Math.Max(e.time, next.delay);
                    Run(i, e, stop);
                    if (tracks[i] != e) break;
                    left = end - stop;
                    tracks[i] = next;
                    End?.Invoke(this, i);
                    Start?.Invoke(this, i);
                }
            }
        }

        void Run(int i, TrackEntry e, float to)
        {
            float from = e.time, d = e.animation.duration;
            e.time = to;
            if (to <= from || d <= 0) return;
            for (int k = (int)(from / d); e.loop || k == 0; k++)
            {
                float mid = k * d + d / 2, endTime = (k + 1) * d;
                if (mid > from && mid <= to) Event?.Invoke(this, i, new Spine.Event { Data = new EventData { name = e.animation.name } });
                if (endTime > from && endTime <= to) Complete?.Invoke(this, i, k + 1);
                if (endTime >= to || tracks[i] != e) break;
            }
        }
    }
}
