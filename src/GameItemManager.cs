/*
 * Runs in-game item use on the card board. UseItem previews an item: CARD1PLUS raises card levels
 * at once, HPRecover applies immediately, and the board items pick a random target and show an
 * arrow. PlayItem moves the target, SuccessItem commits the item (in PvP by sending it to
 * PvPPlayManager, otherwise by consuming inventory and calling WebSerVerSuccess), and CancelItem
 * undoes the preview. _currentItemType and _currentCardPosition are set by the preview calls and
 * read by every later step, so UseItem must run before PlayItem, SuccessItem or CancelItem. The
 * effect coroutines clear cards and then start the card manager's ProcessDropCard.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Common;
using SimpleJSON;
using UnityEngine.Analytics;

/// <summary>
/// Component reached through the static Instance property, which Awake assigns, so only the most
/// recently awakened instance is reachable.
/// </summary>
public class GameItemManager : MonoBehaviour
{
	/// <summary>
	/// Stays null until Awake runs, so Instance must not be used before this component has
	/// awakened.
	/// </summary>
	private static GameItemManager _instance;

    /// <summary>
    /// Item being previewed or played. CardSelectOnOff, PlayItem, SuccessItem, CancelItem and
    /// WebSerVerSuccess all branch on it, and the PvP replay coroutines overwrite it.
    /// </summary>
    public ItemType _currentItemType;
    /// <summary>
    /// Target cell of a board item, indexed as _cardArray[x, y]. UseItem sets it to (-1, -1) for
    /// CARD1PLUS, which has no target, and CancelItem checks for that value before removing
    /// highlights.
    /// </summary>
    public CardPosition _currentCardPosition = new CardPosition();

    /// <summary>
    /// Bottom bar holding the hint label, the cancel button and the use button. Its local y is -640
    /// while hidden and -482 while shown.
    /// </summary>
    private GameObject _UseItemBottomBar;
    private UILabel _UseItemBottomLabel;
    
    /// <summary>
    /// Top bar that shows the item's sprite, name and description. It rests at local y 710 and
    /// slides to 520, but it does not move during tutorial stages.
    /// </summary>
    private GameObject _UseItemTopBar;

    private GameObject _CancelBottomButton;

    /// <summary>
    /// Marker drawn 50 units above the current target card. It is hidden when the item is committed
    /// or cancelled.
    /// </summary>
    private GameObject _UseItemArrow;

    /// <summary>
    /// Pig sweeps a row for ONELINE, and _Tornado sweeps a band for the ThreeLine special card.
    /// Both are pooled once in Awake and reused.
    /// </summary>
    private GameObject _PigObject;
    private GameObject _Tornado;

    /// <summary>
    /// Set as soon as ItemStateBarUpDown starts a show or hide tween, not when the tween ends.
    /// IsItemBottomBarOnoff reports it.
    /// </summary>
    private bool bottombarOn;

    /// <summary>
    /// SuccessItem ignores clicks while this is true. It is set just before the server request and
    /// cleared by WebSerVerSuccess, which SuccessItem calls later in the same run.
    /// </summary>
    private bool isServerSend;
    /// <summary>
    /// ItemKind value of the last server request. RetrySendWebServerItemUse maps it back to an
    /// ItemType to resend.
    /// </summary>
    int _itemIndex;

	public static GameItemManager Instance
	{
		get {
			return _instance;
		}
	}

    /// <summary>
    /// Creates every UI and 3D helper object once. The bars are parented under StageUIManager, so
    /// that manager must already exist. The starting positions (-640 for the bottom bar, 710 for
    /// the top bar) are the same hidden positions ItemStateBarUpDown tweens back to.
    /// </summary>
    void Awake()
    {
		_instance = this;

        _UseItemBottomBar = Instantiate(Resources.Load("Prefabs/02_UI_InGame/Item_UseBottomBar")) as GameObject; 
        _UseItemBottomBar.transform.parent = StageUIManager.GetSharedInstance().transform;
        _UseItemBottomBar.transform.localScale = Vector3.one;
        _UseItemBottomBar.transform.localPosition = new Vector3(0,-640,0);
        // The child names must match the prefab. If a lookup returns null, the GetComponent call
        // or the gameObject access throws here, during Awake.
        _UseItemBottomLabel = _UseItemBottomBar.transform.FindChild("Label_Txt").GetComponent<UILabel>();
        _CancelBottomButton = _UseItemBottomBar.transform.FindChild("Button_Cancel").gameObject;
        // The cancel button and the Android back button both lead to CancelItem, and the use
        // button leads to SuccessItem.
        UIEventListener.Get(_CancelBottomButton).onClick += CancelItem;

        UIEventListener.Get(_UseItemBottomBar.transform.FindChild("Button_Use").gameObject).onClick += SuccessItem;

         _UseItemTopBar = Instantiate(Resources.Load("Prefabs/02_UI_InGame/Item_UseTopBar")) as GameObject; 
        _UseItemTopBar.transform.parent = StageUIManager.GetSharedInstance().transform;
        _UseItemTopBar.transform.localScale = Vector3.one;
        _UseItemTopBar.transform.localPosition = new Vector3(0,710,0);

        _UseItemArrow = Instantiate(Resources.Load("Prefabs/02_UI_InGame/Item_Arrow")) as GameObject; 
        _UseItemArrow.transform.parent = StageUIManager.GetSharedInstance().transform;
        _UseItemArrow.transform.localScale = Vector3.one;
        _UseItemArrow.SetActive(false);

        // Placed in world space rather than under the UI root. It stays hidden until a ONELINE
        // preview or play moves it to a row.
        _PigObject = Instantiate(Resources.Load("Prefabs/3DObject/Pig")) as GameObject;
        _PigObject.transform.position = new Vector3(-0.7f,0f,0f);
        _PigObject.SetActive(false);

        _Tornado = Instantiate(Resources.Load("Prefabs/3DObject/Tornado")) as GameObject;
        _Tornado.SetActive(false);
    }

    /// <summary>
    /// Starts an item. CARD1PLUS gets a preview with confirm bars, HPRecover takes effect at once
    /// without bars, and every other type (ONEBLOCK, ONELINE) picks a random target and waits for
    /// SuccessItem or CancelItem.
    /// </summary>
    public void UseItem(ItemType type)
    {
        AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/resuseSE/Pmg_e_btn");
        // Clears any card the player had selected so the item preview starts from a clean board.
        GamePlayManager.Instance.GetGameCardManager().AllSetIsSelectCard(false);

        _currentItemType = type;
        // The levels are raised now as a visible preview. CancelItem lowers the same lists by one,
        // and WebSerVerSuccess only adds effects and CardLevelUpPoint(1). For example, a card at
        // level 2 shows level 3 while the bar is open and returns to 2 on cancel.
        if (type == ItemType.CARD1PLUS)
        {
            for (int i = 0; i < GamePlayManager.Instance._stageData.achieveList.Count; i++)
            {
                CardType retype = GamePlayManager.Instance._stageData.achieveList[i].CardType;
                List<CardController> cardlist = GamePlayManager.Instance.GetGameCardManager().GetLevelUpCardTypeList(retype);
                for(int j =0 ; j <cardlist.Count; j++)
                {
                    cardlist[j].SetCardLevel(cardlist[j].GetCardLevel()+1);
                }
            }
            // (-1, -1) marks "no target", so CancelItem skips CardSelectOnOff, which would
            // otherwise index _cardArray at -1.
            _currentCardPosition.SetIndex(-1,-1);
            // Tutorial stages hide the cancel button, so the only way forward is to confirm the
            // item.
            if (GamePlayManager.Instance._IsTutorialStage)
            {
                _CancelBottomButton.SetActive(false);
            }
            else
            {
                _CancelBottomButton.SetActive(true);
            }
            
            ItemStateBarUpDown(type,true);
            _UseItemBottomLabel.text = StageTextScirptController.Instance.GetTextIndex(142);

            // The back button cancels the item until CancelItem or SuccessItem removes this handler.
            AndroidBackButtonManager.GetSharedInstance().SetBackButtonEvent(BackButtonEvent);

        }
        else if (type == ItemType.HPRecover)
        {
            // Heal has no preview step. It flags that an item was used in this game and increments
            // the heal counter before splitting on PvP.
            GamePlayManager.Instance._useGameItem = true;
            GamePlayManager.Instance._healItemCount ++;
            // Outside PvP the heal item is consumed locally and applied through WebSerVerSuccess
            // right away (35 HP in PVE), saved, logged, and then reported to the server unless in
            // guest mode.
            if (GamePlayManager.Instance.GetGameType() != GameType.PVP)
            {
                UserInformationManager.GetSharedInstance().AddItems((int)ItemKind.HEALITEM, -1);
                GamePlayManager.Instance._healItemCount ++;
                WebSerVerSuccess();
                StageUIManager.GetSharedInstance().GameItemSetting(false);
                UserSaveDataManager.Instance.SaveItem();

                // In PVE against an AI player the analytics key says "PvP"; otherwise it says
                // "PvE".
                if (GamePlayManager.Instance._isPlayerAI)
                {
                    Debug.Log("Item Use : PvP Item Consume - "+ ItemType.HPRecover.ToString() );
                    Analytics.CustomEvent("item Use", new Dictionary<string, object>
                    {
                        {"PvP Item Use", ItemType.HPRecover.ToString()}
                    });
                }
                else
                {
                    Debug.Log("Item Use : PvE Item Consume - "+ ItemType.HPRecover.ToString() );
                    Analytics.CustomEvent("item Use", new Dictionary<string, object>
                    {
                        {"PvE Item Use", ItemType.HPRecover.ToString()}
                    });
                }

                if (!UserInformationManager.GetSharedInstance().GetIsGuestMode()) SendWebServerItemUse(_currentItemType);

                // Turns off all three item buttons (indices 0 to 2) when playing against the AI.
                if (GamePlayManager.Instance._isPlayerAI)
                {
                    StageUIManager.GetSharedInstance().TurnOnUse(0,false);
                    StageUIManager.GetSharedInstance().TurnOnUse(1,false);
                    StageUIManager.GetSharedInstance().TurnOnUse(2,false);
                }
            }
            else
            {
                // In PvP nothing is consumed here. Cards are locked, and the heal is sent to
                // PvPPlayManager with -1 because it has no board target.
                GamePlayManager.Instance.GetGameCardManager().SetEnableAllCards(false);
                PvPPlayManager.Instance.SendUseItemType(ItemType.HPRecover, -1);
                Debug.Log("Item Use : PvP Item Use - "+ ItemType.HPRecover.ToString() );
                Analytics.CustomEvent("item Use", new Dictionary<string, object>
                {
                    {"PvP Item Use", ItemType.HPRecover.ToString()}
                });

                StageUIManager.GetSharedInstance().TurnOnUse(0,false);
                StageUIManager.GetSharedInstance().TurnOnUse(1,false);
                StageUIManager.GetSharedInstance().TurnOnUse(2,false);
            }
        }
        else
        {
            // Board items (ONEBLOCK, ONELINE) start on a random eligible card, which the player
            // can then move with PlayItem.
            _UseItemBottomLabel.text = StageTextScirptController.Instance.GetTextIndex(141);

            List<CardPosition> movecardlist = new List<CardPosition>();

            // Collects every live, unlocked card whose type CheckMoveCardType accepts. The outer
            // loop walks x up to _width and the inner loop walks y up to _height.
            for (int i = 0 ; i < GamePlayManager.Instance.GetGameCardManager()._width; i++)
            {
                for (int j = 0 ; j < GamePlayManager.Instance.GetGameCardManager()._height ; j++)
                {
                    CardController tempcard = GamePlayManager.Instance.GetGameCardManager()._cardArray[i,j];
                    if (tempcard == null) continue;

                    if (!tempcard.GetIsLive()) continue;
                    if (tempcard.GetIsLock()) continue;

                    if (GamePlayManager.Instance.GetGameCardManager().CheckMoveCardType(tempcard.GetCardType()))
                    {
                        movecardlist.Add(new CardPosition(tempcard.GetCardPosition().x,tempcard.GetCardPosition().y));
                    }
                }
            }

            // Random.Range with ints excludes the upper bound, so every candidate can be chosen.
            // At least one candidate must exist: with an empty list the index 0 is out of range
            // and throws.
            CardPosition pos = movecardlist[Random.Range(0,movecardlist.Count)];
            _currentCardPosition.SetIndex(pos.x,pos.y);
            _UseItemArrow.SetActive(true);
        
            // The arrow is placed in tk2D board space, 50 units above the card, then converted to
            // effect space by EffectManager.
            _UseItemArrow.transform.position = EffectManager.GetSharedInstance().GetEffectFromTk2DPosition(new Vector3(
                    GamePlayManager.Instance.GetGameCardManager()._cardArray[_currentCardPosition.x, _currentCardPosition.y].transform.position.x, 
                    GamePlayManager.Instance.GetGameCardManager()._cardArray[_currentCardPosition.x, _currentCardPosition.y].transform.position.y+50.0f,
                    GamePlayManager.Instance.GetGameCardManager()._cardArray[_currentCardPosition.x, _currentCardPosition.y].transform.position.z
                    ));

            // Only ONELINE needs extra setup: the pig is parked at the left edge (x -340.65), 50
            // units below the target card's row.
            switch(type)
            {
                case ItemType.ONEBLOCK:
                    break;
                case ItemType.ONELINE:
                    _PigObject.SetActive(true);
                    Vector3 pigposition = EffectManager.GetSharedInstance().GetEffectFromTk2DPosition(new Vector3(-340.65f, 
                                       GamePlayManager.Instance.GetGameCardManager()._cardArray[_currentCardPosition.x, _currentCardPosition.y].transform.position.y-50.0f,
                                       GamePlayManager.Instance.GetGameCardManager()._cardArray[_currentCardPosition.x, _currentCardPosition.y].transform.position.z));
                    _PigObject.transform.position = pigposition;
                break;

            }


            // Highlights the target before the bars appear. For ONELINE, CardSelectOnOff also
            // lights the whole row.
            CardSelectOnOff(true);
            if (GamePlayManager.Instance._IsTutorialStage)
            {
                _CancelBottomButton.SetActive(false);
            }
            else
            {
                _CancelBottomButton.SetActive(true);
            }
            
            ItemStateBarUpDown(type,true);

            // Registers the back button handler. Both CancelItem and SuccessItem remove it.
            AndroidBackButtonManager.GetSharedInstance().SetBackButtonEvent(BackButtonEvent);
        }
    }
    
    /// <summary>
    /// Turns the item highlight on or off for the target card and, for ONELINE, for the rest of its
    /// row. _currentCardPosition must hold a real cell, because (-1, -1) would index outside
    /// _cardArray.
    /// </summary>
    private void CardSelectOnOff(bool onOff)
    {
        GamePlayManager.Instance.GetGameCardManager()._cardArray[_currentCardPosition.x, _currentCardPosition.y].SetItemSelectArea(onOff);
        if (_currentItemType == ItemType.ONELINE)
        {
            for (int i = 0; i < GamePlayManager.Instance.GetGameCardManager()._width; i++)
            {
                // The row is fixed at the target's y, and each column x is visited across _width.
                CardController cardptlate = GamePlayManager.Instance.GetGameCardManager()._cardArray[i, _currentCardPosition.y];
                // Empty cells and dead cards are never highlighted.
                if (cardptlate == null || cardptlate.GetIsLive() == false) continue;

                // Lock cards, meaning types in the enum range YellowLock to PurpleLock, skip the
                // level-up check and are always highlighted. Any other card is highlighted only if
                // CheckLevelUpCardType accepts it, which matches the cards OneLineItemPlay will
                // clear.
                if (cardptlate.GetCardType() >= CardType.YellowLock && cardptlate.GetCardType() <= CardType.PurpleLock)
                {

                }
                else if (GamePlayManager.Instance.GetGameCardManager().CheckLevelUpCardType(cardptlate, false) == false) continue;

                cardptlate.SetItemSelectArea(onOff);
            }
        }
        else if (_currentItemType == ItemType.ONEBLOCK)
        {

        }
    }

    /// <summary>
    /// Slides the bars in (isUpdown true) or out (false) over 0.2 s and fills the top bar for the
    /// item. The ItemList JSON is loaded and parsed from Resources on every call, including hide
    /// calls that do not use it.
    /// </summary>
    private void ItemStateBarUpDown(ItemType type , bool isUpdown)
    {
        var itemdattable = JSON.Parse((Resources.Load("StageData/ItemList") as TextAsset).ToString());
        itemdattable = itemdattable["ItemList"];

        // The show targets are bottom -482 and top 520. The hide targets (-640 and 710) match the
        // positions Awake sets.
        if (isUpdown)
        {
            TweenManager.GetSharedInstance().PositionEase(_UseItemBottomBar, TweenManager.EaseType.Linear, new Vector3(0, -482, 0), 0.2f);
            if (!GamePlayManager.Instance._IsTutorialStage)
            {
                TweenManager.GetSharedInstance().PositionEase(_UseItemTopBar, TweenManager.EaseType.Linear, new Vector3(0, 520, 0), 0.2f);
            }
            
            UISprite itemGrapic = _UseItemTopBar.transform.FindChild("Sprite_Item").GetComponent<UISprite>();
            UILabel itemText = _UseItemTopBar.transform.FindChild("Label_Txt").GetComponent<UILabel>();
            UILabel itemName = _UseItemTopBar.transform.FindChild("Label_ItemName").GetComponent<UILabel>();

            int index = 0;
            // Rows 3, 4 and 5 of ItemList belong to ONEBLOCK, ONELINE and CARD1PLUS. Each row's
            // "index" is used as the key into TextManager, and its "ingamesprite" gives the
            // sprite. Any other type, such as HPRecover, leaves the top bar's previous text.
            switch(type)
            {
                case ItemType.ONEBLOCK:
                    index = itemdattable[3]["index"].AsInt;
                    itemText.text = TextManager.Instance.GetText("ITEM_INGAME_DESC", index);
                    itemName.text = TextManager.Instance.GetText("ITEM_NAME", index);
                    itemGrapic.spriteName = itemdattable[3]["ingamesprite"].AsString;
                break;
                case ItemType.ONELINE:
                    index = itemdattable[4]["index"].AsInt;
                    itemText.text = TextManager.Instance.GetText("ITEM_INGAME_DESC", index);
                    itemName.text = TextManager.Instance.GetText("ITEM_NAME", index);
                    itemGrapic.spriteName = itemdattable[4]["ingamesprite"].AsString;
                break;
                case ItemType.CARD1PLUS:
                    index = itemdattable[5]["index"].AsInt;
                    itemText.text = TextManager.Instance.GetText("ITEM_INGAME_DESC", index);
                    itemName.text = TextManager.Instance.GetText("ITEM_NAME", index);
                    itemGrapic.spriteName = itemdattable[5]["ingamesprite"].AsString;
                break;

            }

            bottombarOn = true;
        }
        else
        {
            TweenManager.GetSharedInstance().PositionEase(_UseItemBottomBar, TweenManager.EaseType.Linear, new Vector3(0, -640, 0), 0.2f);
            if (!GamePlayManager.Instance._IsTutorialStage)
            {
                TweenManager.GetSharedInstance().PositionEase(_UseItemTopBar, TweenManager.EaseType.Linear, new Vector3(0, 710, 0), 0.2f);
            }
            bottombarOn = false;
        }
    }

    /// <summary>
    /// Moves a board item's target to the cell the player chose. CARD1PLUS has no target, so the
    /// call is ignored for it.
    /// </summary>
    public void PlayItem(CardPosition position)
    {
        if (_currentItemType == ItemType.CARD1PLUS)
            return;

        // The old highlight must be cleared while _currentCardPosition still points at it. Setting
        // the new index first would leave the old card or row lit.
        CardSelectOnOff(false);
        _currentCardPosition.SetIndex(position.x, position.y);

        _UseItemArrow.transform.position = EffectManager.GetSharedInstance().GetEffectFromTk2DPosition(
                new Vector3(GamePlayManager.Instance.GetGameCardManager()._cardArray[_currentCardPosition.x, _currentCardPosition.y].transform.position.x, 
                GamePlayManager.Instance.GetGameCardManager()._cardArray[_currentCardPosition.x, _currentCardPosition.y].transform.position.y + 50.0f, 
                GamePlayManager.Instance.GetGameCardManager()._cardArray[_currentCardPosition.x, _currentCardPosition.y].transform.position.z));

        // The pig follows the new row, using the same offsets as in UseItem.
        if (_currentItemType == ItemType.ONELINE)
        {
            Vector3 pigposition = EffectManager.GetSharedInstance().GetEffectFromTk2DPosition(new Vector3(-340.65f, 
                                       GamePlayManager.Instance.GetGameCardManager()._cardArray[_currentCardPosition.x, _currentCardPosition.y].transform.position.y - 50.0f,
                                       GamePlayManager.Instance.GetGameCardManager()._cardArray[_currentCardPosition.x, _currentCardPosition.y].transform.position.z));
            
            _PigObject.transform.position = pigposition;
        }

        CardSelectOnOff(true);
    }

    /// <summary>
    /// Handles a swap in which one of the two cards is a ThreeLine card. The bonus, the one-move
    /// cost and the MOVE state are applied before the type check, so they happen even if neither
    /// card turns out to be ThreeLine.
    /// </summary>
    public void PlayThreeLineItem(CardPosition pick,CardPosition target)
    {
        GamePlayManager.Instance.GetGameCardManager()._isMyTurnBonus = true;
        GamePlayManager.Instance.GetGameCardManager().GoOnePlus();
        GamePlayManager.Instance.PlusMoveCount(-1);
        GamePlayManager.Instance.GetGameCardManager().SetCardMoveState(GameCardMoveState.MOVE);
        
        bool direction = false;
        
        // If the swap keeps the same x, the cards moved vertically and the effect clears a 3-wide
        // column band (false). Otherwise it clears a 3-high row band (true). For example, swapping
        // (2,4) with (3,4) changes x, so rows 3, 4 and 5 are cleared.
        if (pick.x == target.x)
            direction = false;
        else
            direction = true;
        // If both cards are ThreeLine, the picked one is used as the centre.
        if (GamePlayManager.Instance.GetGameCardManager()._cardArray[pick.x,pick.y].GetCardType() == CardType.ThreeLine)
        {
            StartCoroutine(ThreeLineItemPlay(pick,direction));
        }
        else if (GamePlayManager.Instance.GetGameCardManager()._cardArray[target.x,target.y].GetCardType() == CardType.ThreeLine)
        {
            StartCoroutine(ThreeLineItemPlay(target,direction));
        }
    }


    /// <summary>
    /// Sweeps a band three cells wide centred on pos, one step every 0.2 s, clearing what it
    /// passes. In STAGE, cleared cards feed missions, and fire cards take their own match path. In
    /// other modes, levels are summed into one attack score, and PVE also adds damage counts. Lock
    /// cards are unlocked instead of cleared.
    /// </summary>
    private IEnumerator ThreeLineItemPlay(CardPosition pos , bool WidhtOrHeight)
    {
        // The Width branch places the effect at fixed x -230 on the card's row, and the Height
        // branch at fixed y 218 in the card's column. Both positions are in tk2D space.
        if (WidhtOrHeight) //Width
        {
            Vector3 tpos = new Vector3(-230,GamePlayManager.Instance.GetGameCardManager()._cardArray[pos.x, pos.y].transform.position.y - 0.15f);
            EffectManager.GetSharedInstance().ItemPahoSunEffect(WidhtOrHeight, tpos);
        }
        else //Height
        {
            Vector3 tpos = new Vector3(GamePlayManager.Instance.GetGameCardManager()._cardArray[pos.x, pos.y].transform.position.x,218);
            EffectManager.GetSharedInstance().ItemPahoSunEffect(WidhtOrHeight, tpos);
        }

        AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_tornado");

        Vector3 torposition = new Vector3();
        
        // Summed over every cleared card outside STAGE and applied once after the sweep. For
        // example, cards of levels 1, 2 and 3 give 6.
        int tempAttackscore = 0;

        if (WidhtOrHeight) //Width
        {
            // The tornado starts 50.15 units below the row, in tk2D space, and is converted before
            // being placed.
            torposition = new Vector3(-230,GamePlayManager.Instance.GetGameCardManager()._cardArray[pos.x, pos.y].transform.position.y - 50.15f);
        }
        else //Height
        {
            torposition = new Vector3(GamePlayManager.Instance.GetGameCardManager()._cardArray[pos.x, pos.y].transform.position.x,
                                      218); 
        }
        torposition = EffectManager.GetSharedInstance().GetEffectFromTk2DPosition(torposition);
        _Tornado.transform.position = torposition;
        _Tornado.SetActive(true);

        if (WidhtOrHeight)
        {
            // The tween time is 0.3 s times _width in both directions. With width 7 the tornado
            // moves for 2.1 s while a row sweep takes 7 × 0.2 = 1.4 s. TweenObjectEnd then parks
            // and hides it.
            TweenManager.GetSharedInstance().PositionEase(_Tornado, TweenManager.EaseType.Linear, new Vector3(0.6f,torposition.y), 0.3f * GamePlayManager.Instance.GetGameCardManager()._width, false, TweenObjectEnd, _Tornado);
        }
        else
        {
            TweenManager.GetSharedInstance().PositionEase(_Tornado, TweenManager.EaseType.Linear, new Vector3(torposition.x,-1f), 0.3f* GamePlayManager.Instance.GetGameCardManager()._width, false, TweenObjectEnd, _Tornado);
        }

        // The ThreeLine card itself is consumed first, before the sweep starts.
        if (GamePlayManager.Instance.GetGameType() == GameType.STAGE)
        {
            GamePlayManager.Instance.GetGameCardManager()._cardArray[pos.x,pos.y].StageTweenMatchingCard();
        }
        else
        {
            GamePlayManager.Instance.GetGameCardManager()._cardArray[pos.x,pos.y].PvPTweenMatchingCard(GamePlayManager.Instance.GetPvPTurn());
        }
        // Walks columns i, touching rows y-1, y and y+1. The outer rows are bounds-checked, so at
        // y = 0 only rows 0 and 1 are affected.
        if (WidhtOrHeight)
        {
            for (int i = 0 ; i < GamePlayManager.Instance.GetGameCardManager()._width; i++)
            {
                if (pos.y -1 >= 0 && GamePlayManager.Instance.GetGameCardManager()._cardArray[i,pos.y-1] != null && GamePlayManager.Instance.GetGameCardManager()._cardArray[i,pos.y-1].GetIsLive())
                {
                    CardController card = GamePlayManager.Instance.GetGameCardManager()._cardArray[i,pos.y-1];
                    if (GamePlayManager.Instance.GetGameCardManager().CheckLevelUpCardType(card, false))
                    {
                        // STAGE counts missions only for cards that are neither locked nor fire
                        // cards. In other modes every accepted card adds its level to the attack
                        // score.
                        if (GamePlayManager.Instance.GetGameType() == GameType.STAGE)
                        {
                            if (!card.GetIsLock() && !card.GetIsFireCard()) GamePlayManager.Instance.MissionPlus(card.GetCardType() ,card.GetCardLevel());

                            if (card.GetIsFireCard()) card.FireMatchingCard();
                            else card.StageTweenMatchingCard();
                        }
                        else
                        {
                            if (GamePlayManager.Instance.GetGameType() == GameType.PVE)
                            {
                                GamePlayManager.Instance.AddPvPDamageCount( card.GetCardType() ,card.GetCardLevel());
                            }
                            tempAttackscore += card.GetCardLevel();
                            card.PvPTweenMatchingCard(GamePlayManager.Instance.GetPvPTurn());
                        }
                        
                        EffectManager.GetSharedInstance().PlayMatchingEffect(card.transform,Vector3.zero,card.GetCardType());
                    }
                    else if (card.GetCardType() >= CardType.YellowLock && card.GetCardType() <=CardType.PurpleLock)
                    {
                        // Lock cards are released relative to the ThreeLine card's position with
                        // flag false. OnBlockItemPlay passes true for its direct hit.
                        card.ClearLock(pos, false);
                    }
                }

                if (GamePlayManager.Instance.GetGameCardManager()._cardArray[i,pos.y] != null && GamePlayManager.Instance.GetGameCardManager()._cardArray[i,pos.y].GetIsLive())
                {
                    CardController card = GamePlayManager.Instance.GetGameCardManager()._cardArray[i,pos.y];
                    if (GamePlayManager.Instance.GetGameCardManager().CheckLevelUpCardType(card, false))
                    {
                        if (GamePlayManager.Instance.GetGameType() == GameType.STAGE)
                        {
                            if (!card.GetIsLock() && !card.GetIsFireCard())GamePlayManager.Instance.MissionPlus(card.GetCardType() ,card.GetCardLevel());

                            if (card.GetIsFireCard()) card.FireMatchingCard();
                            else card.StageTweenMatchingCard();
                        }
                        else
                        {
                            if (GamePlayManager.Instance.GetGameType() == GameType.PVE)
                            {
                                GamePlayManager.Instance.AddPvPDamageCount( card.GetCardType() ,card.GetCardLevel());
                            }
                            tempAttackscore += card.GetCardLevel();
                            card.PvPTweenMatchingCard(GamePlayManager.Instance.GetPvPTurn());
                        }

                        EffectManager.GetSharedInstance().PlayMatchingEffect(card.transform,Vector3.zero,card.GetCardType());
                    }
                    else if (card.GetCardType() >= CardType.YellowLock && card.GetCardType() <=CardType.PurpleLock)
                    {
                        card.ClearLock(pos, false);
                    }
                }

                if (pos.y + 1 < GamePlayManager.Instance.GetGameCardManager()._height && GamePlayManager.Instance.GetGameCardManager()._cardArray[i,pos.y+1] != null && GamePlayManager.Instance.GetGameCardManager()._cardArray[i,pos.y+1].GetIsLive())
                {
                    CardController card = GamePlayManager.Instance.GetGameCardManager()._cardArray[i,pos.y+1];
                    if (GamePlayManager.Instance.GetGameCardManager().CheckLevelUpCardType(card, false))
                    {
                        if (GamePlayManager.Instance.GetGameType() == GameType.STAGE)
                        {
                            if (!card.GetIsLock() && !card.GetIsFireCard()) GamePlayManager.Instance.MissionPlus(card.GetCardType() ,card.GetCardLevel());

                            if (card.GetIsFireCard()) card.FireMatchingCard();
                            else card.StageTweenMatchingCard();
                        }
                        else
                        {
                            if (GamePlayManager.Instance.GetGameType() == GameType.PVE)
                            {
                                GamePlayManager.Instance.AddPvPDamageCount( card.GetCardType() ,card.GetCardLevel());
                            }
                            tempAttackscore += card.GetCardLevel();
                            card.PvPTweenMatchingCard(GamePlayManager.Instance.GetPvPTurn());
                        }

                        EffectManager.GetSharedInstance().PlayMatchingEffect(card.transform,Vector3.zero,card.GetCardType());
                    }
                     else if (card.GetCardType() >= CardType.YellowLock && card.GetCardType() <=CardType.PurpleLock)
                    {
                        card.ClearLock(pos, false);
                    }
                }

                // The wait after each column produces the visible left-to-right sweep.
                yield return new WaitForSeconds(0.2f);
            }
        }
        else
        {
            // Same three-lane logic turned sideways: rows i over _height, touching columns x-1, x
            // and x+1, with the edge columns bounds-checked.
            for (int i = 0 ; i < GamePlayManager.Instance.GetGameCardManager()._height; i++)
            {
                if (pos.x - 1 >= 0 && GamePlayManager.Instance.GetGameCardManager()._cardArray[pos.x -1,i] != null && GamePlayManager.Instance.GetGameCardManager()._cardArray[pos.x -1,i].GetIsLive())
                {
                    CardController card = GamePlayManager.Instance.GetGameCardManager()._cardArray[pos.x -1,i];
                    if (GamePlayManager.Instance.GetGameCardManager().CheckLevelUpCardType(card, false))
                    {
                        if (GamePlayManager.Instance.GetGameType() == GameType.STAGE)
                        {
                            if (!card.GetIsLock()&& !card.GetIsFireCard()) GamePlayManager.Instance.MissionPlus(card.GetCardType() ,card.GetCardLevel());

                            if (card.GetIsFireCard()) card.FireMatchingCard();
                            else card.StageTweenMatchingCard();
                        }
                        else
                        {
                            if (GamePlayManager.Instance.GetGameType() == GameType.PVE)
                            {
                                GamePlayManager.Instance.AddPvPDamageCount( card.GetCardType() ,card.GetCardLevel());
                            }
                            tempAttackscore += card.GetCardLevel();
                            card.PvPTweenMatchingCard(GamePlayManager.Instance.GetPvPTurn());
                        }

                        EffectManager.GetSharedInstance().PlayMatchingEffect(card.transform,Vector3.zero,card.GetCardType());
                    }
                     else if (card.GetCardType() >= CardType.YellowLock && card.GetCardType() <=CardType.PurpleLock)
                    {
                        card.ClearLock(pos, false);
                    }
                }

                if (GamePlayManager.Instance.GetGameCardManager()._cardArray[pos.x,i] != null && GamePlayManager.Instance.GetGameCardManager()._cardArray[pos.x,i].GetIsLive())
                {
                    CardController card = GamePlayManager.Instance.GetGameCardManager()._cardArray[pos.x,i];
                    if (GamePlayManager.Instance.GetGameCardManager().CheckLevelUpCardType(card, false))
                    {
                        if (GamePlayManager.Instance.GetGameType() == GameType.STAGE)
                        {
                            if (!card.GetIsLock()&& !card.GetIsFireCard()) GamePlayManager.Instance.MissionPlus(card.GetCardType() ,card.GetCardLevel());

                            if (card.GetIsFireCard()) card.FireMatchingCard();
                            else card.StageTweenMatchingCard();
                        }
                        else
                        {
                            if (GamePlayManager.Instance.GetGameType() == GameType.PVE)
                            {
                                GamePlayManager.Instance.AddPvPDamageCount( card.GetCardType() ,card.GetCardLevel());
                            }
                            tempAttackscore += card.GetCardLevel();
                            card.PvPTweenMatchingCard(GamePlayManager.Instance.GetPvPTurn());
                        }

                        EffectManager.GetSharedInstance().PlayMatchingEffect(card.transform,Vector3.zero,card.GetCardType());
                    }
                     else if (card.GetCardType() >= CardType.YellowLock && card.GetCardType() <=CardType.PurpleLock)
                    {
                        card.ClearLock(pos, false);
                    }
                }

                if (pos.x + 1 < GamePlayManager.Instance.GetGameCardManager()._width && GamePlayManager.Instance.GetGameCardManager()._cardArray[pos.x +1,i] != null && GamePlayManager.Instance.GetGameCardManager()._cardArray[pos.x +1,i].GetIsLive())
                {
                    CardController card = GamePlayManager.Instance.GetGameCardManager()._cardArray[pos.x +1,i];
                    if (GamePlayManager.Instance.GetGameCardManager().CheckLevelUpCardType(card, false))
                    {
                        if (GamePlayManager.Instance.GetGameType() == GameType.STAGE)
                        {
                            if (!card.GetIsLock()&& !card.GetIsFireCard()) GamePlayManager.Instance.MissionPlus(card.GetCardType() ,card.GetCardLevel());

                            if (card.GetIsFireCard()) card.FireMatchingCard();
                            else card.StageTweenMatchingCard();
                        }
                        else
                        {
                            if (GamePlayManager.Instance.GetGameType() == GameType.PVE)
                            {
                                GamePlayManager.Instance.AddPvPDamageCount( card.GetCardType() ,card.GetCardLevel());
                            }
                            tempAttackscore += card.GetCardLevel();
                            card.PvPTweenMatchingCard(GamePlayManager.Instance.GetPvPTurn());
                        }

                        EffectManager.GetSharedInstance().PlayMatchingEffect(card.transform,Vector3.zero,card.GetCardType());
                    }
                     else if (card.GetCardType() >= CardType.YellowLock && card.GetCardType() <=CardType.PurpleLock)
                    {
                        card.ClearLock(pos, false);
                    }
                }

                yield return new WaitForSeconds(0.2f);
            }
        }
            // These run only after every step has finished, so the score and the card drop come
            // after all cells are cleared.
            GamePlayManager.Instance.GetGameCardManager().GoEffectPlay();
            GamePlayManager.Instance.GetGameCardManager().AttackScorePlus(tempAttackscore);
            StartCoroutine(GamePlayManager.Instance.GetGameCardManager().ProcessDropCard(0.2f));
    }

    /// <summary>
    /// Clears one row (pos.y) column by column while the pig crosses it. Unlike ThreeLineItemPlay,
    /// the attack score is added for each card as it is cleared rather than summed.
    /// </summary>
    private IEnumerator OneLineItemPlay(CardPosition pos)  
    {
        
        // Same start as the UseItem preview: x -340.6, 50 units below the row. The tween's end
        // callback parks and hides the pig.
        Vector3 silverposition = EffectManager.GetSharedInstance().GetEffectFromTk2DPosition(new Vector3(-340.6f,  GamePlayManager.Instance.GetGameCardManager()._cardArray[pos.x, pos.y].transform.position.y - 50.0f));
        _PigObject.transform.position = silverposition;
        _PigObject.SetActive(true);
        TweenManager.GetSharedInstance().PositionEase(_PigObject, TweenManager.EaseType.Linear, new Vector3(0.6f,silverposition.y), 0.3f* GamePlayManager.Instance.GetGameCardManager()._width, false, TweenObjectEnd, _PigObject);
        AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_pig");

        for (int i = 0 ; i < GamePlayManager.Instance.GetGameCardManager()._width ; i++)
        {
            if ( GamePlayManager.Instance.GetGameCardManager()._cardArray[i,pos.y] != null)
            {
                CardController card = GamePlayManager.Instance.GetGameCardManager()._cardArray[i,pos.y];
                if (card.GetIsLive())
                {
                    if (GamePlayManager.Instance.GetGameCardManager().CheckLevelUpCardType(card, false))
                    {
                        if (GamePlayManager.Instance.GetGameType() == GameType.STAGE)
                        {
                            if (!card.GetIsLock()&& !card.GetIsFireCard()) GamePlayManager.Instance.MissionPlus(card.GetCardType() ,card.GetCardLevel());

                            if (card.GetIsFireCard()) card.FireMatchingCard();
                            else card.StageTweenMatchingCard();
                        }
                        else
                        {
                            if (GamePlayManager.Instance.GetGameType() == GameType.PVE)
                            {
                                GamePlayManager.Instance.AddPvPDamageCount( card.GetCardType() ,card.GetCardLevel());
                            }
                            GamePlayManager.Instance.GetGameCardManager().AttackScorePlus(card.GetCardLevel());
                            card.PvPTweenMatchingCard(GamePlayManager.Instance.GetPvPTurn());
                        }
                        
                        EffectManager.GetSharedInstance().PlayMatchingEffect(card.transform,Vector3.zero,card.GetCardType());
                    }
                    else if (card.GetCardType() >= CardType.YellowLock && card.GetCardType() <=CardType.PurpleLock)
                    {
                        card.ClearLock(pos, false);
                    }
                }
            }
            yield return new WaitForSeconds(0.2f);
        }

        // When it is the player's own turn in PVE against the AI, item slot 1 (the line item) is
        // marked used and PvP item buttons are disabled.
        if (GamePlayManager.Instance.GetGameType() == GameType.PVE && GamePlayManager.Instance._isPlayerAI && GamePlayManager.Instance.GetPvPTurn() == TurnIndex.MyTurn)
        {
            GamePlayManager.Instance.IsPvPUseItem[1] = true;
            GamePlayManager.Instance.IsPvPTurnUseItem = true;
            StageUIManager.GetSharedInstance().PvPItemSetEnable(false);
        }

        StartCoroutine(GamePlayManager.Instance.GetGameCardManager().ProcessDropCard(0.2f));
    }

    /// <summary>
    /// Tween end callback. obj must be the GameObject passed with the tween, or the cast throws.
    /// The object is parked at (-10.7, 100, 0) and deactivated so it can be reused.
    /// </summary>
    void TweenObjectEnd(object obj)
    {
        GameObject tobj = (GameObject)obj;
        tobj.transform.position = new Vector3(-10.7f, 100.0f, 0.0f);
        tobj.SetActive(false);
    }

    /// <summary>
    /// Removes one card after a 1.5 s hand effect. The card is read from _currentCardPosition, not
    /// from pos. pos is used only for ClearLock, so every caller passes _currentCardPosition.
    /// </summary>
    private IEnumerator OnBlockItemPlay(CardPosition pos)
    {
        EffectManager.GetSharedInstance().ItemTigerHandEffect(GamePlayManager.Instance.GetGameCardManager()._cardArray[_currentCardPosition.x, _currentCardPosition.y].transform.position);
        AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_tigerhand");
        yield return new WaitForSeconds(1.5f);

        CardController card = GamePlayManager.Instance.GetGameCardManager()._cardArray[_currentCardPosition.x, _currentCardPosition.y];
        // Branch order matters. Bird eggs come first (an egg at the EGG step gives no mission,
        // later steps do), then cards with their own special-match removal, then locks (with flag
        // true), and only then a normal match.
        if (card.GetCardType() == CardType.BirdEgg)
        {
            if (card.GetIsBirdStep() == BirdEggStep.EGG)
            {
                card.BirdTweenMatchingCard(true, card.transform.position,0);
            }
            else
            {
                GamePlayManager.Instance.MissionPlus(card.GetCardType() ,card.GetCardLevel());
                card.BirdTweenMatchingCard(true, card.transform.position,0);
            }
        }
        else if (card.GetIsSpecialMatchRemoveCard() == true)
        {
            card.ClearSpecialMatch();
        }
        else if (card.GetIsLock() == true)
        {
            card.ClearLock(pos,true);
        }
        else
        {
            EffectManager.GetSharedInstance().PlayMatchingEffect(card.transform,Vector3.zero,card.GetCardType());

            if (GamePlayManager.Instance.GetGameType() == GameType.STAGE)
            {
                if (!card.GetIsFireCard()) GamePlayManager.Instance.MissionPlus(card.GetCardType() ,card.GetCardLevel());

                if (card.GetIsFireCard()) card.FireMatchingCard();
                else card.StageTweenMatchingCard();
            }
            else
            {
                if (GamePlayManager.Instance.GetGameType() == GameType.PVE)
                {
                    GamePlayManager.Instance.AddPvPDamageCount( card.GetCardType() ,card.GetCardLevel());
                }
                GamePlayManager.Instance.GetGameCardManager().AttackScorePlus(card.GetCardLevel());
                card.PvPTweenMatchingCard(GamePlayManager.Instance.GetPvPTurn());
            }
        }

        // Marks item slot 0 (the block item) as used on the player's own PVE turn against the AI,
        // mirroring slot 1 in OneLineItemPlay.
        if (GamePlayManager.Instance.GetGameType() == GameType.PVE && GamePlayManager.Instance._isPlayerAI && GamePlayManager.Instance.GetPvPTurn() == TurnIndex.MyTurn)
        {
            GamePlayManager.Instance.IsPvPUseItem[0] = true;
            GamePlayManager.Instance.IsPvPTurnUseItem = true;
            StageUIManager.GetSharedInstance().PvPItemSetEnable(false);
        }
        
        StartCoroutine(GamePlayManager.Instance.GetGameCardManager().ProcessDropCard(0.2f));
    }

    /// <summary>
    /// Handles a swap involving a RandomClear card. It clears every card of the other card's type,
    /// for example every card of a colour when swapped with a card of that colour. If both are
    /// RandomClear, the picked card is used.
    /// </summary>
    public void OneTypeCardClearPlay(CardPosition pick , CardPosition target) 
    {
        GamePlayManager.Instance.GetGameCardManager()._isMyTurnBonus = true;
        GamePlayManager.Instance.GetGameCardManager().GoOnePlus();
        GamePlayManager.Instance.PlusMoveCount(-1);
        GamePlayManager.Instance.GetGameCardManager().SetCardMoveState(GameCardMoveState.MOVE);
       

        if (GamePlayManager.Instance.GetGameCardManager()._cardArray[pick.x,pick.y].GetCardType() == CardType.RandomClear)
        {
            StartCoroutine(OneTypeCardClear(GamePlayManager.Instance.GetGameCardManager()._cardArray[pick.x,pick.y].GetCardPosition(), GamePlayManager.Instance.GetGameCardManager()._cardArray[target.x,target.y].GetCardType() ));
        }
        else if  (GamePlayManager.Instance.GetGameCardManager()._cardArray[target.x,target.y].GetCardType() == CardType.RandomClear)
        {
            StartCoroutine(OneTypeCardClear(GamePlayManager.Instance.GetGameCardManager()._cardArray[target.x,target.y].GetCardPosition(), GamePlayManager.Instance.GetGameCardManager()._cardArray[pick.x,pick.y].GetCardType() ));
        }
    }

    /// <summary>
    /// After a 1.5 s wand effect, sends a star effect from the RandomClear card to each card of the
    /// chosen type, then consumes the RandomClear card itself. The list is fetched after the wait,
    /// so it reflects the board at that moment.
    /// </summary>
    private IEnumerator OneTypeCardClear(CardPosition pos ,  CardType type)
    {
        EffectManager.GetSharedInstance().ItemMagicStickEffect(GamePlayManager.Instance.GetGameCardManager()._cardArray[pos.x, pos.y].transform.position);

        AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_magicbat");

        yield return new WaitForSeconds(1.5f);
       
        List<CardController> card5List = GamePlayManager.Instance.GetGameCardManager().GetCardTypeList(type);

        int tempAttackscore = 0;

        for (int i = 0 ; i < card5List.Count ; i++)
        {
            // Bird eggs skip the star effect and are matched directly. Only hatched stages count
            // toward missions, and only in STAGE.
            if (card5List[i].GetCardType() == CardType.BirdEgg)
            {
                if (card5List[i].GetIsBirdStep() == BirdEggStep.EGG)
                {
                    card5List[i].BirdTweenMatchingCard(true, card5List[i].transform.position,0);
                }
                else
                {
                    if (GamePlayManager.Instance.GetGameType() == GameType.STAGE) GamePlayManager.Instance.MissionPlus(card5List[i].GetCardType() ,card5List[i].GetCardLevel());
                    card5List[i].BirdTweenMatchingCard(true, card5List[i].transform.position,0);
                }
            }
            else
            {
                // Timer cards are left untouched by this clear.
                if (card5List[i].GetIsTimerCard()) continue;

                // SetCardController hands each card to its star effect.
                StarMoveEffectController effect = EffectManager.GetSharedInstance().CardLevelUpMoveStarEffectPlay( GamePlayManager.Instance.GetGameCardManager()._cardArray[pos.x, pos.y].transform.position, card5List[i].transform.position);
                effect.SetCardController(card5List[i],true);
                // In PVE the card is matched right away, and its level goes into damage and attack
                // score. Otherwise only the mission count is recorded here.
                if (GamePlayManager.Instance.GetGameType() == GameType.PVE)
                {
                    GamePlayManager.Instance.AddPvPDamageCount( card5List[i].GetCardType() ,card5List[i].GetCardLevel());
                    tempAttackscore+= card5List[i].GetCardLevel();
                    card5List[i].PvPTweenMatchingCard(GamePlayManager.Instance.GetPvPTurn());
                }
                else
                {
                    if (!card5List[i].GetIsLock()&& !card5List[i].GetIsFireCard()) GamePlayManager.Instance.MissionPlus(card5List[i].GetCardType() ,card5List[i].GetCardLevel());
                }
            }
        }
        // The summed attack score is applied once. The source card's match animation depends on
        // the mode, PvP tween in PVE and stage tween otherwise.
        if (GamePlayManager.Instance.GetGameType() == GameType.PVE)
        {
            GamePlayManager.Instance.GetGameCardManager().AttackScorePlus(tempAttackscore);
            GamePlayManager.Instance.GetGameCardManager()._cardArray[pos.x,pos.y].PvPTweenMatchingCard(GamePlayManager.Instance.GetPvPTurn());
        }
        else
        {
            GamePlayManager.Instance.GetGameCardManager()._cardArray[pos.x,pos.y].StageTweenMatchingCard();
        }
        // The 0.5 s pause runs before the effects and the drop.
        yield return new WaitForSeconds(0.5f);
        GamePlayManager.Instance.GetGameCardManager().GoEffectPlay();
        StartCoroutine(GamePlayManager.Instance.GetGameCardManager().ProcessDropCard(0.2f));
    }
    

    void Update()
    {

    }


    /// <summary>
    /// Use button handler that commits the current item. Repeat clicks are dropped while
    /// isServerSend is set. The back button handler is removed first, so back cannot cancel an item
    /// that is already committed.
    /// </summary>
    private void SuccessItem(GameObject go)
    {
        if (isServerSend) return;
        AndroidBackButtonManager.GetSharedInstance().RemoveBackButtonEvent(BackButtonEvent);
        // In PvP the UI is closed and only the choice is sent. No inventory is consumed and no
        // effect plays in this method.
        if (GamePlayManager.Instance.GetGameType() == GameType.PVP)
        {
            GamePlayManager.Instance.GetGameCardManager().SetEnableAllCards(false);
            CardSelectOnOff(false);
            _UseItemArrow.SetActive(false);
            ItemStateBarUpDown(_currentItemType,false);
            GamePlayManager.Instance._useGameItem = true;

            switch(_currentItemType)
            {
                case ItemType.ONEBLOCK:
                   // The target cell is flattened as y × _height + x. For example, x 2 and y 3
                   // with a height of 7 give 23.
                   PvPPlayManager.Instance.SendUseItemType(ItemType.ONEBLOCK, _currentCardPosition.y* GamePlayManager.Instance.GetGameCardManager()._height+_currentCardPosition.x);

                    Debug.Log("Item Use : PvP Item Use - "+ ItemType.ONEBLOCK.ToString() );
                    Analytics.CustomEvent("item Use", new Dictionary<string, object>
                    {
                        {"PvP Item Use", ItemType.ONEBLOCK.ToString()}
                    });
                break;
                case ItemType.ONELINE:
                    PvPPlayManager.Instance.SendUseItemType(ItemType.ONELINE, _currentCardPosition.y* GamePlayManager.Instance.GetGameCardManager()._height+_currentCardPosition.x);

                    Debug.Log("Item Use : PvP Item Use - "+ ItemType.ONELINE.ToString() );
                    Analytics.CustomEvent("item Use", new Dictionary<string, object>
                    {
                        {"PvP Item Use", ItemType.ONELINE.ToString()}
                    });
                break;
            }
            
        }
        else
        {
            // Guest mode skips the server report but still consumes the item locally below.
            if (!UserInformationManager.GetSharedInstance().GetIsGuestMode())
            {
                isServerSend = true;
                SendWebServerItemUse(_currentItemType);
            }

            // In a tutorial stage the tutorial is told to stop driving the game.
            if (GamePlayManager.Instance._IsTutorialStage)
            {
                GameTutorialManager.Instance.TutorialGamePlay(false);
            }

            // The inventory kind decremented for each item type matches the kind
            // SendWebServerItemUse reports: CARD1PLUS uses PIG, ONEBLOCK uses HAND, ONELINE uses
            // PLUS.
            if (_currentItemType == ItemType.CARD1PLUS)
            {
                UserInformationManager.GetSharedInstance().AddItems((int)ItemKind.PIG, -1);
                GamePlayManager.Instance._allOneCount ++;
            }
            else if (_currentItemType == ItemType.ONEBLOCK)
            {
                UserInformationManager.GetSharedInstance().AddItems((int)ItemKind.HAND, -1);
                GamePlayManager.Instance._handItemCount ++;
            }
            else if (_currentItemType == ItemType.ONELINE)
            {
                UserInformationManager.GetSharedInstance().AddItems((int)ItemKind.PLUS, -1);
                GamePlayManager.Instance._pigItemCount ++;
            }
            
            switch(GamePlayManager.Instance.GetGameType())
            {
                case GameType.STAGE:
                    Debug.Log("Item Use : Stage Item Consume - "+ _currentItemType.ToString() );
                    Analytics.CustomEvent("item Use", new Dictionary<string, object>
                    {
                        {"Stage Item Use", _currentItemType.ToString()}
                    });
                break;
                case GameType.PVP:
                    Debug.Log("Item Use : PvP Item Consume - "+ _currentItemType.ToString() );
                    Analytics.CustomEvent("item Use", new Dictionary<string, object>
                    {
                        {"PvP Item Use", _currentItemType.ToString()}
                    });
                break;
                // In PVE, _isPlayerAI picks the analytics label "PvP" or "PvE", the same rule
                // UseItem applies to heals.
                case GameType.PVE:
                    if (GamePlayManager.Instance._isPlayerAI)
                    {
                        Debug.Log("Item Use : PvP Item Consume - "+ _currentItemType.ToString() );
                        Analytics.CustomEvent("item Use", new Dictionary<string, object>
                        {
                            {"PvP Item Use", _currentItemType.ToString()}
                        });
                    }
                    else
                    {
                        Debug.Log("Item Use : PvE Item Consume - "+ _currentItemType.ToString() );
                        Analytics.CustomEvent("item Use", new Dictionary<string, object>
                        {
                            {"PvE Item Use", _currentItemType.ToString()}
                        });
                    }
                break;
            }
        
            // The effect is applied here, right after the request is handed off, without waiting
            // for the server response.
            WebSerVerSuccess();
            StageUIManager.GetSharedInstance().GameItemSetting(false);
            UserSaveDataManager.Instance.SaveItem();
            GamePlayManager.Instance._useGameItem = true;
		}

       
    }

    /// <summary>
    /// Backs out of an item preview. The default null lets it serve both as a UIEventListener click
    /// handler and as the back button target.
    /// </summary>
    public void CancelItem(GameObject go = null)
    {
        // Lowers the same achieve-list cards by one, undoing the +1 preview UseItem applied.
        if (_currentItemType == ItemType.CARD1PLUS)
        {
            for (int i = 0; i < GamePlayManager.Instance._stageData.achieveList.Count; i++)
            {
                CardType retype = GamePlayManager.Instance._stageData.achieveList[i].CardType;
                List<CardController> cardlist = GamePlayManager.Instance.GetGameCardManager().GetLevelUpCardTypeList(retype);
                for(int j =0 ; j <cardlist.Count; j++)
                {
                    cardlist[j].SetCardLevel(cardlist[j].GetCardLevel()-1);
                }
            }
        }
        // Returns the game to normal play.
        GamePlayManager.Instance.SetGameState(GameState.GamePlay);
        
        // Skipped when the position is still the (-1, -1) marker, because CardSelectOnOff would
        // index outside _cardArray.
        if (_currentCardPosition.x != -1 && _currentCardPosition.y != -1) CardSelectOnOff(false);
        _UseItemArrow.SetActive(false);
        _PigObject.SetActive(false);
        // Moves the pig to y 100, out of the way, after hiding it.
        _PigObject.transform.SetPositionY(100f);
        ItemStateBarUpDown(_currentItemType,false);

        AndroidBackButtonManager.GetSharedInstance().RemoveBackButtonEvent(BackButtonEvent);
    }

    /// <summary>
    /// Handler passed to AndroidBackButtonManager. It cancels the item.
    /// </summary>
    void BackButtonEvent()
    {
        CancelItem(null);
    }

    /// <summary>
    /// Plays a one-block removal from a PvPUseOneBlockRemove message. It sets the shared type and
    /// target itself instead of relying on an earlier UseItem.
    /// </summary>
    public IEnumerator PvPBlockItemPlay(PvPUseOneBlockRemove remove)
    {
        _currentItemType = ItemType.ONEBLOCK;
		
		_currentCardPosition.SetIndex(remove.target.x, remove.target.y);
        EffectManager.GetSharedInstance().ItemTigerHandEffect(GamePlayManager.Instance.GetGameCardManager()._cardArray[_currentCardPosition.x, _currentCardPosition.y].transform.position);
        AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_tigerhand");
        yield return new WaitForSeconds(1.5f);
        EffectManager.GetSharedInstance().PlayMatchingEffect(GamePlayManager.Instance.GetGameCardManager()._cardArray[_currentCardPosition.x, _currentCardPosition.y].transform,Vector3.zero
                                                             ,GamePlayManager.Instance.GetGameCardManager()._cardArray[_currentCardPosition.x, _currentCardPosition.y].GetCardType());
        
        CardController card = GamePlayManager.Instance.GetGameCardManager()._cardArray[_currentCardPosition.x, _currentCardPosition.y];
        
        card.PvPTweenMatchingCard(GamePlayManager.Instance.GetPvPTurn());
       
        // Copies the per-type counts for the five card types 0 to 4, so both count arrays need at
        // least five entries. When PvpMyurn is MyTurn, player1CardCount goes to Phase.MyTurn;
        // otherwise the two arrays are swapped.
        for (int i = 0 ; i < 5 ; i ++)
        {
            if ( GamePlayManager.Instance.PvpMyurn == TurnIndex.MyTurn)
            {
                GamePlayManager.Instance.PvPSetSuncheBonus(Phase.MyTurn, (CardType)i, remove.player1CardCount[i]);
                GamePlayManager.Instance.PvPSetSuncheBonus(Phase.EnemyTurn, (CardType)i, remove.player2CardCount[i]);
            }
            else
            {
                GamePlayManager.Instance.PvPSetSuncheBonus(Phase.MyTurn, (CardType)i, remove.player2CardCount[i]);
                GamePlayManager.Instance.PvPSetSuncheBonus(Phase.EnemyTurn, (CardType)i, remove.player1CardCount[i]);
            }
        }


         // The PvP item adds a fixed ItemDamage from the card set rather than the cleared card's
         // level.
         GamePlayManager.Instance.GetGameCardManager().AttackScore += PvPPlayManager.Instance._CardSet.ItemDamage;
         EffectManager.GetSharedInstance().GoLabelEffect(GamePlayManager.Instance.GetPvPTurn() , GamePlayManager.Instance.GetGameCardManager().AttackScore);
       
         // On this client's own turn, item slot 0 is marked used and the PvP item buttons are
         // disabled.
         if (GamePlayManager.Instance.GetPvPTurn() == TurnIndex.MyTurn)
         {
             GamePlayManager.Instance.IsPvPUseItem[0] = true;
             GamePlayManager.Instance.IsPvPTurnUseItem = true;
             StageUIManager.GetSharedInstance().PvPItemSetEnable(false);
         }

         StartCoroutine(GamePlayManager.Instance.GetGameCardManager().ProcessDropCard(0.2f));
    }


    /// <summary>
    /// Replays a row clear from a PvP message. Every live card in the target row is matched, with
    /// no type or lock checks.
    /// </summary>
    public IEnumerator PvPOneLineItemPlay(PvPUseOneBlockRemove remove)
    {
         _currentItemType = ItemType.ONELINE;
       
        Vector3 silverposition = EffectManager.GetSharedInstance().GetEffectFromTk2DPosition(new Vector3(-340.6f,  GamePlayManager.Instance.GetGameCardManager()._cardArray[remove.target.x, remove.target.y].transform.position.y - 50.0f));
        _PigObject.transform.position = silverposition;
        _PigObject.SetActive(true);
        // The tween has no end callback, so the pig is hidden explicitly once the row loop ends.
        TweenManager.GetSharedInstance().PositionEase(_PigObject, TweenManager.EaseType.Linear, new Vector3(0.6f,silverposition.y), 0.3f* GamePlayManager.Instance.GetGameCardManager()._width, false, null, null);
        AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_pig");

        for (int i = 0 ; i < GamePlayManager.Instance.GetGameCardManager()._width ; i++)
        {
            if ( GamePlayManager.Instance.GetGameCardManager()._cardArray[i,remove.target.y] != null)
            {
                CardController card = GamePlayManager.Instance.GetGameCardManager()._cardArray[i,remove.target.y];
                if (card.GetIsLive())
                {
                    card.PvPTweenMatchingCard(GamePlayManager.Instance.GetPvPTurn());
                }
            }
            yield return new WaitForSeconds(0.2f);
        }

        // Same count hand-off as PvPBlockItemPlay, including the array swap depending on whose
        // turn it is.
        for (int i = 0 ; i < 5 ; i ++)
        {
            if ( GamePlayManager.Instance.PvpMyurn == TurnIndex.MyTurn)
            {
                GamePlayManager.Instance.PvPSetSuncheBonus(Phase.MyTurn, (CardType)i, remove.player1CardCount[i]);
                GamePlayManager.Instance.PvPSetSuncheBonus(Phase.EnemyTurn, (CardType)i, remove.player2CardCount[i]);
            }
            else
            {
                GamePlayManager.Instance.PvPSetSuncheBonus(Phase.MyTurn, (CardType)i, remove.player2CardCount[i]);
                GamePlayManager.Instance.PvPSetSuncheBonus(Phase.EnemyTurn, (CardType)i, remove.player1CardCount[i]);
            }
        }

         GamePlayManager.Instance.GetGameCardManager().AttackScore += PvPPlayManager.Instance._CardSet.ItemDamage;
         EffectManager.GetSharedInstance().GoLabelEffect(GamePlayManager.Instance.GetPvPTurn() , GamePlayManager.Instance.GetGameCardManager().AttackScore);
       
        _PigObject.SetActive(false);
        // On this client's own turn, item slot 1 (the line item) is marked used and the item
        // buttons are disabled.
        if (GamePlayManager.Instance.GetPvPTurn() == TurnIndex.MyTurn)
        {
            GamePlayManager.Instance.IsPvPUseItem[1] = true;
            GamePlayManager.Instance.IsPvPTurnUseItem = true;
            StageUIManager.GetSharedInstance().PvPItemSetEnable(false);
        }

        StartCoroutine(GamePlayManager.Instance.GetGameCardManager().ProcessDropCard(0.2f));
    }


    /// <summary>
    /// Waits 0.3 s, then advances the tutorial. WebSerVerSuccess starts it after a CARD1PLUS use in
    /// a tutorial stage.
    /// </summary>
    private IEnumerator PLusOneTutorialSucces()
    {
        yield return new WaitForSeconds(0.3f);
        GameTutorialManager.Instance.TutorialNext(null);
    }

    /// <summary>
    /// Applies the committed item locally. SuccessItem and the non-PvP heal path call it directly,
    /// not from a server response. It resets the AI idle timer and turn-out count and clears
    /// isServerSend so the next item can be used.
    /// </summary>
    private void WebSerVerSuccess()
    {
        GamePlayManager.Instance._pvpAILiveTime = 0f;
        GamePlayManager.Instance._pveAITurnOutCount = 0;
        isServerSend = false;
        // CARD1PLUS levels were already raised in UseItem, so this step only plays the level-up
        // effects and adds CardLevelUpPoint(1) before restoring play.
        if (_currentItemType == ItemType.CARD1PLUS)
        {
            for (int i = 0; i < GamePlayManager.Instance._stageData.achieveList.Count; i++)
            {
                CardType retype = GamePlayManager.Instance._stageData.achieveList[i].CardType;
                List<CardController> cardlist = GamePlayManager.Instance.GetGameCardManager().GetLevelUpCardTypeList(retype);
                for(int j =0 ; j <cardlist.Count; j++)
                {
                    EffectManager.GetSharedInstance().CardLevelUpEffectPlay(cardlist[j].transform.position);
                    cardlist[j].CardLevelUpAnimation();
                    cardlist[j].CardLevelUpPoint(1);
                }
            }
            AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_4match");
            GamePlayManager.Instance.SetGameState(GameState.GamePlay);
            GamePlayManager.Instance.GetGameCardManager().SetEnableAllCards(true);
             ItemStateBarUpDown(_currentItemType,false);

            if (GamePlayManager.Instance._IsTutorialStage) StartCoroutine(PLusOneTutorialSucces());
        }
        else if (_currentItemType == ItemType.HPRecover)
        {
            AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_rib");
            // Only PVE restores HP, 35 points for Phase.MyTurn. Other modes play the sound and
            // apply nothing here.
            if (GamePlayManager.Instance.GetGameType() == GameType.PVE)
            {
                GamePlayManager.Instance.PlusHPScore(Phase.MyTurn,35);
                GamePlayManager.Instance.SetGameState(GameState.GamePlay);
            }

            
            // Item slot 2 is the heal, matching button index 2 that UseItem turns off.
            if (GamePlayManager.Instance.GetGameType() == GameType.PVE && GamePlayManager.Instance._isPlayerAI && GamePlayManager.Instance.GetPvPTurn() == TurnIndex.MyTurn)
            {
                GamePlayManager.Instance.IsPvPUseItem[2] = true;
                GamePlayManager.Instance.IsPvPTurnUseItem = true;
                StageUIManager.GetSharedInstance().PvPItemSetEnable(false);
            }
        }
        else
        {
            // Board items lock all cards, drop the highlight, arrow and bars, and set the MOVE
            // state before their effect coroutine starts.
            GamePlayManager.Instance.GetGameCardManager().SetEnableAllCards(false);
            CardSelectOnOff(false);
            _UseItemArrow.SetActive(false);
            ItemStateBarUpDown(_currentItemType,false);
            GamePlayManager.Instance.GetGameCardManager().SetCardMoveState(GameCardMoveState.MOVE);
            // Each effect coroutine reads _currentCardPosition, so the last PlayItem target is the
            // one hit.
            switch(_currentItemType)
            {
                case ItemType.ONEBLOCK:
                GamePlayManager.Instance.GetGameCardManager().SetCardMoveState(GameCardMoveState.MOVE);
                    StartCoroutine(OnBlockItemPlay(_currentCardPosition));
                break;
                case ItemType.ONELINE:
                GamePlayManager.Instance.GetGameCardManager().SetCardMoveState(GameCardMoveState.MOVE);
                    StartCoroutine(OneLineItemPlay(_currentCardPosition));
                break;
            }
            print("Item Sucees");

            // Against the AI, the PvP turn timer is stopped while the item plays.
            if (GamePlayManager.Instance.GetGameType() == GameType.PVE && GamePlayManager.Instance._isPlayerAI)
            {
                StageUIManager.GetSharedInstance().PvPTimerStartStop(false);
            }
        }
    }


    /// <summary>
    /// AI entry point for the block item. It skips the bars, inventory and server and goes straight
    /// to the effect on the given cell.
    /// </summary>
    public void PveAIOneBlockRemoveItem(CardPosition position)
    {
        GamePlayManager.Instance.SetGameState(GameState.GameItem);
        // OnBlockItemPlay reads this field rather than its argument, so it has to be set before
        // the coroutine starts.
        _currentCardPosition = position;
        GamePlayManager.Instance.GetGameCardManager().SetCardMoveState(GameCardMoveState.MOVE);
        StartCoroutine(OnBlockItemPlay(_currentCardPosition));
    }

    /// <summary>
    /// AI entry point for the line item, with the same shortcut as the block item.
    /// </summary>
    public void PveAIOneLineItem(CardPosition position)
    {
        GamePlayManager.Instance.SetGameState(GameState.GameItem);
        _currentCardPosition = position;
        GamePlayManager.Instance.GetGameCardManager().SetCardMoveState(GameCardMoveState.MOVE);
        StartCoroutine(OneLineItemPlay(_currentCardPosition));
    }

    /// <summary>
    /// Reports an item use to the web server. The item type is mapped to its ItemKind in
    /// _itemIndex, and any other type leaves it at 0.
    /// </summary>
    void SendWebServerItemUse(ItemType type)
    {
        _itemIndex = 0 ;
        switch(type)
        {
            case ItemType.ONEBLOCK:
            _itemIndex = (int)ItemKind.HAND;
            break;
            case ItemType.ONELINE:
            _itemIndex = (int)ItemKind.PLUS;
            break;
            case ItemType.CARD1PLUS:
            _itemIndex = (int)ItemKind.PIG;
            break;
            case ItemType.HPRecover:
            _itemIndex = (int)ItemKind.HEALITEM;
            break;
        }

        // Builds the request when invoked, reading the _itemIndex field at that time. _aiplay is
        // set to 1 only for PVE games against the AI.
        WebServerManagerInstance.RequstDelegate req = () =>
        {
            WebProtocol.ToServer.UseItem data = new WebProtocol.ToServer.UseItem();
             data._itemIndex = _itemIndex;

             if (GamePlayManager.Instance.GetGameType() == GameType.PVE && GamePlayManager.Instance._isPlayerAI) data._aiplay = 1;

             return data;
        };

        WebServerManagerInstance.ResponseDelegate res = (WebProtocol.Response response) =>
        {
            WebProtocol.ToClient.UseItem rea = response as WebProtocol.ToClient.UseItem;

            // A code of 0 means the use was accepted, and nothing further is done.
            if(rea.code == 0)
            {

            }
            else
            {
                // The error manager gets RetrySendWebServerItemUse as its retry action. If it does
                // not handle the code, a generic error popup is shown.
                if (WebProtocolErrorManager.ManagingWebWebProtocolError(StageUIManager.GetSharedInstance().transform , rea.code,RetrySendWebServerItemUse) == false)
                {
                    PopUpController.InstanceUnknownError(StageUIManager.GetSharedInstance().transform);
                }
            }
        };

        if(!WebServerManagerInstance.Instance().AsyncProcess(req, res))
        {

        }
    }

    /// <summary>
    /// Retry callback. It maps the stored _itemIndex back to its item type and sends again. The
    /// bool argument is not used, and an index of 0 or any unmapped value sends nothing.
    /// </summary>
    void RetrySendWebServerItemUse(bool isBool)
    {
        switch(_itemIndex)
        {
            case (int)ItemKind.HAND:
            SendWebServerItemUse(ItemType.ONEBLOCK);
            break;
            case (int)ItemKind.PLUS:
            SendWebServerItemUse(ItemType.ONELINE);
            break;
            case (int)ItemKind.PIG:
            SendWebServerItemUse(ItemType.CARD1PLUS);
            break;
            case (int)ItemKind.HEALITEM:
            SendWebServerItemUse(ItemType.HPRecover);
            break;
        }
    }

    /// <summary>
    /// True from the moment ItemStateBarUpDown starts showing the bars until it starts hiding them.
    /// </summary>
    public bool IsItemBottomBarOnoff()
    {
        return bottombarOn;
    }
}
