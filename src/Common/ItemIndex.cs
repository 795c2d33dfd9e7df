namespace Common
{
	/// <summary>
	/// Item index of a socket item-use reply; the same numbers PvPSocketManager.PvpItemUse sends.
	/// </summary>
	public enum ItemIndex
	{
		Card = 4,
		Single = 5,
		HP40 = 7,
	}
}
