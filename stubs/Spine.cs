// Stand-in for the Spine runtime (Spine, Spine.Unity): track entries play for a nominal second; a
// non-looping one then ends and raises Complete. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class Animation
    {
        public string Name { get; internal set; }
    }

    public class TrackEntry
    {
        public Animation Animation { get; internal set; }
        internal bool loop;
        internal float time;
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public event TrackEntryDelegate Complete;
        /// <summary>
        /// Every animation lasts this one second here, whatever its real length in the skeleton
        /// data.
        /// </summary>
        internal const float Nominal = 1;
        readonly SortedDictionary<int, TrackEntry> tracks = new SortedDictionary<int, TrackEntry>();

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) =>
            tracks[trackIndex] = new TrackEntry { Animation = new Animation { Name = animationName }, loop = loop };

        public void ClearTracks() => tracks.Clear();

        internal void Update(float delta)
        {
            foreach (var pair in new List<KeyValuePair<int, TrackEntry>>(tracks))
            {
                var entry = pair.Value;
                entry.time += delta;
                if (entry.loop || entry.time < Nominal || !tracks.ContainsValue(entry)) continue;
                tracks.Remove(pair.Key);
                Complete?.Invoke(entry);
            }
        }
    }

    public class Skeleton
    {
        public void SetSlotsToSetupPose() { }
    }
}

namespace Spine.Unity
{
    public class SkeletonDataAsset : ScriptableObject { }

    public class SkeletonGraphic : UnityEngine.UI.Graphic
    {
        static readonly List<SkeletonGraphic> all = new List<SkeletonGraphic>();
        public SkeletonDataAsset skeletonDataAsset;
        public AnimationState AnimationState { get; private set; }
        public Skeleton Skeleton { get; private set; }

        static SkeletonGraphic() => Engine.FrameHooks.Add(() =>
        {
            all.RemoveAll(g => g.destroyed);
            foreach (var g in all.ToArray())
            {
                if (g.isActiveAndEnabled) g.AnimationState?.Update(Time.deltaTime);
            }
        });

        public SkeletonGraphic() => all.Add(this);

        /// <summary>
        /// Always makes a fresh state and skeleton and ignores overwrite, where Spine skips
        /// reinitialising a valid graphic unless overwrite is true.
        /// </summary>
        public void Initialize(bool overwrite)
        {
            AnimationState = new AnimationState();
            Skeleton = new Skeleton();
        }
    }
}
