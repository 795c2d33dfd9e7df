/*
 * Persistent singleton between the PvP socket layer and the game scene. Init and its friend-match
 * variants register this class's handlers with PvPSocketManager, and each server event becomes
 * calls on GamePlayManager, StageUIManager, GameItemManager and popups. Outgoing actions such as
 * card moves, item use, emoticons and completion acknowledgements are forwarded to the socket
 * manager. Calls share state: the last card set and item payloads received, the item type last
 * sent (read later to spend inventory), the pending turn owner, and a freeze timer.
 * LoadingComplete starts that timer, and it opens the freezing popup after five seconds unless
 * FreezeClear runs first.
 */
using UnityEngine;


public class PvPPlayManager : MonoBehaviour {

    static PvPPlayManager _instance;
	/// <summary>
	/// Set only by LogIn: true after result 1, false after 0, 2, 3 and 4; any other result leaves
	/// it unchanged.
	/// </summary>
	bool _IsLogin = false;
    /// <summary>
    /// Last card set from the server; overwritten by move, one-block and one-line events.
    /// </summary>
    public PvPPlayCardSet _CardSet;
	public PvPUseOneBlockRemove _OneBlockRemoveset;
	public PvPUseOneBlockRemove _OneLineRemove;

	public PvPUserInfomations userinfo = new PvPUserInfomations();

	/// <summary>
	/// Holds a single subscriber; SetSearchUserCompleteEvent replaces it rather than adding to it.
	/// </summary>
	Common.NVoidEventHandler SearchUserCompleteEvent;
	/// <summary>
	/// Filled with 49 card types in SearchUserComplete and handed out by reference from
	/// GetCardTypeList.
	/// </summary>
	Common.CardType[] _cardType = new Common.CardType[49];

	/// <summary>
	/// Created lazily on first access on a new GameObject marked DontDestroyOnLoad, so one instance
	/// survives scene loads and later accesses reuse it.
	/// </summary>
	public static PvPPlayManager Instance
	{
		get{
			if(_instance == null){
				GameObject go = new GameObject();
				go.name = "PvPPlaymanager";
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<PvPPlayManager>();
			}
			return _instance;
		}
	}

    void Awake()
    {
    }

