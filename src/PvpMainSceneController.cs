/*
 * Builds and runs the PvP lobby screen. Awake loads the lobby prefab under the UI root and spawns
 * one hidden character model per displayed costume, then MainUIInit wires the buttons, fills the
 * grade and character panels and picks which season popup, rank list or tutorial to open. The
 * models sit in a name-keyed dictionary, and SetCharacterSprite, SelectCostume and
 * PreviewCharacter toggle it so only one model is visible. Server calls pass a request builder and
 * a response handler to WebServerManagerInstance.AsyncProcess, and a false return opens a network
 * error popup. One-shot flags live in DefineManager and PlayerPrefs, and GetStarCount and
 * GetNextStarString split grades into the same bands that SetGrade uses.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using SimpleJSON;
using System.Text;
using Common;

public class PvpMainSceneController : MonoBehaviour {
	/// <summary>
	/// Set in Awake and read through Instance; a lobby that wakes later replaces an earlier one.
	/// </summary>
	private static PvpMainSceneController _instance;

	private string _mainPrefabPath = "Prefabs/02_UI_PVP/UI_PVP_Lobby";

	/// <summary>
	/// Found by name in Awake; the lobby prefab, rank list and most popups are parented under it.
	/// </summary>
	private GameObject _uiRoot;
	private GameObject _maingameObject;

	//change seeting
	private UISprite _characterObject;


	private UIButton _closeButton;
	private UIButton _rankButton;
	private UIButton _readyButton;
	private UIButton _CostumeShopButton;
	private UIButton _SeasonRewardButton;
	private UIButton _MailButton;

	private UISprite _BadgeSprite;
	private UILabel _BadgeLabel;
	private UILabel _BadgePercentLabel;
	private UILabel _BadgeWinCountLabel;
	private UISprite[] _GradeStarSprite;

	private UILabel _nextGradeStarLabel;

	private UISprite _backgroundSprite;

	private GameObject _GradeRewardObject;


	//BlackBoard
	private UILabel _CharacterNameLabel;
	private UILabel _healthLabel;
	private UISprite _skillCardSprite;
	private UILabel _skillLabel;



	/// <summary>
	/// Full screen cover that is shown while the lobby is built and then faded out by a tween.
	/// </summary>
	private GameObject _blackBoardObject;


 	string _costumespriteName = "img_costume_";


	//change name
	private UILabel _nickNameLabel;
	private UITexture _profilePictureTexture;

	private UIInput _input;
	private GameObject _editObject;
	private UILabel _commentLabel;

	private GameObject _RoulletObject;
	private GameObject _RoulletFreeLeftTimeObject;
	private UILabel _RoulletTimeLabel;

	private UISprite _RoulletLabelSprite;

	private GameObject _1stGradeInfoObject;
	//tutorial
	private bool _isTutorial;


	private UIButton _GuideBookButton;

	/// <summary>
	/// Selected costume index from UserInformationManager. SetCharacterInfo matches it against
	/// GetCostumeIndex, while the model lookups use it as a position in the costume info list.
	/// </summary>
	int _costumSelectIndex;

	bool _isLoadDLCEnd = false;



	/// <summary>
	/// Comment text captured by CompleteInput and sent by SetUserComment; after a successful save
	/// it also becomes the stored win comment.
	/// </summary>
	private string _CompleteCommentstring;

	private GameObject _CharacterSpawn;

	/// <summary>
	/// Reused builder for the grade star child paths; it is cleared before each name is built.
	/// </summary>
	StringBuilder sb = new StringBuilder();



	int _MaxcostumeCount = 5;

	Dictionary<string,int> _dlcDic = new Dictionary<string, int> ();
	/// <summary>
	/// Costume models keyed by costume name and filled in Awake. The selected costume's name must
	/// be present before MainUIInit runs, or the dictionary lookups there throw
	/// KeyNotFoundException.
	/// </summary>
	public Dictionary <string,GameObject> _costumelist = new Dictionary<string, GameObject>();
	/// <summary>
	/// Comment text saved when editing starts.
	/// </summary>
	string tempComment;

	public static PvpMainSceneController Instance {
		get {
			return _instance;
		}
	}

	public bool IsTutorial {
		get {
			return _isTutorial;
		}
		set {
			_isTutorial = value;
		}
	}

	void Awake() {
		// Assigned first, so Instance already returns this lobby for the rest of Awake, including
		// during MainUIInit.
		_instance = this;

		_uiRoot = GameObject.Find("UI Root");

		// Setting transform.parent keeps the world scale, so the lobby's local scale is reset to
		// one after reparenting under the UI root.
		_maingameObject = Instantiate(Resources.Load(_mainPrefabPath)) as GameObject;
		_maingameObject.transform.parent = _uiRoot.transform;
		_maingameObject.transform.localScale = Vector3.one;

		_costumSelectIndex = UserInformationManager.GetSharedInstance().GetSelectCostume();

		GlobalTopGoodController.Instance(_uiRoot.transform);

		// The black board starts opaque and active so it covers the lobby while it is built; the
		// tween at the end of Awake fades it to zero over half a second.
		_blackBoardObject = _maingameObject.transform.FindChild("BlackBoard").gameObject;
		_blackBoardObject.GetComponent<UISprite>().alpha = 1f;
		_blackBoardObject.SetActive(true);

		// Start runs after Awake and switches to the PvP track, so this main scene track is
		// replaced when the first frame begins.
		UISoundManager.GetShardInstance().PlayBackgroundMusic(UISoundManager.BGMType.MainScene);

		_isLoadDLCEnd = true;

		_CharacterSpawn = GameObject.Find("tk2dCamera/SpawnPosition");

		// Only costumes with IsDisplay get a model. Each prefab is loaded by costume name,
		// mirrored with flipX, hidden and placed at the spawn point. Dictionary.Add throws
		// ArgumentException if two displayed costumes share a name.
		for (int i = 0; i < UserInformationManager.GetSharedInstance ().GetCostumesInfo ().Count; i++) {
			CostumeInfo costumeInfo = UserInformationManager.GetSharedInstance ().GetCostumesInfo () [i];
			if (!costumeInfo.IsDisplay)
				continue;

			print (costumeInfo.GetName ());
			GameObject costumeObject = Instantiate (Resources.Load ("Prefabs/02_UI_InGame/Character/" + costumeInfo.GetName ())) as GameObject;
			costumeObject.GetComponent<SkeletonUtility> ().skeletonRenderer.skeleton.flipX = true;
			costumeObject.SetActive (false);
			costumeObject.transform.parent = _CharacterSpawn.transform;
			costumeObject.transform.localPosition = Vector3.zero;
			_costumelist.Add (costumeInfo.GetName (), costumeObject);
		}

		// Has to run after the loop above, because SetCharacterInfo and the activation of the
		// selected model read _costumelist.
		MainUIInit();

		TweenAlpha.Begin(_blackBoardObject, 0.5f, 0);
	}

	void Start() {
		UISoundManager.GetShardInstance().PlayBackgroundMusic(UISoundManager.BGMType.PVPMainScene);
		// The Android back button does the same as the close button and returns to the title
		// scene.
		AndroidBackButtonManager.GetSharedInstance().SetBackButtonEvent(BackButtonEvent);
	}

	void BackButtonEvent()
	{
		this.CloseButton(null);
	}

	/// <summary>
	/// Public refresh of the mail badge. Zero mails hide it; otherwise it is shown with the count,
	/// so three mails show "3".
	/// </summary>
	public void SetMailboxNotiUI(){
		int mailCount = UserInformationManager.GetSharedInstance ().GetMails ().Count;
		if (mailCount == 0) {
			_MailButton.transform.FindChild ("Sprite_Notification").gameObject.SetActive (false);
		} else {
			_MailButton.transform.FindChild ("Sprite_Notification").gameObject.SetActive (true);
			_MailButton.transform.FindChild ("Sprite_Notification/Label").GetComponent<UILabel> ().text = mailCount.ToString ();
		}
	}

	private void MainUIInit(){
		_characterObject = _maingameObject.transform.FindChild("Character").GetComponent<UISprite>();
		_closeButton = _maingameObject.transform.FindChild("Anchor_BottomLeft/Button_Out").GetComponent<UIButton>();
		_rankButton = _maingameObject.transform.FindChild("Anchor_Right/Button_Rank").GetComponent<UIButton>();
		_readyButton = _maingameObject.transform.FindChild("Anchor_BottomRight/Button_Ready").GetComponent<UIButton>();
		_CostumeShopButton = _maingameObject.transform.FindChild("Anchor_Right/Button_Character").GetComponent<UIButton>();
		_SeasonRewardButton = _maingameObject.transform.FindChild("Anchor_Right/Button_Reward").GetComponent<UIButton>();
		_MailButton = _maingameObject.transform.FindChild("Anchor_BottomLeft/Button_Mail").GetComponent<UIButton>();
		_GuideBookButton = _maingameObject.transform.FindChild("Anchor_Right/Button_Guide").GetComponent<UIButton>();

		// Unlike SetMailboxNotiUI, this reads GetMailCount and, when mail exists, only sets the
		// label text. The badge's active state stays as it already was.
		int mailCount = UserInformationManager.GetSharedInstance ().GetMailCount ();
		if (mailCount == 0) {
			_MailButton.transform.FindChild ("Sprite_Notification").gameObject.SetActive (false);
		} else {
			_MailButton.transform.FindChild ("Sprite_Notification/Label").GetComponent<UILabel> ().text = mailCount.ToString ();
		}

		// Tapping the character sprite plays the attack animation on the selected model.
		UIEventListener.Get(_characterObject.gameObject).onClick += ProcessCostumeAnimation;

		UIEventListener.Get(_closeButton.gameObject).onClick += CloseButton;
		UIEventListener.Get(_rankButton.gameObject).onClick += RankButton;
		UIEventListener.Get(_readyButton.gameObject).onClick += ReadyButton;
		UIEventListener.Get (_CostumeShopButton.gameObject).onClick += CostumeShopButton;
		UIEventListener.Get (_SeasonRewardButton.gameObject).onClick += SeasonRewardButton;
		UIEventListener.Get (_MailButton.gameObject).onClick += MailRewardButton;
		UIEventListener.Get ( _GuideBookButton.gameObject).onClick += GuideBookOpenButton;
		UIEventListener.Get (_maingameObject.transform.FindChild("Anchor_Right/Button_Roulette").gameObject).onClick += ProcessRoulletButton;

		_BadgeSprite = _maingameObject.transform.FindChild("Top_UserInfo/Badge").GetComponent<UISprite>();
		_BadgeLabel = _maingameObject.transform.FindChild("Top_UserInfo/Badge/Label_Num").GetComponent<UILabel>();
		_BadgePercentLabel = _maingameObject.transform.FindChild("Top_UserInfo/Label_Percent").GetComponent<UILabel>();
		_BadgeWinCountLabel = _maingameObject.transform.FindChild("Top_UserInfo/Label_Win").GetComponent<UILabel>();

		// Five star slots are named Key_01 through Key_05 under Grade_Info; i runs from 0 to 4 and
		// the suffix is i + 1.
		_GradeStarSprite = new UISprite[5];
		for (int i =0; i < 5; ++i) {
			sb.Remove (0, sb.Length);
			sb.Append ("Top_UserInfo/Grade_Info/Key_0");
			sb.Append ((i + 1).ToString ());
			_GradeStarSprite[i] = _maingameObject.transform.FindChild(sb.ToString ()).GetComponent<UISprite>();
		}
		_nextGradeStarLabel = _maingameObject.transform.FindChild("Top_UserInfo/NextGrade_Key/Label").GetComponent<UILabel>();


		_GradeRewardObject = _maingameObject.transform.FindChild("Top_UserInfo/Grade_Info/Grade_Reward").gameObject;

		UIEventListener.Get(_GradeRewardObject.transform.GetChild(0).gameObject).onClick += RewardBoardButton;
		UIEventListener.Get (_BadgeSprite.gameObject).onClick += GradeGuideButton;


		_CharacterNameLabel = _maingameObject.transform.FindChild("Character_Info/Label_Name").GetComponent<UILabel>();
		_healthLabel = _maingameObject.transform.FindChild("Character_Info/Health/Label_Num").GetComponent<UILabel>();
		_skillCardSprite = _maingameObject.transform.FindChild("Character_Info/Skill/Sprite_Skill").GetComponent<UISprite>();
		_skillLabel = _maingameObject.transform.FindChild("Character_Info/Skill/Label_Num").GetComponent<UILabel>();

		_1stGradeInfoObject = _maingameObject.transform.FindChild ("Top_UserInfo/Rank_Info").gameObject;
		// The rank panel is hidden here; SetGrade shows it again only for grade 1.
		_1stGradeInfoObject.SetActive (false);

		UIEventListener.Get (_1stGradeInfoObject.transform.FindChild ("Label_RankNum").gameObject).onClick += ProcessSeasonRewradButton;

		// A coin buff turns on the event marker on the ready button; nothing here turns it off
		// again.
		if (UserInformationManager.GetSharedInstance ().GetPvpInfo ().IsCoinBuff) {
			_readyButton.transform.FindChild ("Event").gameObject.SetActive (true);
		}

		// SetCharacterInfo needs the character labels assigned above, and SetGrade needs the
		// badge, star and rank fields.
		SetCharacterInfo();
		SetGrade();

		// The tutorial flag is set for any tutorial step below 3; steps 3 and higher leave it
		// unchanged.
		if (UserInformationManager.GetSharedInstance().GetTutorialStep() != 3 && UserInformationManager.GetSharedInstance().GetTutorialStep() < 4) {
			_isTutorial = true;
		}


		// Season index saved on the previous visit. It is compared with the server's index below
		// and overwritten after the popup choice.
		int currentIndex = (int)DefineManager.Instance ().GetDefine (DefineType.PVPCURRENTSEASONINDEX);
		Debug.Log ("old season : " + currentIndex + " new season : " + UserInformationManager.GetSharedInstance ().GetPvpInfo ().SeasonIndex);
		Debug.Log ((int)DefineManager.Instance ().GetDefine (DefineType.PVPFIRSTLOGIN));
		Debug.Log (_isTutorial);
		//left 3 days
		if ((int)DefineManager.Instance ().GetDefine (DefineType.PVPFIRSTLOGIN) == 1 && 
		    UserInformationManager.GetSharedInstance ().GetPvpInfo ().GetSeasonLeftDay () <= 2 && 
		    (!_isTutorial) && !UserInformationManager.GetSharedInstance ().GetPvpInfo ().IsSeasonEnd) {
			// Needs the first login flag at 1, at most two season days left, no tutorial and a
			// running season. The flag is cleared, so this branch does not fire again until the
			// flag is set to 1 again.
			Debug.Log ("left season");
			DefineManager.Instance ().SetDefine (DefineType.PVPFIRSTLOGIN, 0);

			// Counts end-of-season popups per day using a month-day string. A new day restarts the
			// count at 1, and the same day adds 1. The popup shows for counts 1 to 3; a fourth
			// visit on the same day stores 4 and shows nothing.
			int count = 1;
			string time = string.Format ("{0}-{1}", System.DateTime.Now.Month, System.DateTime.Now.Day);
			if (PlayerPrefs.HasKey ("PVPENDPOPUPDAY") && 
				PlayerPrefs.GetString ("PVPENDPOPUPDAY") == time) {
				count = PlayerPrefs.GetInt ("PVPENDPOPUPCOUNT") + 1;
				PlayerPrefs.SetInt ("PVPENDPOPUPCOUNT", count);
			} else {
				PlayerPrefs.SetString ("PVPENDPOPUPDAY", time);
				PlayerPrefs.SetInt ("PVPENDPOPUPCOUNT", count);
			}
			if (count <= 3) {
				PvPLeftTimePopUpController.Instance (UICamera.mainCamera.transform);
			}
		}
		//newseason
		else if ((int)DefineManager.Instance ().GetDefine (DefineType.PVPFIRSTLOGIN) == 1 && 
		         UserInformationManager.GetSharedInstance ().GetPvpInfo ().SeasonIndex != currentIndex && 
		         !_isTutorial) {
			// Reached when the first login flag is set and the server season index differs from
			// the one saved last time; the flag is cleared and the previous season result is
			// shown.
			Debug.Log ("new season");
			DefineManager.Instance ().SetDefine (DefineType.PVPFIRSTLOGIN, 0);
			PvPPrevSeasonResultController.Instance (UICamera.mainCamera.transform);
		} else {
			//get rankList 1 day onece
			if (!PlayerPrefs.HasKey ("LOGINDATE")) {
				//first
				string login_date = System.DateTime.Today.ToString();
				// With no stored login date, today's date is saved and the rank list opens.
				Debug.Log("LOGINDATA: " + login_date);
				// Player Preference 문자열에 날짜 저장 
				PlayerPrefs.SetString("LOGINDATE", login_date);
				RankButton(null);

			}else{
				// Player Preference 문자열로 부터 날짜 읽어옴 
				string login_date_string = PlayerPrefs.GetString("LOGINDATE");

				// 날짜 변환 
				System.DateTime login_date = System.DateTime.Parse(login_date_string);
				// The stored date is parsed back with DateTime.Parse from the ToString text saved
				// earlier.
				System.DateTime today = System.DateTime.Today;

				Debug.Log("LOGINDATA: " + login_date);
				Debug.Log("TODAY: " + today);

				// 날짜 차이 비교 

				if ( today.Day - login_date.Day > 0 
					|| today.Month - login_date.Month > 0
					|| today.Year - login_date.Year > 0 ) {
				
					// The rank list reopens when the day, month or year is larger than the stored
					// one. For stored 31 January and today 1 February, the day difference is -30
					// but the month difference is 1, so the list opens and today is stored.
					RankButton(null);
					// Player Preference 문자열에 날짜 저장 
					PlayerPrefs.SetString("LOGINDATE", today.ToString());
				}
			}
			Debug.Log ("else season");

			// A Grade1 preference of 1 shows a one-time grade 1 popup and resets the preference;
			// otherwise StampClose starts the lobby tutorial when in tutorial mode.
			if (PlayerPrefs.GetInt ("Grade1", 0) == 1) {
				PlayerPrefs.SetInt ("Grade1", 0);
				PopUpController.Instance (_maingameObject.transform.parent, TextManager.Instance.GetText ("PVP_GRADE_1_REACHED"), 
					TextManager.Instance.GetText ("PVP_RANK_VISABLE_TEXT"), false, new PopUpController.CallButton (grade1Up), false);
			}else{
				StampClose ();
			}


		}
		// Saving the server's season index here makes the new-season branch fire again only when
		// the index changes.
		DefineManager.Instance ().SetDefine (DefineType.PVPCURRENTSEASONINDEX, UserInformationManager.GetSharedInstance ().GetPvpInfo ().SeasonIndex);


		if ((int)DefineManager.Instance ().GetDefine (DefineType.COSTUMESHOP) == 1 && (!_isTutorial)) {
		}

		// Shows the selected model, using the selected index as a position in the costume info
		// list.
		_costumelist [UserInformationManager.GetSharedInstance ().GetCostumesInfo () [_costumSelectIndex].GetName ()].SetActive (true);
		// Guest users get no rank button.
		if (UserInformationManager.GetSharedInstance ().GetIsGuestMode ()) {
			_rankButton.gameObject.SetActive(false);
		}

	}

	void grade1Up(bool isok){
	}
	/// <summary>
	/// Only in tutorial mode, marks the lobby tutorial define as started and then creates the
	/// tutorial controller.
	/// </summary>
	public void StampClose(){
		if (_isTutorial) {
			DefineManager.Instance ().SetDefine (DefineType.PVPLOBBYTUTORIAL, "PVPTUTORIAL_START");
			PvPLobbyTutorialController.Instance (_maingameObject.transform);
		}
	}

	private void SetRoullet(){
		
		// Returns at once while _RoulletObject is unset, so the roulette widgets below are touched
		// only after it is assigned.
		if (_RoulletObject == null) {
			return;
		}

		// With a free spin available, the countdown is hidden and the free ribbon is shown.
		// Otherwise the time left until GetRefreshFreeTime is shown as hours, minutes and seconds,
		// so 1 h 2 min 3 s gives "- 01:02:03".
		if (UserInformationManager.GetSharedInstance ().GetFreeGacha ().GetIsFreeGacha ()) {
			_RoulletFreeLeftTimeObject.SetActive (false);
			_RoulletLabelSprite.spriteName = "img_free_spin_ribon";
		} else {
			_RoulletFreeLeftTimeObject.SetActive (true);
			_RoulletLabelSprite.spriteName = "img_force_spin";

			DateTime time = UserInformationManager.GetSharedInstance ().GetFreeGacha ().GetRefreshFreeTime ();
			TimeSpan timeSpan = time - System.DateTime.Now;
			_RoulletTimeLabel.text = "- " + timeSpan.Hours.ToString ("00") + ":" + timeSpan.Minutes.ToString ("00") + ":" + timeSpan.Seconds.ToString ("00");
			// Once the refresh time has passed, the free flag is set, so the next call shows the
			// free ribbon.
			if (timeSpan.TotalMilliseconds <= 0) {
				UserInformationManager.GetSharedInstance ().GetFreeGacha ().SetIsFreeGacha (true);
			}
			
		}
		// Resizes the ribbon sprite to the pixel size of its new image.
		_RoulletLabelSprite.MakePixelPerfect ();
	}

	/// <summary>
	/// Sends Authorized with the device identifier and the game version. Code 0 marks the user
	/// authorized; other codes go to WebProtocolErrorManager, and a code it does not handle shows
	/// the unknown error popup.
	/// </summary>
	public void WebServerAuthorized(){
		if (!WebServerManagerInstance
			.Instance()
			.AsyncProcess
			(
				() => { // request build lamda delegate
				
					var request = new WebProtocol.ToServer.Authorized
					{
						_externID = SystemInfo.deviceUniqueIdentifier,
						_nortator_idx = 1L,
						_secureSessionTicket = "1",
						_gameVersion = VersionManager.GetSharedInstance().GetVersion()
					};
				
					return request;
				},
				res => { // response process lamda delegate
				var response = res as WebProtocol.ToClient.Authorized;
					if (response.code == 0) {
						UserInformationManager.GetSharedInstance().SetIsAuthorized(true);
					}
					else {
						if (WebProtocolErrorManager.ManagingWebWebProtocolError(UICamera.mainCamera.transform, response.code, RetryWebServerAuthorized))
							return;
						PopUpController.InstanceUnknownError(UICamera.mainCamera.transform);
					}
				}                    
		)) {
			// When AsyncProcess returns false, the progress indicator is closed and a network
			// error popup with code 101 offers a retry through RetryWebServerAuthorized.
			ProtocolProgressManager.GetSharedInstance(UICamera.mainCamera.transform).End();
			PopUpController.Instance(UICamera.mainCamera.transform, TextManager.Instance.GetText("ERR_POP_TITLE_NETWORK_ERROR"),
				TextManager.Instance.GetTextFormat("ERR_POP_TEXT_NETWORK_ERROR", new object[]{ 101 }), true, new PopUpController.CallButton(RetryWebServerAuthorized), false);
		}
	}

	/// <summary>
	/// A true answer retries the authorization; any other answer loads the title scene from the
	/// main scene.
	/// </summary>
	private void RetryWebServerAuthorized( bool isBool ) {
		if (isBool) {
			this.WebServerAuthorized ();
		} else {
			LoadingSceneManager.GetSharedInstance().LoadingScene(SceneType.Main, SceneType.Title);
		}
	}

	/// <summary>
	/// Loads user info and, on code 0, chains into GetPvPInfo. Failures retry through
	/// RetryGetUserInfo, which ignores the popup answer.
	/// </summary>
	void GetUserInfo(){
		if (!WebServerManagerInstance
			.Instance()
			.AsyncProcess
			(
				() => { // request build lamda delegate

					var request = new WebProtocol.ToServer.GetUserInfo
					{                                
					};

					return request;
				},
				res => { // response process lamda delegate
				var response = res as WebProtocol.ToClient.GetUserInfo;
					
					if (response.code == 0) {						
						
									GetPvPInfo();
							
				}
				else {
					if (WebProtocolErrorManager.ManagingWebWebProtocolError(UICamera.mainCamera.transform, response.code, RetryGetUserInfo))
						return;

					PopUpController.InstanceUnknownError(UICamera.mainCamera.transform);
				}
				}                    
		)) {
			ProtocolProgressManager.GetSharedInstance(transform.parent).End();
			PopUpController.Instance(transform.parent, TextManager.Instance.GetText("ERR_POP_TITLE_NETWORK_ERROR"),
				TextManager.Instance.GetTextFormat("ERR_POP_TEXT_NETWORK_ERROR", new object[]{ 103 }), false, new PopUpController.CallButton(RetryGetUserInfo), false);
		}

	}

	private void RetryGetUserInfo( bool isBool ) {
		GetUserInfo();
	}

	/// <summary>
	/// On success, rebuilds the lobby through MainUIInit and fades the black board again, the same
	/// steps Awake takes after its costume loop.
	/// </summary>
	private void GetPvPInfo() {
		if (!WebServerManagerInstance
			.Instance()
			.AsyncProcess
			(
				() => { // request build lamda delegate

					var request = new WebProtocol.ToServer.GetPvPInfo
					{                                
					};

					return request;
				},
				res => { // response process lamda delegate
				var response = res as WebProtocol.ToClient.GetPvPInfo;
					if (response.code == 0) {


						MainUIInit();
						
						
						TweenAlpha.Begin(_blackBoardObject, 0.5f, 0);
					
					}
				else {
						if (WebProtocolErrorManager.ManagingWebWebProtocolError(_maingameObject.transform.parent, response.code, GetInfoRetryConnect))
							return;

						PopUpController.InstanceUnknownError(_maingameObject.transform.parent);
					}
				}                    
		)) {
			ProtocolProgressManager.GetSharedInstance(_maingameObject.transform.parent).End();
			PopUpController.Instance(_maingameObject.transform.parent, TextManager.Instance.GetText("ERR_POP_TITLE_NETWORK_ERROR"),
				StageTextScirptController.Instance.GetTextIndex(66), false, new PopUpController.CallButton(GetInfoRetryConnect), false);
		}
	}

	private void GetInfoRetryConnect( bool isBool ) {
		this.GetPvPInfo();
	}

	void Update() {

	}
	/// <summary>
	/// Plays the attack animation on the selected model and starts AnimationReset, which sets it
	/// back to idle after one second.
	/// </summary>
	void ProcessCostumeAnimation(GameObject obj){
		GameObject compareCharacterobject = _costumelist[UserInformationManager.GetSharedInstance().GetCostumesInfo()[_costumSelectIndex].GetName()];

		compareCharacterobject.GetComponent<SkeletonAnimation>().AnimationName = "attack";
		StartCoroutine(AnimationReset(compareCharacterobject));
	}

	IEnumerator AnimationReset(GameObject obj){
		yield return new WaitForSeconds(1f);
		obj.GetComponent<SkeletonAnimation>().AnimationName = "idle";
	}
	public void SetDailyMissionIconPush() {
        int i = 0;
        for (int j = 0; j < 7; j++) {
            if (UserInformationManager.GetSharedInstance().GetDailyMissionList()[j].state == DailyRewardState.Reward) {
                i++;
            }
        }
	}

	/// <summary>
	/// Quits the application only when the return code is 0.
	/// </summary>
	void ProcessAppQuit(int returnCode, string returnMessage) {
		if (returnCode == 0) {
			Application.Quit();
		}
	}

	void CloseButton(GameObject go) {
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
		LoadingSceneManager.GetSharedInstance().LoadingScene(SceneType.Main, SceneType.Title);
	}
	void CallRankListUIEnd(){
		_rankButton.enabled = true;
	}
	/// <summary>
	/// The rank button is disabled while the rank list opens; the list receives CallRankListUIEnd,
	/// which enables the button again.
	/// </summary>
	void RankButton(GameObject go) {
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
		_rankButton.enabled = false;
		PvPRankListController.Instance(_uiRoot.transform, CallRankListUIEnd);
	}

	void ReadyButton(GameObject go) {

		// If the season has ended, the maintenance popup shows without the button sound; if PvP is
		// blocked, a notice shows instead.
		if (UserInformationManager.GetSharedInstance ().GetPvpInfo ().IsSeasonEnd) {
			PopUpController.Instance (_uiRoot.transform, TextManager.Instance.GetText("ERR_POP_TITLE_PVP_MAINTENANCE"),
				TextManager.Instance.GetText("ERR_POP_TEXT_PVP_MAINTENANCE"), false, null, false);
			return;
		}
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
		if (UserInformationManager.GetSharedInstance ().GetIsPVPSceneBlock ()) {
			PopUpController.Instance (_uiRoot.transform, TextManager.Instance.GetText ("PVPNOTICE_TITLE"), StageTextScirptController.Instance.GetTextIndex (16), false, null, false);
		} else {
			if (UserInformationManager.GetSharedInstance ().GetPvpInfo ().IsSeasonEnd) {
				PopUpController.Instance (_uiRoot.transform, TextManager.Instance.GetText ("ERR_POP_TITLE_PVP_MAINTENANCE"),
					TextManager.Instance.GetText ("ERR_POP_TEXT_PVP_MAINTENANCE"), false, null, false);
			} else {

				
				// Sends the stored selected costume to the server without waiting for the reply.
				// The ready button is disabled and the item ready screen opens right away;
				// ReturnController enables the button again.
				if (!WebServerManagerInstance
					.Instance ()
					.AsyncProcess
				(
						() => { // request build lamda delegate

					
						var request = new WebProtocol.ToServer.SelectCostume	{
							_costume_idx = UserInformationManager.GetSharedInstance().GetSelectCostume(),
						};

						return request;
					},
						res => { // response process lamda delegate
						var response = res as WebProtocol.ToClient.SelectCostume;

						if (response.code == 0) {
						
						} else {
							// A null retry callback is passed, so a handled error offers no retry.
							if (WebProtocolErrorManager.ManagingWebWebProtocolError (_uiRoot.transform, response.code, null))
								return;

							PopUpController.InstanceUnknownError (_uiRoot.transform);
						}
					}                    
				)) {
					ProtocolProgressManager.GetSharedInstance (_uiRoot.transform).End ();
				}

				_readyButton.isEnabled = false;
				GlobalPvPItemReadyController.Instance (_uiRoot.transform);
			}
		}
	}

	/// <summary>
	/// Ignored in tutorial mode; otherwise opens the grade guide with its reward toggle shown.
	/// </summary>
	void RewardBoardButton(GameObject go) {
		if (_isTutorial)
			return;
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
		PvPGradeGuideController.Instance(_uiRoot.transform).SetShowToggle(true);
	}

	void GradeGuideButton(GameObject go) {
		if (_isTutorial)
			return;
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
		PvPGradeGuideController.Instance(_uiRoot.transform);
	}

	void ProcessSeasonRewradButton(GameObject go){
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
		PvPRewardInfoController.Instance(_maingameObject.transform).SetShowToggle(true);
	}
	void CostumeShopButton(GameObject go){
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
		// Opening the costume shop resets the shop push count define to zero.
		DefineManager.Instance ().SetDefine (DefineType.COSTUMESHOPPUSHCOUNT, 0);
		GlobalCharacterShopController.Instance (_maingameObject.transform);
	}

	/// <summary>
	/// Ignored in tutorial mode. Opening the mailbox also calls SetEnableTkUIManager(false) on
	/// GlobalMainMenuManager when an instance exists.
	/// </summary>
	void MailRewardButton(GameObject go){
		if (_isTutorial)
			return;
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
		Debug.Log ("Click Mailbox");
		GlobalMailBoxController.Instance (UICamera.mainCamera.transform);
		if (GlobalMainMenuManager.GetInstance () != null) {
			GlobalMainMenuManager.GetInstance ().SetEnableTkUIManager (false);
		}
	}

	void SeasonRewardButton(GameObject go){
		if (_isTutorial)
			return;

		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
		PvPRewardInfoController.Instance (_maingameObject.transform);
	}

	void GuideBookOpenButton(GameObject obj){
		if (_isTutorial)
			return;

		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
		PvPGuideBookController.Instance (_maingameObject.transform);
	}
	/// <summary>
	/// Finds the costume info by GetCostumeIndex and reads the levels from the costume dictionary
	/// keyed by the same index. Shown values add the level to the base value, so base HP 100 with
	/// HPLevel 3 gives "103".
	/// </summary>
	public void SetCharacterInfo(){
		CostumeInfo _costuminfo = UserInformationManager.GetSharedInstance ().GetCostumesInfo ()
			.Find (istype => istype.GetCostumeIndex () == _costumSelectIndex);
		Costume _costume = UserInformationManager.GetSharedInstance ().GetCostumesDictionary () [_costumSelectIndex];

		_healthLabel.text = (_costuminfo.GetHP () + _costume.HPLevel).ToString();

		_skillLabel.text = (_costuminfo.GetSkill1Damage () + _costume.Skill1Level).ToString();
	
		_CharacterNameLabel.text = _costuminfo.GetDisplayName();

		// Card types pick the small "_s" card sprites, which are scaled to 0.8; PreviewCharacter
		// uses the plain sprite names.
		switch ((Common.CardType)_costuminfo.GetSkill1Type ()) {
		case Common.CardType.Spade:
			_skillCardSprite.spriteName = "img_puzzle_card_type_0_s";
			break;
		case Common.CardType.Crown:
			_skillCardSprite.spriteName = "img_puzzle_card_type_1_s";
			break;
		case Common.CardType.Clover:
			_skillCardSprite.spriteName = "img_puzzle_card_type_2_s";
			break;
		case Common.CardType.Diamond:
			_skillCardSprite.spriteName = "img_puzzle_card_type_3_s";
			break;
		case Common.CardType.Heart:
			_skillCardSprite.spriteName = "img_puzzle_card_type_4_s";
			break;
		}
		_skillCardSprite.transform.localScale = new Vector3 (0.8f, 0.8f, 1.0f);

		// Shows only the model for the selected index.
		SetCharacterSprite();
	}

	/// <summary>
	/// Badge color follows the grade bands 8 to 10, 6 to 7, 4 to 5 and 2 to 3. Any other grade,
	/// such as 1 or above 10, gets the ranker badge.
	/// </summary>
	private void SetGrade() {
		PvPInfo _pvpinfo = UserInformationManager.GetSharedInstance ().GetPvpInfo ();
		_BadgeLabel.text = _pvpinfo.GetGrade().ToString();
		if (_pvpinfo.GetGrade () >= 8 && _pvpinfo.GetGrade () <= 10) {
			_BadgeSprite.spriteName = "img_badge_green";
		} else if (_pvpinfo.GetGrade () >= 6 && _pvpinfo.GetGrade () <= 7) {
			_BadgeSprite.spriteName = "img_badge_bronze";
		} else if (_pvpinfo.GetGrade () >= 4 && _pvpinfo.GetGrade () <= 5) {
			_BadgeSprite.spriteName = "img_badge_silver";
		} else if (_pvpinfo.GetGrade () >= 2 && _pvpinfo.GetGrade () <= 3) {
			_BadgeSprite.spriteName = "img_badge_gold";
		} else {
			_BadgeSprite.spriteName = "img_badge_ranker";
		}

		// Centres the star slots for the number of stars GetStarCount gives each band; for
		// example, grades 6 and 7 place three slots at -80, 0 and 80.
		if(_pvpinfo.GetGrade () >= 10){
			_GradeStarSprite [0].transform.SetLocalPositionX (0f);
		} else if (_pvpinfo.GetGrade () >= 8 && _pvpinfo.GetGrade () <= 9) {
			_GradeStarSprite [0].transform.SetLocalPositionX (-40f);
			_GradeStarSprite [1].transform.SetLocalPositionX (40f);
		} else if (_pvpinfo.GetGrade () >= 6 && _pvpinfo.GetGrade () <= 7) {
			_GradeStarSprite [0].transform.SetLocalPositionX (-80f);
			_GradeStarSprite [1].transform.SetLocalPositionX (0f);
			_GradeStarSprite [2].transform.SetLocalPositionX (80f);
		} else if (_pvpinfo.GetGrade () >= 4 && _pvpinfo.GetGrade () <= 5) {
			_GradeStarSprite [0].transform.SetLocalPositionX (-90f);
			_GradeStarSprite [1].transform.SetLocalPositionX (-30f);
			_GradeStarSprite [2].transform.SetLocalPositionX (30f);
			_GradeStarSprite [3].transform.SetLocalPositionX (90f);
		} else {
			_GradeStarSprite [0].transform.SetLocalPositionX (-115f);
			_GradeStarSprite [1].transform.SetLocalPositionX (-55f);
			_GradeStarSprite [2].transform.SetLocalPositionX (5f);
			_GradeStarSprite [3].transform.SetLocalPositionX (65f);
			_GradeStarSprite [4].transform.SetLocalPositionX (125f);
		}

		// For grades other than 1, the first GetGradeStar slots get the filled star and slots past
		// GetStarCount are hidden. Grade 7 with 2 stars fills slots 0 and 1, keeps slot 2 and
		// hides slots 3 and 4. GetGradeStar has to stay at or below five, the array length.
		if (_pvpinfo.GetGrade () != 1) {
			for (int i = 0; i < _pvpinfo.GetGradeStar (); i++) {
				_GradeStarSprite [i].spriteName = "img_grade_star_01";

				if (i > GetStarCount (_pvpinfo.GetGrade ()) - 1) {
					
					_GradeStarSprite [i].gameObject.SetActive (false);
				}
			}

			for (int i = 0; i < 5; ++i) {
				if (i > GetStarCount (_pvpinfo.GetGrade ()) - 1) {
					_GradeStarSprite [i].gameObject.SetActive (false);
				}
			}
			_nextGradeStarLabel.text = GetNextStarString (_pvpinfo.GetGrade (), _pvpinfo.GetGradeStar ());
			_BadgeWinCountLabel.text = _pvpinfo.WinCount.ToString () + StageTextScirptController.Instance.GetTextIndex (203);
			// Replaces the text set just above, so the label shows the formatted TEXT_LIST 203
			// string with the win count.
			_BadgeWinCountLabel.text = string.Format (TextManager.Instance.GetText ("TEXT_LIST", 203), _pvpinfo.WinCount.ToString ());

		} else {
			// Grade 1 hides the stars and the next-grade and win labels, and shows the rank panel
			// with the ranking and "x" followed by the star count.
			_nextGradeStarLabel.gameObject.SetActive (false);
			_BadgeWinCountLabel.gameObject.SetActive (false);

			for (int i = 0; i < 5; ++i) {
					_GradeStarSprite [i].gameObject.SetActive (false);
			}
			_1stGradeInfoObject.SetActive (true);
			_1stGradeInfoObject.transform.FindChild ("Label_RankNum").GetComponent <UILabel> ().text = _pvpinfo.Ranking.ToString ();
			_1stGradeInfoObject.transform.FindChild ("Label_KeyNum").GetComponent <UILabel> ().text = "x" + (_pvpinfo.GetGradeStar ());
		}
		_BadgePercentLabel.text = string.Format(TextManager.Instance.GetText ("TEXT_LIST", 204), _pvpinfo.Percent.ToString());

		// PvPScript is parsed on every call. Its PvPReward array is indexed by grade minus 2, so
		// grade 2 reads entry 0 and grade 10 reads entry 8.
		JSONNode json = JSON.Parse((Resources.Load ("StageData/PvPScript") as TextAsset).ToString ());

		if (_pvpinfo.GetGrade () == 1) {
			_GradeRewardObject.SetActive (false);
		} else {
		
			JSONNode RewarJson = json["PvPReward"][_pvpinfo.GetGrade() - 2];
			SetNextGradeSprite (RewarJson ["item"].AsString, RewarJson ["count"].AsInt);
		}
	}
	/// <summary>
	/// Maps the reward type to an icon; an unknown type keeps the previous sprite. The sprite is
	/// resized to its pixel size and then its scale is reset to one.
	/// </summary>
	void SetNextGradeSprite(string type, int count){
		UISprite rewardSprite = _GradeRewardObject.transform.FindChild ("Reward_Type").GetComponent<UISprite> ();
		UILabel rewardLabel = _GradeRewardObject.transform.FindChild ("Label").GetComponent<UILabel> ();
		switch (type) {
		case "gem":
			rewardSprite.spriteName = "ic_ruby";
			break;
		case "coin":
			rewardSprite.spriteName = "ic_gold";
			break;
		case "tiger":
			rewardSprite.spriteName = "img_ingame_item_pig";
			break;
		case "galbi":
			rewardSprite.spriteName = "img_ingame_item_meat";
			break;
		case "heart":
			rewardSprite.spriteName = "ic_heart";
			break;
		}
		rewardSprite.MakePixelPerfect ();
		rewardSprite.transform.localScale = Vector3.one;
		rewardLabel.text = "x" + count.ToString();
	}
	private void CharacterAllOnOff(bool toggle) {
		foreach(KeyValuePair<string, GameObject> item in _costumelist) {
			_costumelist[item.Key].SetActive(toggle);
		}
	}
	/// <summary>
	/// Hides every model, then sets the selected model's active state to toggle, so false leaves
	/// all models hidden.
	/// </summary>
	void SetCharacterSprite(bool toggle = true){
		foreach(KeyValuePair<string, GameObject> item in _costumelist){
			_costumelist [item.Key].SetActive (false);

		}
		print("Kiro_"+_costumSelectIndex);
		GameObject compareCharacterobject = _costumelist[UserInformationManager.GetSharedInstance().GetCostumesInfo()[_costumSelectIndex].GetName()];
		compareCharacterobject.SetActive (toggle);
	}

	/// <summary>
	/// Shows the base stats, without levels, of the costume found by GetCostumeIndex. Text 202 is
	/// appended to its name, or used alone for index 0. The visible model stays the one for the
	/// selected index, not the previewed one.
	/// </summary>
	public void PreviewCharacter(int index) {

		CostumeInfo _costuminfo = 
			UserInformationManager.GetSharedInstance ().GetCostumesInfo ()
			.Find (istype => istype.GetCostumeIndex () == index);

		_healthLabel.text = _costuminfo.GetHP ().ToString();

		_skillLabel.text = _costuminfo.GetSkill1Damage ().ToString();
		if (index == 0) {
			_CharacterNameLabel.text =  StageTextScirptController.Instance.GetTextIndex(202);
		} else {
			_CharacterNameLabel.text = _costuminfo.GetDisplayName () +  StageTextScirptController.Instance.GetTextIndex(202);
		}

		switch ((Common.CardType)_costuminfo.GetSkill1Type ()) {
		case Common.CardType.Spade:
			_skillCardSprite.spriteName = "img_puzzle_card_type_0";
			break;
		case Common.CardType.Crown:
			_skillCardSprite.spriteName = "img_puzzle_card_type_1";
			break;
		case Common.CardType.Clover:
			_skillCardSprite.spriteName = "img_puzzle_card_type_2";
			break;
		case Common.CardType.Diamond:
			_skillCardSprite.spriteName = "img_puzzle_card_type_3";
			break;
		case Common.CardType.Heart:
			_skillCardSprite.spriteName = "img_puzzle_card_type_4";
			break;
		}

		foreach(KeyValuePair<string, GameObject> item in _costumelist){
			_costumelist [item.Key].SetActive (false);

		}
		GameObject compareCharacterobject = _costumelist[UserInformationManager.GetSharedInstance().GetCostumesInfo()[_costumSelectIndex].GetName()];
		compareCharacterobject.SetActive (true);

	}

	/// <summary>
	/// Plays "smile" on the object's Animator and returns to "idle" after half a second.
	/// </summary>
	IEnumerator PreviewAnimation(GameObject obj){
		Animator anmator = obj.GetComponent<Animator> ();
		anmator.Play ("smile");
		yield return new WaitForSeconds (0.5f);
		anmator.Play ("idle");
	
	}

	/// <summary>
	/// Hides all models, switches the index and lets SetCharacterInfo show the new model and stats.
	/// The index is then sent to the server; a non-zero code shows the unknown error popup with no
	/// retry.
	/// </summary>
	public void SelectCostume(int index) {
		SetCharacterSprite(false);
		_costumSelectIndex = index;
		SetCharacterInfo();

		print("Seelect Costume :" + index);
		if (!WebServerManagerInstance
			.Instance()
			.AsyncProcess
		(
			() => { // request build lamda delegate

				var request = new WebProtocol.ToServer.SelectCostume
				{
					_costume_idx = index,
				};

				return request;
			},
			res => { // response process lamda delegate
			var response = res as WebProtocol.ToClient.SelectCostume;


				if (response.code == 0) {
				} else {
					PopUpController.InstanceUnknownError(_uiRoot.transform);
				}
			}                    
		)) {
			ProtocolProgressManager.GetSharedInstance(_uiRoot.transform).End();
		}
	}

	void ProcessRoulletButton(GameObject obj) {
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
		PvPRoulletController.Instance (_maingameObject.transform);

	}


	/// <summary>
	/// Saves the shown comment into tempComment, selects the input and empties it for typing.
	/// </summary>
	void ProcessEditCommentButton(GameObject sender) {
		Debug.Log (sender.name);
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
		_input.isSelected = true;
		tempComment = _commentLabel.text;
		_input.value = string.Empty;
	}

	/// <summary>
	/// Cuts comments to 12 characters; a 15 character entry keeps its first 12. The label is
	/// updated only when a cut happens.
	/// </summary>
	void ProcessInputText() {
		if (_input.value.Length > 12) {
			_input.value = _input.value.Substring(0, 12);
			_commentLabel.text = _input.value;
		}
	}

	/// <summary>
	/// Does nothing when the label matches the stored user comment. PVP_WIN_COMMENT_TIME holds the
	/// time after which a new comment is accepted; until then a fail popup shows and the stored win
	/// comment is restored.
	/// </summary>
	void CompleteInput() {
		if (UserInformationManager.GetSharedInstance().GetUserComment() == _commentLabel.text)
			return;

		_CompleteCommentstring = _commentLabel.text;
		System.DateTime nowDate = Convert.ToDateTime (System.DateTime.Now);
		System.DateTime commentDate = Convert.ToDateTime (DefineManager.Instance().GetDefine (DefineType.PVP_WIN_COMMENT_TIME).ToString());

		if (nowDate <= commentDate) {

			PopUpController.Instance(_maingameObject.transform.parent, "Fail", StageTextScirptController.Instance.GetTextIndex(155), false, null, false);
			_input.value = UserInformationManager.GetSharedInstance().GetPvPWinComment();
			_commentLabel.text = UserInformationManager.GetSharedInstance().GetPvPWinComment();
		}else{
			SetUserComment ();
		}
	}

	/// <summary>
	/// Splits the filter asset on commas after trimming it and removing line feeds. A comment that
	/// contains any entry as a substring gets a notice whose callback clears the input.
	/// </summary>
	void SetUserComment() {
		string AllDataText = (Resources.Load ("StageData/filter") as TextAsset).ToString ();
		AllDataText = AllDataText.Trim();
		AllDataText = AllDataText.Replace("\n", string.Empty);
		char[] delimeters = new char[]{ ',' };
		string[] CommentDatas = AllDataText.Split (delimeters);
		List<string> _wordfilter = new List<string>(CommentDatas);

		for (int i = 0; i < _wordfilter.Count; i++) {

			if(_commentLabel.text.Contains(_wordfilter[i]))
			{
				PopUpController.Instance(_maingameObject.transform.parent, TextManager.Instance.GetText("PVPNOTICE_TITLE"), StageTextScirptController.Instance.GetTextIndex(158), false, new PopUpController.CallButton(CallbackEditComment), false);

				return;
			}
		}
		if (!WebServerManagerInstance
			.Instance()
			.AsyncProcess
		(
			() => { // request build lamda delegate

				// The progress indicator starts in the request builder and ends at the top of the
				// response handler.
				ProtocolProgressManager.GetSharedInstance(_maingameObject.transform.parent).Begin(0f);


				var request = new WebProtocol.ToServer.SetPvPWinCommentMessage
				{

					_comment = _CompleteCommentstring,


				};

				return request;
			},
			res => { // response process lamda delegate
			ProtocolProgressManager.GetSharedInstance(_maingameObject.transform.parent).End();
				var response = res as WebProtocol.ToClient.SetPvPWinCommentMessage;


				if (response.code == 0) {

					// A successful save moves the next allowed edit time ten minutes ahead and
					// stores the comment. The label is overwritten only when the stored comment is
					// not empty.
					DefineManager.Instance().SetDefine(DefineType.PVP_WIN_COMMENT_TIME, System.DateTime.Now.AddMinutes(10).ToString());
					UserInformationManager.GetSharedInstance().SetPvPWinComment(_CompleteCommentstring);
					string comment = UserInformationManager.GetSharedInstance().GetPvPWinComment();
					if( comment.Length != 0) {
						_commentLabel.text = comment;
					}
				PopUpController.Instance(_maingameObject.transform.parent, TextManager.Instance.GetText("PVPNOTICE_TITLE"), StageTextScirptController.Instance.GetTextIndex(156), false, null, false);

				} else {

					if (WebProtocolErrorManager.ManagingWebWebProtocolError(_maingameObject.transform.parent, response.code, RetrySetUserComment))
						return;

					PopUpController.InstanceUnknownError(_maingameObject.transform.parent);
				}
			}                    
		)) {
			// When AsyncProcess returns false, the progress indicator is closed and a network
			// error popup offers RetrySetUserComment.
			ProtocolProgressManager.GetSharedInstance(_maingameObject.transform.parent).End();
			PopUpController.Instance(_maingameObject.transform.parent, TextManager.Instance.GetText("ERR_POP_TITLE_NETWORK_ERROR"),
				StageTextScirptController.Instance.GetTextIndex(66), false, new PopUpController.CallButton(RetrySetUserComment), false);
		}
	}
	private void RetrySetUserComment( bool isBool ) {
	}

	private void CallbackEditComment(bool isBool) {
		_input.isSelected = true;
		_commentLabel.text = string.Empty;
		_input.value = string.Empty;
	}
	public GameObject GetmainUIObject(){
		return _maingameObject;
	}

	/// <summary>
	/// Enables the ready button again after ReadyButton disabled it.
	/// </summary>
	public void ReturnController(){
		_readyButton.isEnabled = true;
	}
	/// <summary>
	/// Stars per grade band: one for 10 and up, two for 8 and 9, three for 6 and 7, four for 4 and
	/// 5, and five for anything lower.
	/// </summary>
	public int GetStarCount(int grade){
		if (grade >= 10) {
			return 1;
		} else if (grade >= 8 && grade <= 9) {
			return 2;
		} else if (grade >= 6 && grade <= 7) {
			return 3;
		} else if (grade >= 4 && grade <= 5) {
			return 4;
		} else {
			return 5;
		}
	}

	/// <summary>
	/// Picks a text index from the grade band and the current star count, and fewer stars pick a
	/// higher index. Grade 5 with 1 star gives text 200, and with 3 or more stars gives 198. Grades
	/// 2 and 3 with no stars use 234, and grades below 2 return an empty string.
	/// </summary>
	public string GetNextStarString(int grade, int count){

		string tempString = string.Empty;
		if (grade >= 10) {
			tempString = StageTextScirptController.Instance.GetTextIndex(198);
		} else if (grade >= 8 && grade <= 9) {
			if (count == 0) {
				tempString = StageTextScirptController.Instance.GetTextIndex(199);
			} else {
				tempString = StageTextScirptController.Instance.GetTextIndex(198);
			}
		} else if (grade >= 6 && grade <= 7) {
			if (count == 0) {
				tempString = StageTextScirptController.Instance.GetTextIndex(200);
			} else if (count == 1) {
				tempString = StageTextScirptController.Instance.GetTextIndex(199);
			} else {
				tempString = StageTextScirptController.Instance.GetTextIndex(198);
			}
		} else if (grade >= 4 && grade <= 5) {
			if (count == 0) {
				tempString = StageTextScirptController.Instance.GetTextIndex(201);
			} else if (count == 1) {
				tempString = StageTextScirptController.Instance.GetTextIndex(200);
			} else if (count == 2) {
				tempString = StageTextScirptController.Instance.GetTextIndex(199);
			} else {
				tempString = StageTextScirptController.Instance.GetTextIndex(198);
			}
		} else if (grade >= 2 && grade <= 3) {
			if (count == 0) {
				tempString = StageTextScirptController.Instance.GetTextIndex(234);
			}else if (count == 1) {
				tempString = StageTextScirptController.Instance.GetTextIndex(201);
			} else if (count == 2) {
				tempString = StageTextScirptController.Instance.GetTextIndex(200);
			} else if (count == 3) {
				tempString = StageTextScirptController.Instance.GetTextIndex(199);
			} else {
				tempString = StageTextScirptController.Instance.GetTextIndex(198);
			}
		}
		return tempString;
	}
}
