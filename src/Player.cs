/*
 * Serializable record of one player's name, hit points and two per-card-type tallies, card totals
 * and turn damage.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Player
{
	public string Name;
	public int GOCount;
	public int _hp = 150;
	public int _maxhp = 150;
	public Dictionary<Common.CardType,int> _CardTotalDictionary = new Dictionary<Common.CardType, int>();
	public Dictionary<Common.CardType,int> _TurnDamageDic = new Dictionary<Common.CardType, int>();

	public Player(){
		// Adds card type values 0 through 4 with zero to both dictionaries, so indexer reads of
		// those types find a key.
		for(int cardtype = 0; cardtype < 5; cardtype++ )
		{
			_CardTotalDictionary.Add((Common.CardType)cardtype, 0);
			_TurnDamageDic.Add((Common.CardType)cardtype, 0);
		}
	}

}
