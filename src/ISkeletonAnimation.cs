using UnityEngine;

/// <summary>
/// Handlers receive the raising renderer, so one handler can serve several skeletons and still tell
/// them apart.
/// </summary>
public delegate void UpdateBonesDelegate(SkeletonRenderer skeletonRenderer);

// This interface is used by both SkeletonAnimation and SkeletonAnimator.
// It is designed to make switching between these easier.
public interface ISkeletonAnimation {
	// Events from SkeletonRenderer
	// Raised every Update() after bones are updated.
	event UpdateBonesDelegate UpdateLocal;
	// Raised at the end of LateUpdate() after everything.
	event UpdateBonesDelegate UpdateWorld;
	// Raised at the end of LateUpdate() on the last frame after everything.
	event UpdateBonesDelegate UpdateComplete;

	// Called at the end of SkeletonRenderer.LateUpdate.
	void LateUpdate();

	// Retrieves the underlying Skeleton object.
	Spine.Skeleton Skeleton { get; }
}
