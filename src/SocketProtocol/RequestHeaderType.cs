namespace SocketProtocol
{
	/// <summary>
	/// Sub header under HeaderType.REQUEST; the emoticon reply comes back as 1/6.
	/// </summary>
	public enum RequestHeaderType : byte
	{
		EMOTICON = 6,
	}
}
