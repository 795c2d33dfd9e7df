// Stand-in for Spine's SkeletonAnimation (it implements the game's copy of Spine's ISkeletonAnimation): setting AnimationName starts that animation on track 0.
using UnityEngine;

public class SkeletonAnimation : SkeletonRenderer, ISkeletonAnimation
{
	public bool loop;
	public Spine.AnimationState state = new Spine.AnimationState();

	public event UpdateBonesDelegate UpdateLocal;
	public event UpdateBonesDelegate UpdateWorld;
	public event UpdateBonesDelegate UpdateComplete;

	public Spine.Skeleton Skeleton
	{
		get { return skeleton; }
	}

	public string AnimationName
	{
		get
		{
			Spine.TrackEntry entry = state.GetCurrent(0);
			return entry != null ? entry.AnimationName : null;
		}
		set
		{
			state.SetAnimation(0, value);
		}
	}

	void Update()
	{
		if (UpdateLocal != null) UpdateLocal(this);
	}

	public void LateUpdate()
	{
		if (UpdateWorld != null) UpdateWorld(this);
		if (UpdateComplete != null) UpdateComplete(this);
	}
}
