// Stand-in for the Spine runtime's AnimationState: each track keeps its current entry and its queue.
// SetAnimation replaces the track's current entry and clears its queue; AddAnimation queues an entry
// that becomes current `delay` seconds after the previous entry started (with no skeleton data an
// animation has no length, so a delay of 0 or less means at the next update). Nothing is posed.
using System.Collections.Generic;

namespace Spine
{
    public class AnimationState
    {
        class TrackEntry
        {
            internal string name;
            internal float delay;
            internal float time;
        }

        // track index -> current entry first, then the queued ones
        readonly Dictionary<int, List<TrackEntry>> tracks = new Dictionary<int, List<TrackEntry>>();

        public void SetAnimation(int trackIndex, string animationName, bool loop)
        {
            List<TrackEntry> track = Track(trackIndex);
            track.Clear();
            track.Add(new TrackEntry { name = animationName });
        }

        public void AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            List<TrackEntry> track = Track(trackIndex);
            var entry = new TrackEntry { name = animationName, delay = delay > 0 ? delay : 0 };
            if (track.Count == 0)
                entry.time = -entry.delay;   // an empty track starts it after its own delay
            track.Add(entry);
        }

        /// <summary>Advances every track by delta seconds, moving queued entries up as they fall due.</summary>
        internal void Update(float delta)
        {
            foreach (List<TrackEntry> track in tracks.Values)
            {
                if (track.Count == 0)
                    continue;
                track[0].time += delta;
                while (track.Count > 1 && track[0].time >= track[1].delay)
                {
                    track[1].time = track[0].time - track[1].delay;
                    track.RemoveAt(0);
                }
            }
        }

        /// <summary>Name of the track's current animation, or null when the track is empty.</summary>
        internal string CurrentName(int trackIndex)
        {
            List<TrackEntry> track;
            return tracks.TryGetValue(trackIndex, out track) && track.Count > 0 ? track[0].name : null;
        }

        List<TrackEntry> Track(int trackIndex)
        {
            List<TrackEntry> track;
            if (!tracks.TryGetValue(trackIndex, out track))
            {
                track = new List<TrackEntry>();
                tracks.Add(trackIndex, track);
            }
            return track;
        }
    }
}
