/*
 * Runs the popup that unlocks one gate (episode): Instance attaches the controller to a prefab
 * child, Awake wires up the UI, and Start slides it in and fills it from the gate's saved
 * information. InitGateUI works out how many of three keys are earned from the whole days since
 * the gate's registration date plus friend helps, then sets the gem price, the star total for the
 * gate's stage range and the key images. While the gate is closed, Update calls UpdateTimer once a
 * second to run a countdown, and that can mark keys and re-run InitGateUI. The gem and star
 * buttons confirm, then send a server request through SendOpenEpisode; a success code runs
 * OpenEpisode and the open animation. Closing tweens the popup away and destroys it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Common;

public class NextEpisodeController : SceneBehaviour
{
	
	const string _prefabPath = "Prefabs/0_UI/Main/NextEpisode_UI";
	/// <summary>
	/// Set by InitGateIndex after Awake has run, so only Start and later code may use it; it
	/// indexes the gate information list, _collectStarCountList and the "gateway" PlayerPrefs key.
	/// </summary>
	int _gateIndex = 0;
	GatewayInfomation _gateInfo;
	UILabel _titleLabel;
	UISprite _keySprite_1;
	UISprite _keySprite_2;
	UISprite _keySprite_3;
	List<UISprite> _keySpriteList = new List<UISprite>();
	UILabel _keyTimerLabel1;
	UILabel _keyTimerLabel2;
	UILabel _keyTimerLabel3;
	List<UILabel> _keyTimerLabelList = new List<UILabel>();
	UILabel _gateIndexLabel;
	UIButton _helpButton;
	UILabel _helpCountLabel;
	UIButton _justOpenBUtton;
	UILabel _openPriceLabel;
	/// <summary>
	/// Stars needed to open each gate, filled in Awake: 85 for gate 0, 42 for gate 1 and 30 for
	/// every later gate.
	/// </summary>
	List<int> _collectStarCountList = new List<int>();
	UIButton _collectStarButton;
	UILabel _starLabel;
	/// <summary>
	/// Inclusive stage range whose stars count toward this gate; set in InitGateUI.
	/// </summary>
	int _startStage = 0;
	int _endStage = 0;
	/// <summary>
	/// Keys earned so far, capped at 3 in InitGateUI so it always indexes within _price.
	/// </summary>
	int _openCount = 0;
	/// <summary>
	/// Open type sent to the server: 2 for gems, 3 for stars; kept so the response handler and the
	/// retry reuse it.
	/// </summary>
	int _openIndex = 0;
	/// <summary>
	/// Turns the Update countdown on or off.
	/// </summary>
	bool _isTtimer = false;
	List<int> _helpFriendsList = new List<int>();
	/// <summary>
	/// Gem cost indexed by keys earned, e.g. no keys costs 10 and all three keys cost 0.
	/// </summary>
	int[] _price = new int[]{10, 7, 4, 0};
	/// <summary>
	/// Number of help-list slots holding a friend, meaning a value above 3.
	/// </summary>
	int _helpCount = 0;
	
	UIButton _closeButton;
	
	UISprite _backgroundSprite;
	
	
	/// <summary>
	/// Holds the most recent popup; each Instance call replaces it, and GetInstance returns it.
	/// </summary>
	static NextEpisodeController _instance = null;
	/// <summary>
	/// Returns null for a null parent. Unity runs Awake inside AddComponent, so the gate index is
	/// set only after Awake but before Start.
	/// </summary>
	public static NextEpisodeController Instance(Transform t, int index){
		if (t == null) {
			return null;
		}
		//생성
		_instance = AddStaticChild(t, _prefabPath ).AddComponent<NextEpisodeController>();
		_instance.InitGateIndex(index);
		return _instance;
	}
	
	public static NextEpisodeController GetInstance(){
		return _instance;
	}
	
	void Awake(){	
		
		// Starts off-screen above the view; Start tweens it to the origin and ProcessCloseButton
		// tweens it back here.
		gameObject.transform.localPosition = new Vector3(0, 1000, 0);
		
		_titleLabel = transform.FindChild("Label_Title").GetComponent<UILabel>();
		
		_keySprite_1 = transform.FindChild("EarnKey/Key1/Sprite").GetComponent<UISprite>();
		_keySprite_2 = transform.FindChild("EarnKey/Key2/Sprite").GetComponent<UISprite>();
		_keySprite_3 = transform.FindChild("EarnKey/Key3/Sprite").GetComponent<UISprite>();
		// The lists are kept in Key1..Key3 order so index i lines up with help-list slot i.
		_keySpriteList = new List<UISprite>();
		_keySpriteList.Add(_keySprite_1);
		_keySpriteList.Add(_keySprite_2);
		_keySpriteList.Add(_keySprite_3);
		
		_keyTimerLabel1 = transform.FindChild("EarnKey/Key1/Label").GetComponent<UILabel>();
		_keyTimerLabel2 = transform.FindChild("EarnKey/Key2/Label").GetComponent<UILabel>();
		_keyTimerLabel3 = transform.FindChild("EarnKey/Key3/Label").GetComponent<UILabel>();
		_keyTimerLabelList = new List<UILabel>();
		_keyTimerLabelList.Add(_keyTimerLabel1);
		_keyTimerLabelList.Add(_keyTimerLabel2);
		_keyTimerLabelList.Add(_keyTimerLabel3);
		
		_gateIndexLabel = transform.FindChild("Script/Label").GetComponent<UILabel>();
		
		_helpButton = transform.FindChild("Button_Open_Friends").GetComponent<UIButton>();
		_helpCountLabel = transform.FindChild("Button_Open_Friends/Label_Info").GetComponent<UILabel>();
		
		_justOpenBUtton = transform.FindChild("Button_Open_Gem").GetComponent<UIButton>();
		_openPriceLabel = transform.FindChild("Button_Open_Gem/Label_Info").GetComponent<UILabel>();
		
		_collectStarButton = transform.FindChild("Button_Open_Star").GetComponent<UIButton>();
		_starLabel = transform.FindChild("Button_Open_Star/Label_Info").GetComponent<UILabel>();
		
		_closeButton = transform.FindChild("Button_Close").GetComponent<UIButton>();
		
		_backgroundSprite= transform.FindChild("Sprite_Black").GetComponent<UISprite>();
		
		_collectStarCountList = new List<int>();
		// Adds one required-star entry per gate the user has information for.
		for (int i = 0; i < UserInformationManager.GetSharedInstance().GetGateInfomation().Count; i++) {
			if (i == 0) {
				_collectStarCountList.Add(85);
			}else if(i == 1){
				_collectStarCountList.Add(42);
			}else {
				_collectStarCountList.Add(30);
			}
		}
		
		// Button clicks are routed to the handlers below.
		UIEventListener.Get(_helpButton.gameObject).onClick += ProcessHelpButton;
		UIEventListener.Get(_justOpenBUtton.gameObject).onClick += ProcessJustOpenButton;
		UIEventListener.Get(_collectStarButton.gameObject).onClick += ProcessCollectStarButton;
		UIEventListener.Get(_closeButton.gameObject).onClick += ProcessCloseButton;
	}
	
	void InitGateIndex(int gateIndex){
		_gateIndex = gateIndex;
	}
	
	// Use this for initialization
	void Start () {
		Debug.Log("NextEpisodeController Start " + _gateIndex);
		//팝업 이펙트
		TweenManager.GetSharedInstance().PositionEase(gameObject, TweenManager.EaseType.EaseOutBack, Vector3.zero, 0.3f, true);
		// Fades the dark background in over the same 0.3 s as the slide-in.
		TweenAlpha.Begin(_backgroundSprite.gameObject, 0.3f, 1.0f);
		
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Popup);
		
		//정보 갱신
		_gateInfo = UserInformationManager.GetSharedInstance().GetGateInfomation()[_gateIndex];
		
		//타이틀 갱신
		_titleLabel.text = _titleLabel.text.Replace("A", (_gateIndex + 1).ToString());
		// Swaps the "A" placeholder for the 1-based gate number, e.g. gate index 0 shows 1.
		_gateIndexLabel.text = _gateIndexLabel.text.Replace("A", (_gateIndex + 1).ToString());
		
		//UI 갱신
		InitGateUI();
		
		// Guests and review mode cannot ask friends for help, so that button is hidden.
		if (UserInformationManager.GetSharedInstance().GetIsGuestMode() || UserInformationManager.GetSharedInstance().GetIsReviewMode()) {
			_helpButton.gameObject.SetActive(false);
		}
		
	}
	
	/// <summary>
	/// Rebuilds all UI state from _gateInfo; UpdateTimer and OpenEpisode call it again after
	/// changing the gate data.
	/// </summary>
	void InitGateUI(){
		for (int i = 0; i < 3; i++) {
			// Resets every countdown to a full day before the closed or open branch below adjusts
			// them.
			_keyTimerLabelList[i].text = "24:00:00";
		}
		
		//콘텐츠 오픈 갯수 갱신
		_openCount = 0;
		_helpCount = 0;
		for (int i = 0; i < 3; i++) {
			// Slot values above 3 store a friend, values 1 to 3 a key earned by time or purchase,
			// and 0 an empty slot.
			if (_gateInfo.GetHelpList()[i] > 3) {
				//친구 도움일경우
				_helpCount ++;
			}
		}
		// Each whole day since registration earns a key, e.g. 1 day 5 hours elapsed with one
		// friend help gives 1 + 1 = 2 keys.
		TimeSpan t = System.DateTime.Now - _gateInfo.GetRegDate();
		_openCount = t.Days + _helpCount;
		// With three or more keys the gate opens by itself; empty slots are marked 1, and the
		// count is capped so it can index _price.
		if (_openCount >= 3) {
			//콘텐츠 자동 해금
			_gateInfo.SetIsGateWayOpen(true);
			_openCount = 3;
			for (int i = 0; i < 3; i++) {
				if (_gateInfo.GetHelpList()[i] == 0) {
					_gateInfo.GetHelpList()[i] = 1; 
				}
			}
		}
		
		_helpCountLabel.text = _helpCount + "/3";
		
		// Shows the remaining gem price, e.g. 2 keys shows 4.
		_openPriceLabel.text = _price[_openCount].ToString();
		
		//시작과 끝 스테이지 세팅
		if (_gateIndex == 0) {
			// Gate 0 covers stages 1 to 40 and gate 1 covers 41 to 60.
			_startStage = 1;
			_endStage = 40;
		}else if(_gateIndex == 1){
			_startStage = 41;
			_endStage = 60;
		}else if(_gateIndex >= 2){
			// Later gates cover 15 stages each, e.g. gate 2 covers 61 to 75 and gate 3 covers 76
			// to 90.
			_startStage = 61 + (_gateIndex - 2) * 15;
			_endStage = 60 + (_gateIndex - 1) * 15;
		}
		
		
		//스타 수집 갯수 갱신
		int starCount = 0;
		// Caps the end stage at the number of stage-clear entries, e.g. with 50 entries gate 1
		// sums stages 41 to 50.
		_endStage = Mathf.Min(_endStage, UserInformationManager.GetSharedInstance().GetStageClearInfos().Count);
		for (int i = _startStage; i <= _endStage; i++) {
			if (UserInformationManager.GetSharedInstance().GetStageClearInfos().ContainsKey(i)) {
				// Each cleared stage adds its clear rate to the star total.
				starCount += UserInformationManager.GetSharedInstance().GetStageClearInfos()[i].GetClearRate();
			}
		}
		// Shown as collected/required for this gate.
		_starLabel.text = starCount + "/" + _collectStarCountList[_gateIndex];
		
		
		if (_gateInfo.GetIsGateWayOpen() == false) {
			//문이 현재 닫혀 있을 때
			
			UpdateTimer();
			// UpdateTimer runs immediately above, so the countdown is correct before the first
			// Update tick.
			_isTtimer = true;
			
			// Hides the timer of every key already earned, e.g. with 1 key only Key1's label is
			// hidden.
			for (int i = 0; i < 3; i++) {
				if (i < _openCount) {
					_keyTimerLabelList[i].text = "00:00:00";
					_keyTimerLabelList[i].gameObject.SetActive(false);
				}
			}
		}else {
			
			//문이 열려 있을 때
			_isTtimer = false;
			
			// Swaps the closed-gate effect for the open-gate effect.
			transform.FindChild("fx_Gate_Explosion/fx_Gate_Colse").gameObject.SetActive(false);
			transform.FindChild("fx_Gate_Explosion/fx_Gate_Open").gameObject.SetActive(true);
			// The "gateway" flag records that the unlock was already shown: once set, the
			// animation is jumped to its end; otherwise it plays from the start with the unlock
			// sound and the flag is stored.
			if(PlayerPrefs.GetInt("gateway" + _gateIndex) == 1)
			{
				transform.FindChild("fx_Gate_Explosion/fx_Gate_Open").GetComponent<Animation>().Play("fx_gate_explosion");
				transform.FindChild("fx_Gate_Explosion/fx_Gate_Open").GetComponent<Animation>().GetComponent<Animation>()["fx_gate_explosion"].time 
					= transform.FindChild("fx_Gate_Explosion/fx_Gate_Open").GetComponent<Animation>().GetComponent<Animation>()["fx_gate_explosion"].length;
			}
			else
			{
				AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_unlockdoor", 1.0f);
				transform.FindChild("fx_Gate_Explosion/fx_Gate_Open").GetComponent<Animation>().Play("fx_gate_explosion");
				transform.FindChild("fx_Gate_Explosion/fx_Gate_Open").GetComponent<Animation>().GetComponent<Animation>()["fx_gate_explosion"].time = 0.0f;
				PlayerPrefs.SetInt("gateway" + _gateIndex, 1);
			}
			
			for (int i = 0; i < 3; i++) {
				_keyTimerLabelList[i].text = "00:00:00";
				_keyTimerLabelList[i].gameObject.SetActive(false);
			}
			
			// Once the gate is open, none of the three open methods can be used.
			_helpButton.isEnabled = false;
			_collectStarButton.isEnabled = false;
			_justOpenBUtton.isEnabled = false;
			
			_helpCountLabel.text = "3/3";
			_openPriceLabel.text = "0";
		}
		
		
		//열쇠 이미지 갱신
		for (int i = 0; i < _gateInfo.GetHelpList().Count; i++) {
			// Path of the texture that shows a friend's profile picture in place of key i's
			// sprite.
			String key = "EarnKey/Key" + (i+1) + "/Texture_Mask";
			
			// Earned or bought keys show a generic photo sprite.
			if (_gateInfo.GetHelpList()[i] > 0 && _gateInfo.GetHelpList()[i] < 4) {
				_keySpriteList[i].spriteName = "img_cs_photo";
				_keySpriteList[i].MakePixelPerfect();
			}else if(_gateInfo.GetHelpList()[i] > 3){
				// A friend is stored as user index plus 3, e.g. slot value 7 looks up user_idx
				// "4".
				int userIndex = _gateInfo.GetHelpList()[i] - 3;
				Friend friend = UserInformationManager.GetSharedInstance().GetGameFriendsList().Find(f => f.user_idx == userIndex.ToString());
				// Only a found friend with a non-empty image URL replaces the sprite with the
				// downloaded picture; otherwise the sprite stays as it is.
				if (friend != null && friend.friendProfileImageUrl.Length > 0) {
					_keySpriteList[i].gameObject.SetActive(false);
					transform.FindChild(key).GetComponent<UITexture>().enabled = true;
					WebPicController.GetSharedInstance().GetWebPic(friend.friendProfileImageUrl, transform.FindChild(key).GetComponent<UITexture>());
				}
			}
		}
	}
	
	/// <summary>
	/// The help button only plays a sound and closes the popup.
	/// </summary>
	void ProcessHelpButton(GameObject sender) {
		Debug.Log(sender.name);
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
		
		// Passes null because ProcessCloseButton does not read its sender.
		ProcessCloseButton(null);
	}
	
	void ProcessJustOpenButton(GameObject sender)
	{
		Debug.Log(sender.name);
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
		//그냥 여는거
		if (UserInformationManager.GetSharedInstance().GetWallet().GetGem() >= _price[_openCount]) {
			
			string str = StageTextScirptController.Instance.GetTextIndex(197).Replace("a", _price[_openCount].ToString());
			PopUpController.Instance(transform.parent, StageTextScirptController.Instance.GetTextIndex(48), str, true, ProcessUseGem);
		}else{
			
			// Without enough gems, the user sees either a plain notice (shop off for guests) or a
			// popup offering the crystal shop.
			if (UserInformationManager.GetSharedInstance().GetIsGuestShopOff()) {
				PopUpController.Instance(transform.parent,TextManager.Instance.GetText("PVPNOTICE_TITLE"), StageTextScirptController.Instance.GetTextIndex(144), false, null);
			}else {
				PopUpController.Instance(transform.parent,TextManager.Instance.GetText("PVPNOTICE_TITLE"), StageTextScirptController.Instance.GetTextIndex(26), true, OpenShopCrystal);
			}
		}
		
	}
	
	/// <summary>
	/// Popup answer callback: false means the user declined, so nothing is sent.
	/// </summary>
	void ProcessUseGem(bool isBuy){
		if (!isBuy) {
			return;
		}
		SendOpenEpisode(2);
	}
	
	void OpenShopCrystal(bool isBuy) {
		if (!isBuy) {
			return;
		}
	}
	
	void ProcessCollectStarButton(GameObject sender)
	{
		Debug.Log(sender.name);
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
		int starCount = 0;
		// Recomputes the star total over the same range as InitGateUI to check it against the
		// gate's requirement.
		_endStage = Mathf.Min(_endStage, UserInformationManager.GetSharedInstance().GetStageClearInfos().Count);
		for (int i = _startStage; i <= _endStage; i++) {
			if (UserInformationManager.GetSharedInstance().GetStageClearInfos().ContainsKey(i)) {
				starCount += UserInformationManager.GetSharedInstance().GetStageClearInfos()[i].GetClearRate();
			}
		}
		//스타가 필요 별보다 크거나 같을때는 즉시오픈가능
		if (_collectStarCountList[_gateIndex] <= starCount) {
			
			// Enough stars: the confirmation popup leads to ProcessOpenStar.
			PopUpController.Instance(transform.parent, StageTextScirptController.Instance.GetTextIndex(48), StageTextScirptController.Instance.GetTextIndex(49), true, ProcessOpenStar);
		}else{
			
			// Not enough stars: a notice names the stage range, with A and B replaced by the start
			// and end stages.
			PopUpController.Instance(transform.parent, StageTextScirptController.Instance.GetTextIndex(143), StageTextScirptController.Instance.GetTextIndex(50).Replace("A", _startStage.ToString()).Replace("B", _endStage.ToString()), false, null);
		}
	}
	
	/// <summary>
	/// Sends open type 3 (stars) only if the user confirmed.
	/// </summary>
	void ProcessOpenStar(bool isBuy){
		if (!isBuy) {
			return;
		}
		SendOpenEpisode(3);
	}
	
	/// <summary>
	/// Close is disabled while the request is pending; every path that does not open the gate turns
	/// it back on.
	/// </summary>
	void SendOpenEpisode(int openIndex){
		_openIndex = openIndex;
		_closeButton.isEnabled = false;
		
		WebServerManagerInstance webServerManagerInstance = WebServerManagerInstance.Instance();
		// Built lazily by AsyncProcess: it starts the progress indicator and sends the stored open
		// type.
		WebServerManagerInstance.RequstDelegate requst = () =>
		{
			//서버 통신 Progress 시작
			ProtocolProgressManager.GetSharedInstance(gameObject.transform.parent).Begin();
			WebProtocol.ToServer.SendOpenEpisode sendProtocol = new WebProtocol.ToServer.SendOpenEpisode();
			sendProtocol.type = _openIndex;
			
			return sendProtocol;
		};
		
		// The response ends the progress indicator and branches on the result code.
		WebServerManagerInstance.ResponseDelegate response = (WebProtocol.Response res) =>
		{
			//서버 통신 Progress 끝
			ProtocolProgressManager.GetSharedInstance(gameObject.transform.parent).End();
			//Response 받아온 프로토콜
			WebProtocol.ToClient.SendOpenEpisode receiveProtocol = res as WebProtocol.ToClient.SendOpenEpisode;
			
			//받아온 결과 값이 0일때
			if (receiveProtocol.code == 0)
			{
				//관문 오픈
				OpenEpisode(_openIndex);
			}else if (receiveProtocol.code == 9) {
				// Code 9 means not enough paid currency; the follow-up matches the shop-off check
				// in ProcessJustOpenButton.
				_closeButton.isEnabled = true;
				//유료 재화 부족 팝업
				if (UserInformationManager.GetSharedInstance().GetIsGuestShopOff()) {
					PopUpController.Instance(transform.parent, StageTextScirptController.Instance.GetTextIndex(38), StageTextScirptController.Instance.GetTextIndex(144), false, null);
				}else {
					PopUpController.Instance(transform.parent, StageTextScirptController.Instance.GetTextIndex(38), StageTextScirptController.Instance.GetTextIndex(26), true, OpenShopCrystal);
				}
			}else if(receiveProtocol.code == 25){
				// Code 25 means not enough stars.
				_closeButton.isEnabled = true;
				
				//스타 갯수 부족하다고 팝업
				PopUpController.Instance(transform.parent, StageTextScirptController.Instance.GetTextIndex(38), StageTextScirptController.Instance.GetTextIndex(50), false, null);
			}else
			{
				// Other codes go to the shared error manager with RetrySendOpenEpisode as the
				// retry; if it does not handle the code, an unknown-error popup is shown.
				_closeButton.isEnabled = true;
				//웹 프로토콜 에러 코드 체크
				if (WebProtocolErrorManager.ManagingWebWebProtocolError(transform.parent, receiveProtocol.code, RetrySendOpenEpisode)) {
					
				} else {
					//알 수 없는 에러
					PopUpController.InstanceUnknownError(transform.parent);
				}
				
			}
		};
		//WebServerManagerInstance 퍼블릭 함수로 Async 보내기
		if (!webServerManagerInstance.AsyncProcess(requst, response))
		{
			// A false return means the request was not sent (no network), so the progress is ended
			// and a retry popup is shown.
			_closeButton.isEnabled = true;
			//네트워크가 끊어진 경우 false 리턴
			ProtocolProgressManager.GetSharedInstance(transform.parent).End();
			
			//재시도 팝업 띄운다.
			PopUpController.Instance(transform.parent, TextManager.Instance.GetText("ERR_POP_TITLE_NETWORK_ERROR"), StageTextScirptController.Instance.GetTextIndex(66), false, RetrySendOpenEpisode);
		}
	}
	
	void RetrySendOpenEpisode(bool isBool)
	{
		// Ignores the popup answer and resends with the stored open type.
		SendOpenEpisode(_openIndex);
	}
	
	public void HeartRechargePopup(){
		_closeButton.isEnabled = true;
		PopUpController.Instance(transform.parent, StageTextScirptController.Instance.GetTextIndex(137), StageTextScirptController.Instance.GetTextIndex(138), false, null);
	}
	
	public void NextPopup(bool isBool){
		_closeButton.isEnabled = true;
		// Tops hearts up to 5 when below, e.g. 2 hearts adds 3.
		if (UserInformationManager.GetSharedInstance().GetWallet().GetHeart() < 5) {
			PopUpController.Instance(transform.parent, StageTextScirptController.Instance.GetTextIndex(137), StageTextScirptController.Instance.GetTextIndex(138), false, null);
			UserInformationManager.GetSharedInstance().GetWallet().AddGoods(Common.WalletItemType.Heart, 5 - UserInformationManager.GetSharedInstance().GetWallet().GetHeart());
		}
	}
	
	
	/// <summary>
	/// The gate is marked open before InitGateUI so that call takes the open branch; gems are
	/// deducted with the old _openCount, before InitGateUI recomputes it.
	/// </summary>
	void OpenEpisode(int openIndex){
		_gateInfo.SetIsGateWayOpen(true);
		_isTtimer = false;
		for (int i = 0; i < 3; i++) {
			if (_gateInfo.GetHelpList()[i] == 0) {
				// Empty slots take the open type, so they later show as bought keys.
				_gateInfo.GetHelpList()[i] = _openIndex;
			}
		}
		
		if (openIndex == 2) {
			//젬 차감
			UserInformationManager.GetSharedInstance().GetWallet().AddGoods(Common.WalletItemType.Gem, -_price[_openCount]);
		}
		InitGateUI();
		StartCoroutine(OpenEpisodeAnimation());
	}
	
	
	
	IEnumerator OpenEpisodeAnimation(){
		// Sets the flag so a later visit shows the open animation already finished.
		PlayerPrefs.SetInt("gateway" + _gateIndex, 1);
		transform.FindChild("fx_Gate_Explosion/fx_Gate_Colse").gameObject.SetActive(false);
		transform.FindChild("fx_Gate_Explosion/fx_Gate_Open").gameObject.SetActive(true);
		transform.FindChild("fx_Gate_Explosion/fx_Gate_Open").GetComponent<Animation>().Play("fx_gate_explosion");
		
		// The unlock sound plays 0.3 s into the animation, and the follow-up popup waits another
		// second.
		yield return new WaitForSeconds(0.3f);
		AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_unlockdoor", 1.0f);
		
		yield return new WaitForSeconds(1);
		//팝업 띄우고 창 닫기
		if (_openIndex == 2) {
			//젬 소모
			
			PopUpController.Instance(transform.parent, TextManager.Instance.GetText("PVPNOTICE_TITLE"), StageTextScirptController.Instance.GetTextIndex(140), false, NextPopup);
		}else if(_openIndex == 3){
			//스타 소모
			
			PopUpController.Instance(transform.parent, TextManager.Instance.GetText("PVPNOTICE_TITLE"), StageTextScirptController.Instance.GetTextIndex(139), false, NextPopup);
		}else{
			_closeButton.isEnabled = true;
		}
	}
	
	void Update () {
		// Adds frame time and refreshes the countdown once a second; UpdateTimer resets the
		// accumulator.
		if (_isTtimer == true) {
			timer += Time.deltaTime;
			if(timer >= 1.0f){
				UpdateTimer();
			}
		}
	}
	
	float timer = 0;
	/// <summary>
	/// The running countdown belongs to the key whose index equals the earned count, and shows time
	/// left until the next whole day. For example, 5 h 10 m 20 s elapsed with no keys shows
	/// 18:49:39.
	/// </summary>
	void UpdateTimer(){
		timer = 0;
		TimeSpan t = System.DateTime.Now - _gateInfo.GetRegDate();
		int openCount = t.Days + _helpCount;
		
		if (openCount == 0) {
			// The "0#" format pads each part to two digits.
			_keyTimerLabelList[0].text = string.Format("{0:0#}", 23 - t.Hours) + ":" + string.Format("{0:0#}", 59 - t.Minutes) + ":" + string.Format("{0:0#}", 59 - t.Seconds);
		}else if (openCount == 1) {
			
			// At an exact day boundary, the previous slot, if empty, is marked earned and the UI
			// is rebuilt.
			if (t.Hours == 0 && t.Minutes == 0 && t.Seconds == 0 && _gateInfo.GetHelpList()[0] == 0) {
				_gateInfo.SetHelpList(0, 1);
				InitGateUI();
				_keyTimerLabelList[0].text = "00:00:00";
			}
			
			_keyTimerLabelList[1].text = string.Format("{0:0#}", 23 - t.Hours) + ":" + string.Format("{0:0#}", 59 - t.Minutes) + ":" + string.Format("{0:0#}", 59 - t.Seconds);
		}else if (openCount == 2) {
			
			if (t.Hours == 0 && t.Minutes == 0 && t.Seconds == 0 && _gateInfo.GetHelpList()[1] == 0) {
				_gateInfo.SetHelpList(1, 1);
				InitGateUI();
				_keyTimerLabelList[1].text = "00:00:00";
			}
			
			_keyTimerLabelList[2].text = string.Format("{0:0#}", 23 - t.Hours) + ":" + string.Format("{0:0#}", 59 - t.Minutes) + ":" + string.Format("{0:0#}", 59 - t.Seconds);
		}else if(openCount >= 3){
			if (t.Hours == 0 && t.Minutes == 0 && t.Seconds == 0) {
				_gateInfo.SetHelpList(2, 1);
				InitGateUI();
				_keyTimerLabelList[2].text = "00:00:00";
			}
			// At three keys the countdown stops; InitGateUI then opens the gate if it is not open
			// yet.
			_isTtimer = false;
			if (_gateInfo.GetIsGateWayOpen() == false) {
				InitGateUI();
			}
		}
	}
  	

	void ProcessCloseButton(GameObject sender){
		Debug.Log("ProcessCloseButton");
		// Disabled first so repeated clicks cannot start a second close.
		_closeButton.isEnabled = false;
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
		//위치 원래대로 돌려놓는다.
		TweenManager.GetSharedInstance().PositionEase(gameObject, TweenManager.EaseType.EaseInBack, new Vector3(0, 1000, 0), 0.3f, true, EndCloseTween);
		TweenAlpha.Begin(_backgroundSprite.gameObject, 0.3f, 0);
		
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Popup);
	}
	
	void EndCloseTween(System.Object sender){
		Destroy(gameObject);
	}
}
