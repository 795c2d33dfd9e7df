/// <summary>
/// Item index sent to the web server and used as the inventory key: the ONEBLOCK, ONELINE,
/// CARD1PLUS and HPRecover slots.
/// </summary>
public enum ItemKind
{
	HAND = 4,
	PLUS = 5,
	PIG = 6,
	HEALITEM = 7,
}
