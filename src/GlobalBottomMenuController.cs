/*
 * Builds and runs the map screen's menu buttons. A single instance is created from a prefab under
 * a given parent. Awake finds the child buttons by hierarchy path and wires their click handlers.
 * It then either asks the server for mail (signed-in users) or restores the saved roulette
 * cooldown (guests). FixedUpdate polls the shared user-information store to show a roulette
 * countdown. Most button handlers open another global popup under the UI camera and disable the
 * main menu's UI manager, when one exists; the character shop's close tween re-enables it.
 */
using UnityEngine;
using System;
using WebProtocol.ToServer;
using WebProtocol.ToClient;
using Common;

public class GlobalBottomMenuController : SceneBehaviour
{
	/// <summary>
	/// Resource path loaded by AddStaticChild, only when the first instance is created.
	/// </summary>
	private const string		_rootPrefabPath = "Prefabs/00_UI_New/UI_Map_Menus";

	private UIButton			_FriendButton;
	private UIButton			_OptionButton;
	private UIButton			_mailButton;
	private UIButton			_pvpButton;
	private UIButton			_characterButton;
	private UIButton			_achievementButton;
	private UIButton			_googlePlayGameButton;

	private UIButton			_rouletteButton;
	private UILabel				_rouletteCool;

	private UILabel             _achivementLabel;
	private UISprite            _achivementSprite;

	private GameObject 			_rouletteCoolBar;

	private GameObject			_mailNotificationUI;
	private UILabel				_mailCountLabel;

	private static GlobalBottomMenuController _instance = null;
	/// <summary>
	/// With a null transform this only returns the current instance, which may be null, and creates
	/// nothing. With a parent, the prefab is spawned under it once. Later calls ignore the parent
	/// and return the same component.
	/// </summary>
	public static GlobalBottomMenuController Instance(Transform t = null)
	{
		if (t == null)
			return _instance;

		if (_instance == null)
		{
			GameObject go = AddStaticChild(t, _rootPrefabPath);
			_instance = go.AddComponent<GlobalBottomMenuController>();
		}

		return _instance;
	}

	/// <summary>
	/// Same result as Instance() called with no argument; it never creates the menu.
	/// </summary>
	public static GlobalBottomMenuController GetInstance()
	{
		return _instance;
	}

	void Awake()
	{
		// Each lookup depends on the prefab's child path. If a child is renamed, FindChild returns
		// null and GetComponent on it throws here, so every later setup step in Awake is skipped.
		_FriendButton = transform.FindChild("Anchor_BottomLeft/Button_Friend").GetComponent<UIButton>();
		_OptionButton = transform.FindChild("Anchor_BottomLeft/Button_Option").GetComponent<UIButton>();
		_mailButton = transform.FindChild("Anchor_BottomLeft/Button_Mail").GetComponent<UIButton>();
		_pvpButton = transform.FindChild("Anchor_BottomRight/Button_PVP").GetComponent<UIButton>();
		_characterButton = transform.FindChild("Anchor_TopLeft/Button_Character").GetComponent<UIButton>();
		_achievementButton = transform.FindChild("Anchor_TopLeft/Button_Achivement").GetComponent<UIButton>();
		_googlePlayGameButton = transform.FindChild("Anchor_TopLeft/Button_GooglePlayGameService").GetComponent<UIButton>();

		_rouletteButton = transform.FindChild("Anchor_TopLeft/Button_Roulette").GetComponent<UIButton>();
		_rouletteCool = transform.FindChild("Anchor_TopLeft/Button_Roulette/Label_Time").GetComponent<UILabel>();
		_achivementLabel = transform.FindChild("Anchor_TopLeft/Button_Achivement/Label").GetComponent<UILabel>();
		_rouletteCoolBar   = transform.FindChild("Anchor_TopLeft/Button_Roulette/Sprite_TimeBg").gameObject;

		//Achivement 관련 추가.
		_achivementSprite   = transform.FindChild("Anchor_TopLeft/Button_Achivement/Background").GetComponent<UISprite>();

		// The achievement button starts visually hidden: its label and background are fully
		// transparent until the Google Play toggle fades them in.
		_achievementButton.defaultColor = new Color(1, 1, 1, 1);
		_achivementLabel.alpha = 0.0f;
		_achivementSprite.alpha = 0.0f;

		UIEventListener.Get(_FriendButton.gameObject).onClick += new UIEventListener.VoidDelegate(ProcessFriendButton);
		UIEventListener.Get(_pvpButton.gameObject).onClick += new UIEventListener.VoidDelegate(ProcessPvPButton);
		UIEventListener.Get(_characterButton.gameObject).onClick += new UIEventListener.VoidDelegate(ProcessCharacterButton);
		UIEventListener.Get(_OptionButton.gameObject).onClick += new UIEventListener.VoidDelegate(ProcessSettingButton);
		UIEventListener.Get(_mailButton.gameObject).onClick += new UIEventListener.VoidDelegate(ProcessMailButton);
		UIEventListener.Get(_achievementButton.gameObject).onClick += new UIEventListener.VoidDelegate(ProcessAchievementButton);
		UIEventListener.Get(_googlePlayGameButton.gameObject).onClick += new UIEventListener.VoidDelegate(ProcessGooglePlayGameButton);
		UIEventListener.Get(_rouletteButton.gameObject).onClick += new UIEventListener.VoidDelegate(OnAdsRoulette);

		// The mail badge and its count label are found relative to the mail button rather than the
		// root.
		_mailNotificationUI = _mailButton.transform.Find("Sprite_Notification").gameObject;
		_mailCountLabel = _mailNotificationUI.transform.Find("Label").GetComponent<UILabel>();

		// Guests make no server mail request. Instead, the roulette cooldown is restored from a
		// PlayerPrefs string, so it survives restarts. DateTime.Parse throws FormatException if
		// the stored text is not a valid date.
		if (UserInformationManager.GetSharedInstance().GetIsGuestMode() == false)
			GetMailList();
		else
		{
			if (PlayerPrefs.HasKey("GUSET_ROULETTE_COOL"))
			{
				DateTime cool = DateTime.Parse(PlayerPrefs.GetString("GUSET_ROULETTE_COOL"));
				UserInformationManager.GetSharedInstance().SetAdsRouletteCool(cool);
			}
		}

		// The PvP lock sprite is hidden only when the stage-clear table has key 14 and the user is
		// either a guest or has a positive PvP time span. Otherwise the lock stays as the prefab
		// has it.
		if (UserInformationManager.GetSharedInstance().GetStageClearInfos().ContainsKey(14))
		{
			if (UserInformationManager.GetSharedInstance().GetIsGuestMode() || UserInformationManager.GetSharedInstance().GetPvpInfo().GetLeftTimeSpan().TotalMinutes > 0)
			{
				_pvpButton.transform.FindChild("Sprite_PvpLock").gameObject.SetActive(false);
			}
		}
	}

