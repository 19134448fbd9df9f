// Stand-in for the Spine runtime (Spine): skeleton data (bones, animations with timed events) built in code by the host (no skins: they are art).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Spine
{
    public class ExposedList<T> : IEnumerable<T>
    {
        /// <summary>
        /// Here Items always has exactly as many slots as the list has entries, and each Add grows
        /// it by one. In Spine's ExposedList, Items is a backing array that can be longer than
        /// Count.
        /// </summary>
        public T[] Items = new T[0];

        public void Add(T item)
        {
            Array.Resize(ref Items, Items.Length + 1);
            Items[Items.Length - 1] = item;
        }

        public IEnumerator<T> GetEnumerator() { return ((IEnumerable<T>)Items).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return Items.GetEnumerator(); }
    }

    public class EventData
    {
        public readonly string name;
        public string Name { get { return name; } }
        public string String;

        public EventData(string name) { this.name = name; }
        public override string ToString() { return name; }
    }

    public class Event
    {
        public EventData Data { get; }
        public float Time { get; }
        public string String;

        public Event(float time, EventData data)
        {
            Time = time;
            Data = data;
            String = data.String;
        }

        public override string ToString() { return Data.Name; }
    }

    public class Animation
    {
        public string Name { get; }
        public float duration;
        public float Duration { get { return duration; } set { duration = value; } }
        /// <summary>Timed events, kept sorted by time.</summary>
        public List<Event> Events { get; } = new List<Event>();

        public Animation(string name, float duration)
        {
            Name = name;
            this.duration = duration;
        }

        /// <summary>Adds a timed event (stand-in-only builder).</summary>
        public Event AddEvent(float time, string eventName, string stringValue = null)
        {
            var e = new Event(time, new EventData(eventName) { String = stringValue });
            int i = Events.FindLastIndex(x => x.Time <= time) + 1;
            Events.Insert(i, e);
            return e;
        }

        public override string ToString() { return Name; }
    }

    public class BoneData
    {
        public string Name { get; }
        public BoneData Parent { get; }
        public float X, Y, Rotation, ScaleX = 1, ScaleY = 1;

        public BoneData(string name, BoneData parent)
        {
            Name = name;
            Parent = parent;
        }

        public override string ToString() { return Name; }
    }

    public class SkeletonData
    {
        public string Name;
        public ExposedList<BoneData> Bones { get; } = new ExposedList<BoneData>();
        public ExposedList<Animation> Animations { get; } = new ExposedList<Animation>();

        /// <summary>Adds a bone under the named parent (null: a root bone). Stand-in-only builder.</summary>
        public BoneData AddBone(string name, string parentName = null)
        {
            var bone = new BoneData(name, parentName == null ? null : FindBone(parentName));
            Bones.Add(bone);
            return bone;
        }

        /// <summary>Adds an animation of the given length in seconds. Stand-in-only builder.</summary>
        public Animation AddAnimation(string name, float duration)
        {
            var animation = new Animation(name, duration);
            Animations.Add(animation);
            return animation;
        }

        /// <summary>
        /// A null name gives null here from both finders. Spine's SkeletonData.FindBone and
        /// FindAnimation throw ArgumentNullException instead.
        /// </summary>
        public BoneData FindBone(string name) { return Array.Find(Bones.Items, b => b.Name == name); }
        public Animation FindAnimation(string name) { return Array.Find(Animations.Items, a => a.Name == name); }
    }
}
