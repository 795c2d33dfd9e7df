/*
 * Plain container of public fields for one PvP play: picked and target positions, match and bonus
 * outcome, shuffle data, damage and both players' HP. Every collection and position is created at
 * construction, so none starts null.
 */
using UnityEngine;
using System.Collections.Generic;


public class PvPPlayCardSet
{
	public bool _ismatchSuccess;

	public CardPosition _pickCard = new CardPosition();
	public CardPosition _targetCard = new CardPosition();
	public Common.Phase _turn;

	/// <summary>
	/// Maps an int key to a PvPMatchingInfo, each with its own card and spray dictionaries.
	/// </summary>
	public Dictionary<int,PvPMatchingInfo> PvPMatchingInfoDic = new Dictionary<int, PvPMatchingInfo>();

	public Dictionary<int,List<PvPCardInfor>> CardTypeMapDictionary = new Dictionary<int, List<PvPCardInfor>>();
	public List<PvPCardInfor> ShuffleCardList = new List<PvPCardInfor>();

	public Common.BonusCardType _BonusSpecialtype;
	public Common.CardType _BonusCardType;
	public CardPosition _BounsCardIndex = new CardPosition ();
	public bool _IsBonusCardMatching;

	// 턴당 연쇄매칭 수
	public Dictionary<int,Dictionary<int,List<int>>> ScoreDic = new Dictionary<int, Dictionary<int, List<int>>>();


	public Dictionary<int,int> TurnDamageDic = new Dictionary<int, int>();

	public int _EventCount;
	public int _currontCount;
	public bool _IsShuffle;
	public int ItemDamage;
	public bool _isGameEnd;
	public int _player1Hp;
	public int _player2Hp;


}
