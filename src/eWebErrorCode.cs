/// <summary>
/// Web response codes: 0 means success, and 304 has its own entry.
/// </summary>
public enum eWebErrorCode
{
	SUCCESS = 0,
	ERR_POP_TITLE_NETWORK_ERROR_304 = 304,
}
