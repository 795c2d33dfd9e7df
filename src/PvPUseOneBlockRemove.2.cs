/*
 * Data holder for the target card index of a removal item.
 */
using UnityEngine;

public class PvPUseOneBlockRemove
{
	public int _targetcardindex;
	
	public int TargetCardIndex
	{
		set{_targetcardindex= value;}
		get{return _targetcardindex;}
	}
	
}
