/// <summary>
/// Five card AI moves: None plus four directions, valued 0 to 4.
/// </summary>
public enum CardAIMoveType
{
	None,
	Right,
	Left,
	Top,
	Bottom,
}
