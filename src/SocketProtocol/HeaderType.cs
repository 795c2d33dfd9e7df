namespace SocketProtocol
{
	/// <summary>
	/// Main header byte of a packet, the same numbers Response.SwitchResponse dispatches on
	/// (1 room and C2C requests, 3 play, 6 end, 100 errors).
	/// </summary>
	public enum HeaderType : byte
	{
		REQUEST = 1,
		GAME = 3,
		ENDPROC = 6,
		ERRORTEST = 100,
	}
}
