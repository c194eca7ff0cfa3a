// Stand-in for the Spine runtime's animation state: tracks play a named animation for one second of simulated time, then fire Complete (and End unless looping);
// the events a designer keyed on an animation's timeline (its skeleton data's) are raised at their times.
using System.Collections.Generic;

namespace Spine
{
    public class Animation
    {
        public string name;
        public float duration;

        public Animation(string name, float duration)
        {
            this.name = name;
            this.duration = duration;
        }
    }

    public class EventData
    {
        public string Name { get; private set; }

        public EventData(string name)
        {
            Name = name;
        }
    }

    /// <summary>
    /// A keyed event of an animation's timeline, raised by AnimationState.Event when the track passes its time.
    /// </summary>
    public class Event
    {
        public EventData Data { get; private set; }

        public Event(EventData data)
        {
            Data = data;
        }
    }

    public class TrackEntry
    {
        public Animation animation { get; internal set; }
        public bool Loop { get; set; }
        public float TrackTime { get; internal set; }

        // The animation's timeline events (time, name), from the skeleton data.
        internal KeyValuePair<float, string>[] events;

        public event AnimationState.TrackEntryDelegate End;
        public event AnimationState.TrackEntryDelegate Complete;

        internal void OnEnd()
        {
            if (End != null)
            {
                End(this);
            }
        }

        internal void OnComplete()
        {
            if (Complete != null)
            {
                Complete(this);
            }
        }
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

        /// <summary>
        /// Simulated seconds that each animation lasts; the skeleton data that would give real lengths is not here.
        /// </summary>
        public const float AnimationDuration = 1f;

        public float TimeScale = 1f;

        /// <summary>
        /// The component this state belongs to.
        /// </summary>
        internal object owner;

        public event TrackEntryDelegate End;
        public event TrackEntryDelegate Complete;
        public event TrackEntryEventDelegate Event;

        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        /// <summary>
        /// Replaces what the track plays; the entry it replaces ends.
        /// </summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            TrackEntry entry = new TrackEntry
            {
                animation = new Animation(animationName, AnimationDuration),
                Loop = loop
            };
            Spine.Unity.SkeletonRenderer renderer = owner as Spine.Unity.SkeletonRenderer;
            if (renderer != null && renderer.skeletonDataAsset != null)
            {
                renderer.skeletonDataAsset.events.TryGetValue(animationName, out entry.events);
            }
            TrackEntry old = GetCurrent(trackIndex);
            while (tracks.Count <= trackIndex)
            {
                tracks.Add(null);
            }
            tracks[trackIndex] = entry;
            if (old != null)
            {
                FireEnd(old);
            }
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex < tracks.Count ? tracks[trackIndex] : null;
        }

        public void ClearTrack(int trackIndex)
        {
            TrackEntry old = GetCurrent(trackIndex);
            if (old != null)
            {
                tracks[trackIndex] = null;
                FireEnd(old);
            }
        }

        /// <summary>
        /// Advances every track by delta seconds (times TimeScale). A looping entry completes once per
        /// duration; a one-shot entry completes at its end, then ends and leaves the track (unless a
        /// Complete handler already put another animation there).
        /// </summary>
        public void Update(float delta)
        {
            delta *= TimeScale;
            if (delta <= 0f)
            {
                return;
            }
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry entry = tracks[i];
                if (entry == null)
                {
                    continue;
                }
                float duration = entry.animation.duration;
                float before = entry.TrackTime;
                entry.TrackTime += delta;
                FireEvents(entry, before);
                if (tracks[i] != entry)
                {
                    continue;
                }
                if ((int)(entry.TrackTime / duration) == (int)(before / duration))
                {
                    continue;
                }
                entry.OnComplete();
                if (Complete != null)
                {
                    Complete(entry);
                }
                if (!entry.Loop && i < tracks.Count && tracks[i] == entry)
                {
                    tracks[i] = null;
                    FireEnd(entry);
                }
            }
        }

        // The entry's timeline events whose time (in each pass, for a loop) falls in [before, TrackTime).
        void FireEvents(TrackEntry entry, float before)
        {
            if (entry.events == null || Event == null)
            {
                return;
            }
            float duration = entry.animation.duration;
            for (float start = entry.Loop ? (int)(before / duration) * duration : 0f; start < entry.TrackTime && (entry.Loop || start == 0f); start += duration)
            {
                foreach (KeyValuePair<float, string> key in entry.events)
                {
                    float time = start + key.Key;
                    if (before <= time && time < entry.TrackTime)
                    {
                        Event(entry, new Event(new EventData(key.Value)));
                    }
                }
            }
        }

        void FireEnd(TrackEntry entry)
        {
            entry.OnEnd();
            if (End != null)
            {
                End(entry);
            }
        }
    }

    public class Skeleton
    {
        /// <summary>
        /// Alpha of the whole skeleton's tint.
        /// </summary>
        public float a = 1f;

        public string SkinName { get; private set; }

        /// <summary>
        /// The component this skeleton belongs to.
        /// </summary>
        internal object owner;

        public void SetSkin(string skinName)
        {
            SkinName = skinName;
        }
    }
}
