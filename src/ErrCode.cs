/// <summary>
/// Web response codes of the costume purchase; the same numbers as WebProtocolErrorManager.ErrorCode
/// (NotEnoughGem 9, NotEnoughCoin 23, NotEnoughStar 25).
/// </summary>
public enum ErrCode
{
	ErrSuccess = 0,
	ErrGemNotEnoughMoney = 9,
	ErrCoinNotEnoughMoney = 23,
	ErrCashNotEnoughMoney = 25,
}
