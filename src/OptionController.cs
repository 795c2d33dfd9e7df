using UnityEngine;
using System;

public class OptionController : SceneBehaviour 
{
//	*******************************************************************
// **********  static
// *******************************************************************
	private const string _prefabPath = "Prefabs/0_UI/Main/Setting_UI";
// **********  Singleton
	private static OptionController _instance = null;
	/// <summary>
	/// Creates the popup by passing t and the prefab path to SceneBehaviour.AddStaticChild and
	/// adding a new OptionController to the object it returns. When t is null it returns null and
	/// creates nothing. Each successful call overwrites _instance, so GetInstance reports only the
	/// most recently created popup.
	/// </summary>
	public static OptionController Instance( Transform t)
	{
		if( t == null)
			return null;

		// Because the component is added with AddComponent, Unity runs its Awake during this call
		// if the object is active. That happens before the reference is stored in _instance or
		// returned.
		_instance = SceneBehaviour.AddStaticChild( t, _prefabPath).AddComponent<OptionController>();

		return _instance;
	}	
	
	public static OptionController GetInstance()
	{
		// Returns whatever the last Instance call stored, which is null before any call. The field
		// is assigned only in Instance, so it still holds the reference after EndCloseTween
		// destroys the object.
		return _instance;
	}
	
// *******************************************************************
// **********   field  
// *******************************************************************
// 옵션 팝업 오브젝트
	GameObject _tweenObject;
// BGM 버튼 오브젝트
	UIButton _BGMButton;
// SE 버튼 오브젝트
	UIButton _SEButton;
// 알림 버튼 UIButton
	UIButton _alertButton;
// BGM 체크 오브젝트
	UISprite _BGMCheckSprite;
// SE 체크 오브젝트
	UISprite _SECheckSprite;
// alert 체크 오브젝트
	UISprite _alertCheckSprite;
// 계정 탈퇴 버튼 오브젝트
	UIButton _dropButton;
// 버전 정보 문구
	UILabel _userInfoIndexLabel;
// 버전 정보 버튼 오브젝트
	UILabel _userInformationLabel;
// CS 버튼 오브젝트
	UIButton _CSButton;
// 게임도움말 버튼 오브젝트
	UIButton _helpButton;
// 쿠폰 버튼
	UIButton _couponButton;
// 로그아웃 버튼 오브젝트
	UIButton _logoutButton;
// 닫기 버튼 오브젝트
	UIButton _closeButton;
// 딤 배경
	UISprite _backgroundSprite;
// 제 3자 사진 보이기  버튼 오브젝트
	UIButton _3rdShowPicButton;
// 제 3자 사진 보이기 체크 오브젝트
	UISprite _3rdShowPicCheck;
		
// *******************************************************************
// **********   function
// *******************************************************************
//	*******************************************************************	
// **********  Unity 함수
// *******************************************************************
	void Awake()
	{
		// Awake caches every widget by a fixed hierarchy path inside the prefab and then wires the
		// click handlers. If a child is renamed or moved in the prefab, FindChild returns null and
		// the chained .gameObject or GetComponent call throws.
		_tweenObject = transform.FindChild("TweenObject").gameObject;
		// Parks the panel 1000 units above centre so Start can ease it down to Vector3.zero.
		// ProcessCloseButton eases it back to this same position before the object is destroyed.
		_tweenObject.transform.localPosition = new Vector3( 0, 1000);

		_BGMButton = transform.FindChild("TweenObject/GameSetting/Sound/Button").GetComponent<UIButton>();
		_SEButton = transform.FindChild("TweenObject/GameSetting/Fx/Button").GetComponent<UIButton>();
		_alertButton = transform.FindChild("TweenObject/GameSetting/Push/Button").GetComponent<UIButton>();
		// The check sprites are children of their buttons. Each sprite's active state, not the
		// button's state, is what shows whether the option is on.
		_BGMCheckSprite = transform.FindChild("TweenObject/GameSetting/Sound/Button/Sprite").GetComponent<UISprite>();
		_SECheckSprite = transform.FindChild("TweenObject/GameSetting/Fx/Button/Sprite").GetComponent<UISprite>();
		_alertCheckSprite = transform.FindChild("TweenObject/GameSetting/Push/Button/Sprite").GetComponent<UISprite>();
		_dropButton = transform.FindChild("TweenObject/GameSetting/Button_Delete_Account/").GetComponent<UIButton>();
		_userInfoIndexLabel = transform.FindChild("TweenObject/GameSetting/Title_Info/Label_Info_Index").GetComponent<UILabel>();
		_userInformationLabel = transform.FindChild("TweenObject/GameSetting/Title_Info/Label_Info").GetComponent<UILabel>();
		_CSButton = transform.FindChild("TweenObject/Button_Cs").GetComponent<UIButton>();
		_helpButton = transform.FindChild("TweenObject/Button_Help").GetComponent<UIButton>();
		_couponButton = transform.FindChild("TweenObject/Button_Coupon").GetComponent<UIButton>();
		_logoutButton = transform.FindChild("TweenObject/BottomButtons/Button_Logout").GetComponent<UIButton>();
		// The coupon button is hidden right after lookup, but its click handler is still
		// registered below.
		_couponButton.gameObject.SetActive( false);
		_closeButton = transform.FindChild("TweenObject/Button_Close").GetComponent<UIButton>();
		_backgroundSprite = transform.FindChild("Sprite_Black").GetComponent<UISprite>();
		// The dim background gets a fixed 1500 by 1136 size, set here rather than taken from the
		// prefab.
		_backgroundSprite.width = 1500;
		_backgroundSprite.height = 1136;
		
		_3rdShowPicButton = transform.FindChild("TweenObject/GameSetting/3rd/Button").GetComponent<UIButton>();
		_3rdShowPicCheck = transform.FindChild("TweenObject/GameSetting/3rd/Button/Sprite").GetComponent<UISprite>();
		
        // UIEventListener.Get returns the listener on each button's GameObject, adding one if none
        // exists. The handler is appended with +=, so a click calls the matching Process method
        // with the clicked GameObject as sender.
        UIEventListener.Get(_BGMButton.gameObject).onClick += ProcessBGMButton;		
        UIEventListener.Get(_SEButton.gameObject).onClick += ProcessSEButton;
        UIEventListener.Get(_alertButton.gameObject).onClick += ProcessAlertButton;
        UIEventListener.Get(_dropButton.gameObject).onClick += ProcessDropButton;
        UIEventListener.Get(_CSButton.gameObject).onClick += ProcessCSButton;
        UIEventListener.Get(_helpButton.gameObject).onClick += ProcessHelpButton;
        UIEventListener.Get(_couponButton.gameObject).onClick += ProcessCouponButton;
        UIEventListener.Get(_logoutButton.gameObject).onClick += ProcessLogOutButton;
		UIEventListener.Get(_3rdShowPicButton.gameObject).onClick += Process3rdShowPicButton;
        UIEventListener.Get(_closeButton.gameObject).onClick += ProcessCloseButton;
	}
	
