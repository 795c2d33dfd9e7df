// Stand-in for Spine's SkeletonRenderer: the component holding a skeleton (nothing is drawn).
using UnityEngine;

public class SkeletonRenderer : MonoBehaviour
{
	public Spine.Skeleton skeleton = new Spine.Skeleton();
}
