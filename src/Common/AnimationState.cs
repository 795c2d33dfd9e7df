namespace Common
{
	/// <summary>
	/// Character animation. HI to KID are the emotion clips and stay contiguous, because a random
	/// one is picked by number.
	/// </summary>
	public enum AnimationState
	{
		Idle,
		AttackReady,
		Attack,
		Damage,
		HI,
		LIKE,
		SAD,
		ANGLY,
		KID,
	}
}
