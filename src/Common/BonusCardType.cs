namespace Common
{
	/// <summary>
	/// Read from the socket as a byte; EffectManager builds the effects of 2 to 4 by number. MAX
	/// marks a used bonus card.
	/// </summary>
	public enum BonusCardType
	{
		PlusOne = 1,
		PlusTwo = 2,
		Double = 3,
		BbukCard = 4,
		AllOne = 5,
		MAX = 6,
	}
}
