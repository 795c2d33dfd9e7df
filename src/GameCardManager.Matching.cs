/*
 * Resolves every match in _allMatchingList in phases, each separated by waits so the animations
 * can play. First it flags all matched cards. Next, matches of four or more cards get effects,
 * level-ups along their line and, for five-style matches, a star spread to every card of the same
 * type. Then each match is scored from its cards' levels, adjusted by fire cards and the bonus
 * card, and added to TempTotalScore, with PVE moving the total into AttackScore. It shares board
 * state through _cardArray, _bonusCard, _GoCount and the picked and target positions, and it
 * always ends by starting either TenGoEventPlay or ProcessDropCard.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using Common;

public partial class GameCardManager : MonoBehaviour
{
	/// <summary>
	/// Runs as a coroutine, so it must be started with StartCoroutine; it does not return until
	/// every phase and its waits have finished.
	/// </summary>
	public IEnumerator ProcessMatching ()
	{
		print ("ProcessMatching");

		yield return new WaitForSeconds (0.2f);
		// Only matches of four or more positions get the extra effects, line level-ups and star
		// rewards; three-card matches go straight to scoring.
		List<MatchingInfo> FourMatchingList = _allMatchingList.FindAll (istype => istype._matchingPosition.Count >= 4);
		// Holds the summed levels of cards reached by the star spread for each match; the scoring
		// loop below adds these to that match's score.
		Dictionary<MatchingInfo,int> plusLevelCount = new Dictionary<MatchingInfo, int> ();

		// Every matched card is flagged before any animation runs; empty cells are skipped.
		for (int i = 0; i < _allMatchingList.Count; i++) {
			MatchingInfo OB = _allMatchingList [i];
			for (int j = 0; j < OB._matchingPosition.Count; j++) {
				CardController cardController = _cardArray [OB._matchingPosition [j].x, OB._matchingPosition [j].y];
				if (cardController == null) {
					continue;
				}
				cardController.SetIsMatch (true);
			}
		}

		if (FourMatchingList.Count > 0) {
			for (int i = 0; i < FourMatchingList.Count; i++) {
				// On the first go, when the bonus card is a BbukCard, all four-plus rewards are
				// skipped for every match.
				if (_GoCount == 0 && _bonusCard != null && _bonusCard._bonusCardType == BonusCardType.BbukCard) {
					continue;
				}

				print ("Count " + FourMatchingList [i]._matchingPosition.Count);

				// Set for a five-card line that is not a plus shape, or as IsProcess5Match decides
				// for six or more cards; it gates the same-type star spread further down.
				bool xxTT = false;

				if (FourMatchingList [i]._matchingPosition.Count == 4) {
					// Picks the effect variant by how many positions have an x different from the
					// root's. In a four-card run where x varies, the other three differ, so
					// variant 1 plays; if all four share x, none differ and variant 2 plays. The
					// effect is anchored on the second position.
					if (FourMatchingList [i]._matchingPosition.FindAll (istype => istype.x != FourMatchingList [i]._rootCtrlPosition.x).Count >= 3) {
						EffectManager.GetSharedInstance ().MatchCardEffectPlay (_cardArray [FourMatchingList [i]._matchingPosition [1].x, FourMatchingList [i]._matchingPosition [1].y].transform.position, 4, 1);
					} else {
						EffectManager.GetSharedInstance ().MatchCardEffectPlay (_cardArray [FourMatchingList [i]._matchingPosition [1].x, FourMatchingList [i]._matchingPosition [1].y].transform.position, 4, 2);
					}
					AudioManager.GetSharedInstance ().PlaySimpleSound ("Sounds/SE/0121_Pmg_e_4match", 1.0f);
				} else if (FourMatchingList [i]._matchingPosition.Count == 5) {
					// A plus-shaped five-card match plays variant 3 at the root with the
					// four-match sound and never sets xxTT.
					if (FourMatchingList [i]._IsplusMatching == false) {
						xxTT = true;
						if (FourMatchingList [i]._matchingPosition.FindAll (istype => istype.x != FourMatchingList [i]._rootCtrlPosition.x).Count >= 4) {
							EffectManager.GetSharedInstance ().MatchCardEffectPlay (_cardArray [FourMatchingList [i]._matchingPosition [2].x, FourMatchingList [i]._matchingPosition [2].y].transform.position, 5, 1);
						} else {
							EffectManager.GetSharedInstance ().MatchCardEffectPlay (_cardArray [FourMatchingList [i]._matchingPosition [2].x, FourMatchingList [i]._matchingPosition [2].y].transform.position, 5, 2);
						}

						AudioManager.GetSharedInstance ().PlaySimpleSound ("Sounds/SE/0121_Pmg_e_5match", 1.0f);
					} else {
						AudioManager.GetSharedInstance ().PlaySimpleSound ("Sounds/SE/0121_Pmg_e_4match", 1.0f);
						EffectManager.GetSharedInstance ().MatchCardEffectPlay (_cardArray [FourMatchingList [i]._rootCtrlPosition.x, FourMatchingList [i]._rootCtrlPosition.y].transform.position, 5, 3);
					}
				} else {
					// Matches of six or more cards anchor their effect on the root rather than on
					// a middle position.
					xxTT = IsProcess5Match (FourMatchingList [i]._matchingPosition, FourMatchingList [i]._rootCtrlPosition);

					if (FourMatchingList [i]._IsplusMatching == false) {
						if (FourMatchingList [i]._matchingPosition.FindAll (istype => istype.x != FourMatchingList [i]._rootCtrlPosition.x).Count >= 5) {
							EffectManager.GetSharedInstance ().MatchCardEffectPlay (_cardArray [FourMatchingList [i]._rootCtrlPosition.x, FourMatchingList [i]._rootCtrlPosition.y].transform.position, 5, 1);
						} else {
							EffectManager.GetSharedInstance ().MatchCardEffectPlay (_cardArray [FourMatchingList [i]._rootCtrlPosition.x, FourMatchingList [i]._rootCtrlPosition.y].transform.position, 5, 2);
						}
				
						AudioManager.GetSharedInstance ().PlaySimpleSound ("Sounds/SE/0121_Pmg_e_5match", 1.0f);
					} else {
						EffectManager.GetSharedInstance ().MatchCardEffectPlay (_cardArray [FourMatchingList [i]._rootCtrlPosition.x, FourMatchingList [i]._rootCtrlPosition.y].transform.position, 5, 3);
						AudioManager.GetSharedInstance ().PlaySimpleSound ("Sounds/SE/0121_Pmg_e_4match", 1.0f);
					}
				}
		
				// Every card of the match starts its four-plus animation before the shared 0.8
				// second wait.
				for (int j = 0; j < FourMatchingList [i]._matchingPosition.Count; j++) {
					_cardArray [FourMatchingList [i]._matchingPosition [j].x, FourMatchingList [i]._matchingPosition [j].y].CardMatch4PlusAnimation ();
				}
		
				yield return new WaitForSeconds (0.8f);

				if (FourMatchingList [i]._matchingPosition.Count > 3) {
					// Direction code passed to LineCardLevelUP: plus shape 2, width 0, height 1.
					// If none of the flags is set, the list stays empty and no card is levelled.
					List<CardController> LineCardLevelUP_AroundList = new List<CardController> ();
					if (FourMatchingList [i]._IsplusMatching) {
						LineCardLevelUP_AroundList = LineCardLevelUP (2, FourMatchingList [i]._rootCtrlPosition);
					} else if (FourMatchingList [i]._IsWidth) {
						LineCardLevelUP_AroundList = LineCardLevelUP (0, FourMatchingList [i]._rootCtrlPosition);
					} else if (FourMatchingList [i]._IsHeith) {
						LineCardLevelUP_AroundList = LineCardLevelUP (1, FourMatchingList [i]._rootCtrlPosition);
					}
	
					// Middle index of the match, e.g. five positions give (int)2.5 = 2 and four
					// give 2; its y, paired with the root's x, is where the stars start.
					int tempIntergerIndex = (int)(FourMatchingList [i]._matchingPosition.Count * 0.5f);
	
					for (int j = 0; j < LineCardLevelUP_AroundList.Count; j++) {
						// Cards that SpecialMatchingClearCard accepts are cleared instead of
						// levelled, with a 0.2 second pause for each.
						if (SpecialMatchingClearCard (_cardArray [LineCardLevelUP_AroundList [j].GetCardPosition ().x, LineCardLevelUP_AroundList [j].GetCardPosition ().y])) {
							_cardArray [LineCardLevelUP_AroundList [j].GetCardPosition ().x, LineCardLevelUP_AroundList [j].GetCardPosition ().y].ClearSpecialMatch ();
							yield return new WaitForSeconds (0.2f);
							continue;
						}
						// Every other card around the line goes up one level, with an effect and a
						// level point.
						_cardArray [LineCardLevelUP_AroundList [j].GetCardPosition ().x, LineCardLevelUP_AroundList [j].GetCardPosition ().y].SetCardLevel (_cardArray [LineCardLevelUP_AroundList [j].GetCardPosition ().x, LineCardLevelUP_AroundList [j].GetCardPosition ().y].GetCardLevel () + 1);
						EffectManager.GetSharedInstance ().CardLevelUpEffectPlay (_cardArray [LineCardLevelUP_AroundList [j].GetCardPosition ().x, LineCardLevelUP_AroundList [j].GetCardPosition ().y].transform.position);
						_cardArray [LineCardLevelUP_AroundList [j].GetCardPosition ().x, LineCardLevelUP_AroundList [j].GetCardPosition ().y].CardLevelUpPoint (1);
					}
					AudioManager.GetSharedInstance ().PlaySimpleSound ("Sounds/SE/Pmg_e_4match");
		
					// Spreads stars to every card of the root's type: locked cards are unlocked,
					// timer cards are skipped, and the levels of all the rest are summed into
					// plus_Count.
					if (xxTT && CheckLevelUpCardType (_cardArray [FourMatchingList [i]._rootCtrlPosition.x, FourMatchingList [i]._rootCtrlPosition.y], false)) {
						List<CardController> list_CardController = GetCardTypeList (_cardArray [FourMatchingList [i]._rootCtrlPosition.x, FourMatchingList [i]._rootCtrlPosition.y].GetCardType ());
		
						int plus_Count = 0;
		
						for (int j = 0; j < list_CardController.Count; j++) {
							if (list_CardController [j].GetIsLock ()) {
								list_CardController [j].ClearLock (list_CardController [j].GetCardPosition (), false);
							} else if (list_CardController [j].GetIsTimerCard ()) {
								continue;
							} else {
								StarMoveEffectController starMoveEffectController = EffectManager.GetSharedInstance ().CardLevelUpMoveStarEffectPlay (_cardArray [FourMatchingList [i]._rootCtrlPosition.x, FourMatchingList [i]._matchingPosition [tempIntergerIndex].y].transform.position, list_CardController [j].transform.position);
								starMoveEffectController.SetCardController (list_CardController [j], true);
								plus_Count += list_CardController [j].GetCardLevel ();
							}
						}
						// Accumulates per match, so plus counts for the same match add up instead
						// of failing on a duplicate key.
						if (!plusLevelCount.ContainsKey(FourMatchingList[i])) {
							plusLevelCount.Add (FourMatchingList [i], plus_Count);
						} else {
							plusLevelCount [FourMatchingList [i]] += plus_Count;
						}
						AudioManager.GetSharedInstance ().PlaySimpleSound ("Sounds/SE/resuseSE/Pmg_e_5matchV");
					}
					print ("RandomCard " + FourMatchingList [i]._matchingPosition.Count);
				}
			}

			// One extra wait after all four-plus matches, before scoring starts.
			yield return new WaitForSeconds (0.8f);
		}

		// _GoCount goes up once per call, and only in GamePlay or GameItem state; it is shown on
		// score labels, added to PVP scores and checked against ten at the end.
		if ((GamePlayManager.Instance.GetGameState () == GameState.GamePlay) || (GamePlayManager.Instance.GetGameState () == GameState.GameItem)) {
			_GoCount++;
		}

		for (int i = 0; i < _allMatchingList.Count; i++) {
			MatchingInfo temp_MatchingInfo = _allMatchingList [i];

			int tempMatchingRootCtrlStack = 0;
			int tempMatchingCache = 0;
			tempMatchingRootCtrlStack = temp_MatchingInfo._rootCtrlStack;
			tempMatchingCache = temp_MatchingInfo._matchingPosition.Count;

			int matchingAdd = 0;
			bool isRequest = false;
			bool isBonusRequest = false;
			bool isTimerRequest = false;
			IntDimension2 cPosition = temp_MatchingInfo._rootCtrlPosition;
			CardController rootCardController = _cardArray [cPosition.x, cPosition.y];

			CardType lastCardType = CardType.Blank;
			List<int> listTimerAdd = new List<int> ();

			// isRequest marks a match that contains the picked or the target position;
			// isBonusRequest also needs that position to be the bonus card's target and the bonus
			// to be a BbukCard.
			if (_PickCardPosition != null) {
				var _type = temp_MatchingInfo._matchingPosition.Find (istype => istype.x == _PickCardPosition.x && istype.y == _PickCardPosition.y);
				if (_type != null) {
					isRequest = true;
					if (_bonusCard != null) {
						if (_bonusCard.GetTargetPosition ().x == _type.x && _bonusCard.GetTargetPosition ().y == _type.y && _bonusCard.GetBonusCardType () == BonusCardType.BbukCard) {
							isBonusRequest = true;
						}
					}
				}
			}

			if (_TargetCardPosition != null) {
				var _type = temp_MatchingInfo._matchingPosition.Find (istype => istype.x == _TargetCardPosition.x && istype.y == _TargetCardPosition.y);
				if (_type != null) {
					isRequest = true;
					if (_bonusCard != null) {
						if (_bonusCard.GetTargetPosition ().x == _type.x && _bonusCard.GetTargetPosition ().y == _type.y && _bonusCard.GetBonusCardType () == BonusCardType.BbukCard) {
							isBonusRequest = true;
						}
					}
				}
			}

			// Any fire card in the match switches the whole match to fire handling.
			var _fireType = temp_MatchingInfo._matchingPosition.Find (istype =>
				(_cardArray [istype.x, istype.y].GetIsFireCard () == true));

			if (_fireType != null) {
				isTimerRequest = true;
			}

			for (int x = 0; x < temp_MatchingInfo._matchingPosition.Count; x++) {

				CardController cardController = _cardArray [temp_MatchingInfo._matchingPosition [x].x, temp_MatchingInfo._matchingPosition [x].y];
				if (cardController == null) {
					continue;
				}



				// Levels of unlocked cards are summed, but timer card levels are held apart and
				// added only after the bonus adjustments, so Double never multiplies them. E.g.
				// levels 2, 1 and 3 give 6, Double makes 12, and a timer level of 2 then gives 14.
				if (cardController.GetCardLevel () > 0 && cardController.GetIsLock () == false) {
					if (cardController.GetIsTimerCard () == false) {
						matchingAdd += cardController.GetCardLevel ();
					} else {
						listTimerAdd.Add (cardController.GetCardLevel ());
					}
				}

				// In PVP every matched card gets the effect and the turn tween; the sound plays
				// once, on the first card.
				if (GamePlayManager.Instance.GetGameType () == GameType.PVP) {
					EffectManager.GetSharedInstance ().PlayMatchingEffect (cardController.transform, Vector3.zero, cardController.GetCardType ());
					cardController.PvPTweenMatchingCard (GamePlayManager.Instance.GetPvPTurn ());
					if (x == 0)
						AudioManager.GetSharedInstance ().PlaySimpleSound ("Sounds/SE/Pmg_e_bonuscardtext");
				}
				else if(GamePlayManager.Instance.GetGameType() == GameType.PVE){
					// Only the sound depends on x == 0; the tween below runs for every card unless
					// a bonus card exists and this match is a bonus request.
					EffectManager.GetSharedInstance ().PlayMatchingEffect (cardController.transform, Vector3.zero, cardController.GetCardType ());
					if (x == 0)
						AudioManager.GetSharedInstance ().PlaySimpleSound ("Sounds/SE/Pmg_e_bonuscardtext");
						if (_bonusCard != null) {
							if(isBonusRequest == false)
								cardController.PvPTweenMatchingCard (GamePlayManager.Instance.GetPvPTurn ());
						} else {
							cardController.PvPTweenMatchingCard (GamePlayManager.Instance.GetPvPTurn ());
						}
					if (AroundLockBlockIsClear (cardController.GetCardPosition ())) {
					}
				} 
				else {

					// Stage mode: bird eggs skip the effects here and force isBonusRequest so the
					// merge animation below runs.
					if (cardController.GetCardType () != CardType.BirdEgg) {
						if (!isTimerRequest && !isBonusRequest) {
							EffectManager.GetSharedInstance ().PlayMatchingEffect (cardController.transform, Vector3.zero, cardController.GetCardType ());
							cardController.StageTweenMatchingCard ();
						} else if (isTimerRequest && !isBonusRequest) {
							// The level is added before this reset in the same pass, so a fire
							// match ends with matchingAdd at zero, and only timer levels and plus
							// counts added later remain.
							cardController.FireMatchingCard ();
							matchingAdd = 0;
						} else if (isTimerRequest && isBonusRequest) {
							cardController.FireMatchingCard ();
							matchingAdd = 0;
						}
					} else {
						isBonusRequest = true;
					}

					if (AroundLockBlockIsClear (cardController.GetCardPosition ())) {
					}
				}
				lastCardType = cardController.GetCardType ();
			}

			// Merge animation: the root card tweens in place and the others slide toward the
			// root's position; bird eggs always move, other cards only when isRequest is set.
			if (isBonusRequest && !isTimerRequest) {
				for (int x = 0; x < temp_MatchingInfo._matchingPosition.Count; x++) {
					CardController cardController = _cardArray [temp_MatchingInfo._matchingPosition [x].x, temp_MatchingInfo._matchingPosition [x].y];

					if ((temp_MatchingInfo._rootCtrlPosition.x == temp_MatchingInfo._matchingPosition [x].x && temp_MatchingInfo._rootCtrlPosition.y == temp_MatchingInfo._matchingPosition [x].y)) {
						if (cardController.GetCardType () == CardType.BirdEgg) {
							cardController.BirdTweenMatchingCard (true, Vector3.one, 0.74f);
						} else if (isRequest) {
							cardController.SumTweenMatchingCard (true, Vector3.one);
						}
					} else {
						if (cardController.GetCardType () == CardType.BirdEgg) {
							cardController.BirdTweenMatchingCard (false, IndexToPosition (new Vector2 (temp_MatchingInfo._rootCtrlPosition.x, temp_MatchingInfo._rootCtrlPosition.y)), 0.74f);
						} else if (isRequest) {
							cardController.SumTweenMatchingCard (false, IndexToPosition (new Vector2 (temp_MatchingInfo._rootCtrlPosition.x, temp_MatchingInfo._rootCtrlPosition.y)), _cardArray [temp_MatchingInfo._rootCtrlPosition.x, temp_MatchingInfo._rootCtrlPosition.y]);
						}
					}
				} 


				yield return new WaitForSeconds (0.5f);
			}



			// A fire match without a bonus gets a shorter wait.
			if (isTimerRequest && !isBonusRequest) {
				yield return new WaitForSeconds (0.2f);
			}

			// The plain match sound plays only for an ordinary three-card match.
			if (!isTimerRequest && !isBonusRequest && temp_MatchingInfo._matchingPosition.Count == 3) {
				AudioManager.GetSharedInstance ().PlaySimpleSound ("Sounds/SE/0121_Pmg_e_match", 1.0f);
			}

			// Adds the star-spread levels collected for this match in the four-plus phase.
			if (plusLevelCount.ContainsKey (temp_MatchingInfo)) {
				print("5 Matching LevelPoint : " + plusLevelCount[temp_MatchingInfo]);
				matchingAdd = matchingAdd + plusLevelCount [temp_MatchingInfo];
			}

			// Bonus adjustments apply only to a match the player touched, after a successful
			// bonus, and when the root is not a bird egg. PlusTwo and Double also need the root to
			// sit on the bonus card, e.g. 6 becomes 8 or 12; BbukCard zeroes the score.
			if (isRequest && isBonusSuccess && _cardArray [temp_MatchingInfo._rootCtrlPosition.x, temp_MatchingInfo._rootCtrlPosition.y].GetCardType () != CardType.BirdEgg && _bonusCard != null) {
				bool _IsRootCtrlPosition = false;
				if (temp_MatchingInfo._rootCtrlPosition.x == _bonusCard._cardposition.x && temp_MatchingInfo._rootCtrlPosition.y == _bonusCard._cardposition.y) {
					_IsRootCtrlPosition = true;
				}

				if (_bonusCard.GetBonusCardType () == BonusCardType.PlusOne && !isTimerRequest) {
				}
				else if (_bonusCard.GetBonusCardType () == BonusCardType.PlusTwo && _IsRootCtrlPosition && !isTimerRequest) {
					matchingAdd += 2;
				} else if (_bonusCard.GetBonusCardType () == BonusCardType.Double && _IsRootCtrlPosition && !isTimerRequest) {
					matchingAdd = matchingAdd * 2;
				} else if ((isBonusRequest && _bonusCard.GetBonusCardType () == BonusCardType.BbukCard)) {
					matchingAdd = 0;
				} else if (_bonusCard.GetBonusCardType () == BonusCardType.AllOne && _IsRootCtrlPosition) {
					// AllOne raises every non-timer card of the root's type by one level and
					// leaves matchingAdd unchanged.
					List<CardController> list_CardController = GetCardTypeList (_cardArray [temp_MatchingInfo._rootCtrlPosition.x, temp_MatchingInfo._rootCtrlPosition.y].GetCardType ());
					for (int k = 0; k < list_CardController.Count; k++) {
						if (list_CardController[k].GetIsTimerCard()) {
							continue;
						}
						list_CardController [k].SetCardLevel (list_CardController [k].GetCardLevel () + 1);
						list_CardController [k].CardLevelUpPoint (1);
						list_CardController [k].CardLevelUpAnimation ();
					}
				}
			}

			// Timer levels are added last, after the fire reset and the bonus adjustments.
			if (listTimerAdd.Count != 0) {
				for (int i3 = 0; i3 < listTimerAdd.Count; i3++) {
					matchingAdd += listTimerAdd [i3];
				}
			}

			// In PVE, the match's score becomes damage for the root card's type.
			if (GamePlayManager.Instance.GetGameType () == GameType.PVE) {
				GamePlayManager.Instance.AddPvPDamageCount (rootCardController.GetCardType(), matchingAdd);
			}

			// PVP and PVE only show the label. In stage mode a bird egg scores exactly 1 toward
			// its mission when it is at CRASHEGG, and other cards count toward missions only when
			// the score is non-zero.
			if (GamePlayManager.Instance.GetGameType () == GameType.PVP || GamePlayManager.Instance.GetGameType() == GameType.PVE) {
				EffectManager.GetSharedInstance ().ScoreCardLabelEffect (rootCardController.transform.localPosition, matchingAdd, _GoCount,rootCardController.GetCardType ());
			} else if (rootCardController.GetCardType () == CardType.BirdEgg) {
				if (rootCardController.GetIsBirdStep () == BirdEggStep.CRASHEGG) {
					matchingAdd = 1;
					GamePlayManager.Instance.MissionPlus (rootCardController.GetCardType (), matchingAdd);
					EffectManager.GetSharedInstance ().ScoreCardLabelEffect (rootCardController.transform.localPosition, matchingAdd, _GoCount, rootCardController.GetCardType ());
				} else {
					print (rootCardController.GetIsBirdStep ().ToString ());

				}
			} else if (matchingAdd != 0) {
				GamePlayManager.Instance.MissionPlus (rootCardController.GetCardType (), matchingAdd);
				EffectManager.GetSharedInstance ().ScoreCardLabelEffect (rootCardController.transform.localPosition, matchingAdd, _GoCount, rootCardController.GetCardType ());
			}
			else {
				EffectManager.GetSharedInstance ().ScoreCardLabelEffect (rootCardController.transform.localPosition, matchingAdd, _GoCount,rootCardController.GetCardType ());
			}

			// PVP adds the go count once per match, e.g. a score of 6 at go 3 adds 9.
			if (GamePlayManager.Instance.GetGameType () == GameType.PVP) {
				TempTotalScore = TempTotalScore + matchingAdd + _GoCount;
			} else {
				TempTotalScore = TempTotalScore + matchingAdd;
			}
		}
		// In PVE the total moves into AttackScore and is reset; other modes keep adding to
		// TempTotalScore across calls.
		if (GamePlayManager.Instance.GetGameType () == GameType.PVE) {
			AttackScore += TempTotalScore;
			TempTotalScore = 0;
		}

		// Setting the bonus type to MAX means none of the bonus type checks above match it on
		// later passes.
		if (_bonusCard != null) {
			_bonusCard._bonusCardType = BonusCardType.MAX;
		}
		// At ten or more goes the ten-go event runs; otherwise cards drop after 0.2 seconds.
		if (_GoCount >= 10) {
			StartCoroutine (TenGoEventPlay ());
		} else {
			StartCoroutine (ProcessDropCard (0.2f));
		}
	}
}
