namespace Common
{
	/// <summary>
	/// Stage, STAGE and GAME_1 are one mode (normal stages) under three names.
	/// </summary>
	public enum GameType
	{
		Stage,
		STAGE = Stage,
		GAME_1 = Stage,
		PVE,
		PVP,
	}
}