	// Use this for initialization
	void Start () 
	{
		// 팝업 오픈
		TweenManager.GetSharedInstance().PositionEase(_tweenObject, TweenManager.EaseType.EaseOutBack, Vector3.zero, 0.3f, true);
		// The background fades to full alpha over the same 0.3 seconds as the panel slide, so both
		// animations finish together.
		TweenAlpha.Begin( _backgroundSprite.gameObject, 0.3f, 1.0f);
		
		// Plays the Popup sound on opening; ProcessCloseButton plays the same sound when closing.
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Popup);
		// Init runs after the opening tween and sound have started, so the checks and labels are
		// filled while the panel slides in. Every widget field Init uses was assigned in Awake,
		// which Unity runs before Start.
		Init();
	}
	
//	*******************************************************************	
// **********  속성 정의 함수
// *******************************************************************	
	void Init() 
	{
		// Each DefineManager switch is compared by its string form with "on". Any other value,
		// including "off", leaves the check sprite hidden.
		_BGMCheckSprite.gameObject.SetActive( DefineManager.Instance().GetDefine( DefineType.SOUND_BGM).ToString() == "on" ? true : false);
		_SECheckSprite.gameObject.SetActive( DefineManager.Instance().GetDefine( DefineType.SOUND_SE).ToString() == "on" ? true : false);
		_alertCheckSprite.gameObject.SetActive( DefineManager.Instance().GetDefine( DefineType.ALERT).ToString() == "on" ? true : false);
		// The third-party picture option is read from UserInformationManager rather than
		// DefineManager. It is changed only after the server replies in WebServer3rdShowPic.
		_3rdShowPicCheck.gameObject.SetActive(UserInformationManager.GetSharedInstance().GetIs3rdShowPic());

		// 게스트 유저의 경우
		if( UserInformationManager.GetSharedInstance().GetIsGuestMode())
		{
			// In guest mode, account deletion is hidden and the info caption shows text index 145.
			// The info line shows only the version, and the logout button is relabelled with text
			// index 147.
			_dropButton.gameObject.SetActive(false);
			_userInfoIndexLabel.text = StageTextScirptController.Instance.GetTextIndex(145);
			_userInformationLabel.text = VersionManager.GetSharedInstance().GetVersion();
			_logoutButton.transform.FindChild("Background/Label").GetComponent<UILabel>().text = StageTextScirptController.Instance.GetTextIndex( 147);
		}
		else if( UserInformationManager.GetSharedInstance().GetIsReviewMode())
		{
			// Review mode matches the guest branch, except that the logout button keeps its prefab
			// label.
			_dropButton.gameObject.SetActive(false);
			_userInfoIndexLabel.text = StageTextScirptController.Instance.GetTextIndex(145);
			_userInformationLabel.text = VersionManager.GetSharedInstance().GetVersion();
		}
		else
		{
			// UserInfomation + 버전
			_userInformationLabel.text = UserInformationManager.GetSharedInstance().GetUserID() + "\n\n" + VersionManager.GetSharedInstance().GetVersion();
		}	
	}
	
