// Stand-in for the Spine runtime's engine components: SkeletonAnimation keeps a Skeleton and an AnimationState and advances it each frame; drawing is not rebuilt.
using UnityEngine;

namespace Spine.Unity
{
    public class AtlasAsset : UnityEngine.Object
    {
        public TextAsset atlasFile;
        public Material[] materials;

        public static T CreateInstance<T>() where T : AtlasAsset, new()
        {
            return new T();
        }
    }

    public class SkeletonDataAsset : UnityEngine.Object
    {
        public AtlasAsset[] atlasAssets = new AtlasAsset[0];

        /// <summary>
        /// The events a designer keyed on each animation's timeline: by animation name, (time in seconds, event name).
        /// </summary>
        public System.Collections.Generic.Dictionary<string, System.Collections.Generic.KeyValuePair<float, string>[]> events =
            new System.Collections.Generic.Dictionary<string, System.Collections.Generic.KeyValuePair<float, string>[]>();
    }

    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;

        [System.NonSerialized] Skeleton skeletonOf;

        /// <summary>
        /// Made on first use for this component; a copy of the component makes its own.
        /// </summary>
        public Skeleton skeleton
        {
            get
            {
                if (skeletonOf == null || !ReferenceEquals(skeletonOf.owner, this))
                {
                    skeletonOf = new Skeleton { owner = this };
                }
                return skeletonOf;
            }
        }
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        public bool loop;

        [SerializeField] string _animationName;
        [System.NonSerialized] AnimationState stateOf;

        public AnimationState state
        {
            get
            {
                if (stateOf == null || !ReferenceEquals(stateOf.owner, this))
                {
                    stateOf = new AnimationState { owner = this };
                    if (!string.IsNullOrEmpty(_animationName))
                    {
                        stateOf.SetAnimation(0, _animationName, loop);
                    }
                    else if (Placeholder.IsPlaceholder(gameObject))
                    {
                        // A skeleton made for missing content plays a blank animation, as its prefab would play its own.
                        stateOf.SetAnimation(0, string.Empty, loop);
                    }
                }
                return stateOf;
            }
        }

        /// <summary>
        /// The animation of track 0; setting a different one plays it there with `loop`.
        /// </summary>
        public string AnimationName
        {
            get
            {
                TrackEntry entry = state.GetCurrent(0);
                return entry == null ? null : entry.animation.name;
            }
            set
            {
                if (_animationName == value && state.GetCurrent(0) != null)
                {
                    return;
                }
                _animationName = value;
                if (string.IsNullOrEmpty(value))
                {
                    state.ClearTrack(0);
                }
                else
                {
                    state.SetAnimation(0, value, loop);
                }
            }
        }

        void Update()
        {
            state.Update(Time.deltaTime);
        }
    }
}
