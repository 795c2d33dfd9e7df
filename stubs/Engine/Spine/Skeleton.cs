// Stand-in for Spine's Skeleton: keeps its horizontal flip (both spellings of the runtime are set).
namespace Spine
{
	public class Skeleton
	{
		public bool FlipX { get; set; }

		public bool flipX
		{
			get { return FlipX; }
			set { FlipX = value; }
		}
	}
}
