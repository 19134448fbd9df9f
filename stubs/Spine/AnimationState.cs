// Stand-in for the Spine runtime (Spine): AnimationState tracks, queued entries, timed events and Start/Interrupt/End/Complete callbacks.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class AnimationStateData
    {
        public readonly SkeletonData skeletonData;

        public AnimationStateData(SkeletonData skeletonData) { this.skeletonData = skeletonData; }
    }

    public class TrackEntry
    {
        public Animation animation;
        public Animation Animation { get { return animation; } }
        public int TrackIndex { get; internal set; }
        public TrackEntry Next { get; internal set; }
        public bool Loop;
        public float Delay, TrackTime, AnimationStart, AnimationEnd, TimeScale = 1;
        public float mixTime;
        internal float lastTime = -1;

        public event AnimationState.TrackEntryDelegate Start, Interrupt, End, Complete;
        public event AnimationState.TrackEntryEventDelegate Event;

        /// <summary>True once the animation has played to its end at least once.</summary>
        public bool IsComplete { get { return TrackTime >= AnimationEnd - AnimationStart; } }

        internal void OnStart() { Start?.Invoke(this); }
        internal void OnInterrupt() { Interrupt?.Invoke(this); }
        internal void OnEnd() { End?.Invoke(this); }
        internal void OnComplete() { Complete?.Invoke(this); }
        internal void OnEvent(Event e) { Event?.Invoke(this, e); }

        public override string ToString() { return Animation == null ? "<none>" : Animation.Name; }
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

        public AnimationStateData Data { get; }
        public float TimeScale = 1;
        public event TrackEntryDelegate Start, Interrupt, End, Complete;
        public event TrackEntryEventDelegate Event;
        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        public AnimationState(AnimationStateData data) { Data = data; }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex < tracks.Count ? tracks[trackIndex] : null;
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            Animation animation = Data.skeletonData.FindAnimation(animationName);
            if (animation == null)
                throw new ArgumentException("Animation not found: " + animationName, nameof(animationName));
            return SetAnimation(trackIndex, animation, loop);
        }

        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            TrackEntry entry = NewEntry(trackIndex, animation, loop);
            SetCurrent(trackIndex, entry);
            return entry;
        }

        public void ClearTrack(int trackIndex)
        {
            TrackEntry current = GetCurrent(trackIndex);
            if (current == null) return;
            tracks[trackIndex] = null;
            Fire(current, FireEnd);
        }

        /// <summary>Advances every track by delta (seconds) times the state's and each entry's TimeScale, firing timed
        /// events passed (per loop), Complete at each loop's end, and moving on to queued entries.</summary>
        public void Update(float delta)
        {
            // Unlike Spine, where timed events and Complete are queued while the state is applied
            // to a skeleton, this Update fires them itself, and there is no Apply.
            delta *= TimeScale;
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry entry = tracks[i];
                if (entry == null) continue;
                float d = delta * entry.TimeScale;
                entry.mixTime += delta;
                entry.TrackTime += d;
                if (!ApplyEvents(entry)) continue;
                TrackEntry next = entry.Next;
                if (next != null && entry.TrackTime >= next.Delay)
                {
                    float over = entry.TrackTime - next.Delay;
                    SetCurrent(i, next);
                    next.TrackTime = over * next.TimeScale;
                    ApplyEvents(next);
                }
            }
        }

        TrackEntry NewEntry(int trackIndex, Animation animation, bool loop)
        {
            return new TrackEntry { TrackIndex = trackIndex, animation = animation, Loop = loop, AnimationEnd = animation.Duration };
        }

        void SetCurrent(int index, TrackEntry entry)
        {
            while (tracks.Count <= index) tracks.Add(null);
            TrackEntry from = tracks[index];
            tracks[index] = entry;
            if (from != null)
            {
                // Both fire at once here, so the replaced entry ends immediately, while in Spine
                // the End of an interrupted entry waits until any mix out of it has finished.
                Fire(from, FireInterrupt);
                Fire(from, FireEnd);
            }
            Fire(entry, FireStart);
        }

        // Fires the events of the entry's animation between its last applied track time and now; false if a
        // callback replaced or cleared the entry.
        bool ApplyEvents(TrackEntry entry)
        {
            float from = entry.lastTime, to = entry.TrackTime, duration = entry.AnimationEnd - entry.AnimationStart;
            entry.lastTime = to;
            if (to <= from) return true;
            List<Event> events = entry.Animation.Events;
            if (!entry.Loop || duration <= 0)
            {
                float start = from + entry.AnimationStart, end = Math.Min(to + entry.AnimationStart, entry.AnimationEnd);
                foreach (Event e in events.ToArray())
                    if (e.Time > start && e.Time <= end && !FireEvent(entry, e)) return false;
                if (from < duration && to >= duration)
                    return Fire(entry, FireComplete);
                return true;
            }
            for (int loop = Math.Max(0, (int)MathF.Floor(from / duration)); loop * duration <= to; loop++)
            {
                float offset = loop * duration - entry.AnimationStart;
                foreach (Event e in events.ToArray())
                {
                    float t = e.Time + offset;
                    if (e.Time >= entry.AnimationStart && e.Time <= entry.AnimationEnd && t > from && t <= to && !FireEvent(entry, e))
                        return false;
                }
                float loopEnd = (loop + 1) * duration;
                if (loopEnd > from && loopEnd <= to && !Fire(entry, FireComplete))
                    return false;
            }
            return true;
        }

        bool FireEvent(TrackEntry entry, Event e)
        {
            entry.OnEvent(e);
            Event?.Invoke(entry, e);
            return tracks[entry.TrackIndex] == entry;
        }

        const int FireStart = 0, FireInterrupt = 1, FireEnd = 2, FireComplete = 3;

        bool Fire(TrackEntry entry, int kind)
        {
            switch (kind)
            {
                case FireStart: entry.OnStart(); Start?.Invoke(entry); break;
                case FireInterrupt: entry.OnInterrupt(); Interrupt?.Invoke(entry); break;
                case FireEnd: entry.OnEnd(); End?.Invoke(entry); break;
                default: entry.OnComplete(); Complete?.Invoke(entry); break;
            }
            return tracks[entry.TrackIndex] == entry;
        }
    }
}
