/*
 * Data holder for one server card action: picked and target card, owner ID and set ID, each a
 * property over a public field.
 */
using UnityEngine;

public class PvPPlayCardSet
{
	public int _pickCard = 0;
	public int _targetCard = 0;
	public int _cardOwnerID = 0;
	public int _SetId = 0;
	
	public int PickCard
	{
		set{_pickCard = value;}
		get{return _pickCard;}
	}
	
	public int TargetCard
	{
		set{_targetCard = value;}
		get{return _targetCard;}
	}
	
	public int CardOwnerID
	{
		set{_cardOwnerID = value;}
		get{return _cardOwnerID;}
	}
	
	public int SetId
	{
		set{_SetId = value;}
		get{return _SetId;}
	}
	
}
