namespace Common
{
	public enum CardState
	{
		NORMAL,
		ICE,
		BRICK,
		STEP,
		SWITCH,
		ADDEFFECT,
		FIRE,
	}
}
