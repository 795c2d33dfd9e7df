/*
 * Applies board and turn state supplied through PvPPlayManager to the shared card grid inherited
 * from GameCardManager, and publishes itself as a static singleton in Awake. Turn handling is a
 * two-step protocol: PvPHPRecover records the current turn in _prevTurn, and
 * PvPClientPrcessComplete later uses that record to flip or restore the turn and enable or disable
 * input. Board state is read from PvPPlayManager's card set, a sequence of per-step maps in which
 * cell (x, y) sits at y * _height + x. Several flows are coroutines that interleave timed waits
 * with animation and grid updates.
 */
#define DEBUG_ON
#define DEBUG

using System;
using System.Collections;
using System.Collections.Generic;
using System.Security;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using Common;

public class PvPGameCardManager : GameCardManager {
	public PvPGameCardManager() {
	}

	/// <summary>
	/// Instance stays null until Awake has run; each Awake overwrites it, so the most recently
	/// awakened manager is the one returned.
	/// </summary>
	private static PvPGameCardManager _instance;
	public static PvPGameCardManager Instance {
		get {
			return _instance;
		}
	}

	protected override void Awake() {
		base.Awake ();
		_instance = this;
	}

	/// <summary>
	/// Cards are enabled only on the local player's turn; the enemy-turn branch changes the phase
	/// without changing card enablement.
	/// </summary>
	public void PvPGameLoadingComplete()
	{
		PvPPlayManager.Instance.FreezeClear ();
		if (GamePlayManager.Instance.PvpMyurn == Common.Phase.MyTurn) {
			SetEnableAllCards (true);
			GamePlayManager.Instance.ChangeTurn (Phase.MyTurn);
        }   else {
			GamePlayManager.Instance.ChangeTurn (Phase.EnemyTurn);
		}
	}

	/// <summary>
	/// Must run before PvPClientPrcessComplete, which reads the turn recorded here.
	/// </summary>
	public void PvPHPRecover()
	{
		_prevTurn = GamePlayManager.Instance.GetPvPTurn ();

	}
	public void PvPClientPrcessComplete()
	{
		// During normal play the turn passes to the opposite of the recorded one; in any other
		// state the recorded turn is restored and play resumes. Either way, input is enabled only
		// when the resulting turn is MyTurn.
		if (GamePlayManager.Instance.GetGameState () == GameState.GamePlay) {
			GamePlayManager.Instance.ChangeTurn ((_prevTurn == Phase.MyTurn) ? Phase.EnemyTurn : Phase.MyTurn);
			
			if (GamePlayManager.Instance.GetPvPTurn () == Phase.MyTurn) {
                SetEnableAllCards(true);
			} else {
				SetEnableAllCards (false);
			}
		} else {
			GamePlayManager.Instance.ChangeTurn (_prevTurn);
			
			GamePlayManager.Instance.SetGameState (GameState.GamePlay);
			
			if (GamePlayManager.Instance.GetPvPTurn () == Phase.MyTurn) {
                SetEnableAllCards(true);
			} else {
				SetEnableAllCards (false);
			}
		}
	}
	/// <summary>
	/// Fills the grid from the flat type list, taking entries in order as the inner loop advances,
	/// so the list needs at least _width * _height entries; ShareCardPlay runs only after every
	/// cell is set.
	/// </summary>
	public void PVPCardSetting()
	{
		int index = 0;
		for (int i = 0 ; i < _width ; i++) {
			for (int j = 0 ; j < _height ; j++) {
				
				_cardArray [j, i].SetCardType ((int)PvPPlayManager.Instance.GetCardTypeList () [index]);
				++index;
		
			}
		}

		ShareCardPlay ();
	}
	/// <summary>
	/// Replays the enemy's swap from the positions in the card set. Each card animates toward the
	/// other's position while the array still holds the old layout. After 0.2 s the array entries
	/// and their stored positions are exchanged. The turn is checked again after the wait, and the
	/// bonus flip starts whatever the turn is.
	/// </summary>
	public IEnumerator PVPCardSwap()
	{
		print (GamePlayManager.Instance.GetPvPTurn().ToString() + "    " + PvPPlayManager.Instance.userinfo.info.Find (istype => istype._idx.ToString() == UserInformationManager.GetSharedInstance ().GetUserIndex()).turn.ToString());
		if (GamePlayManager.Instance.GetPvPTurn () == Phase.EnemyTurn) {
			CardPosition pickposition = PvPPlayManager.Instance._CardSet._pickCard;
			CardPosition targetpostion = PvPPlayManager.Instance._CardSet._targetCard;
			_cardArray[pickposition.x, pickposition.y].PvPCardSwap(targetpostion);
			_cardArray[targetpostion.x, targetpostion.y].PvPCardSwap(pickposition);

			GamePlayManager.Instance.GetGameCardManager().SetCardMoveState(GameCardMoveState.MOVE);
		}

		yield return new WaitForSeconds(0.2f);

		if (GamePlayManager.Instance.GetPvPTurn () == Phase.EnemyTurn) {
			StageUIManager.GetSharedInstance().PvPCharacterAnimation(GamePlayManager.Instance.GetPvPTurn(), Common.AnimationState.AttackReady);
			CardPosition pickposition = PvPPlayManager.Instance._CardSet._pickCard;
			CardPosition targetpostion =  PvPPlayManager.Instance._CardSet._targetCard;
			CardController tempCardController = GameCardManager.Instance._cardArray [pickposition.x, pickposition.y];
			
			// Classic three-step swap through tempCardController; each card is told its new
			// coordinates right after it is placed, so array slot and card position agree.
			GameCardManager.Instance._cardArray [pickposition.x, pickposition.y] = GameCardManager.Instance._cardArray [targetpostion.x, targetpostion.y];
			
			GameCardManager.Instance._cardArray [pickposition.x, pickposition.y].SetCardPosition (pickposition.x, pickposition.y);
			
			GameCardManager.Instance._cardArray [targetpostion.x, targetpostion.y] = tempCardController;
			
			GameCardManager.Instance._cardArray [targetpostion.x, targetpostion.y].SetCardPosition (targetpostion.x, targetpostion.y);
		}
		PvPProcessBonusFlip ();
	}

