namespace Common
{
	public enum GameState
	{
		GamePlay,
		GameItem,
		GamePause,
		GameEnd,
		GameResult,
	}
}
