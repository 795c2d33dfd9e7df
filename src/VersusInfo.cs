/*
 * Holds a versus match's mode and user array, both set by the constructor.
 */
using UnityEngine;

public class VersusInfo
{
	VersusMode _mode;
	VersusUser[] _users = new VersusUser[2];
	
	public VersusInfo( VersusMode mode, VersusUser[] users)
	{
		_mode = mode;
		_users = users;
	}
	
	public VersusMode GetMode()
	{
		return _mode;
	}
	
	public VersusUser[] GetUsers()
	{
		return _users;
	}
}