//	*******************************************************************	
// **********  이벤트 정의 함수
// *******************************************************************
	
    // BGM ON OFF
    void ProcessBGMButton( GameObject sender)
    {
        Debug.Log(sender.name);
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);

		// Flips the stored BGM value between "on" and "off" and mutes or unmutes the music to
		// match. Any value other than "on" is treated as off, so it turns music on. Example: a
		// stored "on" writes "off", calls MuteBgm(true), and the check sprite, re-read from
		// DefineManager afterwards, is hidden.
		if( DefineManager.Instance().GetDefine( DefineType.SOUND_BGM).ToString() == "on")
		{
			DefineManager.Instance().SetDefine( DefineType.SOUND_BGM, "off");
			UISoundManager.GetShardInstance().MuteBgm( true);
		}
		else
		{	
        	DefineManager.Instance().SetDefine( DefineType.SOUND_BGM, "on");
        	UISoundManager.GetShardInstance().MuteBgm( false);
		}	
		_BGMCheckSprite.gameObject.SetActive( DefineManager.Instance().GetDefine( DefineType.SOUND_BGM).ToString() == "on" ? true : false);
    }

    // SE ON OFF
    void ProcessSEButton( GameObject sender)
    {
        Debug.Log(sender.name);
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);

		// Uses the same toggle pattern as ProcessBGMButton, applied to effect sounds through
		// MuteSFX. The button click effect is requested before the mute changes.
		if( DefineManager.Instance().GetDefine( DefineType.SOUND_SE).ToString() == "on")
		{
			DefineManager.Instance().SetDefine( DefineType.SOUND_SE, "off");
			UISoundManager.GetShardInstance().MuteSFX( true);
		}
		else
		{	
        	DefineManager.Instance().SetDefine( DefineType.SOUND_SE, "on");
        	UISoundManager.GetShardInstance().MuteSFX( false);
		}	
		_SECheckSprite.gameObject.SetActive( DefineManager.Instance().GetDefine( DefineType.SOUND_SE).ToString() == "on" ? true : false);
    }

    // alert ON OFF
    void ProcessAlertButton( GameObject sender)
    {
        Debug.Log(sender.name);
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);

		// Only the stored ALERT value and its check sprite change here. No sound manager or server
		// call is made.
		if( DefineManager.Instance().GetDefine( DefineType.ALERT).ToString() == "on")
		{
			DefineManager.Instance().SetDefine( DefineType.ALERT, "off");
		}
		else
		{	
        	DefineManager.Instance().SetDefine( DefineType.ALERT, "on");
		}	
		_alertCheckSprite.gameObject.SetActive( DefineManager.Instance().GetDefine( DefineType.ALERT).ToString() == "on" ? true : false);		
    }
	

