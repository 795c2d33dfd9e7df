namespace SocketProtocol
{
	/// <summary>
	/// Sub header under HeaderType.ERRORTEST.
	/// </summary>
	public enum ErrorHeaderType : byte
	{
		BUFFER_OVERFLOW = 0,
	}
}
