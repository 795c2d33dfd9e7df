namespace Common
{
	/// <summary>
	/// Turn owner. The server's turn and user flag bytes are 0 for player 1 (this client's own
	/// side in the casts) and 1 for player 2, so each side has one number under several names.
	/// </summary>
	public enum Phase
	{
		MyTurn = 0,
		PlayerTurn = MyTurn,
		Player1 = MyTurn,

		EnemyTurn = 1,
		OPPONENT = EnemyTurn,
		Player2 = EnemyTurn,

		Wait = 2,
		Neutral = 3,
	}
}
