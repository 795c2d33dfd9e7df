/*
 * Builds the settings window from a prefab and wires its buttons for background music, sound
 * effects, platform social sign-in through Social.localUser, a support page, language selection
 * and Facebook login or logout. Instance attaches the controller to what AddStaticChild returns,
 * and Awake then looks up each child widget by path and hooks its click handler. Start applies the
 * stored sound settings and registers the Android back-button handler. The sound toggles flip an
 * "on"/"off" value in DefineManager and then resync the button look and the mute state. Closing
 * slides the panel upward, unregisters the back handler and destroys the object when the tween
 * ends.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using Facebook.Unity;

public class GlobalSettingController : SceneBehaviour
{
	/// <summary>
	/// Resources path of the prefab that Instance places under the given parent.
	/// </summary>
	private const string _prefabPath = "Prefabs/00_UI_New/UI_Setting";
	private UIButton _closeButton; // 셋팅창 닫기
	private UIButton _bgmButton; // 배경음 온오프
	private UIButton _sfxButton; // 효과음 온오프
	private UIButton _gpgsButton; // 구글 플레이 게임스 로그인
	private UIButton _supportButton; // 고객센터
	private UIButton _facebookloginButton; // 페북 로그인
	private UISprite _backgroundSprte;
	/// <summary>
	/// Parent of the buttons and the only object the close tween moves.
	/// </summary>
	private GameObject _tweenObject; // 트윈 오브젝트

	private UIButton _languageButton;
	private UISprite _flagSprite;


	#region singleton
	/// <summary>
	/// Controller from the most recent Instance call, returned by GetSharedInstance; each call
	/// replaces it.
	/// </summary>
	private static GlobalSettingController _instance = null;

	/// <summary>
	/// A null t returns null and creates nothing; otherwise each call adds a new controller
	/// component to whatever AddStaticChild returns and makes it the shared instance.
	/// </summary>
	public static GlobalSettingController Instance(Transform t)
	{
		if (t == null)
		{
			return null;
		}

		GameObject insObject = AddStaticChild(t, _prefabPath);
		GlobalSettingController globalBottomMenuInst = insObject.AddComponent<GlobalSettingController>();
		_instance = globalBottomMenuInst;

		return globalBottomMenuInst;
	}

	public static GlobalSettingController GetSharedInstance()
	{
		return _instance;
	}
	#endregion

	private void Awake()
	{
		// Lookups use fixed child names from the prefab; a renamed child makes FindChild return
		// null, and the following gameObject or GetComponent access then throws.
		_tweenObject = transform.FindChild("TweenObject").gameObject;
		_backgroundSprte = transform.FindChild("Background").GetComponent<UISprite>();

		_closeButton = _tweenObject.transform.FindChild("Button_Close").GetComponent<UIButton>();
		_bgmButton = _tweenObject.transform.FindChild("Button_Bgm").GetComponent<UIButton>();
		_sfxButton = _tweenObject.transform.FindChild("Button_EffectSound").GetComponent<UIButton>();
        _gpgsButton = _tweenObject.transform.FindChild("Button_GoogleGameService").GetComponent<UIButton>();
        // A user who is already signed in starts with this button disabled, the same state a
        // successful sign-in sets in ProcessGPGSButton.
        if (UnityEngine.Social.localUser.authenticated)
            _gpgsButton.isEnabled = false;
		_supportButton = _tweenObject.transform.FindChild("Button_Start").GetComponent<UIButton>();
		_facebookloginButton = _tweenObject.transform.FindChild("Button_Facebook").GetComponent<UIButton>();

		Transform languageFlag = _tweenObject.transform.FindChild("LanguageFlag");
		_languageButton = _tweenObject.transform.FindChild("Button_Language").GetComponent<UIButton>();
		_flagSprite = _languageButton.transform.FindChild("Sprite_SelectFlag").GetComponent<UISprite>();

		// GetFlagSpriteName returns null for a language missing from its table, and that null is
		// assigned as is.
		_flagSprite.spriteName = GlobalSettingLanguageController.GetFlagSpriteName(TextManager.language);

		// Clicks arrive through NGUI's UIEventListener with the clicked GameObject, which none of
		// these handlers read.
		UIEventListener.Get(_closeButton.gameObject).onClick += ProcessCloseButton;
		UIEventListener.Get(_bgmButton.gameObject).onClick += ProcessBGMButton;
		UIEventListener.Get(_sfxButton.gameObject).onClick += ProcessSFXButton;
		UIEventListener.Get(_gpgsButton.gameObject).onClick += ProcessGPGSButton;
		UIEventListener.Get(_supportButton.gameObject).onClick += ProcessSupportButton;
		UIEventListener.Get(_languageButton.gameObject).onClick += ProcessLanguageButton;
		UIEventListener.Get(_facebookloginButton.gameObject).onClick += ProcessFacebookButton;

		//update facebook button text
		if(UserInformationManager.GetSharedInstance().GetIsGuestMode())
		{
			// Guest mode shows the login text and a signed-in user the logout text, matching the
			// two branches of ProcessFacebookButton.
			UILabel label = _facebookloginButton.gameObject.transform.FindChild("Label").transform.GetComponent<UILabel>();
			label.text = TextManager.Instance.GetText("SETTING_LOGIN");
		}
		else
		{
			UILabel label = _facebookloginButton.gameObject.transform.FindChild("Label").transform.GetComponent<UILabel>();
			label.text = TextManager.Instance.GetText("SETTING_LOGOUT");
		}
	}

	// Use this for initialization
	void Start ()
    {
        // Brings both sound buttons and the mute state in line with DefineManager before the first
        // frame.
        BGMButtonSetting();
		SFXButtonSetting();

		// Registered here and removed in ProcessCloseButton, so the Android back key closes this
		// window only while it is open.
		AndroidBackButtonManager.GetSharedInstance().SetBackButtonEvent(BackButtonEvent);
	}
	
	// Update is called once per frame
	void Update ()
    {
	}

	/// <summary>
	/// 페이스북 로그인 / 로그아웃
	/// </summary>
	/// <param name="obj">Object.</param>
	void ProcessFacebookButton(GameObject obj)
	{
		// The main menu's UI manager is re-enabled before leaving, in both branches.
		GlobalMainMenuManager.GetInstance().SetEnableTkUIManager(true);

		if(UserInformationManager.GetSharedInstance().GetIsGuestMode())
		{
			// Guests go straight to the title scene without any Facebook call; only a non-guest
			// user is logged out through FB.LogOut first.
			LoadingSceneManager.GetSharedInstance().LoadingScene(SceneType.Title, SceneType.Title);
			return;
		}
			
		FB.LogOut();
		LoadingSceneManager.GetSharedInstance().LoadingScene(SceneType.Title, SceneType.Title);
	}

	/// <summary>
	/// 고객센터 클릭
	/// </summary>
	/// <param name="obj">Object.</param>
	void ProcessSupportButton(GameObject obj)
	{		
		Debug.Log("Support Button");
		Application.OpenURL("http://support.example/contact");
	}

	/// <summary>
	/// 창닫기 클릭
	/// </summary>
	/// <param name="obj">Object.</param>
	void ProcessCloseButton(GameObject obj)
	{
		// Disabling the button first stops a second click from starting another tween and another
		// destroy.
		_closeButton.isEnabled = false;
		// Slides the panel 1000 units up over 0.3 seconds with an overshooting ease; when it ends,
		// the callback close destroys the whole window.
		TweenManager.GetSharedInstance().PositionEase(_tweenObject, TweenManager.EaseType.EaseOutBack, new Vector3(0.0f, 1000.0f, 0.0f), 0.3f, true, close);

		// The main menu may not exist here, so its UI manager is re-enabled only when it does.
		if (GlobalMainMenuManager.GetInstance() != null)
		{
			 GlobalMainMenuManager.GetInstance().SetEnableTkUIManager(true);
		}

		// Without this removal the back key would keep routing to a window that is about to be
		// destroyed.
		AndroidBackButtonManager.GetSharedInstance().RemoveBackButtonEvent(BackButtonEvent);
	}

	/// <summary>
	/// Passes null because ProcessCloseButton never reads its argument.
	/// </summary>
	private void BackButtonEvent()
	{
		ProcessCloseButton(null);
	}

	/// <summary>
	/// BGM 클릭
	/// </summary>
	/// <param name="obj">Object.</param>
	void ProcessBGMButton(GameObject obj)
	{
		// Any stored value other than "on" counts as off: "on" becomes "off", while "off" or any
		// unexpected value becomes "on".
		if(DefineManager.Instance().GetDefine(DefineType.SOUND_BGM).ToString() == "on")
			DefineManager.Instance().SetDefine(DefineType.SOUND_BGM, "off");
		else
			DefineManager.Instance().SetDefine(DefineType.SOUND_BGM, "on");
		
		print(DefineManager.Instance().GetDefine(DefineType.SOUND_BGM).ToString());

		// Resyncs after the write so the button look and the music mute follow the new value.
		BGMButtonSetting();
	}

	/// <summary>
	/// 효과음 클릭
	/// </summary>
	/// <param name="obj">Object.</param>
	void ProcessSFXButton(GameObject obj)
	{
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);

		// Same toggle rule as the music: only "on" flips to "off", and anything else becomes "on".
		if(DefineManager.Instance().GetDefine(DefineType.SOUND_SE).ToString() == "on")
			DefineManager.Instance().SetDefine(DefineType.SOUND_SE, "off");
		else
			DefineManager.Instance().SetDefine(DefineType.SOUND_SE, "on");
		
		print(DefineManager.Instance().GetDefine(DefineType.SOUND_SE).ToString());

		SFXButtonSetting();
	}

	/// <summary>
	/// 구글 게임 서비스 클릭
	/// </summary>
	/// <param name="obj">Object.</param>
	void ProcessGPGSButton(GameObject obj)
	{
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);

		if(!UnityEngine.Social.localUser.authenticated)
		{
            // Starts a progress indicator that the callback ends after either outcome.
            ProtocolProgressManager.GetSharedInstance(UICamera.mainCamera.transform).Begin(0.0f);
			UnityEngine.Social.localUser.Authenticate((bool isSuccess) =>
			{
				if(isSuccess)
				{
					// On success the bottom menu's achievement button is turned on and this button
					// is disabled, the same result as the already-signed-in branch below.
					GlobalBottomMenuController.Instance().SetOnOffAchievementButton(true);
					_gpgsButton.isEnabled = false;
				}
				else
				{
					// On failure an error popup is shown and the button stays enabled for another
					// try.
					PopUpController.Instance(UICamera.mainCamera.transform, TextManager.Instance.GetText("ERR_POP_TITLE_GOOGLE_LOGIN_FAIL"), TextManager.Instance.GetText("ERR_POP_TXT_GOOGLE_LOGIN_FAIL"), false);
				}
                ProtocolProgressManager.GetSharedInstance(UICamera.mainCamera.transform).End();
            });			
		}
		else
		{
			GlobalBottomMenuController.Instance().SetOnOffAchievementButton(true);
			_gpgsButton.isEnabled = false;
		}
	}

	/// <summary>
	/// 설정 언어 변경 버튼 클릭
	/// </summary>
	/// <param name="obj">Object.</param>
	void ProcessLanguageButton(GameObject obj)
	{
		// Opens the language window under this window's parent; this window is not closed and
		// stays beneath it.
		GlobalSettingLanguageController.Instance(transform.parent);
	}

	/// <summary>
	/// BGM 버튼 세팅
	/// </summary>
	void BGMButtonSetting()
    {
        // Applies both the look and the mute: "on" gives a white button with the off marker hidden
        // and music unmuted, and any other value gives grey with the marker shown and music muted.
        if (DefineManager.Instance().GetDefine(DefineType.SOUND_BGM).ToString() == "on")
        {
            _bgmButton.defaultColor = Color.white;
            _bgmButton.transform.FindChild("Sprite_Off").gameObject.SetActive(false);
			UISoundManager.GetShardInstance().MuteBgm(false);
        }
        else
        {
            // A grey tint of 150/255, about 0.59 per channel, marks the off state.
            _bgmButton.defaultColor = new Color(150f / 255f, 150f / 255f, 150f / 255f, 1f);
            _bgmButton.transform.FindChild("Sprite_Off").gameObject.SetActive(true);
			UISoundManager.GetShardInstance().MuteBgm(true);
        }
    }

	/// <summary>
	/// 효과음 버튼 세팅
	/// </summary>
	void SFXButtonSetting()
    {
        // Same rule as the music button, applied to the effect button and the effect mute.
        if (DefineManager.Instance().GetDefine(DefineType.SOUND_SE).ToString() == "on")
        {
            _sfxButton.defaultColor = Color.white;
            _sfxButton.transform.FindChild("Sprite_Off").gameObject.SetActive(false);
			UISoundManager.GetShardInstance().MuteSFX(false);
        }
        else
        {
            _sfxButton.defaultColor = new Color(150f / 255f, 150f / 255f, 150f / 255f, 1f);
            _sfxButton.transform.FindChild("Sprite_Off").gameObject.SetActive(true);
			UISoundManager.GetShardInstance().MuteSFX(true);
        }
    }

	/// <summary>
	/// Tween completion callback; destroying gameObject removes the whole window, background
	/// included.
	/// </summary>
	void close(object obj)
	{
		Destroy(gameObject);
	}
}