// *******************************************************************
	// ---------- 서버 관련 함수----------
// ********************************************************************* 
	// 비차단 메시지 설정하기
	void SetBlock(bool isBool)
	{
		// The isBool argument is not read; every call issues the same request through
		// SetMessageBlock.
		SetMessageBlock();
	}
	
	/// <summary>
	/// Sends a ReceiveHeartSwitch request with no fields set here. On success it flips the locally
	/// stored receive-block-heart flag, so both the request and the local change act as plain
	/// toggles.
	/// </summary>
	void SetMessageBlock()
	{
		WebServerManagerInstance wm = WebServerManagerInstance.Instance();

		// The request delegate opens the progress popup under the parent transform and builds the
		// outgoing message. It is handed to AsyncProcess together with the response delegate sd.
		WebServerManagerInstance.RequstDelegate rd = delegate() 
		{
			ProtocolProgressManager.GetSharedInstance( gameObject.transform.parent).Begin( 0);
			
			WebProtocol.ToServer.ReceiveHeartSwitch heart = new WebProtocol.ToServer.ReceiveHeartSwitch();

			return heart;
		};

		WebServerManagerInstance.ResponseDelegate sd = delegate(WebProtocol.Response res) {

			// 프로토콜 프로그래스 팝업 끄기
			ProtocolProgressManager.GetSharedInstance( gameObject.transform.parent).End();
			
			// UI Process 실행
			WebProtocol.ToClient.ReceiveHeartSwitch recvData = res as WebProtocol.ToClient.ReceiveHeartSwitch;

			// A code of 0 means success. The local flag is negated by reading it and writing back
			// its opposite, and _alertCheckSprite is then set from the new value. This is the same
			// sprite that ProcessAlertButton drives from DefineManager.
			if( recvData.code == 0)
			{
				// 옵셋 값을 읽어서 그대로 넣어주면 알아서 체크된다
				UserInformationManager.GetSharedInstance().SetReceiveBlockHeart( !UserInformationManager.GetSharedInstance().GetReceiveBlockHeart() );

				if (UserInformationManager.GetSharedInstance().GetReceiveBlockHeart())
				{
					_alertCheckSprite.gameObject.SetActive (true);
				}
				else
				{	
					_alertCheckSprite.gameObject.SetActive (false);
				}
			}
			// 실패
			else
			{
				// 네트워크 에러
				if( WebProtocolErrorManager.ManagingWebWebProtocolError( transform.parent, recvData.code, RetryConnect))
					return;
				
				// 알수없는 에러
				PopUpController.InstanceUnknownError( transform.parent);
			}
			
		};
		
		// 네트워크 요청
		bool isNetworkError = wm.AsyncProcess( rd, sd);
		
		// 네트워크 에러
		if( isNetworkError == false)
		{
			// When AsyncProcess returns false, the code treats it as a network failure. It closes
			// the progress popup and shows an error popup whose callback, RetryConnect, repeats
			// the whole request.
			ProtocolProgressManager.GetSharedInstance( transform.parent).End();
			
			PopUpController.Instance( transform.parent, TextManager.Instance.GetText("ERR_POP_TITLE_NETWORK_ERROR"), 
								     TextManager.Instance.GetTextFormat("ERR_POP_TEXT_NETWORK_ERROR", 307), false, RetryConnect);
		}
	}
	
	/// <summary>
	/// Retry callback for the error popups. The bool it receives is ignored, and SetMessageBlock is
	/// called again every time.
	/// </summary>
	void RetryConnect( bool isBool)
	{
		SetMessageBlock();
	}

// *******************************************************************
	// ----------- 계정 삭제 -----------