	void Start()
	{
	}


	/// <summary>
	/// Shows or hides the achievement button at once, without the fade and slide that the Google
	/// Play toggle uses.
	/// </summary>
	public void SetOnOffAchievementButton(bool isOn)
	{
		_achievementButton.gameObject.SetActive(isOn);
	}


	/// <summary>
	/// The cooldown is compared with DateTime.UtcNow, so it must be stored as UTC. Active state is
	/// only changed when the cooldown starts or ends, not on every step. Example: 3 min 5 s
	/// remaining gives "3:05". Only the Minutes component is printed, so 1 h 2 min 5 s also shows
	/// "2:05".
	/// </summary>
	void FixedUpdate()
	{
		if (UserInformationManager.GetSharedInstance().GetAdsRouletteCool() > DateTime.UtcNow)
		{
			if (_rouletteCool.gameObject.activeSelf == false)
			{
				_rouletteCool.gameObject.SetActive(true);
				_rouletteCoolBar.SetActive(true);
			}

			TimeSpan cool = UserInformationManager.GetSharedInstance().GetAdsRouletteCool() - DateTime.UtcNow;
			_rouletteCool.text = string.Format("{0}:{1:D2}", cool.Minutes, cool.Seconds);
		}
		else
		{
			if (_rouletteCool.gameObject.activeSelf == true)
			{
				_rouletteCool.gameObject.SetActive(false);
				_rouletteCoolBar.SetActive(false);
			}
		}
	}

	/// <summary>
	/// A network check runs first, and only a failure popup is shown when offline. Otherwise the
	/// roulette controller is created under the menu's parent before its shared instance is asked
	/// to pop the ads roulette.
	/// </summary>
	void OnAdsRoulette(GameObject go)
	{
		if (InternetChecker.GetSharedInstance().GetIsConnect() == false)
		{
			PopUpController.Instance(transform.parent, TextManager.Instance.GetText("ERR_TITLE_NETWORK_FAIL"), TextManager.Instance.GetText("ERR_MSG_NETWORK_FAIL"), false, null);
			return;
		}

		GlobalRouletteController.Instance(transform.parent);
		GlobalRouletteController.GetSharedInstance().PopAdsRoulette();
	}

	/// <summary>
	/// After opening the achievements view, the button is snapped to its open slot, 0.22 to the
	/// right of the Google Play button, the same target used by the slide-in tween.
	/// </summary>
	void ProcessAchievementButton(GameObject obj)
	{
		Singleton<AchieveMgr>.Instance.ShowAchievements();
		_achievementButton.transform.position = _googlePlayGameButton.transform.position + new Vector3(0.22f, 0, 0);

	}

