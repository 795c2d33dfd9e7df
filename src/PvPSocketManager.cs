/*
 * Connects a shared socket to the PvP game code and routes traffic both ways. One of three Init
 * methods subscribes connection callbacks and calls Connect with SocketResponseDelegate. Once the
 * socket reports it is connected, that callback sends a login, create-room or join-room request.
 * Responses are queued in _ResponseList and handled in FixedUpdate, where each response type
 * becomes game data for a handler set by a Set method or passed in with a request. Requests go out
 * as SocketProtocol.ToServer packets. PvPSocketDisconnect closes the socket and destroys the
 * component's GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Handlers live in per-event fields that FixedUpdate reads, so a handler must be registered before
/// its response is drained or that response is lost when the queue is cleared.
/// </summary>
public class PvPSocketManager : MonoBehaviour {

	/// <summary>
	/// Callback signatures for the events raised in FixedUpdate; most are invoked only when their
	/// field is non-null.
	/// </summary>
	public delegate void PvPEmoticonEventHandler(Common.Phase user, Common.PvPEmoticonType emoticon);
	/// <summary>
	/// sucess receives the LoseCancle packet's isSuccess value unchanged.
	/// </summary>
	public delegate void PvPLoseCancleEventHandler(int sucess);
	/// <summary>
	/// info holds the two player entries built in FixedUpdate, and cards is the UserSearch packet's
	/// _cardMap.
	/// </summary>
	public delegate void UserSearchComplete(PvPUserInfomations info ,Common.CardType[] cards);
	public delegate void PlayCardEvent(PvPPlayCardSet cardset);
	/// <summary>
	/// Arguments come from turnflag, user1Hp and user2Hp of a UseItemHPRecoverComplete response,
	/// and the handler runs only when that response's success is 1.
	/// </summary>
	public delegate void HPRecoverItem(int turn, int player1hp, int player2hp);
	/// <summary>
	/// Shared by the one-block and one-line item responses, which build the same pair of objects.
	/// </summary>
	public delegate void UseOnBlockRemoveItemEvent(PvPPlayCardSet cardset, PvPUseOneBlockRemove remove);
	public delegate void PvPTurnOffEventHandler(Common.Phase user);
	/// <summary>
	/// main, sub and code receive GetSubHeader, GetThirdHeader and errorCode of a
	/// SocketErrorPacket, in that order.
	/// </summary>
	public delegate void PvPSocketErrorHandler(byte main, byte sub, byte code);
	/// <summary>
	/// flag receives the AliveTimeOut packet's userflag.
	/// </summary>
	public delegate void PvPAliveTimeOutHandler(byte flag);
	/// <summary>
	/// roomIndex is the _room_idx of a CreateFriendRoom response.
	/// </summary>
	public delegate void OnCreateFriendRoom(int roomIndex);
	/// <summary>
	/// Lazily builds a GameObject named "PvPManager" holding this component and keeps it across
	/// scene loads. After PvPSocketDisconnect destroys that object, Unity's overloaded == makes the
	/// destroyed component compare equal to null, so the next access builds a fresh manager.
	/// </summary>
	public static PvPSocketManager Instance
	{
		get
		{
			if(_instance == null)
			{
				GameObject rootObject = new GameObject();
				rootObject.name = "PvPManager";
				rootObject.AddComponent<PvPSocketManager>();
				_instance = rootObject.GetComponent<PvPSocketManager>();
				DontDestroyOnLoad(rootObject);
			}
			return _instance;
		}
	}

	static PvPSocketManager _instance;
	/// <summary>
	/// Cached connection state, refreshed from the socket manager by the connecting callbacks and
	/// by GetIsConnect.
	/// </summary>
	bool _IsConnect = false;
	/// <summary>
	/// Starts false and is returned by GetIsLogin.
	/// </summary>
	bool _IsLogin = false;
	Common.NvoidEventSetIntHandler _loginEvent;
	UserSearchComplete _searchEventHdr;
	PlayCardEvent _PlayCardEvent;
	Common.NVoidEventHandler _GameLoadingComplete;
	Common.NVoidEventHandler _RoomOutComplete;
	HPRecoverItem _HpRecoverItemComplete;
	Common.NVoidEventHandler _ClientPrcComplete;
	PvPEmoticonEventHandler _emoticonEvent;
	UseOnBlockRemoveItemEvent _OnblockItemEvent;
	UseOnBlockRemoveItemEvent _OneLineItemEvent;
	PvPTurnOffEventHandler _TurnOffEvent;
	PvPLoseCancleEventHandler _LoseCancleEvent;
	Common.NVoidEventHandler _JoinAIEvent;
	Common.NVoidEventHandler _AliveDisconnectEvent;
	OnCreateFriendRoom _createFriendRoomCallback;

	/// <summary>
	/// Queue between the socket callback and FixedUpdate: SocketResponseDelegate appends, and
	/// FixedUpdate handles then clears it.
	/// </summary>
	List<SocketProtocol.Response> _ResponseList = new List<SocketProtocol.Response>();

	/// <summary>
	/// Supplies the target user and room index that ConnectingWithFriendMatchJoin sends.
	/// </summary>
	Invitaion _invite;
	/// <summary>
	/// Called with false when a JoinFriendRoom response arrives and with true when a UserSearch
	/// response arrives.
	/// </summary>
	Common.NvoidEventSetBoolHandler _joinSuccessCallback;
	PvPSocketErrorHandler _pvpSocketErrorCallback;

	PvPAliveTimeOutHandler _AliveTimeOutEvent;
	/// <summary>
	/// Regular matchmaking path: once connected, Connecting sends LogIn. Handlers are added with
	/// +=, so every call to any Init method adds another subscription on the shared socket manager.
	/// </summary>
	public void Init()
	{
		SocketServerManagerInstance.Instance()._connectingDelegate += Connecting;
		SocketServerManagerInstance.Instance()._sendDelegate += Sending;
		// SocketResponseDelegate is handed to Connect as the receiver for server responses.
		SocketServerManagerInstance.Instance().Connect(SocketResponseDelegate);
	}

  /// <summary>
  /// Friend-room host path. The callbacks are stored before connecting, ConnectingWithFriendMatch
  /// sends CreateFriendRoom, and the response passes the new room index to createCallback. A later
  /// UserSearch response calls joinCallback(true).
  /// </summary>
  public void InitWithFriendMatch(OnCreateFriendRoom createCallback, Common.NvoidEventSetBoolHandler joinCallback)
  {
    _createFriendRoomCallback = createCallback;
    _joinSuccessCallback = joinCallback;
    SocketServerManagerInstance.Instance()._connectingDelegate += ConnectingWithFriendMatch;
    SocketServerManagerInstance.Instance()._sendDelegate += Sending;
    SocketServerManagerInstance.Instance().Connect(SocketResponseDelegate);
  }

  /// <summary>
  /// Friend-room guest path: once connected, JoinFriendRoom is sent with the invite's target user
  /// and room index. The JoinFriendRoom response calls joinCallback(false), and a later UserSearch
  /// response calls joinCallback(true).
  /// </summary>
  public void InitWithFriendMatchJoin(Invitaion invite, Common.NvoidEventSetBoolHandler joinCallback)
  {
    _invite = invite;
    _joinSuccessCallback = joinCallback;
    SocketServerManagerInstance.Instance()._connectingDelegate += ConnectingWithFriendMatchJoin;
    SocketServerManagerInstance.Instance()._sendDelegate += Sending;
    SocketServerManagerInstance.Instance().Connect(SocketResponseDelegate);
  }


	void Awake(){
		// Called only for its side effect of obtaining the shared checker; the return value is
		// discarded.
		InternetChecker.GetSharedInstance ();
	}

	void Start () {
	}
	
	/// <summary>
	/// Drains queued responses in arrival order, matching on the exact runtime type, so a subclass
	/// of a listed packet type is not handled. Count is re-read each pass, so a response appended
	/// during the loop is handled in the same pass. Clear then drops everything, including
	/// unrecognised types.
	/// </summary>
	void FixedUpdate () {
		for(int i = 0; i < _ResponseList.Count; ++i)
		{
			SocketProtocol.Response response = _ResponseList[i];
			// Passes the server's success code to the login handler.
			if(typeof(SocketProtocol.ToClient.Login) == response.GetType())
			{
				//LogIn 성공실패를 알려주는 FLag
				SocketProtocol.ToClient.Login _login = response as SocketProtocol.ToClient.Login;
				Debug.Log("LogIn " + _login._successCode);
				if(_loginEvent != null)
					_loginEvent(_login._successCode);
			}
			else if(typeof(SocketProtocol.ToClient.RoomOut) == response.GetType())
			{
				// 방에서 나간다는 정보
				SocketProtocol.ToClient.RoomOut _RoomOut = response as SocketProtocol.ToClient.RoomOut;
				Debug.Log("RoomOut");
				if(_RoomOutComplete != null)
				{
					_RoomOutComplete();
				}
			}
			else if(typeof(SocketProtocol.ToClient.AliveTimeOut) == response.GetType())
			{
				// Forwards the timed-out user's flag.
				SocketProtocol.ToClient.AliveTimeOut _timeout = response as SocketProtocol.ToClient.AliveTimeOut;
        if (_AliveTimeOutEvent != null)
        {
          _AliveTimeOutEvent(_timeout.userflag);
        }
			}
      else if (typeof(SocketProtocol.ToClient.AliveDisconnect) == response.GetType())
      {
        // Closes the socket and schedules this GameObject's destruction before notifying the
        // handler, so the handler sees a closed connection. Unity defers Destroy until later in
        // the frame, which lets the loop finish.
        SocketProtocol.ToClient.AliveDisconnect alivedisconnect = response as SocketProtocol.ToClient.AliveDisconnect;
        PvPSocketDisconnect();

        if (_AliveDisconnectEvent != null)
        {
          _AliveDisconnectEvent();
        }
      }
			else if(typeof(SocketProtocol.ToClient.JoinAiPlay) == response.GetType())
			{
				// AI match: builds both player entries, stores them on
				// PvPPlayManager.Instance.userinfo and then raises _JoinAIEvent with no arguments.
				SocketProtocol.ToClient.JoinAiPlay _joinAI = response as SocketProtocol.ToClient.JoinAiPlay;
				Debug.Log("User Search End ");
				PvPUserInfomations search_PvPUser = new PvPUserInfomations();
				// Exactly two players are read, with index j taken from each parallel array, so
				// every array in the packet needs at least two entries.
				for(int j = 0; j < 2; ++j)
				{
					PvPUserInfo _PvPUser = new PvPUserInfo();
					_PvPUser._idx = _joinAI.userindex[j];
					_PvPUser.turn = _joinAI.turnflag[j];
					_PvPUser._costume = _joinAI.usercostume[j];
					_PvPUser._maxHP = _joinAI.userMaxhp[j];
					_PvPUser._nickname = _joinAI.userid[j];
					_PvPUser._grade = _joinAI.userGrade[j];
					// Rank comes from the rank array here, whereas UserSearch reads userRank.
					_PvPUser._Rank = _joinAI.rank[j];
					_PvPUser._kakaoPicUrl = _joinAI.kakaourl[j];
					_PvPUser._comment = _joinAI.comment[j];
					_PvPUser._winCount = _joinAI.wincount[j];
					_PvPUser._hplevel = _joinAI.hplevel[j];
					_PvPUser._skilllevel = _joinAI.skilllevel[j];
					search_PvPUser.info.Add(_PvPUser);
					Debug.Log(_PvPUser._idx + " " + _PvPUser.turn + " " + _PvPUser._costume + "  " + _PvPUser._maxHP + "  " + _PvPUser._nickname);
				}
				PvPPlayManager.Instance.userinfo = search_PvPUser;
				if(_JoinAIEvent != null)
				{
					_JoinAIEvent();
				}
			}
			else if(typeof(SocketProtocol.ToClient.UserSearch) == response.GetType())
			{
				// Human match: the same two-entry build as JoinAiPlay, but the result goes to the
				// search handler with the card map instead of PvPPlayManager.
				// _joinSuccessCallback(true) then tells friend-room flows that matching finished.
				SocketProtocol.ToClient.UserSearch _SearchUser = response as SocketProtocol.ToClient.UserSearch;
				Debug.Log("User Search End ");
				PvPUserInfomations search_PvPUser = new PvPUserInfomations();
				for(int j = 0; j < 2; ++j)
				{
					PvPUserInfo _PvPUser = new PvPUserInfo();
					_PvPUser._idx = _SearchUser.userindex[j];
					_PvPUser.turn = _SearchUser.turnflag[j];
					_PvPUser._costume = _SearchUser.usercostume[j];
					_PvPUser._maxHP = _SearchUser.userMaxhp[j];
					_PvPUser._nickname = _SearchUser.userid[j];
					_PvPUser._grade = _SearchUser.userGrade[j];
					_PvPUser._Rank = _SearchUser.userRank[j];
					_PvPUser._kakaoPicUrl = _SearchUser.kakaourl[j];
					_PvPUser._comment = _SearchUser.comment[j];
					_PvPUser._winCount = _SearchUser.wincount[j];
					_PvPUser._hplevel = _SearchUser.hplevel[j];
					_PvPUser._skilllevel = _SearchUser.skilllevel[j];
					search_PvPUser.info.Add(_PvPUser);
					Debug.Log(_PvPUser._idx + " " + _PvPUser.turn);
				}
				Debug.Log("UserSearch : " + (_searchEventHdr == null));
				if(_searchEventHdr != null)
				{
					_searchEventHdr(search_PvPUser, _SearchUser._cardMap);
				}
				if(_joinSuccessCallback != null)
				{
					_joinSuccessCallback(true);
				}
			}
			else if(typeof(SocketProtocol.ToClient.GameLoadingComplete) == response.GetType())
			{
				SocketProtocol.ToClient.GameLoadingComplete _GameLoadingComplete = response as SocketProtocol.ToClient.GameLoadingComplete;
				Debug.Log("Recive GameLoadingComplete");
				// The handler was stored by the GameLoadingComplete request method just before
				// sending.
				if(this._GameLoadingComplete != null)
				{
					this._GameLoadingComplete();
				}
			}
			else if(typeof(SocketProtocol.ToClient.MoveCardSet) == response.GetType())
			{
				// Converts a move result into a PvPPlayCardSet for _PlayCardEvent.
				SocketProtocol.ToClient.MoveCardSet _MoveCardSet = response as SocketProtocol.ToClient.MoveCardSet;

				PvPPlayCardSet _PvPPlayCardSet = new PvPPlayCardSet();
				_PvPPlayCardSet._pickCard = _MoveCardSet.pickCard;
				_PvPPlayCardSet._targetCard = _MoveCardSet.targetCard;
				// Only 1 counts as a match; any other value gives false.
				_PvPPlayCardSet._ismatchSuccess = _MoveCardSet.matchSuccess == 1 ? true : false;
				// 0 maps to Phase value 0 and any nonzero value to 1, so a turn of 2 becomes
				// (Phase)1.
				_PvPPlayCardSet._turn = (Common.Phase)(_MoveCardSet.turn == 0 ? 0 : 1);
				_PvPPlayCardSet._BonusSpecialtype = _MoveCardSet.BonusSpecialCard;
				_PvPPlayCardSet._IsBonusCardMatching = _MoveCardSet.BounsCardMatchSuccess == 1 ? true : false;
				_PvPPlayCardSet._BounsCardIndex = _MoveCardSet.BonusCardIndex;
				_PvPPlayCardSet._BonusCardType = _MoveCardSet.BonusCardType;
				_PvPPlayCardSet._EventCount = _MoveCardSet.max_event;

				// Merges two maps that share outer keys into one PvPMatchingInfo per key. For
				// example, CardInfor keys {1,2} and SprayCardInfor keys {2,3} give
				// PvPMatchingInfoDic keys {1,2,3}, with key 2 holding both matching and spray
				// cards. Dictionary.Add throws on a repeated inner key.
				foreach(KeyValuePair<int, Dictionary<int, List<PvPCardInfor>>> aa in _MoveCardSet.CardInfor)
				{
					PvPMatchingInfo _info = new PvPMatchingInfo();
					foreach(KeyValuePair<int, List<PvPCardInfor>> bb in aa.Value)
					{
						_info.MatchingCardDictionary.Add(bb.Key, bb.Value);
					}

					_PvPPlayCardSet.PvPMatchingInfoDic.Add(aa.Key, _info);
				}

				// Spray cards join an existing entry when the outer key was already created by the
				// matching pass, otherwise a new entry is added.
				foreach(KeyValuePair<int, Dictionary<int, List<PvPSprayCard>>> aa in _MoveCardSet.SprayCardInfor)
				{
					if(_PvPPlayCardSet.PvPMatchingInfoDic.ContainsKey(aa.Key))
					{
						PvPMatchingInfo _info = _PvPPlayCardSet.PvPMatchingInfoDic[aa.Key];

						foreach(KeyValuePair<int, List<PvPSprayCard>> bb in aa.Value)
						{
							_info.SprayCardDictionary.Add(bb.Key,bb.Value);
						}

						_PvPPlayCardSet.PvPMatchingInfoDic[aa.Key] = _info;
					}
					else
					{
						PvPMatchingInfo _info = new PvPMatchingInfo();

						foreach(KeyValuePair<int, List<PvPSprayCard>> bb in aa.Value)
						{
							_info.SprayCardDictionary.Add(bb.Key,bb.Value);
						}

						_PvPPlayCardSet.PvPMatchingInfoDic.Add(aa.Key, _info);
					}
				}

				_PvPPlayCardSet.ScoreDic = _MoveCardSet.ScoreDic;
				_PvPPlayCardSet.TurnDamageDic = _MoveCardSet.TurnDamageDic;
				_PvPPlayCardSet.CardTypeMapDictionary = _MoveCardSet.CardTypeSetDic;
				// The packet numbers players from 0 while the play set numbers them from 1.
				_PvPPlayCardSet._player1Hp = _MoveCardSet.player0HP;
				_PvPPlayCardSet._player2Hp = _MoveCardSet.player1HP;

				_PvPPlayCardSet._IsShuffle = _MoveCardSet.isShuffle;
				_PvPPlayCardSet._isGameEnd = _MoveCardSet.isGameEnd;

				// ShuffleCardList is filled only when a shuffle happened; otherwise it keeps its
				// default in the new PvPPlayCardSet.
				if(_PvPPlayCardSet._IsShuffle)
				{
					_PvPPlayCardSet.ShuffleCardList = _MoveCardSet.shuffleCardList;
				}

				Debug.Log("PickCard" + _MoveCardSet.pickCard);
				Debug.Log("targetCard" + _MoveCardSet.targetCard);
				Debug.Log("matchSuccess" + _MoveCardSet.matchSuccess);
				Debug.Log("turn" + _MoveCardSet.turn);
				Debug.Log("BonusCard" + _MoveCardSet.BonusCardType.ToString());
				Debug.Log("BounsCardMatchSuccess" + _MoveCardSet.BounsCardMatchSuccess);
				Debug.Log("BonusCardIndex" + _MoveCardSet.BonusCardIndex);
				Debug.Log("max_event" + _MoveCardSet.max_event);
				if(_PlayCardEvent != null)
				{
					Debug.Log("PlaycardEvent");
					_PlayCardEvent(_PvPPlayCardSet);
				}
			}
			else if(typeof(SocketProtocol.ToClient.CreateFriendRoom) == response.GetType())
			{
				SocketProtocol.ToClient.CreateFriendRoom _CreateFriendRoom = response as SocketProtocol.ToClient.CreateFriendRoom;
				// Passes the created room index to the callback given to InitWithFriendMatch.
				_createFriendRoomCallback(_CreateFriendRoom._room_idx);
			}
			else if(typeof(SocketProtocol.ToClient.JoinFriendRoom) == response.GetType())
			{
				SocketProtocol.ToClient.JoinFriendRoom _JoinFriendRoom = response as SocketProtocol.ToClient.JoinFriendRoom;
					// Joining a friend room is reported as false; true follows when the UserSearch
					// response arrives.
					_joinSuccessCallback (false);
			}
			else if(typeof(SocketProtocol.ToClient.UseItemHPRecoverComplete) == response.GetType())
			{
				SocketProtocol.ToClient.UseItemHPRecoverComplete _UseItemHpRecoverItem = response as SocketProtocol.ToClient.UseItemHPRecoverComplete;
				// Any success value other than 1 is ignored without a callback or log.
				if(_UseItemHpRecoverItem.success == 1)
				{
					print("UseItemHPRecoverComplete success" + _UseItemHpRecoverItem.success);
					if(_HpRecoverItemComplete != null)
					{
						_HpRecoverItemComplete(_UseItemHpRecoverItem.turnflag, _UseItemHpRecoverItem.user1Hp, _UseItemHpRecoverItem.user2Hp);
					}
				}
			}
			else if(typeof(SocketProtocol.ToClient.UseItemOnCardRemoveComplete) == response.GetType())
			{
				// One-block item result. A PvPUseOneBlockRemove takes the picked card plus each
				// player's score and card count, and a PvPPlayCardSet is built with the same merge
				// as MoveCardSet. _pickCard, _targetCard and _turn are not set here and keep their
				// defaults.
				SocketProtocol.ToClient.UseItemOnCardRemoveComplete _ItemRemove = response as SocketProtocol.ToClient.UseItemOnCardRemoveComplete;

				print("UseItemOnCardRemoveComplete success");

				PvPPlayCardSet _PvPPlayCardSet = new PvPPlayCardSet();
				PvPUseOneBlockRemove remove = new PvPUseOneBlockRemove();
				remove.target = _ItemRemove.pickCard;
				// The packet's score fields go into the Hp fields of remove; the play set's HP
				// comes from player0HP and player1HP below.
				remove.player1Hp = _ItemRemove.player1Score;
				remove.player1CardCount = _ItemRemove.player1Sunche;
				remove.player2Hp = _ItemRemove.player2Score;
				remove.player2CardCount = _ItemRemove.player2Sunche;
				_PvPPlayCardSet.ItemDamage = _ItemRemove.itemDamage;

				// Set to Common.BonusCardType.MAX rather than read from the packet.
				_PvPPlayCardSet._BonusSpecialtype = Common.BonusCardType.MAX;
				_PvPPlayCardSet._EventCount = _ItemRemove.max_event;

				foreach(KeyValuePair<int, Dictionary<int, List<PvPCardInfor>>> aa in _ItemRemove.CardInfor)
				{
					PvPMatchingInfo _info = new PvPMatchingInfo();
					foreach(KeyValuePair<int, List<PvPCardInfor>> bb in aa.Value)
					{
						_info.MatchingCardDictionary.Add(bb.Key, bb.Value);
					}

					_PvPPlayCardSet.PvPMatchingInfoDic.Add(aa.Key, _info);
				}

				foreach(KeyValuePair<int, Dictionary<int, List<PvPSprayCard>>> aa in _ItemRemove.SprayCardInfor)
				{
					if(_PvPPlayCardSet.PvPMatchingInfoDic.ContainsKey(aa.Key))
					{
						PvPMatchingInfo _info = _PvPPlayCardSet.PvPMatchingInfoDic[aa.Key];

						foreach(KeyValuePair<int, List<PvPSprayCard>> bb in aa.Value)
						{
							_info.SprayCardDictionary.Add(bb.Key,bb.Value);
						}

						_PvPPlayCardSet.PvPMatchingInfoDic[aa.Key] = _info;
					}
					else
					{
						PvPMatchingInfo _info = new PvPMatchingInfo();

						foreach(KeyValuePair<int, List<PvPSprayCard>> bb in aa.Value)
						{
							_info.SprayCardDictionary.Add(bb.Key,bb.Value);
						}

						_PvPPlayCardSet.PvPMatchingInfoDic.Add(aa.Key, _info);
					}
				}

				_PvPPlayCardSet.ScoreDic = _ItemRemove.ScoreDic;
				_PvPPlayCardSet.TurnDamageDic = _ItemRemove.TurnDamageDic;
				_PvPPlayCardSet.CardTypeMapDictionary = _ItemRemove.CardTypeSetDic;
				_PvPPlayCardSet._IsShuffle = _ItemRemove.isShuffle;
				_PvPPlayCardSet._isGameEnd = _ItemRemove.isGameEnd;
				_PvPPlayCardSet._player1Hp = _ItemRemove.player0HP;
				_PvPPlayCardSet._player2Hp = _ItemRemove.player1HP;
				if(_PvPPlayCardSet._IsShuffle)
				{
					_PvPPlayCardSet.ShuffleCardList = _ItemRemove.shuffleCardList;
				}
				Debug.Log("max_event" + _ItemRemove.max_event);
				if(_OnblockItemEvent != null)
				{
					Debug.Log("OnblockItemEvent");
					_OnblockItemEvent(_PvPPlayCardSet, remove);
				}
			}
			else if(typeof(SocketProtocol.ToClient.UseItemOneLineRemoveComplete) == response.GetType())
			{
				// Built the same way as the one-block result; only the packet type and the handler
				// differ.
				SocketProtocol.ToClient.UseItemOneLineRemoveComplete _ItemRemove = response as SocketProtocol.ToClient.UseItemOneLineRemoveComplete;

				print("UseItemOnCardRemoveComplete success");

				PvPPlayCardSet _PvPPlayCardSet = new PvPPlayCardSet();
				PvPUseOneBlockRemove remove = new PvPUseOneBlockRemove();
				remove.target = _ItemRemove.pickCard;
				remove.player1Hp = _ItemRemove.player1Score;
				remove.player1CardCount = _ItemRemove.player1Sunche;
				remove.player2Hp = _ItemRemove.player2Score;
				remove.player2CardCount = _ItemRemove.player2Sunche;
				_PvPPlayCardSet._BonusSpecialtype = Common.BonusCardType.MAX;
				_PvPPlayCardSet.ItemDamage = _ItemRemove.itemDamage;
				_PvPPlayCardSet._EventCount = _ItemRemove.max_event;

				foreach(KeyValuePair<int, Dictionary<int, List<PvPCardInfor>>> aa in _ItemRemove.CardInfor)
				{
					PvPMatchingInfo _info = new PvPMatchingInfo();
					foreach(KeyValuePair<int, List<PvPCardInfor>> bb in aa.Value)
					{
						_info.MatchingCardDictionary.Add(bb.Key, bb.Value);
					}

					_PvPPlayCardSet.PvPMatchingInfoDic.Add(aa.Key, _info);
				}

				foreach(KeyValuePair<int, Dictionary<int, List<PvPSprayCard>>> aa in _ItemRemove.SprayCardInfor)
				{
					if(_PvPPlayCardSet.PvPMatchingInfoDic.ContainsKey(aa.Key))
					{
						PvPMatchingInfo _info = _PvPPlayCardSet.PvPMatchingInfoDic[aa.Key];

						foreach(KeyValuePair<int, List<PvPSprayCard>> bb in aa.Value)
						{
							_info.SprayCardDictionary.Add(bb.Key,bb.Value);
						}

						_PvPPlayCardSet.PvPMatchingInfoDic[aa.Key] = _info;
					}
					else
					{
						PvPMatchingInfo _info = new PvPMatchingInfo();

						foreach(KeyValuePair<int, List<PvPSprayCard>> bb in aa.Value)
						{
							_info.SprayCardDictionary.Add(bb.Key,bb.Value);
						}

						_PvPPlayCardSet.PvPMatchingInfoDic.Add(aa.Key, _info);
					}
				}

				_PvPPlayCardSet.ScoreDic = _ItemRemove.ScoreDic;
				_PvPPlayCardSet.TurnDamageDic = _ItemRemove.TurnDamageDic;
				_PvPPlayCardSet.CardTypeMapDictionary = _ItemRemove.CardTypeSetDic;
				_PvPPlayCardSet._player1Hp = _ItemRemove.player0HP;
				_PvPPlayCardSet._player2Hp = _ItemRemove.player1HP;
				_PvPPlayCardSet._IsShuffle = _ItemRemove.isShuffle;
				_PvPPlayCardSet._isGameEnd = _ItemRemove.isGameEnd;
				if(_PvPPlayCardSet._IsShuffle)
				{
					_PvPPlayCardSet.ShuffleCardList = _ItemRemove.shuffleCardList;
				}
				Debug.Log("max_event" + _ItemRemove.max_event);
				if(_OneLineItemEvent != null)
				{
					Debug.Log("_OneLineItemEvent");
					_OneLineItemEvent(_PvPPlayCardSet, remove);
				}
				else
				{
					// Logged when no one-line handler is registered, in which case the result is
					// dropped.
					Debug.Log("OneLineItemEvent null");
				}
			}
			else if(typeof(SocketProtocol.ToClient.ClientPrcComplete) == response.GetType())
			{
				Debug.Log("ClientPrcComplete");
				SocketProtocol.ToClient.ClientPrcComplete _ClientPrcComplete = response as SocketProtocol.ToClient.ClientPrcComplete;
				// A ready of 1 runs the stored handler and then FreezeClear, a ready of 0 only
				// sets _isFreezeOff, and any other value does nothing.
				if(_ClientPrcComplete.ready == 1)
				{
					if(this._ClientPrcComplete != null)
					{
						this._ClientPrcComplete();
					}

					PvPPlayManager.Instance.FreezeClear();
				}
				else if(_ClientPrcComplete.ready == 0)
				{
					PvPPlayManager.Instance._isFreezeOff = true;
				}
			}
			else if(typeof(SocketProtocol.ToClient.Emoticon) == response.GetType())
			{
				Debug.Log("Emoticon");
				SocketProtocol.ToClient.Emoticon _PvPEmoticon = response as SocketProtocol.ToClient.Emoticon;
				Debug.Log("Userflag : " + _PvPEmoticon.userflag + " " + _PvPEmoticon.type);
				if(_emoticonEvent != null)
				{
					// Both bytes are cast straight to enums, so their values must follow the
					// enums' numbering.
					_emoticonEvent((Common.Phase)_PvPEmoticon.userflag, (Common.PvPEmoticonType)_PvPEmoticon.type);
				}
			}
			else if(typeof(SocketProtocol.ToClient.TurnOff) == response.GetType())
			{
				Debug.Log("TurnOff");
				SocketProtocol.ToClient.TurnOff _TurnOff = response as SocketProtocol.ToClient.TurnOff;
				Debug.Log("Userflag : " + _TurnOff.userflag);
				if(_TurnOffEvent != null)
				{
					_TurnOffEvent((Common.Phase)_TurnOff.userflag);
				}
			}
			else if(typeof(SocketProtocol.ToClient.LoseCancle) == response.GetType())
			{
				Debug.Log("Lose Cancle ");
				SocketProtocol.ToClient.LoseCancle _LoseCancle = response as SocketProtocol.ToClient.LoseCancle;
				if(_LoseCancleEvent != null)
				{
					// isSuccess is passed through as an int without interpretation.
					_LoseCancleEvent(_LoseCancle.isSuccess);
				}
			}
			else if(typeof(SocketProtocol.ToClient.SocketErrorPacket) == response.GetType())
			{
				SocketProtocol.ToClient.SocketErrorPacket _SocketErrorPacket = response as SocketProtocol.ToClient.SocketErrorPacket;
				print("subHearder : " + _SocketErrorPacket.GetSubHeader() + " ThirdHeader :" + _SocketErrorPacket.GetThirdHeader());
				if(_pvpSocketErrorCallback != null)
				{
					// Forwards the packet's second and third header bytes and its error code to
					// the error callback.
					_pvpSocketErrorCallback(_SocketErrorPacket.GetSubHeader(), _SocketErrorPacket.GetThirdHeader(), _SocketErrorPacket.errorCode);
				}
			}
		}

		_ResponseList.Clear();
	}

	/// <summary>
	/// Only queues the response; all handling waits for the next FixedUpdate.
	/// </summary>
	void SocketResponseDelegate(SocketProtocol.Response response)
	{
		Debug.Log("SocketResponseDelegate");
		Debug.Log("SocketResponseDelegate " + response.GetType());
		_ResponseList.Add(response);
	}

	/// <summary>
	/// Ignores its argument and re-reads the socket state, sending LogIn only when the socket
	/// reports it is connected.
	/// </summary>
	void Connecting(bool connecting)
	{
		Debug.Log("Connecting : " + SocketServerManagerInstance.Instance().GetIsSocketConnet());
		_IsConnect = SocketServerManagerInstance.Instance().GetIsSocketConnet();
		if(_IsConnect)
		{
			LogIn();
		}
	}

    /// <summary>
    /// Sends the join request only when the socket reports it is connected; _invite must have been
    /// set by InitWithFriendMatchJoin.
    /// </summary>
    void ConnectingWithFriendMatchJoin(bool connecting)
    {
        Debug.Log("ConnectingWithFriendMatchJoin");
        _IsConnect = SocketServerManagerInstance.Instance().GetIsSocketConnet();
        if (_IsConnect)
        {
            JoinFriendRoom(_invite.GetTargetUserIndex(), _invite.GetRoomIndex());
        }
    }

    /// <summary>
    /// Sends the room-creation request only when the socket reports it is connected.
    /// </summary>
    void ConnectingWithFriendMatch(bool connecting)
    {
        Debug.Log("ConnectingWithFriendMatch");
        _IsConnect = SocketServerManagerInstance.Instance().GetIsSocketConnet();
        if (_IsConnect)
        {
            CreateFriendRoom();
        }
    }

	/// <summary>
	/// Only logs the send state.
	/// </summary>
	void Sending(bool sending)
	{
		Debug.Log("Sending : " + sending);
	}

	/// <summary>
	/// Closes the shared socket and destroys this GameObject, discarding every registered handler
	/// and queued response. The next Instance access creates a new manager that needs Init again.
	/// </summary>
	public void PvPSocketDisconnect()
	{
		SocketServerManagerInstance.Instance().Close();
        Destroy(gameObject);
	}

	/// <summary>
	/// Refreshes the cache from the live socket state before returning it.
	/// </summary>
	public bool GetIsConnect()
	{
		_IsConnect = SocketServerManagerInstance.Instance().GetIsSocketConnet();
		return _IsConnect;
	}

	public bool GetIsLogin()
	{
		return _IsLogin;
	}

	/// <summary>
	/// The user index must parse as a ulong or ulong.Parse throws. The auth token is the second
	/// '-'-separated piece of the cookie: "a-b-c" gives "b", and a cookie without '-' makes the [1]
	/// index throw.
	/// </summary>
	public void LogIn()
	{
		SocketProtocol.ToServer.Login _login = new SocketProtocol.ToServer.Login();
		_login.unserindex = ulong.Parse(UserInformationManager.GetSharedInstance().GetUserIndex());
        string _cookie = (Cookie.Instance().GetCookie["Cookie"]) as string;
        print("tiketType " + UserInformationManager.GetSharedInstance().GetPvpInfo().PVPTicketType + " Rank :" + UserInformationManager.GetSharedInstance().GetPvpInfo().Ranking);
        _cookie = _cookie.Split('-')[1];
		// The length is cast to byte, so a token longer than 255 characters wraps; a length of 300
		// becomes 44.
		_login.length = (byte)_cookie.Length;
        _login.auth = _cookie;
        // The ticket type is narrowed to a byte for the packet.
        _login.ticketType = (byte)UserInformationManager.GetSharedInstance().GetPvpInfo().PVPTicketType;
        _login.Rank = UserInformationManager.GetSharedInstance().GetPvpInfo().Ranking;
		SocketServerManagerInstance.Instance().Send(_login);

		Debug.Log(_login.unserindex);
	}

	/// <summary>
	/// The server's reply arrives as a MoveCardSet response and reaches the handler set by
	/// SetMoveCardSet.
	/// </summary>
	public void MoveCardSet(int pickCard, int targetCard)
	{
		SocketProtocol.ToServer.MoveCardSet _MoveCardSet = new SocketProtocol.ToServer.MoveCardSet();
		_MoveCardSet.PickCard = pickCard;
		_MoveCardSet.TargetCard = targetCard;
		SocketServerManagerInstance.Instance().Send(_MoveCardSet);
	}
  /// <summary>
  /// Sends only the local user index; the room index comes back in a CreateFriendRoom response.
  /// </summary>
  void CreateFriendRoom()
  {
		Debug.Log ("CreateFriendRoom");
    SocketProtocol.ToServer.CreateFriendRoom _friendCreate = new SocketProtocol.ToServer.CreateFriendRoom();
    _friendCreate._userIndex = ulong.Parse(UserInformationManager.GetSharedInstance().GetUserIndex());
    SocketServerManagerInstance.Instance().Send(_friendCreate);
  }
  /// <summary>
  /// The target user index arrives as a string and must parse as a ulong.
  /// </summary>
  void JoinFriendRoom(string targetUserIndex, int roomIndex)
  {
    SocketProtocol.ToServer.JoinFriendRoom _friendCreate = new SocketProtocol.ToServer.JoinFriendRoom();

    _friendCreate._targetUserIndex = ulong.Parse(targetUserIndex);
    _friendCreate._userIndex = ulong.Parse(UserInformationManager.GetSharedInstance().GetUserIndex());
    _friendCreate._roomIndex = roomIndex;

    SocketServerManagerInstance.Instance().Send(_friendCreate);
  }

	/// <summary>
	/// The handler is stored before sending so it is in place when the reply is drained.
	/// </summary>
	public void GameLoadingComplete(Common.NVoidEventHandler hdr)
	{
		this._GameLoadingComplete = hdr;
		SocketProtocol.ToServer.GameLoadingComplete _GameLoadingComplete = new SocketProtocol.ToServer.GameLoadingComplete();
		SocketServerManagerInstance.Instance().Send(_GameLoadingComplete);
	}

	/// <summary>
	/// Each item type is sent as its own packet with a fixed itemindex. targetindex, which defaults
	/// to -1, is used only by the ONEBLOCK and ONELINE packets, the line packet's widthheight is
	/// always 0, and any other type sends nothing.
	/// </summary>
	public void PvpItemUse(Common.ItemType type, int targetindex = -1)
	{
		if(type == Common.ItemType.HPRecover)
		{
			SocketProtocol.ToServer.PvPHPRecoverUseItem _ItemHealForce = new SocketProtocol.ToServer.PvPHPRecoverUseItem();
			_ItemHealForce.itemindex = 7;
			SocketServerManagerInstance.Instance().Send(_ItemHealForce);
		}
		else if(type == Common.ItemType.ONEBLOCK)
		{
			SocketProtocol.ToServer.PvPOnCardRemoveUseItem _ItemOnRemove = new SocketProtocol.ToServer.PvPOnCardRemoveUseItem();
			_ItemOnRemove.itemindex = 4;
			_ItemOnRemove.targetindex = targetindex;

			SocketServerManagerInstance.Instance().Send(_ItemOnRemove);
		}
		else if(type == Common.ItemType.ONELINE)
		{
			SocketProtocol.ToServer.PvPCardLineRemoveUseItem _CardLineRemove = new SocketProtocol.ToServer.PvPCardLineRemoveUseItem();
			_CardLineRemove.itemindex = 5;
			_CardLineRemove.targetindex = targetindex;
			_CardLineRemove.widthheight = 0;
			SocketServerManagerInstance.Instance().Send(_CardLineRemove);
		}
	}

	public void SendPvPEmoticon(Common.PvPEmoticonType type)
	{
		SocketProtocol.ToServer.Emoticon _PvPEmoticon = new SocketProtocol.ToServer.Emoticon();
		// The emoticon enum is narrowed to a byte; the echo comes back as an Emoticon response
		// carrying the sender's flag.
		_PvPEmoticon.type = (byte) type;
		SocketServerManagerInstance.Instance().Send(_PvPEmoticon);
	}

	/// <summary>
	/// The handler is stored before the request, and the reply's ready value decides whether it
	/// runs.
	/// </summary>
	public void ClientPrcComplete(Common.NVoidEventHandler hdr)
	{
		this._ClientPrcComplete = hdr;
		SocketProtocol.ToServer.ClientPrcComplete _ClientPrcComplete = new SocketProtocol.ToServer.ClientPrcComplete();
		SocketServerManagerInstance.Instance().Send(_ClientPrcComplete);
	}

	/// <summary>
	/// The reply's isSuccess value reaches the handler stored here.
	/// </summary>
	public void SendPvPLoseCancle(PvPLoseCancleEventHandler hdr)
	{
		this._LoseCancleEvent = hdr;
		SocketProtocol.ToServer.LoseCancle _LoseCancle = new SocketProtocol.ToServer.LoseCancle();
		SocketServerManagerInstance.Instance().Send(_LoseCancle);
	}

	/// <summary>
	/// Each setter replaces the previous handler instead of adding to it, so only the last one
	/// registered is called; passing null stops the callback.
	/// </summary>
	public void SetJoinAIEventHDR(Common.NVoidEventHandler hdr)
	{
		this._JoinAIEvent = hdr;
	}

	public void SetLogInEventHdr(Common.NvoidEventSetIntHandler hdr)
	{
		_loginEvent = hdr;
	}
	public void SetGameSearchEventHdr(UserSearchComplete hdr)
	{
		_searchEventHdr = hdr;
	}

	public void SetMoveCardSet(PlayCardEvent hdr)
	{
		this._PlayCardEvent = hdr;
	}

	public void SetRoomOutEvent(Common.NVoidEventHandler hdr)
	{
		this._RoomOutComplete = hdr;
	}
	public void SetHPRecoverEvent(HPRecoverItem hdr)
	{
		this._HpRecoverItemComplete = hdr;
	}
	public void SetOnCardRemoveEvent(UseOnBlockRemoveItemEvent hdr)
	{
		this._OnblockItemEvent = hdr;
	}
	public void SetOneLineRemoveEvent(UseOnBlockRemoveItemEvent hdr)
	{
		this._OneLineItemEvent = hdr;
	}
	public void SetPvPEmoticonEvent(PvPEmoticonEventHandler hdr)
	{
		this._emoticonEvent = hdr;
	}
	public void SetPvPTurnOffEvent(PvPTurnOffEventHandler hdr)
	{
		this._TurnOffEvent = hdr;
	}
	public void SetPvPErrorCallback(PvPSocketErrorHandler hdr)
	{
		this._pvpSocketErrorCallback = hdr;
	}

	public void SetPvPAliveTimeOutEvent(PvPAliveTimeOutHandler hdr)
	{
		this._AliveTimeOutEvent = hdr;
	}
  public void SetPvPAliveDisConnect(Common.NVoidEventHandler hdr)
  {
    this._AliveDisconnectEvent = hdr;
  }
	/// <summary>
	/// Sends a BufferTest packet with no fields set and registers no reply handler.
	/// </summary>
	public void BufferTestSend()
	{
		Debug.Log("BufferTestSend");
		SocketProtocol.ToServer.BufferTest _BufferTest = new SocketProtocol.ToServer.BufferTest();
		SocketServerManagerInstance.Instance().Send(_BufferTest);
	}
}