	public void temp()
	{
	}
	public void Init()
	{
		// The login handler is the only one registered before PvPSocketManager.Init is called;
		// every other handler, including the error callback, is registered after it.
		PvPSocketManager.Instance.SetLogInEventHdr(LogIn);
		PvPSocketManager.Instance.Init();
		PvPSocketManager.Instance.SetMoveCardSet(MoveCardEvent);
		PvPSocketManager.Instance.SetGameSearchEventHdr(SearchUserComplete);
		PvPSocketManager.Instance.SetRoomOutEvent(EnemyRoomOut);
		PvPSocketManager.Instance.SetPvPAliveTimeOutEvent(AliveTimeOut);
		PvPSocketManager.Instance.SetPvPAliveDisConnect (AliveDisconnect);
		PvPSocketManager.Instance.SetHPRecoverEvent(HPRecover);
		PvPSocketManager.Instance.SetOnCardRemoveEvent (OnCardRemoveEvent);
		PvPSocketManager.Instance.SetOneLineRemoveEvent (OneLineRemoveEvent);
		PvPSocketManager.Instance.SetPvPEmoticonEvent (PvPEmoticon);
		PvPSocketManager.Instance.SetPvPTurnOffEvent (PvPTurnOffEventReceive);
		PvPSocketManager.Instance.SetPvPErrorCallback (PvPSocketErrorHandlers);

	}
	/// <summary>
	/// Registers the same gameplay handlers as Init but neither the login handler nor the error
	/// callback, and passes the room-creation and join callbacks to the socket manager.
	/// </summary>
	public void InitWithFriendMatch(PvPSocketManager.OnCreateFriendRoom callback,Common.NvoidEventSetBoolHandler joinCallback)
	{
		PvPSocketManager.Instance.SetMoveCardSet(MoveCardEvent);
		PvPSocketManager.Instance.SetGameSearchEventHdr(SearchUserComplete);
		PvPSocketManager.Instance.SetRoomOutEvent(EnemyRoomOut);
		PvPSocketManager.Instance.SetPvPAliveTimeOutEvent(AliveTimeOut);
		PvPSocketManager.Instance.SetPvPAliveDisConnect(AliveDisconnect);
		PvPSocketManager.Instance.InitWithFriendMatch (callback,joinCallback);
		PvPSocketManager.Instance.SetHPRecoverEvent(HPRecover);
		PvPSocketManager.Instance.SetOnCardRemoveEvent (OnCardRemoveEvent);
		PvPSocketManager.Instance.SetOneLineRemoveEvent (OneLineRemoveEvent);
		PvPSocketManager.Instance.SetPvPEmoticonEvent (PvPEmoticon);
		PvPSocketManager.Instance.SetPvPTurnOffEvent (PvPTurnOffEventReceive);
		
	}
	/// <summary>
	/// Join-side counterpart of InitWithFriendMatch with the same handler set; the invitation and
	/// join callback go straight to the socket manager.
	/// </summary>
	public void InitWithFriendMatchJoin(Invitaion invitation,Common.NvoidEventSetBoolHandler joinCallback)
	{
		PvPSocketManager.Instance.SetMoveCardSet(MoveCardEvent);
		PvPSocketManager.Instance.SetGameSearchEventHdr(SearchUserComplete);
		PvPSocketManager.Instance.SetRoomOutEvent(EnemyRoomOut);
		PvPSocketManager.Instance.SetPvPAliveTimeOutEvent(AliveTimeOut);
		PvPSocketManager.Instance.SetPvPAliveDisConnect(AliveDisconnect);
		
		PvPSocketManager.Instance.InitWithFriendMatchJoin (invitation,joinCallback);
		PvPSocketManager.Instance.SetHPRecoverEvent(HPRecover);
		PvPSocketManager.Instance.SetOnCardRemoveEvent (OnCardRemoveEvent);
		PvPSocketManager.Instance.SetOneLineRemoveEvent (OneLineRemoveEvent);
		PvPSocketManager.Instance.SetPvPEmoticonEvent (PvPEmoticon);
		PvPSocketManager.Instance.SetPvPTurnOffEvent (PvPTurnOffEventReceive);
	}
	//접속 끊어졌을때 등
	public void RetryGamePlay()
	{
		PvPSocketManager.Instance.LogIn();
	}

	public bool GetisConnect()
	{
		return PvPSocketManager.Instance.GetIsConnect();
	}
	/// <summary>
	/// Maps the server's login result to state and popups. 1 succeeds. 0 and 3 show a popup whose
	/// confirm cancels the loading wait. 2 also flags the PvP season as ended, and its popup has no
	/// callback. 4 restarts from the CI scene on confirm. Any other value does nothing.
	/// </summary>
	void LogIn(int login)
	{
		if(login ==1)
		{
			print("LogIn Complete");
			_IsLogin = true;
		}
		else if(login == 0)
		{
			_IsLogin = false;
			print("LogIn Fail ");
			
			PopUpController.Instance(UICamera.mainCamera.transform, TextManager.Instance.GetText("PVPNOTICE_TITLE"), StageTextScirptController.Instance.GetTextIndex(165), false, loginFail);
		}
		//Main Maintenance
		else if(login == 2)
		{
			_IsLogin = false;
			UserInformationManager.GetSharedInstance().GetPvpInfo().IsSeasonEnd = true;
			PopUpController.Instance(UICamera.mainCamera.transform, TextManager.Instance.GetText("ERR_POP_TITLE_PVP_MAINTENANCE"), TextManager.Instance.GetText("ERR_POP_TEXT_PVP_MAINTENANCE"), false, null);
		}
		else if(login == 3)
		{
			_IsLogin = false;
			PopUpController.Instance(UICamera.mainCamera.transform, TextManager.Instance.GetText("ERR_POP_TITLE_PVP_MAINTENANCE"), TextManager.Instance.GetText("ERR_POP_TEXT_PVP_MAINTENANCE"), false, loginFail);
		}
		else if(login == 4)
		{
			_IsLogin = false;
			PopUpController.Instance(UICamera.mainCamera.transform, TextManager.Instance.GetText("PVPNOTICE_TITLE"), StageTextScirptController.Instance.GetTextIndex(257), false, CIScneMove);

		}
	}
	void loginFail(bool isok)
	{
		if(PvPGameLoadingContoller.GetSharedInstance() != null)
		{
			PvPGameLoadingContoller.Instance.OnWaitCancel(null);
		}
	}