	/// <summary>
	/// When not signed in, this tap only authenticates. The progress indicator is started before
	/// Authenticate, and the callback ends it on both success and failure. Success does nothing
	/// else, so a second tap is needed to open the achievement tab.
	/// </summary>
	void ProcessGooglePlayGameButton(GameObject obj)
	{
		Debug.Log("ProcessGooglePlayGameButton");

		if (Social.localUser.authenticated == false)
		{
			ProtocolProgressManager.GetSharedInstance(UICamera.mainCamera.transform).Begin(0.0f);
			Social.localUser.Authenticate((isSuccess) =>
											{
				if (isSuccess == true)
				{
				}
				else
				{
					PopUpController.Instance(UICamera.mainCamera.transform,
						TextManager.Instance.GetText("ERR_POP_TITLE_GOOGLE_LOGIN_FAIL"),
						TextManager.Instance.GetText("ERR_POP_TXT_GOOGLE_LOGIN_FAIL"),
						false, null);
				}
				ProtocolProgressManager.GetSharedInstance(UICamera.mainCamera.transform).End();
			}


			);
		}
		else
		{
			// The tab toggles on the button's active state. Opening activates it at the Google
			// Play button's position, fades the sprite and label to 1 over 0.5 s, and eases it
			// 0.22 to the right. Closing fades and slides it back; TabCloseEvent deactivates it
			// only when the tween finishes, so it stays visible while moving.
			bool activeState = _achievementButton.gameObject.activeSelf;

			if (activeState == false)
			{
				_achievementButton.gameObject.SetActive(true);
				Debug.Log(_achievementButton.transform.position);

				Vector3 targetPos = _googlePlayGameButton.transform.position + new Vector3(0.22f, 0, 0);
				_achievementButton.transform.position = _googlePlayGameButton.transform.position;

				TweenAlpha.Begin(_achivementSprite.gameObject, 0.5f, 1.0f);
				TweenAlpha.Begin(_achivementLabel.gameObject, 0.5f, 1.0f);

				TweenManager.GetSharedInstance().PositionEase(
					_achievementButton.gameObject, TweenManager.EaseType.Clerp, targetPos, 0.5f,
					false, null, null);
			}
			else
			{
				Vector3 targetPos = _googlePlayGameButton.transform.position;

				TweenAlpha.Begin(_achivementSprite.gameObject, 0.5f, 0.0f);
				TweenAlpha.Begin(_achivementLabel.gameObject, 0.5f, 0.0f);

				TweenManager.GetSharedInstance().PositionEase(
					_achievementButton.gameObject, TweenManager.EaseType.Clerp, targetPos, 0.5f,
					false, TabCloseEvent, null);
			}
		}
	}

	/// <summary>
	/// Tween-complete callback for the closing slide; deactivating it makes the next Google Play
	/// tap take the opening branch.
	/// </summary>
	void TabCloseEvent(System.Object sender)
	{
		_achievementButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// The click sound plays before the main menu's UI manager is disabled and the friend invite
	/// popup is created under the UI camera.
	/// </summary>
	void ProcessFriendButton(GameObject obj)
	{
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);

		if (GlobalMainMenuManager.GetInstance() != null)
		{
			GlobalMainMenuManager.GetInstance().SetEnableTkUIManager(false);
		}


		//여기에다가 instanciate!
		GlobalFriendInviteController.Instance(UICamera.mainCamera.transform);
	}

	/// <summary>
	/// Callback of the guest login prompt in the PvP handler. It only acts when the popup reports
	/// true, and then loads the Title scene.
	/// </summary>
	void OnLogin(bool isDone)
	{
		if (isDone)
		{
			LoadingSceneManager.GetSharedInstance().LoadingScene(SceneType.Title, SceneType.Title);
		}
	}

