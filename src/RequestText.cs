/// <summary>
/// Named script texts for StageTextScirptController.GetTextIndex.
/// </summary>
public enum RequestText
{
	STORE_NOT_CONNECT,
	CHAIN,
}
