namespace Common
{
	public enum WalletItemType
	{
		Coin,
		Gem,
		Heart,
	}
}
