/// <summary>
/// Compared with GamePlayManager's Common.Phase turns, so it is a Phase itself.
/// </summary>
public static class TurnIndex
{
	public const Common.Phase MyTurn = Common.Phase.MyTurn;
}