      /// <summary>
      /// Pauses the main BGM and clears the picture, user and download data before loading the CI
      /// scene, so the restart does not begin with old data.
      /// </summary>
      void CIScneMove(bool isok)
       {
            UISoundManager.GetShardInstance().PauseBackgroundMusic(UISoundManager.BGMType.MainScene);
			WebPicController.GetSharedInstance().ClearData();
            UserInformationManager.GetSharedInstance().ClearData();
            DownloadContentsManager.GetSharedInstance().ClearData();
            LoadingSceneManager.GetSharedInstance().LoadingScene(SceneType.CI, SceneType.Title);
		
        }
	/// <summary>
	/// Closes the socket through SocketServerManagerInstance directly, whereas the timeout and
	/// disconnect handlers go through PvPSocketManager.
	/// </summary>
	public void PvPSocketDisconnect()
	{
		SocketServerManagerInstance.Instance().Close();
		Debug.Log ("Socket Disconnect");
	}

	public void SetSearchUserCompleteEvent(Common.NVoidEventHandler hdr)
	{
		SearchUserCompleteEvent = hdr;
	}
	/// <summary>
	/// Stores the opponent info and copies the first 49 card types into this manager's own array,
	/// so cards needs at least 49 entries. The stored completion handler fires afterwards if one is
	/// set.
	/// </summary>
	void SearchUserComplete(PvPUserInfomations info,Common.CardType[] cards)
	{
		Debug.Log ("SearchUserComplete : " + info.info.Count);
		userinfo = info;
		for(int i=0;i<49;i++)
		{
			_cardType[i] = cards[i];
		}

		if(SearchUserCompleteEvent != null)
		{
			SearchUserCompleteEvent();
		}
	}

	public bool GetIsLogIn()
	{
		return _IsLogin;
	}
	/// <summary>
	/// Returns the internal array itself, so writes by the caller change this manager's state.
	/// </summary>
	public Common.CardType[] GetCardTypeList()
	{
		return _cardType;
	}

	/// <summary>
	/// Besides reporting load completion, this starts the freeze timer counted in Update; unless
	/// FreezeClear runs within five seconds, the freezing popup opens.
	/// </summary>
	public void LoadingComplete(Common.NVoidEventHandler hdr)
	{
		print("Loading Complete " );
		PvPSocketManager.Instance.GameLoadingComplete(hdr);
		_isFreezeOff = true;
	}
	
	public void MoveCard(int pickCard,int targetCard)
	{
		
		PvPSocketManager.Instance.MoveCardSet(pickCard,targetCard);
		
	}

	/// <summary>
	/// The received set is stored in _CardSet before the swap coroutine starts. The coroutine runs
	/// on this component, so it stops if this object is destroyed.
	/// </summary>
	void MoveCardEvent(PvPPlayCardSet hdr)
	{
		_CardSet = hdr;
		StartCoroutine(PvPGameCardManager.Instance.PVPCardSwap());
	}
	/// <summary>
	/// Locks the board and pauses the timer sound before asking the player to confirm;
	/// RoomOutConfirm then ends the game.
	/// </summary>
	void EnemyRoomOut()
	{
		GamePlayManager.Instance.GetGameCardManager().SetEnableAllCards(false);
		AudioManager.GetSharedInstance().PauseAudioSource("Timers");

		PopUpController.Instance (StageUIManager.GetSharedInstance ().transform, TextManager.Instance.GetText ("PVPNOTICE_TITLE"), TextManager.Instance.GetText ("ERR_POP_TEXT_PVP1"), false, RoomOutConfirm);
	}

