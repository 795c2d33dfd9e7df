public class Protocols
{
	/// <summary>
	/// Kakao message status of a sent ticket; 0 means sent, so the codes start at 1.
	/// </summary>
	public enum KakaoErrCode
	{
		MSG_BLOCK_CONNECTION_INACTIVE = 1,
		MSG_BLOCK_INVALID_RECEIVER = 2,
		MSG_BLOCK_SEND_BLOCKED = 3,
	}
}
