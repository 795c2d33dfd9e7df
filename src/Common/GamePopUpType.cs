namespace Common
{
	public enum GamePopUpType
	{
		FiveMove,
		Wall,
		OneBlock,
		ItemLock,
	}
}
