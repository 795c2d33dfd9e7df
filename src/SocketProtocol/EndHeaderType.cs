namespace SocketProtocol
{
	/// <summary>
	/// Sub header under HeaderType.ENDPROC; the LoseCancle reply comes back as 6/0.
	/// </summary>
	public enum EndHeaderType : byte
	{
		ENDDISCONNECT = 0,
	}
}
