// Stand-in for the Spine runtime and spine-unity (namespaces Spine, Spine.Unity): a SkeletonGraphic
// plays named animations on tracks, driven by the player loop. The stand-in's skeleton has no
// bones or images; an animation lasts 1 s unless the skeleton data gives it another length, fires
// the events that data keys to it as its time passes them, and fires Complete at its end (at each
// loop's end when looping).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Spine
{
    public class EventData
    {
        public EventData(string name) { Name = name; }
        public string Name { get; }
    }

    public class Event
    {
        public Event(float time, EventData data) { Time = time; Data = data; }
        public EventData Data { get; }
        public float Time { get; }
    }

    public class Animation
    {
        public Animation(string name, float duration) { Name = name; Duration = duration; }
        public string Name { get; }
        public float Duration { get; set; }
        /// <summary>The events keyed to this animation's timeline.</summary>
        public List<Event> Events { get; } = new List<Event>();
    }

    public class SkeletonData
    {
        public const float DefaultDuration = 1f;
        public List<Animation> Animations { get; } = new List<Animation>();
        public Animation FindAnimation(string name) => Animations.FirstOrDefault(a => a.Name == name);

        /// <summary>The animation by name; one that the data does not list yet gets the default length.</summary>
        internal Animation Get(string name)
        {
            var a = FindAnimation(name);
            if (a == null) { a = new Animation(name, DefaultDuration); Animations.Add(a); }
            return a;
        }
    }

    public class Skeleton
    {
        public enum Physics { None, Reset, Update, Pose }
        internal Skeleton(SkeletonData data) { Data = data; }
        public SkeletonData Data { get; }
        /// <summary>The stand-in's skeleton has no bones or slots to reset.</summary>
        public void SetToSetupPose() { }
        /// <summary>No bones to transform.</summary>
        public void UpdateWorldTransform(Physics physics) { }
    }

    public delegate void TrackEntryDelegate(TrackEntry trackEntry);
    public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

    public class TrackEntry
    {
        internal int m_TrackIndex;
        internal bool m_Loop;
        internal float m_Time;
        internal int m_Loops;
        public Animation Animation { get; internal set; }
        public float MixDuration { get; set; }

        public event TrackEntryDelegate Complete;
        public event TrackEntryEventDelegate Event;

        internal void OnComplete() => Complete?.Invoke(this);
        internal void OnEvent(Event e) => Event?.Invoke(this, e);
    }

    public class AnimationState
    {
        readonly SkeletonData m_Data;
        readonly List<TrackEntry> m_Tracks = new List<TrackEntry>();

        internal AnimationState(SkeletonData data) { m_Data = data; }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            if (string.IsNullOrEmpty(animationName)) throw new ArgumentException("animationName cannot be null.");
            return Set(trackIndex, m_Data.Get(animationName), loop);
        }

        /// <summary>An empty animation of no length: the track holds no pose.</summary>
        public TrackEntry SetEmptyAnimation(int trackIndex, float mixDuration)
        {
            var e = Set(trackIndex, new Animation("<empty>", 0f), false);
            e.MixDuration = mixDuration;
            return e;
        }

        TrackEntry Set(int trackIndex, Animation animation, bool loop)
        {
            while (m_Tracks.Count <= trackIndex) m_Tracks.Add(null);
            var entry = new TrackEntry { Animation = animation, m_TrackIndex = trackIndex, m_Loop = loop };
            m_Tracks[trackIndex] = entry;
            return entry;
        }

        bool Current(TrackEntry e) => m_Tracks[e.m_TrackIndex] == e;

        /// <summary>Moves each track's time on, firing the events passed, and Complete when the
        /// animation reaches its end: once, or at the end of each loop when looping.</summary>
        public void Update(float delta)
        {
            foreach (var entry in m_Tracks.ToList())
            {
                if (entry == null || !Current(entry)) continue;
                float d = entry.Animation.Duration;
                if (!entry.m_Loop && entry.m_Loops > 0) continue;
                float from = entry.m_Time, to = from + delta;
                entry.m_Time = to;
                while (Current(entry))
                {
                    float loopStart = entry.m_Loops * d, loopEnd = loopStart + d;
                    foreach (var e in entry.Animation.Events.ToList())
                    {
                        float at = loopStart + e.Time;
                        if (at >= from && (at < to || at == loopEnd && to >= loopEnd) && Current(entry)) entry.OnEvent(e);
                    }
                    if (to < loopEnd || !Current(entry)) break;
                    from = loopEnd;
                    entry.m_Loops++;
                    entry.OnComplete();
                    if (!entry.m_Loop || d <= 0) break;
                }
            }
        }

        /// <summary>The stand-in's skeleton has no pose to apply; true when a track holds an animation.</summary>
        public bool Apply(Skeleton skeleton) => m_Tracks.Any(t => t != null);
    }
}

namespace Spine.Unity
{
    public class SkeletonGraphic : MaskableGraphic
    {
        Skeleton m_Skeleton;
        AnimationState m_State;

        void Init()
        {
            if (m_Skeleton != null) return;
            var data = new SkeletonData();
            m_Skeleton = new Skeleton(data);
            m_State = new AnimationState(data);
        }

        public Skeleton Skeleton { get { Init(); return m_Skeleton; } }
        public AnimationState AnimationState { get { Init(); return m_State; } }

        /// <summary>Unity calls this each frame; it moves the animations on by the frame's time.</summary>
        void Update() => Update(Time.deltaTime);

        public virtual void Update(float deltaTime)
        {
            AnimationState.Update(deltaTime);
            AnimationState.Apply(Skeleton);
        }
    }
}