// *******************************************************************		
    // 팝업 띄운다. 
    void ProcessDropButton( GameObject sender)
    {
        Debug.Log(sender.name);
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
		
		// The first confirmation uses PopUpController with text indices 51 and 29 and the true
		// flag, and its answer goes to UserDrop1.
		PopUpController.Instance( transform.parent, StageTextScirptController.Instance.GetTextIndex( 51), StageTextScirptController.Instance.GetTextIndex( 29), true, UserDrop1);
    }

	// 2중으로 한번 더 물어본다
	void UserDrop1( bool isDrop)
	{
		// Cancel 버튼 누르면 팝업 제거
		if( isDrop == false)
			return;
			
		// A second confirmation, with text index 30, appears only when the first popup answered
		// true. Its answer goes to UserDrop2.
		YesNoPopUpController.Instance( transform.parent, StageTextScirptController.Instance.GetTextIndex( 51), StageTextScirptController.Instance.GetTextIndex( 30), UserDrop2);
	}
	
	void UserDrop2( bool isDrop)
	{
		// Cancel 버튼 누르면 YesNo 팝업 제거
		if( isDrop == false)
			return;	
	}
	
	// 서버에 드랍 했으니까 클리어 데이터 해준다
	void ClearData( int clearType)
	{
		// 이번 버전 가지구 있는다.
		string gameVersion = PlayerPrefs.GetString("GAME_VERSION");
			
		// 초기 셋팅으로 돌려준다.
		PlayerPrefs.DeleteAll();
		
		// DefineManager.Init runs after DeleteAll and before GAME_VERSION is written back, so at
		// that moment PlayerPrefs holds no keys.
		DefineManager.Instance().Init();	
		// 다시 버전 정보 저장해준다.
		PlayerPrefs.SetString("GAME_VERSION", gameVersion);	
		
		// 리로드
		UISoundManager.GetShardInstance().PauseBackgroundMusic( UISoundManager.BGMType.MainScene);
		
		// The web picture, user information and downloaded content managers are cleared before
		// LoadingScene is called with SceneType.CI and SceneType.Title.
		WebPicController.GetSharedInstance().ClearData();
		UserInformationManager.GetSharedInstance().ClearData();
		DownloadContentsManager.GetSharedInstance().ClearData();
		
		// 로딩 Next Scene 으로 넘어간다.
		LoadingSceneManager.GetSharedInstance().LoadingScene( SceneType.CI, SceneType.Title);
	}
		
// *******************************************************************
    // CS 버튼
    void ProcessCSButton( GameObject sender)
    {
        // The CS, help and coupon handlers only log the sender name and play the button sound.
        Debug.Log(sender.name);
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
        
    }

    // 도움말 버튼
    void ProcessHelpButton( GameObject sender)
    {
        Debug.Log(sender.name);
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
        
    }

    // 쿠폰 버튼
    void ProcessCouponButton( GameObject sender)
    {
        Debug.Log(sender.name);
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
        
    }
// *******************************************************************
// LogOut 버튼
    void ProcessLogOutButton( GameObject sender)
    {
        Debug.Log(sender.name);
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
		// Guests and other users see the same title but different message indices: 146 for guests
		// and 72 otherwise. Both popups send the answer to LogOut.
		if( UserInformationManager.GetSharedInstance().GetIsGuestMode())
		    PopUpController.Instance( transform.parent, TextManager.Instance.GetText("PVPNOTICE_TITLE"), StageTextScirptController.Instance.GetTextIndex( 146), true, LogOut);
		else
		    PopUpController.Instance( transform.parent, TextManager.Instance.GetText("PVPNOTICE_TITLE"), StageTextScirptController.Instance.GetTextIndex( 72), true, LogOut);
    }

	void LogOut(bool isBool)
	{
		if( isBool == false)
			return;
			
		// A true answer only disables the logout button; a false answer returns first and leaves
		// the button enabled.
		_logoutButton.isEnabled = false;
	}

