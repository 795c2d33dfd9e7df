public class SceneDataTransfer
{
	/// <summary>
	/// Item inventory keys of the items the tutorial stages 8, 11 and 27 hand out: the in-game
	/// items in the order they unlock (ONEBLOCK, ONELINE, CARD1PLUS).
	/// </summary>
	public enum PVPGameRule
	{
		ESOTERIC_BROOM = 4,
		REROLL = 5,
		MYSTIC_MIRROR = 6,
	}
}
