using System.Collections;

/// <summary>
/// Keeps the session cookie that authorized.php sets ("auth..."), sent back as the "Cookie"
/// header of every web request and split by the socket login.
/// </summary>
public class Cookie
{
	#region Instance
	private static Cookie _instance = null;

	public static Cookie Instance()
	{
		if (_instance == null)
			_instance = new Cookie();

		return _instance;
	}
	#endregion

	private string _cookie = null;

	/// <summary>
	/// The request headers: holds "Cookie" once a cookie is set, else is empty.
	/// </summary>
	public Hashtable GetCookie
	{
		get
		{
			Hashtable header = new Hashtable();
			if (!string.IsNullOrEmpty(_cookie))
				header.Add("Cookie", _cookie);
			return header;
		}
	}

	public void SetCookie(string cookie)
	{
		_cookie = cookie;
	}

	public void ClearCookie()
	{
		_cookie = null;
	}
}
