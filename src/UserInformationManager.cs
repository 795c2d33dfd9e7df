/*
 * Holds the signed-in player's session state in one Unity object that survives scene loads:
 * profile fields, wallet, item counts, stage tables and clear records, mail, friends, costumes,
 * PvP season data, stage buffs and events, and feature block flags. Callers reach it through
 * GetSharedInstance, which creates the object, runs Init and marks it persistent, while Awake
 * loads the bundled costume and package tables when the component is added. Most Set methods take
 * a SimpleJSON node from a server or local-save reply and rebuild one area, usually clearing it
 * first. Getters hand back the live collections, so a caller that edits a returned list or
 * dictionary changes the shared state. Some loaders depend on earlier ones: SetStageBuff and
 * SetStageEvent keep only stages 1 to MaxStage, so stage info should be loaded first, and
 * SetGateWayRequest filters by the last gateway that SetGateWayInfomation stored.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using SimpleJSON;

public class UserInformationManager : MonoBehaviour {
	#region Singleton

	/// <summary>
	/// The one shared instance, or null until the first GetSharedInstance call. Delete does not
	/// reset it, but Unity's overloaded == treats a destroyed component as null, so the next call
	/// after destruction builds a fresh instance.
	/// </summary>
	private static UserInformationManager _instance = null;
	/// <summary>
	/// Creates the host object lazily on first use. Unity runs Awake inside AddComponent, so the
	/// costume and package tables are loaded before Init fills the block list.
	/// </summary>
	public static UserInformationManager GetSharedInstance() {
		if(_instance == null) {
			GameObject obj = new GameObject();
			obj.name = "UserInformationManager";
			obj.AddComponent<UserInformationManager>();
			// Fetches the component that was just added, so _instance points at the live component
			// on the new object.
			_instance = obj.GetComponent<UserInformationManager>();
			// Init must run before any GetIs...Block getter, because those getters index straight
			// into _contentsBlockList.
			_instance.Init();
			// Keeps the object, and all the data held here, alive across scene changes.
			DontDestroyOnLoad(obj);
		}
		return _instance;
	}

	/// <summary>
	/// Unity destroys the object at the end of the frame. After that, GetSharedInstance builds a
	/// new instance, which starts with only the tables that Awake and Init load.
	/// </summary>
	public void Delete() {
		Destroy(gameObject);
	}

	#endregion

	/// <summary>
	/// Fixed at 64 and returned by GetScreenWidthOffset. SetScreenWidth does not change it.
	/// </summary>
	const float _screenWidthOffset = 64f;

	bool _nortatorSDKInit;
	bool _isAuthorized;
	bool _isGuest;
	bool _isGetMail;
	int _mailCount;
	long _nortatorMemberNo;
	bool _MessageBlocked;
	int _inviteFriendsCount;
	StagePlayResult _playResult;
	VersusInfo _versusInfo;
	int _afkAttendCount;
	int _resultCoin;
	int _stageFailCount;
	bool _isDeviceWide;
	bool _isSacheonsungUser;
	bool _isFromAnipangUser;
	bool _isToAnipangUser;
	bool _isAnipangRewardUser;
	bool _isFirstPurchase;
	bool _isMonthFirstPuchase = false;
	bool _isGradeRewardStamp;
	int _nMainMenuTutorialStep;
	bool _is3rdShowPic;
	bool _IsPromotionOnReward;
	int _selectedCostume;
	bool _isReview;
	/// <summary>
	/// Filled once by SetStageInfo or GlobalSetStageInfo. Both loaders skip their work while this
	/// list is non-empty.
	/// </summary>
	List<StageInfo> _stageInfo = new List<StageInfo>();
	/// <summary>
	/// Starts at 150. The stage loaders only raise it and never lower it, so before ClearData it is
	/// at least 150. ClearData sets it to 0.
	/// </summary>
	int _maxStage = 150;
	string _userIndex = string.Empty;
	string _comment = string.Empty;
	string _wincomment = string.Empty;
	Wallet _wallet = new Wallet();
	/// <summary>
	/// Maps item index to count. The key space depends on the loader: SetItems uses item_idx as
	/// sent, and GlobalSetItems uses item_idx plus one.
	/// </summary>
	Dictionary<int, int> _item = new Dictionary<int, int>();
	/// <summary>
	/// Keys depend on the loader: server stage_idx in SetStageClearInfos, zero-based array position
	/// in SetGlobalStageClearInfos, and stage minus one in SetGlobalStageClearInfoData.
	/// GetLastStageClearIndex reads whatever keys are present.
	/// </summary>
	Dictionary<int, StageClearInfo> _stageClearInfo = new Dictionary<int, StageClearInfo>();
	List<Mail> _mailList = new List<Mail>();
	string _nortatorNickName = string.Empty;
	string _nortatorProfileUrl = string.Empty;
	string _NickName = string.Empty;
	string _ProfileImageUrl = string.Empty;
	string _UserID = string.Empty;
	UITexture _userImage = new UITexture();
	List<Friend> AllFriendsList = new List<Friend>();
	List<Friend> GameFriendsList = new List<Friend>();
	List<Friend> ExceptFriendsList = new List<Friend>();
	/// <summary>
	/// Stage index to that stage's rank list. SetStageRanks replaces the whole list for a stage on
	/// each call.
	/// </summary>
	Dictionary<int, List<StageRank>> _stageRank = new Dictionary<int, List<StageRank>>();
	List<CostumeInfo> _costumeInfoList = new List<CostumeInfo>();
	/// <summary>
	/// Ownership state for each costume index. Its keys come only from _costumeInfoList in
	/// SetCostumeInfo, so each key has a matching info entry.
	/// </summary>
	Dictionary<int, Costume> _costumeDictionary = new Dictionary<int, Costume>();
	/// <summary>
	/// Position i holds the package read from key "Package" + i. Each entry is a dictionary of
	/// eleven named integer fields.
	/// </summary>
	List<Dictionary<string, int>> _packageItemList = new List<Dictionary<string, int>>();
	int _rouletteMultiple = 1;
	/// <summary>
	/// Parallel to _rouletteRewardAmount: the same position in both lists describes one reward.
	/// </summary>
	List<UserItemType> _rouletteRewardType = new List<UserItemType>();
	List<int> _rouletteRewardAmount = new List<int>();
	/// <summary>
	/// Default width and a 9:16 ratio, used until SetScreenWidth and SetScreenRatio replace them.
	/// ClearData leaves both untouched.
	/// </summary>
	float _screenWidth = 640f;
	float _screenRatio = 0.5625f;
	bool _isReceiveHeart = true;
	PvPInfo _pvpInfo = new PvPInfo();
	FreeGacha _freeGacha = new FreeGacha();
	Dictionary<int, DailyMission> _dailyMissionList = new Dictionary<int, DailyMission>();
	/// <summary>
	/// Starts at the creation time in UTC and changes only through SetAdsRouletteCool. ClearData
	/// does not reset it.
	/// </summary>
	DateTime _adsRouletteCool = DateTime.UtcNow;
	/// <summary>
	/// Keyed by stage number from 1 to MaxStage. Only stages with at least one buff get an entry.
	/// </summary>
	Dictionary<int, List<StageBuffInfo>> _stageBuff = new Dictionary<int, List<StageBuffInfo>>();
	/// <summary>
	/// Same layout as _stageBuff, filled by SetStageEvent.
	/// </summary>
	Dictionary<int, List<StageEventInfo>> _stageEvent = new Dictionary<int, List<StageEventInfo>>();

	public bool IsGradeRewardStamp
	{
		set { _isGradeRewardStamp = value; }
		get { return _isGradeRewardStamp; }
	}

	/// <summary>
	/// Loads the bundled costume and package tables once when the component is added. The resources
	/// must exist, because a missing TextAsset makes costumeText.text throw.
	/// </summary>
	private void Awake() {
		// The costume table is parsed first, so _costumeDictionary holds its default ownership
		// entries before any SetMyCostums overlay arrives.
		TextAsset costumeText = (TextAsset)Resources.Load("StageData/CostumeInfo");
		JSONNode costumeInfo = JSONNode.Parse(costumeText.text);
		SetCostumeInfo(costumeInfo);
		// The package table is loaded only here. ClearData keeps _packageItemList, so it is not
		// read again for the object's lifetime.
		TextAsset packageText = (TextAsset)Resources.Load("StageData/PackageItemInfo");
		JSONNode packageInfo = JSONNode.Parse(packageText.text);
		SetPackageItemInfo(packageInfo);		
	}

	/// <summary>
	/// Builds the block flags with every feature unblocked. The getters read slots by
	/// ContentsBlockIndexType values, so the list must exist before any of them is called.
	/// </summary>
	private void Init() {
		_contentsBlockList.Clear();
		// Thirteen slots. SetContentsBlock ignores server entries past this count, and ClearData
		// rebuilds the same thirteen.
		for(int i = 0; i < 13; i++) {
			_contentsBlockList.Add(false);
		}
	}

	/// <summary>
	/// The stage fail counter lives only here and survives ClearData. AddStageFailCount adds one
	/// per call, and SetStageFailCount overwrites it.
	/// </summary>
	public void SetStageFailCount(int count) {
		_stageFailCount = count;
	}

	public int GetStageFailCount() {
		return _stageFailCount;
	}

	public void AddStageFailCount() {
		_stageFailCount++;
	}

	/// <summary>
	/// Rebuilds the purchase record from a server array. Keys come from array position, not from
	/// the entries' content: an array of three items records Product0, Product1 and Product2
	/// whatever the items hold.
	/// </summary>
	public void SetIAPInformation(JSONNode data)
	{
		_iapInformation.Clear();
		// The record is cleared first, so a null reply leaves no products recorded.
		if (data == null)
			return;

		Debug.Log(data.ToString());
		Debug.Log(data.Count);
		for(int i = 0; i < data.Count; ++i)
		{
			string child = "Product" + i.ToString();
			Debug.Log("{"+child+"}");
			// The stored 1 is only a presence marker. Lookups check only whether the key exists.
			_iapInformation.Add( child ,1);
		}
	}

	/// <summary>
	/// True when "Product" + id was recorded. For example, id 2 looks up "Product2".
	/// </summary>
	public bool GetIsIAPByProductID(int ProductID)
	{
		string child = "Product" + ProductID.ToString();
		if(_iapInformation.ContainsKey(child) == true)
			return true;

		return false;
	}
	
	/// <summary>
	/// Records a purchase once. A repeated id is skipped, so the local save runs at most once per
	/// product and Dictionary.Add never meets a duplicate key.
	/// </summary>
	public void SetIsIAPByProductID(int ProductID)
	{
		string child = "Product" + ProductID.ToString();
		if(_iapInformation.ContainsKey(child) == false)
		{
			// Only guest sessions write the purchase to the local save store before it is recorded
			// here.
			if(GetSharedInstance().GetIsGuestMode())
			{
				UserSaveDataManager.Instance.SaveIAP(ProductID);
			}
			_iapInformation.Add( child ,1);
		}
	}
	/// <summary>
	/// Stores the cooldown time exactly as given; nothing here compares it with the clock.
	/// </summary>
	public void SetAdsRouletteCool(DateTime datetime)
	{
		_adsRouletteCool = datetime;
	}

	public DateTime GetAdsRouletteCool()
	{
		return _adsRouletteCool;
	}

	public void SetIsDeviceWide(bool isDeviceWide) {
		_isDeviceWide = isDeviceWide;
	}

	public bool GetIsDeviceWide() {
		return _isDeviceWide;
	}

	public void SetScreenWidth(float screenWidth) {
		_screenWidth = screenWidth;
	}

	public float GetScreenWidth() {
		return _screenWidth;
	}

	public void SetScreenRatio(float screenRatio) {
		_screenRatio = screenRatio;
	}

	public float GetScreenRatio() {
		return _screenRatio;
	}

	public float GetScreenWidthOffset() {
		return _screenWidthOffset;
	}
	/// <summary>
	/// Rebuilds the gateway list in reply order. The order matters because SetGateWayRequest reads
	/// the gate index of the last element.
	/// </summary>
	public void SetGateWayInfomation(JSONNode data)
	{
		int maxCount = data.Count;
		_gateWayInfomation.Clear();
		for (int i = 0; i < maxCount; i++)
		{
			GatewayInfomation temp = new GatewayInfomation(data[i]);
			_gateWayInfomation.Add(temp);
		}
	}
	public List<GatewayInfomation> GetGateInfomation()
	{
		return _gateWayInfomation;
	}
	/// <summary>
	/// Keeps only the requests whose "extra" value equals the gate index of the last stored
	/// gateway. With gateways indexed 1, 2 and 3, only requests with extra 3 remain.
	/// </summary>
	public void SetGateWayRequest(JSONNode data)
	{
		_gatewayRequest.Clear();
		int gateIndex = 0;
		// With no gateways loaded, gateIndex stays 0, so only requests whose extra reads as 0 are
		// kept.
		if (GetSharedInstance().GetGateInfomation().Count != 0)
		{
			gateIndex = GetSharedInstance().GetGateInfomation()[GetSharedInstance().GetGateInfomation().Count - 1].GetGateIndex();
		}
		for (int i = 0; i < data.Count; i++)
		{
			if (gateIndex == data[i]["extra"].AsInt)
			{
				GatewayRequest temp = new GatewayRequest(data[i]);
				_gatewayRequest.Add(temp);
			}
		}
	}
	public List<GatewayRequest> GetGateWayRequest()
	{
		return _gatewayRequest;
	}
	public void SetIsNortatorSDKInitialize(bool nortatorSDKInit) {
		_nortatorSDKInit = nortatorSDKInit;
	}

	public bool GetIsNortatorSDKInitialize() {
		return _nortatorSDKInit;
	}

	public void SetIsAuthorized(bool isAuthorized) {
		_isAuthorized = isAuthorized;
	}

	public bool GetIsAuthorized() {
		return _isAuthorized;
	}

	public void SetIsGuestMode(bool isGuest) {
		_isGuest = isGuest;
	}

	public bool GetIsGuestMode() {
		return _isGuest;
	}

	public void SetUserIndex(string userIndex) {
		_userIndex = userIndex;
	}

	public string GetUserIndex() {
		return _userIndex;
	}
	public void SetReceiveBlockHeart(bool isHeart) {
		_isReceiveHeart = isHeart;
	}

	public bool GetReceiveBlockHeart() {
		return _isReceiveHeart;
	}
	public void SetUserComment(string comment) {
		_comment = comment;
	}

	public string GetUserComment() {
		return _comment;
	}
	public void SetPvPWinComment(string comment) {
		_wincomment = comment;
	}
	
	public string GetPvPWinComment() {
		return _wincomment;
	}
	
	/// <summary>
	/// Server wallet reply. Its first amount comes from "star", while SetLocalWallet reads the same
	/// slot from "coin". Both call InitData on the existing Wallet object, so anyone holding the
	/// object from GetWallet sees the new values until ClearData swaps in a new one.
	/// </summary>
	public void SetWallet(JSONNode data) {
		print("SetWallet");
		_wallet.InitData(data["star"].AsInt, data["gem"].AsInt, data["heart"].AsInt, data["heart_timer"].AsFloat);
	}

	public void SetLocalWallet(JSONNode data)
	{
		print("SetServerWallet");
		_wallet.InitData(data["coin"].AsInt, data["gem"].AsInt, data["heart"].AsInt, data["heart_timer"].AsFloat);
	}

	public Wallet GetWallet() {
		return _wallet;
	}

	/// <summary>
	/// Rebuilds the item counts from the array. Dictionary.Add throws on a repeated item_idx, which
	/// leaves the later entries unloaded.
	/// </summary>
	public void SetItems(JSONNode data) {
		_item.Clear();
		for(int i = 0; i < data.Count; i++) {
			_item.Add(data[i]["item_idx"].AsInt, data[i]["count"].AsInt);
		}
	}
    /// <summary>
    /// Same as SetItems, except each item_idx is stored one higher. For example, item_idx 0 with
    /// count 4 becomes key 1 with count 4, so callers must know which loader filled the dictionary.
    /// </summary>
    public void GlobalSetItems(JSONNode data)
    {
        _item.Clear();
        for (int i = 0; i < data.Count; i++)
        {
            _item.Add(data[i]["item_idx"].AsInt + 1, data[i]["count"].AsInt);
        }
    }

	public Dictionary<int, int> GetItems() {
		return _item;
	}

	/// <summary>
	/// Adds a signed amount to an existing count and clamps the result at zero. For example, 3 plus
	/// -5 becomes 0. An unknown index is stored with the given count as is, including a negative
	/// one.
	/// </summary>
	public void AddItems(int index, int count) {
		if(_item.ContainsKey(index)) {
			_item[index] = _item[index] + count;
			if(_item[index] < 0) {
				_item[index] = 0;
			}
		}
		else {
			_item.Add(index, count);
		}
	}
	public void SetMailCount(int mailCount) {
		_mailCount = mailCount;
	}

	public int GetMailCount() {
		return _mailCount;
	}

	/// <summary>
	/// Rebuilds the clear records from a server array keyed by stage_idx.
	/// </summary>
	public void SetStageClearInfos(JSONNode data) {
		_stageClearInfo.Clear();
		// An empty reply stores an uncleared placeholder at key 0, so GetLastStageClearIndex
		// returns 0.
		if(data.Count == 0)
			_stageClearInfo[0] = new StageClearInfo(0, 0, 0, false);
		for(int i = 0; i < data.Count; i++) {
			// Because the dictionary was just cleared, the InitData branch below runs only when
			// the reply repeats a stage_idx. The later entry then overwrites the earlier one.
			int stageIndex = data[i]["stage_idx"].AsInt;
			int star = data[i]["clear_rate"].AsInt;
			int score = data[i]["score"].AsInt;

			// Entries here are keyed by the server's stage_idx. GetLastStageClearIndex walks the
			// stored keys in ascending order.
			if(!_stageClearInfo.ContainsKey(stageIndex))
				_stageClearInfo[stageIndex] = new StageClearInfo(stageIndex, star, score, true);
			else
				_stageClearInfo[stageIndex].InitData(stageIndex, star, score, true);
		}
	}

	/// <summary>
	/// Records one stage as cleared under key stage minus one, while the record itself carries the
	/// stage number. Stage 5 is stored at key 4, matching the zero-based positions used by
	/// SetGlobalStageClearInfos.
	/// </summary>
	public void SetGlobalStageClearInfoData(int stageindex ,int star,int score)
	{
		if(_stageClearInfo.ContainsKey(stageindex - 1))
			_stageClearInfo[stageindex - 1].InitData(stageindex, star, score, true);
		else
			_stageClearInfo.Add(stageindex - 1 ,new StageClearInfo(stageindex, star, score, true));
	}
	/// <summary>
	/// Unlike the server loader, this one takes the key and the stored stage index from array
	/// position starting at 0, and reads the clear flag from the data instead of forcing it true.
	/// </summary>
	public void SetGlobalStageClearInfos(JSONNode data)
	{
		Debug.Log(data.ToString());
		_stageClearInfo.Clear();
		for (int i = 0; i < data.Count; i++)
		{
			int stageIndex = i;
			int star = data[i]["star"].AsInt;
			int score = data[i]["bestScore"].AsInt;
			bool clear = data[i]["clear"].AsBool;
			if (!_stageClearInfo.ContainsKey(stageIndex))
				_stageClearInfo[stageIndex] = new StageClearInfo(stageIndex, star, score, clear);
			else
				_stageClearInfo[stageIndex].InitData(stageIndex, star, score, clear);
		}
	}
	

	public Dictionary<int, StageClearInfo> GetStageClearInfos() {
		return _stageClearInfo;
	}

	/// <summary>
	/// Walks the stored keys in ascending order and returns the first stage that is not cleared.
	/// With keys 0, 1 and 2, where only 2 is uncleared, the result is 2. An empty dictionary gives
	/// 0.
	/// </summary>
	public int GetLastStageClearIndex() {
		int cIndex = 0;
		int lastIndex = 0;
		List<int> keys = new List<int>(_stageClearInfo.Keys);
		keys.Sort();
		for(int k = 0; k < keys.Count; k++) {
			int i = keys[k];
			if(!_stageClearInfo[i].IsClearStage()) {
				cIndex = i;
				break;
			}
			lastIndex = i;
		}
		// When every record is cleared, the loop ends without a break, so the highest key is
		// returned. For example, keys 0 to 4 all cleared give 4. A lone cleared key 0 leaves
		// lastIndex at 0 and returns 0.
		if(cIndex == 0 && lastIndex != 0) cIndex = keys[keys.Count - 1];
		return cIndex;
	}

	/// <summary>
	/// Loads the stage table only when none is loaded yet, so later calls do nothing until
	/// ClearData empties it. Entries with stage_idx 0 are skipped.
	/// </summary>
	public void SetStageInfo(JSONNode data) {
		if(_stageInfo.Count == 0) {
			for(int i = 0; i < data.Count; i++) {
				int stageIndex = data[i]["stage_idx"].AsInt;
				if(stageIndex == 0) continue;

				List<StageMission> missionList = new List<StageMission>();
				for(int j = 0; j < data[i]["mission"].Count; j++) {
					missionList.Add(new StageMission(data[i]["mission"][j]["mission_idx"].AsInt, data[i]["mission"][j]["puzzle_idx"].AsInt, data[i]["mission"][j]["goal"].AsInt));
				}
				_stageInfo.Add(new StageInfo(stageIndex, data[i]["mode"].AsInt, missionList));
				// Raises _maxStage to the highest stage index, ignoring 10000. Indices 1 to 200
				// give 200, while 1 to 120 leave the starting 150 in place.
				if(_maxStage < stageIndex && stageIndex != 10000) {
					_maxStage = stageIndex;
				}
			}
		}
	}

    /// <summary>
    /// Parses the same fields with the same once-only guard and the same _maxStage rule as
    /// SetStageInfo.
    /// </summary>
    public void GlobalSetStageInfo(JSONNode data)
    {
        if (_stageInfo.Count == 0)
        {
            for (int i = 0; i < data.Count; i++)
            {
                int stageIndex = data[i]["stage_idx"].AsInt;
                if (stageIndex == 0) continue;

                List<StageMission> missionList = new List<StageMission>();
                for (int j = 0; j < data[i]["mission"].Count; j++)
                {
                    missionList.Add(new StageMission(data[i]["mission"][j]["mission_idx"].AsInt,
                        data[i]["mission"][j]["puzzle_idx"].AsInt, data[i]["mission"][j]["goal"].AsInt));
                }
                _stageInfo.Add(new StageInfo(stageIndex, data[i]["mode"].AsInt, missionList));
                if (_maxStage < stageIndex && stageIndex != 10000)
                {
                    _maxStage = stageIndex;
                }
            }
        }
    }

	public List<StageInfo> GetStageInfo() {
		return _stageInfo;
	}

	public int MaxStage() {
		return _maxStage;
	}

	public void SetIsGetMail(bool isGetMail) {
		_isGetMail = isGetMail;
	}

	public bool IsGetMail() {
		return _isGetMail;
	}

	/// <summary>
	/// Rebuilds the mail list. The count covers every entry, whatever its kind. Each message is
	/// matched by substring in a fixed order (PVPEND, UPGRADE, HEART, GATE, publishing), so a
	/// message holding more than one marker takes the first branch that matches.
	/// </summary>
	public void SetMail(JSONNode data) {
		SetMailCount(data.Count);
		_mailList.Clear();

		for(int i = 0; i < data.Count; i++) {
			// These messages are dash-separated fields. For example, "PVPEND-rank-3" splits into
			// the parts "PVPEND", "rank" and "3". The second part picks the text key, and the
			// third replaces the "@" in it.
			if(data[i]["message"].AsString.IndexOf("PVPEND") != -1) {
				string _text = TextManager.Instance.GetText("PVP_SEASONEND_POST_TITLE");
				string[] seasonEnd = data[i]["message"].AsString.Split('-');
				if(seasonEnd[1] == "rank") {
					_text += TextManager.Instance.GetText("PVP_SEASONEND_POST_RANK").Replace("@", seasonEnd[2]);
				}
				else if(seasonEnd[1] == "rate") {
					_text += TextManager.Instance.GetText("PVP_SEASONEND_POST_RATE").Replace("@", seasonEnd[2]);
				}
				else {
					_text += TextManager.Instance.GetText("PVP_SEASONEND_POST_GRADE").Replace("@", seasonEnd[2]);
				}
				// Adds a reward line only for the item types that ConvertToMailString knows; other
				// types add just a newline.
				_text += ConvertToMailString(data[i]["item_type"].AsInt, data[i]["item_count"].AsInt);
				// enable_date goes through DateTime.Parse, which throws on text it cannot read.
				// The mails already added stay in the list, and the rest of the reply is not
				// processed.
				_mailList.Add(new Mail(data[i]["post_idx"].AsString, data[i]["send_user_idx"].AsString, _text, data[i]["item_type"].AsInt, data[i]["item_count"].AsInt, DateTime.Parse(data[i]["enable_date"].AsString)));
			}
			else if(data[i]["message"].AsString.IndexOf("UPGRADE") != -1) {
				// UPGRADE messages need at least two dash-separated fields; the second fills the
				// title's "@".
				string[] upgrade = data[i]["message"].AsString.Split('-');
				string _text = TextManager.Instance.GetText("PVP_UPGRADE_POST_TITLE").Replace("@", upgrade[1]);
				_text += ConvertToMailString(data[i]["item_type"].AsInt, data[i]["item_count"].AsInt);
				_mailList.Add(new Mail(data[i]["post_idx"].AsString, data[i]["send_user_idx"].AsString, _text, data[i]["item_type"].AsInt, data[i]["item_count"].AsInt, DateTime.Parse(data[i]["enable_date"].AsString)));
			}
			else if(data[i]["message"].AsString.IndexOf("HEART") != -1) {
				string _text = string.Empty;
				string[] heart = data[i]["message"].AsString.Split('-');
				// Any second field other than "send" is shown with the request text.
				if(heart[1] == "send") {
					_text = TextManager.Instance.GetText("POST_HEART_SEND").Replace("@", heart[2]);
				}
				else {
					_text = TextManager.Instance.GetText("POST_HEART_REQUEST").Replace("@", heart[2]);
				}
				
				_mailList.Add(new Mail(data[i]["post_idx"].AsString, data[i]["send_user_idx"].AsString, _text, data[i]["item_type"].AsInt, data[i]["item_count"].AsInt, DateTime.Parse(data[i]["enable_date"].AsString)));
			}
			else if (data[i]["message"].AsString.IndexOf("GATE") != -1)
			{
				string _text = string.Empty;
				string[] gate = data[i]["message"].AsString.Split('-');
				int count = data[i]["item_count"].AsInt;
				// The formatted text gets the third message field and the item count as its
				// arguments.
				if (gate[1] == "send")
				{ _text = TextManager.Instance.GetTextFormat("POST_GATE_SEND", gate[2], count); }
				else
				{ _text = TextManager.Instance.GetTextFormat("POST_GATE_REQUEST", gate[2], count); }

				_mailList.Add(new Mail(data[i]["post_idx"].AsString, data[i]["send_user_idx"].AsString, _text, data[i]["item_type"].AsInt, data[i]["item_count"].AsInt, DateTime.Parse(data[i]["enable_date"].AsString)));

			}
			else if(data[i]["message"].AsString.IndexOf("publishing") != -1) {
				string _text = string.Empty;
				string[] publishing = data[i]["message"].AsString.Split('-');
				// Only the "heart" variant gets text, and it always shows 10 hearts whatever
				// item_count says. Other variants are stored with empty text.
				if(publishing[1] == "heart") {
					_text = TextManager.Instance.GetText("POST_LOGIN_REWARD");
					_text += "\n";
					_text += TextManager.Instance.GetText("POST_HEART").Replace("@", "10");
				}
				
				_mailList.Add(new Mail(data[i]["post_idx"].AsString, data[i]["send_user_idx"].AsString, _text, data[i]["item_type"].AsInt, data[i]["item_count"].AsInt, DateTime.Parse(data[i]["enable_date"].AsString)));
			} else {
				// Messages without a known marker keep their raw server text.
				_mailList.Add(new Mail(data[i]["post_idx"].AsString, data[i]["send_user_idx"].AsString, data[i]["message"].AsString, data[i]["item_type"].AsInt, data[i]["item_count"].AsInt, DateTime.Parse(data[i]["enable_date"].AsString)));
			}
		}
	}

	/// <summary>
	/// Returns a newline followed by the reward text for a known item type, with "@" replaced by
	/// the count. Type 101 with count 500 gives a newline plus the POST_COIN text showing 500.
	/// Unknown types return only the newline.
	/// </summary>
	string ConvertToMailString(int itemType, int itemCount) {
		string _text = "\n";
		//201 : 루비, 101 : 코인, 501 : 하트, 305 : 돼지몬, 307 : 고기
		if(itemType == 201) {
			_text += TextManager.Instance.GetText("POST_CRYSTAL").Replace("@", itemCount.ToString());
		}
		else if(itemType == 101) {
			_text += TextManager.Instance.GetText("POST_COIN").Replace("@", itemCount.ToString());
		}
		else if(itemType == 501) {
			_text += TextManager.Instance.GetText("POST_HEART").Replace("@", itemCount.ToString());
		}
		else if(itemType == 305) {
			_text += TextManager.Instance.GetText("POST_PIG").Replace("@", itemCount.ToString());
		}
		else if(itemType == 307) {
			_text += TextManager.Instance.GetText("POST_MEAT").Replace("@", itemCount.ToString());
		}
		return _text;
	}

	public List<Mail> GetMails() {
		return _mailList;
	}

	/// <summary>
	/// The profile setters below each log the incoming value before storing it.
	/// </summary>
	public void SetNortatorMemberNo(long MemberNo) {
		Debug.Log("SetNortatorMemberNo " + MemberNo);
		_nortatorMemberNo = MemberNo;
	}

	public long GetNortatorMemberNo() {
		return _nortatorMemberNo;
	}

	public void SetNortatorNickName(string nickName) {
		Debug.Log("SetNortatorNickName " + nickName);
		_nortatorNickName = nickName;
	}

	public string GetNortatorNickName() {
		return _nortatorNickName;
	}

	public void SetNortatorProfileUrl(string profileUrl) {
		Debug.Log("SetNortatorProfileUrl " + profileUrl);
		_nortatorProfileUrl = profileUrl;
	}

	public string GetNortatorProfileUrl() {
		return _nortatorProfileUrl;
	}

	public void SetNickName(string NickName) {
		Debug.Log("SetNickName " + NickName);
		_NickName = NickName;
	}

	public string GetNickName() {
		return _NickName;
	}

	public void SetProfileImageUrl(string ProfileImageUrl) {
		Debug.Log("SetProfileImageUrl " + ProfileImageUrl);
		_ProfileImageUrl = ProfileImageUrl;
	}

	public string GetProfileImageUrl() {
		return _ProfileImageUrl;
	}

	public void SetUserID(string UserID) {
		Debug.Log("SetUserID " + UserID);
		_UserID = UserID;
	}

	public void SetMessageBlocked(bool MessageBlocked) {
		_MessageBlocked = MessageBlocked;
	}

	public bool GetMessageBlocked() {
		return _MessageBlocked;
	}

	public string GetUserID() {
		return _UserID;
	}

	/// <summary>
	/// Clear runs on the old list object before the reference is replaced, so anyone still holding
	/// that object sees it emptied. Passing in the list already stored leaves it empty.
	/// </summary>
	public void SetAllFriendsList(List<Friend> friendslist) {
		//친구들 전체 리스트
		AllFriendsList.Clear();
		AllFriendsList = friendslist;
	}

	public void AddAllFriendItem(Friend friend) {
		AllFriendsList.Add(friend);
	}

	public List<Friend> GetAllFriendsList() {
		return AllFriendsList;
	}

	/// <summary>
	/// The caller's list is stored by reference and not copied, so the caller's later edits show up
	/// here.
	/// </summary>
	public void SetGameFriendsList(List<Friend> friendslist) {
		GameFriendsList = friendslist;
	}

	public List<Friend> GetGameFriendsList() {
		return GameFriendsList;
	}

	public void AddGameFriendItem(Friend friend) {
		GameFriendsList.Add(friend);
	}

	public void SetExceptFriendsList(List<Friend> friendslist) {
		ExceptFriendsList = friendslist;
	}

	public List<Friend> GetExceptFriendsList() {
		return ExceptFriendsList;
	}

	/// <summary>
	/// Builds one stage's rank list from the "rank" array and replaces whatever was stored for that
	/// stage_idx.
	/// </summary>
	public void SetStageRanks(JSONNode data) {
		int idx = data["stage_idx"].AsInt;
		List<StageRank> ranks = new List<StageRank>();
		for(int i = 0; i < data["rank"].Count; i++) {
			ranks.Add(new StageRank(data["rank"][i]["user_idx"].AsString, data["rank"][i]["extern_name"].AsString, data["rank"][i]["score"].AsLong, data["rank"][i]["extern_pic"].AsString));
		}
		if(_stageRank.ContainsKey(idx))
			_stageRank[idx] = ranks;
		else
			_stageRank.Add(idx, ranks);
	}

	public Dictionary<int, List<StageRank>> GetStageRank() {
		return _stageRank;
	}
	
	/// <summary>
	/// Reads "Package0" up to "Package(n-1)", where n is the number of children, so the table's
	/// keys must run in that sequence without gaps. Each package keeps the same eleven fields.
	/// </summary>
	public void SetPackageItemInfo(JSONNode packageInfo)
	{
		print(packageInfo.ToString());
		_packageItemList.Clear();
		for(int i = 0; i < packageInfo.Count; i++)
		{
			string key = "Package" + i;
			Dictionary<string, int> packageItemOne = new Dictionary<string, int>();
			packageItemOne.Add("Price", packageInfo[key]["Price"].AsInt);
			packageItemOne.Add("OffPercent", packageInfo[key]["OffPercent"].AsInt);
			packageItemOne.Add("Ruby", packageInfo[key]["Ruby"].AsInt);
			packageItemOne.Add("Heart", packageInfo[key]["Heart"].AsInt);
			packageItemOne.Add("Coin", packageInfo[key]["Coin"].AsInt);
			packageItemOne.Add("Tiger", packageInfo[key]["Tiger"].AsInt);
			packageItemOne.Add("Pig", packageInfo[key]["Pig"].AsInt);
			packageItemOne.Add("StackPlus", packageInfo[key]["StackPlus"].AsInt);
			packageItemOne.Add("3Line", packageInfo[key]["3Line"].AsInt);
			packageItemOne.Add("Bat", packageInfo[key]["Bat"].AsInt);
			packageItemOne.Add("Move3", packageInfo[key]["Move3"].AsInt);
			_packageItemList.Add(packageItemOne);
		}
	}

	/// <summary>
	/// Rebuilds the costume table and then gives every costume a default ownership entry.
	/// Dictionary.Add throws on a repeated costume_idx.
	/// </summary>
	public void SetCostumeInfo(JSONNode costumesInfo)
	{
		print(costumesInfo.ToString());
		_costumeInfoList.Clear();
		_costumeDictionary.Clear();
		for(int i = 0; i < costumesInfo.Count; i++)
		{
			CostumeInfo costumeInfo = new CostumeInfo(costumesInfo[i]["costume_idx"].AsInt, costumesInfo[i]["unlock_price_type"].AsInt, costumesInfo[i]["unlock_price"].AsInt, costumesInfo[i]["price"].AsInt, costumesInfo[i]["health"].AsInt);
			costumeInfo.AddInfo(costumesInfo[i]["name"].AsString, costumesInfo[i]["skill_1_type"].AsInt, costumesInfo[i]["skill_1_damage"].AsInt);
			costumeInfo.SetRate(costumesInfo[i]["rate"].AsString);
			costumeInfo.IsDisplay = costumesInfo[i]["display"].AsInt == 1 ? true : false;
			_costumeInfoList.Add(costumeInfo);
		}

		for(int i = 0; i < _costumeInfoList.Count; i++)
		{
			// The first costume in table order gets ownership value 2, and every other costume
			// gets 0. SetMyCostums later overwrites the costumes the player has.
			if(i == 0)
			{
				_costumeDictionary.Add(_costumeInfoList[i].GetCostumeIndex(), new Costume(2));
			}
			else
			{
				_costumeDictionary.Add(_costumeInfoList[i].GetCostumeIndex(), new Costume(0));
			}
		}
	}

	/// <summary>
	/// Overlays the player's costumes on the defaults. Unknown indices are ignored, and costumes
	/// missing from the reply keep their previous entry. Each known index gets a new Costume
	/// object, so references to the old entry stop seeing updates.
	/// </summary>
	public void SetMyCostums(JSONNode costumes)
	{
		print(costumes.ToString());

		for(int i = 0; i < costumes.Count; i++)
		{
			int costumeIndex = costumes[i]["costume_idx"].AsInt;
			if(_costumeDictionary.ContainsKey(costumes[i]["costume_idx"].AsInt))
			{
				Costume costumeObj = new Costume(costumes[i]["own_type"].AsInt);
				costumeObj.HPLevel = costumes[i]["hp_level"].AsInt;
				costumeObj.Skill1Level = costumes[i]["skill1_level"].AsInt;
				costumeObj.Skill2Level = costumes[i]["skill2_level"].AsInt;
				// Matches only a hidden entry, so an already displayed costume gives null and
				// nothing changes.
				CostumeInfo findCostume = _costumeInfoList.Find((istype) => { return (istype.GetCostumeIndex() == costumeIndex) && (istype.IsDisplay == false); });
				if(findCostume != null)
					findCostume.IsDisplay = true;
				_costumeDictionary[costumeIndex] = costumeObj;
			}
		}
	}

	public List<Dictionary<string, int>> GetPackageItemInfo()
	{
		return _packageItemList;
	}

	public List<CostumeInfo> GetCostumesInfo()
	{
		return _costumeInfoList;
	}

	public Dictionary<int, Costume> GetCostumesDictionary()
	{
		return _costumeDictionary;
	}

	/// <summary>
	/// Changes ownership on the existing entry in place. An unknown index is ignored.
	/// </summary>
	public void UnlockCostume(int index)
	{
		if(_costumeDictionary.ContainsKey(index))
		{
			_costumeDictionary[index].SetOwnType(Costume.OwnType.Unlock);
		}
	}

	public void BuyCostume(int index)
	{
		if(_costumeDictionary.ContainsKey(index))
		{
			_costumeDictionary[index].SetOwnType(Costume.OwnType.Own);
			// Find always succeeds here, because every dictionary key was taken from
			// _costumeInfoList.
			_costumeInfoList.Find((istype) => { return (istype.GetCostumeIndex() == index ); }).IsDisplay = true;
		}
	}
	
	public void SetSelectCostume( int costumeIndex )
	{
		_selectedCostume = costumeIndex;
	}

	public int GetSelectCostume()
	{
		return _selectedCostume;
	}

	/// <summary>
	/// Returns null when no costume has the selected index.
	/// </summary>
	public CostumeInfo GetSelecetCostumeInfo()
	{
		return _costumeInfoList.Find((istype) => { return (istype.GetCostumeIndex() == _selectedCostume); });
	}

	public void SetStagePlayResult(StagePlayResult result) {
		_playResult = result;
	}

	public StagePlayResult GetStagePlayResult() {
		return _playResult;
	}

	/// <summary>
	/// Stores the type and amount of each reward in two parallel lists that are cleared first. The
	/// multiplier defaults to 1 when the caller omits it.
	/// </summary>
	public void SetRouletteReward(JSONNode data, int multiple = 1) {
		_rouletteMultiple = multiple;
		_rouletteRewardType.Clear();
		_rouletteRewardAmount.Clear();
		for(int i = 0; i < data.Count; i++) {
			_rouletteRewardType.Add((UserItemType)data[i]["type"].AsInt);
			_rouletteRewardAmount.Add(data[i]["count"].AsInt);
		}
	}

	public void SetCoinReward(int coin) {
		_resultCoin = coin;
	}

	public int GetCoinReWard() {
		return _resultCoin;
	}

	public List<UserItemType> GetRouletteRewardType() {
		return _rouletteRewardType;
	}

	public List<int> GetRouletteRewardAmount() {
		return _rouletteRewardAmount;
	}

	public int GetRouletteEventMultiple() {
		return _rouletteMultiple;
	}


	/// <summary>
	/// Each call makes a new VersusInfo. After ClearVersusInfo or ClearData, GetVersusInfo returns
	/// null.
	/// </summary>
	public void SetVersusInfo(VersusMode mode, VersusUser[] users) {
		_versusInfo = new VersusInfo(mode, users);
	}
	
	public VersusInfo GetVersusInfo() {
		return _versusInfo;
	}

	public void ClearVersusInfo() {
		_versusInfo = null;
	}

	/// <summary>
	/// Attendance starts as already attended with a count of 1, and ClearData restores these
	/// values. _contentsBlockList stays empty until Init fills it.
	/// </summary>
	bool _alreadyAttend = true;
	int _attendCount = 1;
	List<bool> _contentsBlockList = new List<bool>();
	List<GatewayInfomation> _gateWayInfomation = new List<GatewayInfomation>();
	List<GatewayRequest> _gatewayRequest = new List<GatewayRequest>();
	Dictionary<string, int> _iapInformation = new Dictionary<string, int>();

	public void SetAlreadyAttend(bool alreadyAttend) {
		_alreadyAttend = alreadyAttend;
	}

	public bool GetAlreadyAttend() {
		return _alreadyAttend;
	}

	public void SetAttendCount(int count) {
		_attendCount = count;
	}

	public int GetAttendCount() {
		return _attendCount;
	}

	public void SetAfkAttendCount(int count) {
		_afkAttendCount = count;
	}

	public int GetAfkAttendCount() {
		return _afkAttendCount;
	}

	/// <summary>
	/// Maps each entry's inclusive stage range to one buff kind. A step3 of 2 means Roulette, a
	/// step3 of 1 means Coin or Score depending on step4, and anything else means None. Roulette
	/// entries go into no table, and None entries go into the retry table. Within a table, the
	/// first entry that covers a stage wins.
	/// </summary>
	public void SetStageBuff(JSONNode data) {
		_stageBuff.Clear();
		Dictionary<int, StageBuffInfo> coinBuffInfo = new Dictionary<int, StageBuffInfo>();
		Dictionary<int, StageBuffInfo> retryBuffInfo = new Dictionary<int, StageBuffInfo>();
		Dictionary<int, StageBuffInfo> scoreRetryBuffInfo = new Dictionary<int, StageBuffInfo>();
		for(int i = 0; i < data.Count; i++) {
			int fromStage = data[i]["step2_begin"].AsInt;
			int toStage = data[i]["step2_end"].AsInt;
			int retryOnOff = data[i]["step3"].AsInt;
			int coinOrScoreType = data[i]["step4"].AsInt;
			StageEventBuffType type = StageEventBuffType.None;
			if(retryOnOff == 2) type = StageEventBuffType.Roulette;
			else if(retryOnOff == 1 && coinOrScoreType == 1) type = StageEventBuffType.Coin;
			else if(retryOnOff == 1 && coinOrScoreType == 2) type = StageEventBuffType.Score;

			// An entry with begin 3, end 5, step3 1 and step4 1 gives a coin buff to stages 3, 4
			// and 5. If begin is greater than end, no stage is covered.
			for(int j = fromStage; j < toStage + 1; j++) {
				if(type == StageEventBuffType.None) {
					if(!retryBuffInfo.ContainsKey(j)) {
						retryBuffInfo.Add(j, new StageBuffInfo(data[i]));
					}
				}
				else if(type == StageEventBuffType.Coin) {
					if(!coinBuffInfo.ContainsKey(j)) {
						coinBuffInfo.Add(j, new StageBuffInfo(data[i]));
					}
				}
				else if(type == StageEventBuffType.Score) {
					if(!scoreRetryBuffInfo.ContainsKey(j)) {
						scoreRetryBuffInfo.Add(j, new StageBuffInfo(data[i]));
					}
				}
			}
		}

		// Copies only stages 1 to MaxStage, so stages beyond it are dropped. Each stage's list is
		// ordered coin, score, retry.
		for(int i = 1; i < _maxStage + 1; i++) {
			List<StageBuffInfo> eventList = new List<StageBuffInfo>();
			if(coinBuffInfo.ContainsKey(i)) {
				eventList.Add(coinBuffInfo[i]);
			}
			if(scoreRetryBuffInfo.ContainsKey(i)) {
				eventList.Add(scoreRetryBuffInfo[i]);
			}
			if(retryBuffInfo.ContainsKey(i)) {
				eventList.Add(retryBuffInfo[i]);
			}
			if(eventList.Count > 0) {
				_stageBuff.Add(i, eventList);
			}
		}
	}

	public Dictionary<int, List<StageBuffInfo>> GetStageBuffInfo() {
		return _stageBuff;
	}

	/// <summary>
	/// step1 values 1 to 5 pick the event kind, and any other value is skipped. The entry's
	/// "progress" array gives per-stage targets in range order, and a stage past the array's end
	/// gets 0.
	/// </summary>
	public void SetStageEvent(JSONNode data) {
		_stageEvent.Clear();
		Dictionary<int, StageEventInfo> cleariInfo = new Dictionary<int, StageEventInfo>();
		Dictionary<int, StageEventInfo> retryInfo = new Dictionary<int, StageEventInfo>();
		Dictionary<int, StageEventInfo> longtimeInfo = new Dictionary<int, StageEventInfo>();
		Dictionary<int, StageEventInfo> wishInfo = new Dictionary<int, StageEventInfo>();
		Dictionary<int, StageEventInfo> infinityInfo = new Dictionary<int, StageEventInfo>();
		for(int i = 0; i < data.Count; i++) {
			int fromStage = data[i]["step2_begin"].AsInt;
			int toStage = data[i]["step2_end"].AsInt;
			StageEventBuffType eventtype = StageEventBuffType.None;
			int eventtypenum = data[i]["step1"].AsInt;
			if(eventtypenum == 1) eventtype = StageEventBuffType.Clear;
			else if(eventtypenum == 2) eventtype = StageEventBuffType.Retry;
			else if(eventtypenum == 3) eventtype = StageEventBuffType.LongTimeStay;
			else if(eventtypenum == 4) eventtype = StageEventBuffType.Wish;
			else if(eventtypenum == 5) eventtype = StageEventBuffType.InfinityHeart;
			// Counts only the stages this entry actually adds. With a range of 10 to 12 and
			// progress [3, 5], stage 10 needs 3, stage 11 needs 5 and stage 12 needs 0. If stage
			// 11 was already taken by an earlier entry, stage 12 gets 5.
			int progressindex = 0;
			for(int j = fromStage; j < (toStage + 1); j++) {
				if(eventtype == StageEventBuffType.Clear) {
					if(!cleariInfo.ContainsKey(j)) {
						int needClearCount = 0;
						if(data[i]["progress"].Count > progressindex) {
							needClearCount = data[i]["progress"][progressindex].AsInt;
						}
						cleariInfo.Add(j, new StageEventInfo(data[i], needClearCount));
						progressindex++;
					}
				}
				else if(eventtype == StageEventBuffType.Retry) {
					if(!retryInfo.ContainsKey(j)) {
						int needRetryCount = 0;
						if(data[i]["progress"].Count > progressindex) {
							needRetryCount = data[i]["progress"][progressindex].AsInt;
						}
						retryInfo.Add(j, new StageEventInfo(data[i], needRetryCount));
						progressindex++;
					}
				}
				else if(eventtype == StageEventBuffType.LongTimeStay) {
					if(!longtimeInfo.ContainsKey(j)) {
						int needCount = 0;
						if(data[i]["progress"].Count > progressindex) {
							needCount = data[i]["progress"][progressindex].AsInt;
						}
						longtimeInfo.Add(j, new StageEventInfo(data[i], needCount));
						progressindex++;
					}
				}
				else if(eventtype == StageEventBuffType.Wish) {
					if(!wishInfo.ContainsKey(j)) {
						int needCount = 0;
						if(data[i]["progress"].Count > progressindex) {
							needCount = data[i]["progress"][progressindex].AsInt;
						}
						wishInfo.Add(j, new StageEventInfo(data[i], needCount));
						progressindex++;
					}
				}
				else if(eventtype == StageEventBuffType.InfinityHeart) {
					if(!infinityInfo.ContainsKey(j)) {
						infinityInfo.Add(j, new StageEventInfo(data[i], 0));
						progressindex++;
					}
				}
			}
		}
		
		// As with buffs, only stages 1 to MaxStage are kept. Each stage's list is ordered clear,
		// retry, long stay, wish, infinity.
		for(int i = 1; i < _maxStage + 1; i++) {
			List<StageEventInfo> eventList = new List<StageEventInfo>();
			if(cleariInfo.ContainsKey(i)) {
				eventList.Add(cleariInfo[i]);
			}
			if(retryInfo.ContainsKey(i)) {
				eventList.Add(retryInfo[i]);
			}
			if(longtimeInfo.ContainsKey(i)) {
				eventList.Add(longtimeInfo[i]);
			}
			if(wishInfo.ContainsKey(i)) {
				eventList.Add(wishInfo[i]);
			}
			if(infinityInfo.ContainsKey(i)) {
				eventList.Add(infinityInfo[i]);
			}
			if(eventList.Count > 0) {
				_stageEvent.Add(i, eventList);
			}
		}
	}

	public Dictionary<int, List<StageEventInfo>> GetStageEventInfo() {
		return _stageEvent;
	}
	
	/// <summary>
	/// Unblocks every slot without changing the slot count.
	/// </summary>
	public void EmptyContentsBlock()
	{
		for(int i = 0; i < _contentsBlockList.Count; i++) {
			_contentsBlockList[i] = false;
		}
	}

	/// <summary>
	/// The server values are inverted: 1 means available (false), and any other value means
	/// blocked. [1, 0, 1] sets slot 1 to blocked and slots 0 and 2 to unblocked. Slots past the
	/// reply's length keep their old value.
	/// </summary>
	public void SetContentsBlock(JSONNode blockData)
	{
        for (int i = 0; i < blockData.Count; i++)
		{
			if (i < _contentsBlockList.Count)
			{
				if(blockData[i].AsInt == 1) { 
					_contentsBlockList[i] = false;
				}
				else { 
					_contentsBlockList[i] = true;
				}
			}
		}
	}

	/// <summary>
	/// These getters index the list by enum value, so they need Init or ClearData to have filled
	/// it. An enum value of 13 or more is out of range.
	/// </summary>
	public bool GetIsMainSceneBlock() {
		return _contentsBlockList[(int)ContentsBlockIndexType.MainScene];
	}

	public bool GetIsStageSceneBlock(){
		return _contentsBlockList[(int)ContentsBlockIndexType.StageScene];
	}

	public bool GetIsBuyItemBlock(){
		return _contentsBlockList[(int)ContentsBlockIndexType.BuyItem];
	}

	public bool GetIsMessageBoxBlock(){
		return _contentsBlockList[(int)ContentsBlockIndexType.MessageBox];
	}

	public bool GetIsInviteFriendBlock(){
		return _contentsBlockList[(int)ContentsBlockIndexType.InviteFriend];
	}

	public bool GetIsChangeCharacterBlock(){
		return _contentsBlockList[(int)ContentsBlockIndexType.ChangeCharacter];
	}

	public bool GetIsHeartShopBlock(){
		return _contentsBlockList[(int)ContentsBlockIndexType.HeartShop];
	}

	public bool GetIsCoinShopBlock(){
		return _contentsBlockList[(int)ContentsBlockIndexType.CoinShop];
	}

	public bool GetIsGemShopBlock(){
		return _contentsBlockList[(int)ContentsBlockIndexType.GemShop];
	}

	public bool GetIsPVPSceneBlock(){
		return _contentsBlockList[(int)ContentsBlockIndexType.PVPBlock];
	}

	public bool GetIsGiftShopOff()
	{
		return _contentsBlockList[(int)ContentsBlockIndexType.GiftShop];
	}

	/// <summary>
	/// Applies only to guests. A non-guest always gets false, whatever the slot holds.
	/// </summary>
	public bool GetIsGuestShopOff()
	{
		if (!_isGuest)
			return false;
		return _contentsBlockList[(int)ContentsBlockIndexType.GuestShop];
	}

	/// <summary>
	/// Returns false whatever SetIsReview stored. The stored flag is read through GetIsReview.
	/// </summary>
	public bool GetIsReviewMode()
	{
		return false;
	}

	public void SetInviteFriendsCount(int inviteFriendsCount) {
		_inviteFriendsCount = inviteFriendsCount;
	}

	public int GetInviteFriendsCount() {
		return _inviteFriendsCount;
	}
	
	public void SetSacheonsungUser(bool isSacheonsungUser) {
		_isSacheonsungUser = isSacheonsungUser;
	}

	public bool GetSacheonsungUser() {
		return _isSacheonsungUser;
	}

	public void SetFromAnipangUser(bool isFromAnipangUser) {
		_isFromAnipangUser = isFromAnipangUser;
	}

	public bool GetFromAnipangUser() {
		return _isFromAnipangUser;
	}

	public void SetToAnipangUser(bool isToAnipangUser) {
		_isToAnipangUser = isToAnipangUser;
	}

	public bool GetToAnipangUser() {
		return _isToAnipangUser;
	}

	public void SetAnipangRewardUser(bool isAnipangRewardUser) {
		_isAnipangRewardUser = isAnipangRewardUser;
	}

	public bool GetAnipangRewardUser() {
		return _isAnipangRewardUser;
	}

	public void SetIsPromotionOnReward(bool on) {
		_IsPromotionOnReward = on;
	}

	public bool GetIsPromotionOnReward() {
		return _IsPromotionOnReward;
	}

	public bool GetIs3rdShowPic() {
		return _is3rdShowPic;
	}

	public void SetIs3rdShowPic(bool toggle) {
		_is3rdShowPic = toggle;
	}

	public void SetTutorialStep(int index) {
		_nMainMenuTutorialStep = index;
	}

	public int GetTutorialStep() {
		return _nMainMenuTutorialStep;
	}
	
	
	public void SetPvPInfo(JSONNode data)
	{
		// Stays 0 unless the reply carries "percent".
		float percent = 0;
		// Each section is updated only when its key is present, so a partial reply keeps earlier
		// values.
		if(data["coin_buff_event"] != null) {
			// A value of 0 only turns the buff off, and the previous percentage is kept.
			if(data["coin_buff_event"].AsInt == 0) {
				_pvpInfo.IsCoinBuff = false;
			}
			else {
				_pvpInfo.CoinBuffPercent = data["coin_buff_event"].AsInt;
				_pvpInfo.IsCoinBuff = true;
			}
		}
		if(data["percent"] != null) {
			percent = data["percent"].AsFloat;
			_pvpInfo.Percent = percent;
		}
		if(data["ladder_rank"] != null) {
			int rank = data["ladder_rank"].AsInt;
			_pvpInfo.Ranking = rank;
		}

		// Overwrites the fields of the existing first-rank item in place instead of replacing the
		// object.
		if(data["1st"] != null) {
			_pvpInfo.firstRankItem._name = data["1st"]["extern_name"].AsString;
			_pvpInfo.firstRankItem._picUrl = data["1st"]["extern_pic"].AsString;
			_pvpInfo.firstRankItem._costumeType = data["1st"]["selected_costume"].AsInt;
			_pvpInfo.firstRankItem._starCount = data["1st"]["keys"].AsInt;
		}

		if(data["my_prev_season"] != null) {
			PvPRankItem prevMyrankItem = new PvPRankItem();
			prevMyrankItem._costumeType = data["my_prev_season"]["selected_costume"].AsInt;
			prevMyrankItem._starCount = data["my_prev_season"]["grade_star"].AsInt;
			prevMyrankItem._grade = data["my_prev_season"]["grade"].AsInt;
			prevMyrankItem._rank = data["my_prev_season"]["rank"].AsInt;
			_pvpInfo.PrevSeasonMYRankITem = prevMyrankItem;
		}
		
		// Empties the previous-season ranker list before refilling it, so an empty array clears
		// it.
		if(data["ranker_prev_season"] != null) {
			_pvpInfo.GetPrevSeasonRankerList().Clear();
			for(int i = 0; i < data["ranker_prev_season"].Count; i++) {
				PvPRankItem prevrankItem = new PvPRankItem();
				prevrankItem._name = data["ranker_prev_season"][i]["extern_name"].AsString;
				prevrankItem._picUrl = data["ranker_prev_season"][i]["extern_pic"].AsString;
				prevrankItem._costumeType = data["ranker_prev_season"][i]["selected_costume"].AsInt;
				prevrankItem._starCount = data["ranker_prev_season"][i]["grade_star"].AsInt;
				prevrankItem._grade = data["ranker_prev_season"][i]["grade"].AsInt;
				prevrankItem._rank = data["ranker_prev_season"][i]["rank"].AsInt;
				_pvpInfo.AddPrevSeasonRanker(prevrankItem);
			}
		}

		// Daily missions are merged by index, where a later entry wins. Missions absent from the
		// reply are never removed.
		if(data["daily_mission"] != null) {
			for(int i = 0;i < data["daily_mission"].Count;i++) {
				DailyMission mission = new DailyMission();
				mission.index = data["daily_mission"][i]["daily_mission_idx"].AsInt;
				mission.progress = data["daily_mission"][i]["progress"].AsInt;
				mission.state = (DailyRewardState)data["daily_mission"][i]["got_reward"].AsInt;
				if(!_dailyMissionList.ContainsKey(mission.index))
					_dailyMissionList.Add(mission.index, mission);
				else
					_dailyMissionList[mission.index] = mission;
			}
		}

		if(data["pvp_info"] != null)
		{
			
			_is3rdShowPic = data["pvp_info"]["show_pic"].AsInt == 0 ? false : true;
			_pvpInfo.InitData(data["pvp_info"]["grade"].AsInt, data["pvp_info"]["grade_star"].AsInt);
			_pvpInfo.ContinueWin = data["pvp_info"]["continue_win"].AsInt;
			_pvpInfo.MaxContinueWin = data["pvp_info"]["maximum_cwin"].AsInt;
			// Attendance and item counts are capped at 10, and play count at 100. For example,
			// play_count 150 is stored as 100. Values below the cap, including negative ones, pass
			// through unchanged.
			_pvpInfo.AttendCount = data["pvp_info"]["attend_count"].AsInt > 10 ? 10 : data["pvp_info"]["attend_count"].AsInt;
			_pvpInfo.PlayCount = data["pvp_info"]["play_count"].AsInt > 100 ? 100 : data["pvp_info"]["play_count"].AsInt;
			_pvpInfo.USEItemCount = data["pvp_info"]["use_item_count"].AsInt > 10 ? 10 : data["pvp_info"]["use_item_count"].AsInt;
			
			
			DateTime seasonStart = new DateTime();
			DateTime seasonEnd = new DateTime();
			
			bool daaaaamBegin = false;
			bool daaaaamEnd = false;
			if (data["pvp_info"]["season_begin"] != null)
			{
				if(data["pvp_info"]["season_begin"].AsString == "0"){	daaaaamBegin = true; }
				else{ seasonStart = DateTime.Parse(data["pvp_info"]["season_begin"].AsString); }
			}
			
			if (data["pvp_info"]["season_end"] != null)
			{
				if(data["pvp_info"]["season_end"].AsString == "0"){	daaaaamEnd = true;	}
				else{seasonEnd = DateTime.Parse(data["pvp_info"]["season_end"].AsString);}
			}
			
			
			print("Begin :" + daaaaamBegin + "  End :" + daaaaamEnd);
			
			// The season counts as ended only when both begin and end read "0". Otherwise both
			// times go to SetSeasonTime, and a side that is missing or "0" keeps the default
			// DateTime value.
			if(!(daaaaamBegin && daaaaamEnd)){
				_pvpInfo.IsSeasonEnd = false;
				_pvpInfo.SetSeasonTime(seasonStart, seasonEnd);
			}
			else{
				_pvpInfo.IsSeasonEnd = true;
			}
			
			if (data["pvp_info"]["alarm"] != null)
			{
				_pvpInfo.GetAlarmTextList().Clear();
				for(int i=0; i<data["pvp_info"]["alarm"].Count;i++)
				{
					_pvpInfo.AddAlarmText(data["pvp_info"]["alarm"][i]["message"].AsString);
				}
			}
			
			
			
			_pvpInfo.SeasonIndex = data["pvp_info"]["season_idx"].AsInt;
			
			// The current season index is written to DefineManager only while the stored value is
			// 0, so the first season seen stays recorded.
			int currentSeasonIndex = (int)DefineManager.Instance().GetDefine(DefineType.PVPCURRENTSEASONINDEX);
			if(currentSeasonIndex == 0){
				DefineManager.Instance().SetDefine(DefineType.PVPCURRENTSEASONINDEX,_pvpInfo.SeasonIndex);
			}
			
			if (data["pvp_info"]["win_count"] != null)
				_pvpInfo.WinCount = data["pvp_info"]["win_count"].AsInt;
			// Always overwrites the PvP win comment, whatever the "comment" key holds.
			SetPvPWinComment(data["pvp_info"]["comment"].AsString);

			if(data["pvp_info"]["max_damage"] != null) {
				_pvpInfo.MaxDamage = data["pvp_info"]["max_damage"].AsInt;
			}
		}
	}

	/// <summary>
	/// Reads the same PvP fields as the "pvp_info" section of SetPvPInfo, but from the top level of
	/// the reply. It adds three reward flags and does not read max_damage.
	/// </summary>
	public void SetPvPInformation(JSONNode data)
	{
		_is3rdShowPic = data["show_pic"].AsInt == 0 ? false : true;
		_pvpInfo.InitData(data["grade"].AsInt, data["grade_star"].AsInt);
		_pvpInfo.ContinueWin = data["continue_win"].AsInt;
		_pvpInfo.MaxContinueWin = data["maximum_cwin"].AsInt;
		_pvpInfo.AttendCount = data["attend_count"].AsInt > 10 ? 10 : data["attend_count"].AsInt;
		_pvpInfo.PlayCount = data["play_count"].AsInt > 100 ? 100 : data["play_count"].AsInt;
		_pvpInfo.USEItemCount = data["use_item_count"].AsInt > 10 ? 10 : data["use_item_count"].AsInt;


		DateTime seasonStart = new DateTime();
		DateTime seasonEnd = new DateTime();

		bool daaaaamBegin = false;
		bool daaaaamEnd = false;
		if (data["season_begin"] != null)
		{
			if(data["season_begin"].AsString == "0"){	daaaaamBegin = true; }
			else{ seasonStart = DateTime.Parse(data["season_begin"].AsString); }
		}

		if (data["season_end"] != null)
		{
			if(data["season_end"].AsString == "0"){	daaaaamEnd = true;	}
			else{	seasonEnd = DateTime.Parse(data["season_end"].AsString);}
		}


		print("Begin :" + daaaaamBegin + "  End :" + daaaaamEnd);

		if(!(daaaaamBegin && daaaaamEnd)){
			_pvpInfo.IsSeasonEnd = false;
			_pvpInfo.SetSeasonTime(seasonStart, seasonEnd);
		}
		else{
			_pvpInfo.IsSeasonEnd = true;
		}

		if (data["alarm"] != null)
		{
			_pvpInfo.GetAlarmTextList().Clear();
			for(int i=0; i<data["alarm"].Count;i++)
			{
				_pvpInfo.AddAlarmText(data["alarm"][i]["message"].AsString);
			}
		}

		// A 1 stores "EffectStart" in DefineManager and sets the flag. Any other value sets the
		// flag only if "EffectStart" was stored earlier, so once recorded the flag stays true
		// across later replies until that define changes. The play and item rewards below follow
		// the same rule.
		int _attendReward = data["attend_reward"].AsInt;
		if(_attendReward == 1) { 
			DefineManager.Instance().SetDefine(DefineType.PVPATTENDREWARD, "EffectStart");
			_pvpInfo.AttendReward = true;
		} else {
			string str_GetPlayRewoard = (string)DefineManager.Instance().GetDefine(DefineType.PVPATTENDREWARD);
			Debug.Log("AttendReward : " + str_GetPlayRewoard);
			if(str_GetPlayRewoard == "EffectStart") {
				_pvpInfo.AttendReward = true;
			} else {
				_pvpInfo.AttendReward = false;
			}
		}
		int _playReward = data["play_reward"].AsInt;
		if(_playReward == 1) { 
			DefineManager.Instance().SetDefine(DefineType.PVPPLAYREWARD, "EffectStart");
			_pvpInfo.PlayReward = true;
		} else {
			string str_GetPlayRewoard = (string)DefineManager.Instance().GetDefine(DefineType.PVPPLAYREWARD);
			Debug.Log("PlayReward : " + str_GetPlayRewoard);
			if(str_GetPlayRewoard == "EffectStart") {
				_pvpInfo.PlayReward = true;
			} else {
				_pvpInfo.PlayReward = false;
			}
		}
		int _itemReward = data["item_reward"].AsInt;
		if(_itemReward == 1) { 
			DefineManager.Instance().SetDefine(DefineType.PVPUSEITEMREWARD, "EffectStart");
			_pvpInfo.ItemReward = true;
		} else {
			string str_GetPlayRewoard = (string)DefineManager.Instance().GetDefine(DefineType.PVPUSEITEMREWARD);
			Debug.Log("ItemReward : " + str_GetPlayRewoard);
			if(str_GetPlayRewoard == "EffectStart") {
				_pvpInfo.ItemReward = true;
			} else {
				_pvpInfo.ItemReward = false;
			}
		}

		_pvpInfo.SeasonIndex = data["season_idx"].AsInt;

		int currentSeasonIndex = (int)DefineManager.Instance().GetDefine(DefineType.PVPCURRENTSEASONINDEX);
		if(currentSeasonIndex == 0){
			DefineManager.Instance().SetDefine(DefineType.PVPCURRENTSEASONINDEX,_pvpInfo.SeasonIndex);
		}

		if (data["win_count"] != null)
			_pvpInfo.WinCount = data["win_count"].AsInt;
		SetPvPWinComment(data["comment"].AsString);
	}

	/// <summary>
	/// Merges missions by index, where a later entry overwrites an earlier one, and never removes
	/// missions missing from the reply.
	/// </summary>
	public void SetDailyMission(JSONNode data)
	{
		for(int i = 0;i < data.Count;i++) {
			DailyMission mission = new DailyMission();
			mission.index = data[i]["daily_mission_idx"].AsInt;
			mission.progress = data[i]["progress"].AsInt;
			mission.state = (DailyRewardState)data[i]["got_reward"].AsInt;
			if(!_dailyMissionList.ContainsKey(mission.index))
				_dailyMissionList.Add(mission.index, mission);
			else
				_dailyMissionList[mission.index] = mission;
		}
	}

	/// <summary>
	/// Replaces the PvP object itself, so the JSON loaders afterwards write into the object passed
	/// in here.
	/// </summary>
	public void SetPvPInfo(PvPInfo info)
	{
		_pvpInfo = info;
	}

	public PvPInfo GetPvpInfo()
	{
		return _pvpInfo;
	}

	public void SetIsMonthFirstPuchase(bool istoggle)
	{
		_isMonthFirstPuchase = istoggle;
	}

	public bool GetisMonsthFirstPuchase()
	{
		return _isMonthFirstPuchase;
	}

	public Dictionary<int, DailyMission> GetDailyMissionList()
	{
		return _dailyMissionList;
	}
	/// <summary>
	/// A null node leaves the gacha state unchanged. "0" means a free pull is available. Any other
	/// text is parsed as a time, and the next free time is set four hours after it.
	/// </summary>
	public void SetFreeGacha(JSONNode data)
	{
		if(data != null)
		{
			string text = data.AsString;
			if(text == "0")
			{
				_freeGacha.SetIsFreeGacha(true);
			}
			else
			{
				_freeGacha.SetIsFreeGacha(false);
				DateTime NextFreeTime = DateTime.Parse(text);
				NextFreeTime = NextFreeTime.AddHours(4d);
				_freeGacha.SetRefreshFreeTime(NextFreeTime);
			}
		}
	}

	public FreeGacha GetFreeGacha()
	{
		return _freeGacha;
	}	

	public void SetIsReview(bool isReview) {
		_isReview = isReview;
	}

	public bool GetIsReview() {
		return _isReview;
	}

	/// <summary>
	/// Among the state kept across this reset are the purchase records, package table, screen
	/// values, free gacha and ads roulette cooldown, stage fail count, tutorial step and PvP win
	/// comment.
	/// </summary>
	public void ClearData() {
		_isMonthFirstPuchase = false;
		// Resets every area for a fresh login. The SDK-init flag is set to true rather than false,
		// and the bundled costume tables are emptied and reloaded from resources, because Awake
		// does not run again. _maxStage becomes 0, so it ends up as the highest stage index the next stage
		// load reads.
		_nortatorSDKInit = true;
		_isAuthorized = false;
		_isGuest = false;
		_stageInfo.Clear();
		_maxStage = 0;
		_userIndex = string.Empty;
		_comment = string.Empty;
		// A new Wallet object is created, so references taken earlier from GetWallet no longer
		// track the current wallet.
		_wallet = new Wallet();
		_item.Clear();
		_stageClearInfo.Clear();
		_isGetMail = false;
		_mailCount = 0;
		_mailList.Clear();
		_nortatorMemberNo = 0;
		_nortatorNickName = string.Empty;
		_nortatorProfileUrl = string.Empty;
		_NickName = string.Empty;
		_ProfileImageUrl = string.Empty;
		_UserID = string.Empty;
		_MessageBlocked = false;
		_userImage = new UITexture();
		AllFriendsList.Clear();
		GameFriendsList.Clear();
		ExceptFriendsList.Clear();
		_inviteFriendsCount = 0;
		_stageRank.Clear();
		_selectedCostume = 0;
		_costumeInfoList.Clear();
		_costumeDictionary.Clear();
		TextAsset costumeText = (TextAsset)Resources.Load("StageData/CostumeInfo");
		SetCostumeInfo(JSONNode.Parse(costumeText.text));
		_playResult = null;
		_rouletteRewardType.Clear();
		_rouletteRewardAmount.Clear();
		_versusInfo = null;
		_alreadyAttend = true;
		_attendCount = 1;
		// Rebuilds the thirteen unblocked slots the same way Init does, so the block getters stay
		// valid after the reset.
		_contentsBlockList.Clear();
		for(int i = 0; i < 13; i++) {
			_contentsBlockList.Add(false);
		}
		_gateWayInfomation.Clear();
		_gatewayRequest.Clear();
		_resultCoin = 0;
		_isDeviceWide = false;
		_isReceiveHeart = true;
		_isSacheonsungUser = false;
		_pvpInfo = new PvPInfo();
		_isReview = false;
		_stageBuff.Clear();
		_stageEvent.Clear();
		_dailyMissionList.Clear();
	}
}
