/*
 * Hands out a lazily created singleton that reports a fixed version string and version code
 * compiled into the class.
 */
using UnityEngine;

public class VersionManager
{
	const string _key = "GAME_VERSION";
	const string _currentVersion = "1.1.8";
	const int	_currentVersionCode = 19;

	private string _version;
#region Accessor functions
	private static VersionManager _instance = null;
	public static VersionManager GetSharedInstance()
	{
		if( _instance == null )
		{
			_instance = new VersionManager();
		}
		return _instance;
	}

	public static VersionManager GetInstance()
	{
		// Returns null until GetSharedInstance has created the instance.
		return _instance;
	}

	#region setter/getter

	public string GetVersion()
	{
		return _currentVersion;
	}
	
	public void SetVersion(string version)
	{
	}

	public int GetVersionCode()
	{
		return _currentVersionCode;
	}
	#endregion
#endregion
}
