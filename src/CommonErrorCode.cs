/// <summary>
/// Web response codes of the stage start. DUPLICATE_CONNECT follows the last code of
/// WebProtocolErrorManager.ErrorCode.
/// </summary>
public enum CommonErrorCode
{
	SUCCEED = 0,
	DUPLICATE_CONNECT = 26,
}
