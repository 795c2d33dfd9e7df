namespace Common
{
	/// <summary>
	/// A fresh egg draws its step from 1 and 2, so the numbering starts at 1.
	/// </summary>
	public enum BirdEggStep
	{
		EGG = 1,
		CRASHEGG = 2,
		BIRD = 3,
	}
}