    /// <summary>
    /// Runs the result text coroutine to completion before the result panel opens.
    /// </summary>
    public void PvPEnemyRoomOut(bool win)
    {
        StartCoroutine(EnemyRoomOutFlow(win));
    }

    IEnumerator EnemyRoomOutFlow(bool win)
    {

        yield return StartCoroutine(PvPResultTextShow(win));
        PvPResultPanelController.Instance.Open(win);
    }
    /// <summary>
    /// 한줄 카드 리스트(최대 5개)에서 해당 카드인덱스를 시작으로 4개 이상 카드인지(x,y 좌표 혼합 5매칭 검사)
    /// </summary>
    /// <param name="list">카드인덱스리스트</param>
    /// <param name="rootposition">계산시킬 카드인덱스</param>
    /// <returns>4개 이상 카드인지 여부</returns>
    protected bool IsPvPProcess5Match(List<PvPCardInfor> list, CardPosition rootposition)
    {
        // Cards sharing the root's column are excluded from xlistMatching, and cards sharing its
        // row from ylistMatching; a root that is itself in the list is excluded from both.
        List<PvPCardInfor> xlistMatching = list.FindAll(istype => istype.index.x != rootposition.x);
        List<PvPCardInfor> ylistMatching = list.FindAll(istype => istype.index.y != rootposition.y);

        // The y-direction scan runs only when fewer than four cards are off the root's column.
        // Example: root (2,3) with (0,1), (1,1), (3,1), (4,1) gives four cards sorted by y, all y
        // = 1, so matchcount reaches 4 and the result is true.
        if (xlistMatching.Count >= 4)
        {
            xlistMatching.Sort((x, y) => x.index.y.CompareTo(y.index.y));

            int matchcount = 0;
            int prev = 0;
            for (int i = 0; i < xlistMatching.Count; i++)
            {
                if (i == 0)
                {
                    prev = xlistMatching[i].index.y;
                    matchcount++;
                }
                else
                {
                    if (prev == xlistMatching[i].index.y)
                    {
                        matchcount++;

                        if (matchcount >= 4)
                            return true;
                    }
                    else
                    {
                        // A different coordinate starts a new run of length one; only consecutive
                        // equal values in sorted order count toward four.
                        matchcount = 1;
                        prev = xlistMatching[i].index.y;
                    }
                }
            }
        }
        else if (ylistMatching.Count >= 4)
        {
            ylistMatching.Sort((x, y) => x.index.x.CompareTo(y.index.x));

            int matchcount = 0;
            int prev = 0;
            for (int i = 0; i < ylistMatching.Count; i++)
            {
                if (i == 0)
                {
                    prev = ylistMatching[i].index.x;
                    matchcount++;
                }
                else
                {
                    if (prev == ylistMatching[i].index.x)
                    {
                        matchcount++;

                        if (matchcount >= 4)
                            return true;
                    }
                    else
                    {
                        matchcount = 1;
                        prev = ylistMatching[i].index.x;
                    }
                }
            }
        }

        return false;
    }
    /// <summary>
    /// 카드드랍시킬 카드 타입 검출하는 함수
    /// </summary>
    /// <param name="width">빈공간 수만큼 y축 좌표에서 빼줄 값을 구해줄 파라미터</param>
    /// <returns></returns>
    public CardType PvPCreateDropCard(int width)
    {
        // Despite its name, this counts the live cards in column width.
        int emptyCardCount = 0;
        for (int j = _height - 1; j >= 0; j--)
        {
            if (_cardArray[width, j] != null)
            {
                if (_cardArray[width, j].GetIsLive())
                {
                    emptyCardCount++;
                }
            }
        }
        // The target row sits just above the live cards. Example: _height 7 with 4 live cards
        // gives add = 2. The column needs at least one card that is not live so that add stays at
        // or above zero.
        int add = _height - 1 - emptyCardCount;
        if (_cardArray[width, add] != null)
        {
            if (GamePlayManager.Instance.GetGameState() == GameState.GamePlay)
            {
                // During play the map at _GoCount - 1 is used, so _GoCount must be at least 1.
                // Example: add 2, _height 7, width 3 reads entry 17.
                CardType newType = PvPPlayManager.Instance._CardSet.CardTypeMapDictionary[_GoCount - 1][add * _height + width].type;
                print("Position x :" + width + " Y : " + add + " CardType : " + newType.ToString());

                return newType;
            }
            else if (GamePlayManager.Instance.GetGameState() == GameState.GameItem)
            {
                // In the item state the map one step further on, at _GoCount, is read instead.
                return PvPPlayManager.Instance._CardSet.CardTypeMapDictionary[_GoCount][add * _height + width].type;
            }
        }

        // Blank is returned when the target cell is null or the game is in neither of those two
        // states.
        return CardType.Blank;
    }