// *******************************************************************
    // 팝업 닫기 버튼
    public void ProcessCloseButton( GameObject sender)
    {
		// Disabling the close button first stops a second click from starting another close tween
		// while this one runs.
		_closeButton.isEnabled = false;

        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
        // 팝업 트윈 닫아줌
		TweenManager.GetSharedInstance().PositionEase(_tweenObject, TweenManager.EaseType.EaseInBack, new Vector3( 0, 1000), 0.3f, true, EndCloseTween);
		// The panel eases back to (0, 1000) with EaseInBack while the background fades to alpha 0,
		// both over 0.3 seconds. EndCloseTween, passed as the tween callback, destroys the popup
		// when the slide ends.
		TweenAlpha.Begin( _backgroundSprite.gameObject, 0.3f, 0.0f);
		
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Popup);
    }
	
// *******************************************************************	
	// 제 3자 사진 보이기 버튼 버튼
	public void Process3rdShowPicButton( GameObject sender)
	{
		// The button is re-enabled only when the server reply has code 0, so taps during the
		// request are ignored.
		_3rdShowPicButton.isEnabled = false;

        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
		
		WebServer3rdShowPic();
	}
	
	void WebServer3rdShowPic()
	{
		// 서버에 연결해서 데이터를 등록한다.
		WebServerManagerInstance wm = WebServerManagerInstance.Instance();

		WebServerManagerInstance.RequstDelegate rd = delegate() 
		{
			ProtocolProgressManager.GetSharedInstance( gameObject.transform.parent).Begin( 0);
			
			WebProtocol.ToServer.SetShowPic show = new WebProtocol.ToServer.SetShowPic();
			// The request asks for the opposite of the current local value; for example, a local
			// true sends isshow false. The local value itself is not changed here.
			show.isshow = !UserInformationManager.GetSharedInstance().GetIs3rdShowPic();
			
			return show;
		};

		WebServerManagerInstance.ResponseDelegate sd = delegate(WebProtocol.Response res) {

			// 프로토콜 프로그래스 팝업 끄기
			ProtocolProgressManager.GetSharedInstance( gameObject.transform.parent).End();
			
			// UI Process 실행
			WebProtocol.ToClient.SetShowPic recvData = res as WebProtocol.ToClient.SetShowPic;
			
			if( recvData.code == 0)
			{
				_3rdShowPicButton.isEnabled = true;
				// The stored flag is set from isshowtoggle in the server reply, not from the value
				// that was sent. The check sprite is then read back from UserInformationManager.
				UserInformationManager.GetSharedInstance().SetIs3rdShowPic(recvData.isshowtoggle);
				_3rdShowPicCheck.gameObject.SetActive(UserInformationManager.GetSharedInstance().GetIs3rdShowPic());
			}
			// 실패
			else
			{
				// 네트워크 에러
				if( WebProtocolErrorManager.ManagingWebWebProtocolError( transform.parent, recvData.code, Retry3rdConnect))
					return;
				
				// 알수없는 에러
				PopUpController.InstanceUnknownError( transform.parent);
			}
			
		};
		
		// 네트워크 요청
		bool isNetworkError = wm.AsyncProcess( rd, sd);
		
		// 네트워크 에러
		if( isNetworkError == false)
		{
			// Handles network failure the same way as SetMessageBlock, with Retry3rdConnect as the
			// callback that sends the request again.
			ProtocolProgressManager.GetSharedInstance( transform.parent).End();
			
			PopUpController.Instance( transform.parent, TextManager.Instance.GetText("ERR_POP_TITLE_NETWORK_ERROR"), 
								     TextManager.Instance.GetTextFormat("ERR_POP_TEXT_NETWORK_ERROR", 307), false, Retry3rdConnect);
		}
	}
	
	void Retry3rdConnect( bool isBool)
	{
		WebServer3rdShowPic();
	}
// *******************************************************************

    void EndCloseTween(System.Object sender)
    {
    	// Called by TweenManager when the close slide finishes. Destroying this GameObject removes
    	// the whole popup, including every child found in Awake.
    	Destroy( gameObject);
	} 

// *******************************************************************
	// ServerManager 함수 호출 결과 받아서 Process 처리함.
	public void ProcessPopup( int uiType, int returnCode, string returnMessage)
	{
		// Only logs the three values it receives; no UI state changes.
		Debug.Log("uiType : " + uiType + " returnCode : " + returnCode + " returnMessage : " + returnMessage);
	}
}
