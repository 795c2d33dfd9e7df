namespace Common
{
	/// <summary>
	/// Sent to the socket server as a byte. Button i of the emoticon panel (Like, Sad, Angry,
	/// Joke, Hello) is type i + 1.
	/// </summary>
	public enum PvPEmoticonType
	{
		LIKE = 1,
		SAD = 2,
		ANGLY = 3,
		KID = 4,
		HI = 5,
	}
}