	void RoomOutConfirm(bool isok)
	{
		GamePlayManager.Instance.PvPRoomOutGameEnd ();
		if(PvPFreezingController.GetSharedInstance() != null)
		{
			PvPFreezingController.Instance.Close();
		}
	}
	/// <summary>
	/// Shuts the match down first: the freeze is cleared, cards are locked, the socket is closed
	/// and the state becomes GameEnd. It then picks the popup by comparing the flag with the local
	/// player's side cast to byte. A match offers a restart via the bool overload; anything else is
	/// handled like the opponent leaving.
	/// </summary>
	void AliveTimeOut(byte userflag)
	{
				//끊겼을때
		FreezeClear();
		GamePlayManager.Instance.GetGameCardManager().SetEnableAllCards(false);
		PvPSocketManager.Instance.PvPSocketDisconnect();
		AudioManager.GetSharedInstance().PauseAudioSource("Timers");

		GamePlayManager.Instance.SetGameState (Common.GameState.GameEnd);

		if((byte)GamePlayManager.Instance.PvpMyurn == userflag)
		{
			PopUpController.Instance (StageUIManager.GetSharedInstance ().transform, TextManager.Instance.GetText ("ERR_POP_TITLE_RESTART_GAME"), TextManager.Instance.GetText ("ERR_POP_TEXT_RESTART_GAME"), false, AliveTimeOut);
		}
		else
		{
			PopUpController.Instance (StageUIManager.GetSharedInstance ().transform, TextManager.Instance.GetText ("PVPNOTICE_TITLE"), TextManager.Instance.GetText ("ERR_POP_TEXT_PVP1"), false, RoomOutConfirm);

		}
	}
	/// <summary>
	/// Popup callback; its bool parameter selects this overload over the byte one.
	/// </summary>
	void AliveTimeOut(bool isok)
	{
		GamePlayManager.Instance.PvPAliveTimeEnd ();
	}

	/// <summary>
	/// Closes the socket before showing the popup; confirming the popup loads the title from the
	/// PvP scene.
	/// </summary>
	void AliveDisconnect()
	{
		PvPSocketManager.Instance.PvPSocketDisconnect ();
		PopUpController.Instance (UICamera.mainCamera.transform, StageTextScirptController.Instance.GetTextIndex (9), StageTextScirptController.Instance.GetTextIndex (174), false, AliveDisOk);
	}

	void AliveDisOk(bool isok)
	{
		LoadingSceneManager.GetSharedInstance().LoadingScene(SceneType.Pvp, SceneType.Title);
	}

	/// <summary>
	/// Item last sent to the server. UseItemData reads it when the server confirms, so
	/// SendUseItemType must run on this client before that confirmation arrives.
	/// </summary>
	Common.ItemType _GameItemType;
	/// <summary>
	/// Sends -1 as the target index unless the caller passes one.
	/// </summary>
	public void SendUseItemType(Common.ItemType type,int targetindex = -1)
	{
		_GameItemType = type;
		PvPSocketManager.Instance.PvpItemUse (type,targetindex);
	}

	/// <summary>
	/// Converts the remembered item type into an inventory slot and spends one: ONEBLOCK gives 4,
	/// ONELINE 5, CARD1PLUS 6 and HPRecover 7. For example, ONELINE with 3 in slot 5 leaves 2. Any
	/// other type leaves the slot index at 0. The item bar is refreshed afterwards.
	/// </summary>
	void UseItemData()
	{
		int type = 0;

		switch(_GameItemType)
		{
		case Common.ItemType.ONEBLOCK:
			type = 4;
			break;
		case Common.ItemType.ONELINE:
			type = 5;
			break;
		case Common.ItemType.CARD1PLUS:
			type = 6;
			break;
		case Common.ItemType.HPRecover:
			type = 7;
			break;

		}
		
		UserInformationManager.GetSharedInstance().GetItems()[type] -= 1;
		StageUIManager.GetSharedInstance().GameItemSetting(true);
	}


