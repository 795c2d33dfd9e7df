/// <summary>
/// Web response codes of the friend heart; 16 is WebProtocolErrorManager.ErrorCode.DisabledSendHeartTime.
/// </summary>
public enum ErrorCodeType
{
	GracefulError_OK = 0,
	Error_AlreadySendFriendHeart = 16,
}
