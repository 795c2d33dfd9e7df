/// <summary>
/// Compared with an int response code without a cast, so the codes are int constants.
/// </summary>
public static class WebErrorCode
{
	public const int SUCCESS = 0;
}