	/// <summary>
	/// player1hp and player2hp are fixed per player, so they are placed on the labels according to
	/// the local side. If PvpMyurn is EnemyTurn with player1hp 80 and player2hp 60, the own label
	/// shows 60 and the enemy label shows 80.
	/// </summary>
	void HPRecover(int turn,int player1hp,int player2hp)
	{
		AudioManager.GetSharedInstance ().PlaySimpleSound ("Sounds/SE/Pmg_e_rib",1f);
		
		if(GamePlayManager.Instance.PvpMyurn == Common.Phase.MyTurn)
		{
			StageUIManager.GetSharedInstance().ShowScoreLabel(Common.Phase.MyTurn,player1hp);
			StageUIManager.GetSharedInstance().ShowScoreLabel(Common.Phase.EnemyTurn,player2hp);
		}
		else
		{
			StageUIManager.GetSharedInstance().ShowScoreLabel(Common.Phase.MyTurn , player2hp);
			StageUIManager.GetSharedInstance().ShowScoreLabel(Common.Phase.EnemyTurn , player1hp);
			
		}
		
		// Only on this client's turn is the item marked used (slot 2 of IsPvPUseItem and the
		// per-turn flag), the item bar disabled and the inventory spent; the heal effect plays
		// either way.
		if(GamePlayManager.Instance.GetPvPTurn() == Common.Phase.MyTurn)
		{
			{
				GamePlayManager.Instance.IsPvPUseItem[2] = true;
				GamePlayManager.Instance.IsPvPTurnUseItem = true;


				StageUIManager.GetSharedInstance().PvPItemSetEnable(false);
				
				UseItemData();
			}

			//HP 회복아이템 -- 소모됨
		}
		StageUIManager.GetSharedInstance().PveCharacterHealEffect();
		GamePlayManager.Instance.GetGameCardManager().SetEnableAllCards(false);

		// Acknowledges the finished presentation to the server, passing the card manager's
		// completion handler.
		Instance.SendClientPrcComplete(PvPGameCardManager.Instance.PvPClientPrcessComplete);
	}
	
	/// <summary>
	/// Inventory is spent only on this client's turn. On either turn the game enters GameItem, the
	/// payloads go into the shared fields, the turn timer stops and the block-removal coroutine
	/// plays.
	/// </summary>
	void OnCardRemoveEvent(PvPPlayCardSet cardset,PvPUseOneBlockRemove cardremove)
	{	
		if (GamePlayManager.Instance.GetPvPTurn() == Common.Phase.MyTurn)
		{
			UseItemData();
		}
		
		GamePlayManager.Instance.SetGameState (Common.GameState.GameItem);
		_OneBlockRemoveset = cardremove;
		_CardSet = cardset;
		GamePlayManager.Instance.GetGameCardManager().SetCardMoveState(Common.GameCardMoveState.MOVE);
		StageUIManager.GetSharedInstance ().PvPTimerStartStop(false);
		StartCoroutine(GameItemManager.Instance.PvPBlockItemPlay(_OneBlockRemoveset));
	}
	/// <summary>
	/// Same sequence as OnCardRemoveEvent, but the payload goes into _OneLineRemove and the
	/// one-line coroutine plays.
	/// </summary>
	void OneLineRemoveEvent(PvPPlayCardSet cardset, PvPUseOneBlockRemove cardremove)
	{
		if (GamePlayManager.Instance.GetPvPTurn() == Common.Phase.MyTurn)
		{
			UseItemData();
		}
		
		GamePlayManager.Instance.SetGameState (Common.GameState.GameItem);
		_OneLineRemove = cardremove;
		_CardSet = cardset;
		GamePlayManager.Instance.GetGameCardManager().SetCardMoveState(Common.GameCardMoveState.MOVE);
		StageUIManager.GetSharedInstance ().PvPTimerStartStop(false);
		StartCoroutine(GameItemManager.Instance.PvPOneLineItemPlay(_OneLineRemove));
	}
	

	//클라 연출이 끝났을때
	public void SendClientPrcComplete(Common.NVoidEventHandler hdr)
	{
		PvPSocketManager.Instance.ClientPrcComplete (hdr);
	}