	/// <summary>
	/// Checks run in order. First, a non-guest with a PvP time span of 0 or less gets the
	/// maintenance popup. Next, a missing stage key 14 gets the stage notice. Then a guest is asked
	/// to log in. Only then does the PvP scene load.
	/// </summary>
	void ProcessPvPButton(GameObject obj)
	{
		//점검 임시로 확인
		if (!UserInformationManager.GetSharedInstance().GetIsGuestMode())
		{
			if (UserInformationManager.GetSharedInstance().GetPvpInfo().GetLeftTimeSpan().TotalMinutes <= 0)
			{
				PopUpController.Instance(transform.parent, TextManager.Instance.GetText("ERR_POP_TITLE_PVP_MAINTENANCE"), TextManager.Instance.GetText("ERR_POP_TEXT_PVP_MAINTENANCE"), false, null);
				return;
			}
		}

		if (!UserInformationManager.GetSharedInstance().GetStageClearInfos().ContainsKey(14))
		{
			PopUpController.Instance(transform.parent, TextManager.Instance.GetText("PVPNOTICE_TITLE"), TextManager.Instance.GetText("PVPNOTICE_15_TEXT"), false, null);
		}
		else if (UserInformationManager.GetSharedInstance().GetIsGuestMode())
		{
			PopUpController.Instance(transform.parent, TextManager.Instance.GetText("REQUIRE_LOGIN_TITLE"), TextManager.Instance.GetText("REQUIRE_LOGIN_TEXT"), true, OnLogin);
		}
		else
		{
			// Back-button events are cleared and the button is disabled so a second tap cannot
			// start another load. The defines are set before LoadingScene is called.
			AndroidBackButtonManager.GetSharedInstance().ClearBackButtonEvent();

			_pvpButton.isEnabled = false;
			UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
			DefineManager.Instance().SetDefine(DefineType.COSTUMESHOP, 0);
			DefineManager.Instance().SetDefine(DefineType.PVPFIRSTLOGIN, 1);
			DefineManager.Instance().SetDefine(DefineType.PVPINGAMETUTORIAL, "PVPTUTORIAL_YES");
			LoadingSceneManager.GetSharedInstance().LoadingScene(SceneType.Pvp, SceneType.Title);
		}
	}

	void ProcessCharacterButton(GameObject obj)
	{
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);

		GlobalCharacterShopController.Instance(UICamera.mainCamera.transform);
		if (GlobalMainMenuManager.GetInstance() != null)
		{
			GlobalMainMenuManager.GetInstance().SetEnableTkUIManager(false);
		}
	}

	void ProcessSettingButton(GameObject obj)
	{
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);

		GlobalSettingController.Instance(UICamera.mainCamera.transform);

		if (GlobalMainMenuManager.GetInstance() != null)
		{
			GlobalMainMenuManager.GetInstance().SetEnableTkUIManager(false);
		}
	}

	void ProcessMailButton(GameObject obj)
	{
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
		Debug.Log("Click Mailbox");

		//여기에 메일 인스턴시에이트!!
		GlobalMailBoxController.Instance(UICamera.mainCamera.transform);

		if (GlobalMainMenuManager.GetInstance() != null)
		{
			GlobalMainMenuManager.GetInstance().SetEnableTkUIManager(false);
		}
	}

	/// <summary>
	/// The badge count is the number of mails in the user-information store. An empty list hides
	/// the badge instead of showing 0.
	/// </summary>
	public void SetMailboxNotiUI()
	{
		if (UserInformationManager.GetSharedInstance().GetMails().Count > 0)
		{
			_mailNotificationUI.gameObject.SetActive(true);
			_mailCountLabel.text = UserInformationManager.GetSharedInstance().GetMails().Count.ToString();
		}
		else
		{
			_mailNotificationUI.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Skipped while the PvP socket is connected. The response refreshes the badge through the
	/// static instance rather than this object. Error codes that WebProtocolErrorManager does not
	/// handle fall back to the unknown-error popup.
	/// </summary>
	void GetMailList()
	{
		if (PvPSocketManager.Instance.GetIsConnect())
			return;

		WebServerManagerInstance subIns = WebServerManagerInstance.Instance();

		WebServerManagerInstance.RequstDelegate requestDel = () =>
		{
			WebProtocol.ToServer.GetMail req = new WebProtocol.ToServer.GetMail();

			return req;
		};

		WebServerManagerInstance.ResponseDelegate responseDel = (WebProtocol.Response res) =>
		{
			WebProtocol.ToClient.GetMail response = res as WebProtocol.ToClient.GetMail;

			if (response.code == (int)eWebErrorCode.SUCCESS)
			{
				GlobalBottomMenuController.GetInstance().SetMailboxNotiUI();
			}
			else
			{
				if (WebProtocolErrorManager.ManagingWebWebProtocolError(this.transform.parent, response.code) == true)
				{
					//nothing..
				}
				else
				{
					PopUpController.InstanceUnknownError(this.transform.parent);
				}
			}
		};

		// A false return means the request was not started. The progress indicator is ended and a
		// network error popup is shown, with code 304 formatted into its text.
		if (subIns.AsyncProcess(requestDel, responseDel) == false)
		{
			ProtocolProgressManager.GetSharedInstance(transform.parent).End();

			PopUpController.Instance(transform.parent,
				TextManager.Instance.GetText("ERR_POP_TITLE_NETWORK_ERROR"),
				TextManager.Instance.GetTextFormat("ERR_POP_TEXT_NETWORK_ERROR", (int)eWebErrorCode.ERR_POP_TITLE_NETWORK_ERROR_304),
				false, null);
		}
	}

}
