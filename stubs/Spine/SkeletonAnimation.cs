// Stand-in for the Spine Unity runtime (Spine.Unity): SkeletonDataAsset and the SkeletonAnimation component that plays tracks each frame.
using System;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonDataAsset : ScriptableObject
    {
        public SkeletonData skeletonData;

        public SkeletonData GetSkeletonData(bool quiet) { return skeletonData; }
    }

    /// <summary>Marks a string field as a Spine animation name (inspector hint).</summary>
    public class SpineAnimation : Attribute
    {
    }

    public class SkeletonAnimation : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName;
        public float timeScale = 1;
        public bool loop;
        [SerializeField] string _animationName;
        [NonSerialized] Skeleton _skeleton;
        [NonSerialized] AnimationState _state;

        public SkeletonDataAsset SkeletonDataAsset { get { return skeletonDataAsset; } }
        public bool valid { get { return _state != null; } }

        public Skeleton skeleton { get { Initialize(false); return _skeleton; } }
        public AnimationState state { get { Initialize(false); return _state; } }

        /// <summary>The animation playing on track 0; setting it plays it (looping per `loop`), empty clears the track.</summary>
        public string AnimationName
        {
            get { return valid ? _state.GetCurrent(0)?.Animation.Name : _animationName; }
            set
            {
                _animationName = value;
                if (!valid) return;
                if (string.IsNullOrEmpty(value)) _state.ClearTrack(0);
                else _state.SetAnimation(0, value, loop);
            }
        }

        /// <summary>Builds the skeleton and animation state from skeletonDataAsset (again if overwrite).</summary>
        public void Initialize(bool overwrite)
        {
            if (valid && !overwrite) return;
            _skeleton = null;
            _state = null;
            SkeletonData data = skeletonDataAsset == null ? null : skeletonDataAsset.GetSkeletonData(false);
            if (data == null) return;
            _skeleton = new Skeleton(data);
            if (!string.IsNullOrEmpty(initialSkinName) && initialSkinName != "default")
                _skeleton.SetSkin(initialSkinName);
            _state = new AnimationState(new AnimationStateData(data));
            if (!string.IsNullOrEmpty(_animationName))
                _state.SetAnimation(0, _animationName, loop);
        }

        void Awake()
        {
            Initialize(false);
        }

        void Update()
        {
            if (!valid) return;
            _state.Update(Time.deltaTime * timeScale);
            _skeleton.UpdateWorldTransform();
        }
    }
}