	/// <summary>
	/// Acknowledges first, with TurnOffEventEnd as the completion handler. It then locks the board,
	/// cancels any item in progress and sets the game to Wait. The new owner is kept in _TempTurn
	/// for TurnOffEventEnd to apply.
	/// </summary>
	public void PvPTurnOffEventReceive(Common.Phase user)
	{

		//턴교체 확인 요청 

		SendClientPrcComplete (TurnOffEventEnd);
		GamePlayManager.Instance.GetGameCardManager ().SetEnableAllCards (false);

		if(GamePlayManager.Instance.GetGameState() == Common.GameState.GameItem)
		{
			GameItemManager.Instance.CancelItem(null);
		}

		_TempTurn = user;

		GamePlayManager.Instance.ChangeTurn(Common.Phase.Wait);

	}

	Common.Phase _TempTurn;
	/// <summary>
	/// Clears the freeze, then resolves the local turn. It becomes MyTurn when _TempTurn and
	/// PvpMyurn are both MyTurn or both not, and EnemyTurn otherwise; cards are enabled only for
	/// MyTurn. For example, _TempTurn EnemyTurn with PvpMyurn EnemyTurn gives MyTurn.
	/// </summary>
	void TurnOffEventEnd()
	{
		FreezeClear ();
		if(PvPFreezingController.GetSharedInstance() != null)
		{
			PvPFreezingController.Instance.Close();
		}
			//턴교체
			if(_TempTurn == Common.Phase.MyTurn)
			{
				if(GamePlayManager.Instance.PvpMyurn == Common.Phase.MyTurn)
				{
					GamePlayManager.Instance.ChangeTurn (Common.Phase.MyTurn);
					GamePlayManager.Instance.GetGameCardManager ().SetEnableAllCards (true);
				}
				else
				{
					GamePlayManager.Instance.ChangeTurn (Common.Phase.EnemyTurn);
					GamePlayManager.Instance.GetGameCardManager ().SetEnableAllCards (false);
				}
			}
			else
			{
				if(GamePlayManager.Instance.PvpMyurn == Common.Phase.MyTurn)
				{
					GamePlayManager.Instance.ChangeTurn (Common.Phase.EnemyTurn);
					GamePlayManager.Instance.GetGameCardManager().SetEnableAllCards(false);
				}
				else
				{
					GamePlayManager.Instance.GetGameCardManager().SetEnableAllCards(true);
					GamePlayManager.Instance.ChangeTurn (Common.Phase.MyTurn);
				}
			}
		
	}

