// Stand-in for the Spine runtime's Unity components (namespace Spine.Unity): SkeletonAnimation, a
// component whose AnimationState advances with the frame time in its Update (nothing is drawn), and
// SkeletonDataAsset, the asset type the src/Spine interfaces name.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        [System.NonSerialized]
        AnimationState state;

        public AnimationState AnimationState
        {
            get
            {
                if (state == null)
                    state = new AnimationState();
                return state;
            }
        }

        void Update()
        {
            AnimationState.Update(Time.deltaTime);
        }
    }

    public class SkeletonDataAsset : ScriptableObject
    {
    }
}
