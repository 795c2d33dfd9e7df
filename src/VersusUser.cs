/*
 * Holds one versus participant's user index, costume index and turn flag, set in the constructor
 * and read through getters.
 */
using UnityEngine;

public class VersusUser
{
	string _userIndex = string.Empty;
	int _costumeIndex;
	bool _turn;
	
	public VersusUser( string userIndex, int costumeIndex , bool turn)
	{
		_userIndex = userIndex;
		_costumeIndex = costumeIndex;
		_turn = turn;
	}
	
	public string GetUserIndex()
	{
		return _userIndex;
	}
	
	public int GetCostumeIndex()
	{
		return _costumeIndex;
	}

	public bool GetTurn()
	{
		return _turn;
	}
}
