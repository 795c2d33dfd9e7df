// Stand-in for Spine's TrackEntry: an animation playing on a track; without skeleton data it has no length.
namespace Spine
{
	public class TrackEntry
	{
		public TrackEntry(string animationName)
		{
			AnimationName = animationName;
		}

		public string AnimationName { get; private set; }

		public float endTime
		{
			get { return 0f; }
		}
	}
}