    public void PvPProcessBonusFlip()
    {
        StartCoroutine(DelayPvPProcessBonusFlip());
    }

    /// <summary>
    /// Runs for about 1.1 s in total: the back-card effect starts, then the bonus card is set up,
    /// then it appears.
    /// </summary>
    public IEnumerator DelayPvPProcessBonusFlip()
    {

        yield return new WaitForSeconds(0.1f);

        StageUIManager.GetSharedInstance().BackCardEffectStart();
        yield return new WaitForSeconds(0.5f);

        // Takes the first bonus card whose GetisHide() is false; if none qualifies, the lines
        // below dereference null.
        _bonusCard = _bonusCardList.Find(istype => !istype.GetisHide());

        _bonusCard.transform.localPosition = _newCardPostion;
        _bonusCard.SetHide(false);
        // PlusOne cards also take the base card type from the card set; every other bonus kind is
        // set with SetBonusCardType alone.
        BonusCardType bct = PvPPlayManager.Instance._CardSet._BonusSpecialtype;
        if (bct == BonusCardType.PlusOne)
        {
            _bonusCard.SetCardType(PvPPlayManager.Instance._CardSet._BonusCardType, BonusCardType.PlusOne);
        }
        else
        {
            _bonusCard.SetBonusCardType(bct, false);
        }
		_bonusCard.transform.localScale = new Vector3(0.3f, 0.3f, 1);


        yield return new WaitForSeconds(0.5f);

        _bonusCard.PvPAppearCard();
    }
    //고카운트가 10 이하 일때
    public void PvPShuffleCard()
    {
        // Reloads every cell's type and level from ShuffleCardList using the same y * _height + x
        // layout, then starts the SuffleDealer coroutine.
        for (int i = 0; i < _height; i++)
        {
            for (int j = 0; j < _width; j++)
            {
                int indexer = i * _height + j;
                _cardArray[j, i].SetCardType((int)PvPPlayManager.Instance._CardSet.ShuffleCardList[indexer].type, true);
                _cardArray[j, i].SetCardLevel(PvPPlayManager.Instance._CardSet.ShuffleCardList[indexer].level);
            }
        }
        StartCoroutine(SuffleDealer());
    }
    //고카운트가 10 이상일때
    public void PvPTenGoShuffleCard()
    {

        // Loads types and levels from the map at _GoCount - 1 with no dealing coroutine afterward;
        // PvPCardRefresh below performs the same assignment.
        for (int i = 0; i < _height; i++)
        {
            for (int j = 0; j < _width; j++)
            {
                int indexer = i * _height + j;
                _cardArray[j, i].SetCardType((int)PvPPlayManager.Instance._CardSet.CardTypeMapDictionary[_GoCount - 1][indexer].type, true);
                _cardArray[j, i].SetCardLevel(PvPPlayManager.Instance._CardSet.CardTypeMapDictionary[_GoCount - 1][indexer].level);
            }
        }
    }

    public void PvPCardRefresh()
    {
        for (int i = 0; i < _height; i++)
        {
            for (int j = 0; j < _width; j++)
            {
                int indexer = i * _height + j;
                _cardArray[j, i].SetCardType((int)PvPPlayManager.Instance._CardSet.CardTypeMapDictionary[_GoCount - 1][indexer].type, true);
                _cardArray[j, i].SetCardLevel(PvPPlayManager.Instance._CardSet.CardTypeMapDictionary[_GoCount - 1][indexer].level);
            }
        }
    }

    /// <summary>
    /// Syncs the board to the final map in the card set rather than the one selected by _GoCount;
    /// an empty dictionary would make last equal -1.
    /// </summary>
    public void PvPCardLastSync()
    {
        int last = PvPPlayManager.Instance._CardSet.CardTypeMapDictionary.Count - 1;

        for (int i = 0; i < _height; i++)
        {
            for (int j = 0; j < _width; j++)
            {
                int indexer = i * _height + j;
                _cardArray[j, i].SetCardType((int)PvPPlayManager.Instance._CardSet.CardTypeMapDictionary[last][indexer].type, true);
                _cardArray[j, i].SetCardLevel(PvPPlayManager.Instance._CardSet.CardTypeMapDictionary[last][indexer].level);
            }
        }
    }

}
