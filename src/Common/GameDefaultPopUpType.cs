namespace Common
{
	public enum GameDefaultPopUpType
	{
		Retry,
		GameRetry,
		GameOut,
		AppQuit,
		PVPLose,
	}
}
