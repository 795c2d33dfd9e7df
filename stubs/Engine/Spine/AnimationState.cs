// Stand-in for Spine's AnimationState: the animation set on each track.
using System.Collections.Generic;

namespace Spine
{
	public class AnimationState
	{
		readonly Dictionary<int, TrackEntry> _tracks = new Dictionary<int, TrackEntry>();

		internal TrackEntry SetAnimation(int trackIndex, string animationName)
		{
			TrackEntry entry = new TrackEntry(animationName);
			_tracks[trackIndex] = entry;
			return entry;
		}

		public TrackEntry GetCurrent(int trackIndex)
		{
			TrackEntry entry;
			return _tracks.TryGetValue(trackIndex, out entry) ? entry : null;
		}
	}
}
