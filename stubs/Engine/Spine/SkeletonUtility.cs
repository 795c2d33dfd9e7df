// Stand-in for Spine's SkeletonUtility: finds the skeleton animation on its object.
using UnityEngine;

public class SkeletonUtility : MonoBehaviour
{
	public SkeletonRenderer skeletonRenderer;

	void Awake()
	{
		skeletonRenderer = GetComponent<SkeletonAnimation>();
		if (skeletonRenderer == null)
		{
			skeletonRenderer = gameObject.AddComponent<SkeletonAnimation>();
		}
	}
}
