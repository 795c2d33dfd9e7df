namespace Common
{
	public enum PVPWinState
	{
		None,
		Win,
		Lose,
	}
}
