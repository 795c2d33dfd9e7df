// 매칭종류별(발모코~그외) 딕셔너리(서버에서 받은 보드배열 타입별 정리)
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds two int-keyed dictionaries of card lists, both created empty so callers can add without
/// null checks.
/// </summary>
public class PvPMatchingInfo
{
	public Dictionary<int,List<PvPCardInfor>> MatchingCardDictionary = new Dictionary<int, List<PvPCardInfor>>();
	public Dictionary<int,List<PvPSprayCard>> SprayCardDictionary = new Dictionary<int, List<PvPSprayCard>>();

}
