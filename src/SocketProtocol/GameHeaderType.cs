namespace SocketProtocol
{
	/// <summary>
	/// Sub header under HeaderType.GAME, as the play replies come back (0 loading complete,
	/// 1 move, 2 item use, 4 result).
	/// </summary>
	public enum GameHeaderType : byte
	{
		GAMELOADINGCOMPLETE = 0,
		MOVE = 1,
		USEITEM = 2,
		RESULT = 4,
	}
}
