/*
 * Contracts for Spine components in Unity: a skeleton animation exposes three bone-update events
 * whose delegate receives the component itself, plus LateUpdate and its Skeleton. Two more
 * interfaces give access to skeleton data and to an animation state.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

namespace Spine.Unity {
	public delegate void UpdateBonesDelegate (ISkeletonAnimation animatedSkeletonComponent);

	public interface ISkeletonAnimation {
		event UpdateBonesDelegate UpdateLocal;
		event UpdateBonesDelegate UpdateWorld;
		event UpdateBonesDelegate UpdateComplete;

		void LateUpdate ();
		Skeleton Skeleton { get; }
	}

	public interface ISkeletonComponent {
		SkeletonDataAsset SkeletonDataAsset { get; }
		Skeleton Skeleton { get; }
	}

	public interface IAnimationStateComponent {
		AnimationState AnimationState { get; }
	}
}