	/// <summary>
	/// The emoticon plays on the own side when the sender equals the local player's side, otherwise
	/// on the opponent's side.
	/// </summary>
	public void PvPEmoticon(Common.Phase user,Common.PvPEmoticonType type)
	{
		if(GamePlayManager.Instance.PvpMyurn == user)
		{
			StageUIManager.GetSharedInstance().PvPEmoticonPlay(Common.Phase.MyTurn, type);
		}
		else
		{
			StageUIManager.GetSharedInstance().PvPEmoticonPlay(Common.Phase.EnemyTurn,type);
		}

	}
	public void SendPvPEmoticon(Common.PvPEmoticonType type)
	{
		PvPSocketManager.Instance.SendPvPEmoticon (type);
	}
	public void SendPvPLoseCancle(PvPSocketManager.PvPLoseCancleEventHandler hdr)
	{
		PvPSocketManager.Instance.SendPvPLoseCancle (hdr);
	}
	/// <summary>
	/// Dispatches on main, sub and code. Main 1 reacts only to sub 4 code 0, whose popup cancels
	/// the loading wait. Main 3 sub 1 code 1 and sub 2 with a nonzero code keep the match running
	/// after the popup. Main 3 sub 1 code 0 and sub 2 code 0 go to the title on confirm. Any main
	/// other than 1 or 3 shows the raw codes, then goes to the title.
	/// </summary>
	public void PvPSocketErrorHandlers(byte main,byte sub,byte code)
	{
		if(main == 1)
		{
			if(sub == 4 && code == 0)
			{
				PopUpController.Instance(UICamera.mainCamera.transform, StageTextScirptController.Instance.GetTextIndex(9), StageTextScirptController.Instance.GetTextIndex(189), false, LoginSystemError);
			}
		}
		else if(main == 3)
		{
			if(sub == 1)
			{
				// Code 1 casts the card manager to PvPGameCardManager to run its last sync and
				// then locks the board; code 0 leaves the match on confirm.
				if(code == 0)
				{
					PopUpController.Instance(UICamera.mainCamera.transform,StageTextScirptController.Instance.GetTextIndex(9), StageTextScirptController.Instance.GetTextIndex(190), false, SocketErrorOk);
				}
				else if(code == 1)
				{
					(GamePlayManager.Instance.GetGameCardManager() as PvPGameCardManager).PvPCardLastSync();
					GamePlayManager.Instance.GetGameCardManager().SetEnableAllCards(false);
					PopUpController.Instance(UICamera.mainCamera.transform,StageTextScirptController.Instance.GetTextIndex(9), StageTextScirptController.Instance.GetTextIndex(191), false, null);
				}
			}
			else if(sub == 2)
			{
				// A nonzero code cancels the pending item and restores card input to match whose
				// turn it is; each manager is used only if its instance is not null.
				if(code != 0)
				{
					
					if(GameItemManager.Instance != null)
					{
						GameItemManager.Instance.CancelItem(null);
					}
					if(GamePlayManager.Instance != null)
					{
						if(GamePlayManager.Instance.GetPvPTurn() == Common.Phase.MyTurn)
						{
							GamePlayManager.Instance.GetGameCardManager().SetEnableAllCards(true);
						}
						else
						{
							GamePlayManager.Instance.GetGameCardManager().SetEnableAllCards(false);
						}
					}
					PopUpController.Instance(UICamera.mainCamera.transform,StageTextScirptController.Instance.GetTextIndex(9), StageTextScirptController.Instance.GetTextIndex(192), false, null);
				}
				else
				{
					PopUpController.Instance(UICamera.mainCamera.transform,StageTextScirptController.Instance.GetTextIndex(9), StageTextScirptController.Instance.GetTextIndex(192), false, SocketErrorOk);
				}
			}
		}
		else
		{
			PopUpController.Instance(UICamera.mainCamera.transform, StageTextScirptController.Instance.GetTextIndex(9), "Socket Error  Code ( main :"+main+" sub :"+ sub + " code:" + code+")", false, SocketErrorOk);
		}
	}
	void LoginSystemError(bool isok)
	{
		if(PvPGameLoadingContoller.GetSharedInstance() != null)
		{
			PvPGameLoadingContoller.GetSharedInstance().OnWaitCancel(null);
		}
		
	}
	void SocketErrorOk(bool isok)
	{
		LoadingSceneManager.GetSharedInstance().LoadingScene(SceneType.Pvp, SceneType.Title);
	}
	void UseItemErrorOk(bool isok)
	{

	}

	/// <summary>
	/// Freeze timer: Update adds frame time while _isFreezeOff is true and opens the freezing popup
	/// at 5 seconds, which is about 300 frames at 60 frames per second.
	/// </summary>
	float _currentTurnOffWaitTime = 0f;
	float _maxTurnOffWaitTime = 5f;
	public bool _isFreezeOff = false;
	/// <summary>
	/// Resets the flag and counter when it fires, so each LoadingComplete call opens the popup at
	/// most once.
	/// </summary>
	void Update()
	{
		if(_isFreezeOff)
		{
			_currentTurnOffWaitTime +=Time.deltaTime;
			if(_currentTurnOffWaitTime >= _maxTurnOffWaitTime)
			{
				_isFreezeOff = false;
				_currentTurnOffWaitTime = 0f;
				PvPFreezingController.Instance.Open();
			}
		}
	}
	/// <summary>
	/// Stops the timer before it fires and closes the freezing popup if one exists; called on alive
	/// timeout and at each turn change.
	/// </summary>
	public void FreezeClear()
	{
		_isFreezeOff = false;
		_currentTurnOffWaitTime = 0;
		if(PvPFreezingController.GetSharedInstance() != null)
		{
			PvPFreezingController.Instance.Close();
		}
	}
	void OnApplicationQuit()
	{
		Destroy(gameObject);
	}
}
