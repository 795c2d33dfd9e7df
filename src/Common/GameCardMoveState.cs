namespace Common
{
	public enum GameCardMoveState
	{
		NONE,
		None = NONE,
		MOVE,
	}
}
