/*
 * Play direction, enable and disable rule enums; Reverse and DisableAfterReverse share value -1.
 */
namespace AnimationOrTween
{
	public enum Direction
	{
		Toggle = 0,
		Forward = 1,
		Reverse = -1,
	}

	public enum EnableCondition
	{
		DoNothing = 0,
		EnableThenPlay = 1,
	}

	public enum DisableCondition
	{
		DoNotDisable = 0,
		DisableAfterForward = 1,
		DisableAfterReverse = -1,
	}
}
