/*
 * Plain data holders: a wrapper around a list of user records, and one record of per-user fields
 * such as turn side, HP, levels and profile text.
 */
using UnityEngine;
using Common;
using System.Collections.Generic;
public class PvPUserInfomations{
    /// <summary>
    /// The list starts empty, not null.
    /// </summary>
    public List<PvPUserInfo> info = new List<PvPUserInfo>();
}

public class PvPUserInfo 
{
	public ulong _idx;
	
	
	public Phase turn;
	public ulong _costume;
	
	public int _maxHP;
	public string _nickname;
	public int _grade;
	public int _Rank;
	
	public string _kakaoPicUrl;
	public string _comment;
	public int _winCount;

	public int _hplevel;
	public int _skilllevel;
}
