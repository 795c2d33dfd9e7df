namespace Common
{
	/// <summary>
	/// The numbers are the keys of the user's item inventory: 1-3 the ready items, 4-7 the in-game
	/// items (the same slots the web and socket item indices use).
	/// </summary>
	public enum ItemType
	{
		ONECARDCLEAR = 1,
		THREELINE = 2,
		MOVE3PLUS = 3,
		ONEBLOCK = 4,
		ONELINE = 5,
		CARD1PLUS = 6,
		HPRecover = 7,
		MOVE5PLUS = 8,
		Heart5 = 9,
		MAX = 10,
	}
}
