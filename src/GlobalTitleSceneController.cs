/*
 * Runs the title screen and sends the player either into guest play or through Facebook login and
 * server authorization before the main scene loads. Awake finds the two buttons, applies the saved
 * sound settings, starts in guest mode and begins Play Games authentication. It then polls
 * connectivity until it is online and hooks up the Facebook callbacks. A successful Facebook login
 * leads to Authorized, which uploads any local save through PublishLocalData before loading the
 * main scene. Both buttons are hidden while a login or request is running and shown again when it
 * fails. The Android back button opens a quit confirmation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;

using UnityEngine.SocialPlatforms;
using UnityEngine.Advertisements;

public class GlobalTitleSceneController : MonoBehaviour {
	
	private UISprite 							_faceBookButton;
	private UISprite 							_gamePlayButton;
	
	
	private Dictionary<string, string> 			_fbFriendDic = new Dictionary<string, string>();
	/// <summary>
	/// Set by CheckInternet; once it becomes true the polling stops, so FacebookLoginButton sees
	/// true from then on.
	/// </summary>
	private bool 								isInternet;
	
	private WWW 								_versionWWW;
	private string 								_versionCheckURL = "https://play.google.com/store/apps/details?id=com.drarolio.fts";
	
	void Awake()
	{
		// The return value is discarded; the call only makes sure the shared checker exists before
		// CheckInternet queries it.
		InternetChecker.GetSharedInstance();
		// This is started before InitWidgets, but the coroutine waits 0.1 seconds before it
		// touches the button fields, so they are assigned by the time it uses them.
		StartCoroutine( CheckInternet () );
		InitWidgets ();
		InitSoundSetting();
		
		UserInformationManager.GetSharedInstance().SetIsGuestMode( true );
		
		GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
		
		Singleton<AchieveMgr>.Instance.Activate ();
		Singleton<AchieveMgr>.Instance.Authenticate ( GooglePlayLoginCallback );
		
		Debug.Log("TitleScene Awake");
	}
	
	void GooglePlayLoginCallback( bool authenticated )
	{
		if( authenticated == true )
		{
			Debug.Log("Authenticated Success");
		}
		else
		{
			Debug.Log("Authenticated Failed");
		}
	}
	
	void AdPlay()
	{
		if (Advertisement.IsReady())
		{
			ShowOptions options = new ShowOptions();
			options.resultCallback = result => {
				
				switch(result)
				{
				case ShowResult.Finished : 
					Debug.Log("Ad Complete");
					break;
				case ShowResult.Skipped :
					break;
				default:
					Debug.Log("Unity Ad Failed");
					break;
				}
			};
			
			
			Advertisement.Show(null, options);
		}
		else
		{
			Debug.Log("Unity Ad Not Ready");	
		}
	}
	void Start () {
		UISoundManager.GetShardInstance().PlayBackgroundMusic(UISoundManager.BGMType.TitleScene);
		AndroidBackButtonManager.GetSharedInstance().SetBackButtonEvent(BackButtonEvent);
		
		string version = "v." + VersionManager.GetSharedInstance().GetVersion();
		transform.FindChild("Camera/version").GetComponent<UILabel>().text = version;
		
		Debug.Log("Version : " + VersionManager.GetSharedInstance().GetVersion() + "-" + VersionManager.GetSharedInstance().GetVersionCode());
	}
	
	/// <summary>
	/// Checks every 0.2 seconds by starting a new copy of itself until _versionWWW is done, then
	/// logs whether the fetched page text contains the local version string.
	/// </summary>
	IEnumerator LoadPage()
	{
		yield return new WaitForSeconds(0.2f);
		if(_versionWWW.isDone)
		{
			string nowVersion = _versionWWW.text; 
			Debug.Log("IsCurrentVersion: " + nowVersion.Contains(VersionManager.GetSharedInstance().GetVersion()));
		}	
		else
		{
			StartCoroutine(LoadPage());
		}
	}
	
	
	/// <summary>
	/// While offline it keeps both buttons visible and restarts itself, so it checks again every
	/// 0.1 seconds. On the first online result it calls InitFacebook once and stops.
	/// </summary>
	IEnumerator CheckInternet()
	{
		yield return new WaitForSeconds(0.1f);
		
		isInternet = InternetChecker.GetSharedInstance().GetIsConnect();
		if( !isInternet )
		{
			_faceBookButton.gameObject.SetActive( true );
			_gamePlayButton.gameObject.SetActive( true );
			StartCoroutine( CheckInternet () );
		}
		else
		{
			InitFacebook();
		}
		
	}
	
	/// <summary>
	/// Hides both buttons first. If the SDK is already initialized they reappear at once; otherwise
	/// they stay hidden until AutoLoginComplete or FaceBookLoginComplete decides.
	/// </summary>
	void InitFacebook()
	{
		_faceBookButton.gameObject.SetActive( false );
		_gamePlayButton.gameObject.SetActive( false );
		
		if( FB.IsInitialized == true )
		{
			_faceBookButton.gameObject.SetActive( true );
			_gamePlayButton.gameObject.SetActive ( true );
		}
		else
		{
			FaceBookController.GetSharedInstance().SetAutoLoginCompleteEventDelgate( AutoLoginComplete );
			FaceBookController.GetSharedInstance().SetLoginCompleteEventDelgate( FaceBookLoginComplete );
		}
	}
		
	void InitWidgets()
	{
		_faceBookButton = transform.FindChild("Camera/FaceBook").GetComponent<UISprite>();
		_gamePlayButton = transform.FindChild("Camera/GamePlay").GetComponent<UISprite>();
		
		UIEventListener.Get( _faceBookButton.gameObject ).onClick += FacebookLoginButton;
		UIEventListener.Get( _gamePlayButton.gameObject ).onClick += GamePlayButton;	
	}
	
	void InitSoundSetting()
	{		
		// Only the exact string "on" unmutes a channel; any other value mutes it.
		if( DefineManager.Instance().GetDefine(DefineType.SOUND_BGM).ToString() == "on"  )
		{
			UISoundManager.GetShardInstance().MuteBgm(false);
		}
		else
		{
			UISoundManager.GetShardInstance().MuteBgm(true);
		}
		
		if( DefineManager.Instance().GetDefine( DefineType.SOUND_SE ).ToString() == "on" )
		{
			UISoundManager.GetShardInstance().MuteSFX(false);
		}
		else
		{
			UISoundManager.GetShardInstance().MuteSFX(true);
		}
	}
	
	void BackButtonEvent()
	{
		PopUpController.Instance(UICamera.mainCamera.transform, TextManager.Instance.GetText("POP_TITLE_QUIT"), TextManager.Instance.GetText("POP_TXT_QUIT"), true, QuitCallBack, false);
	}
	
	/// <summary>
	/// Quits only when the popup reports true.
	/// </summary>
	void QuitCallBack(bool isdone)
	{
		if(isdone)
			Application.Quit();
	}
	
	void FacebookLoginButton(GameObject obj)
	{
		// When offline it shows an error popup and returns before hiding the buttons, so the user
		// can still play as a guest.
		if( !isInternet )
		{
			PopUpController.Instance(transform, TextManager.Instance.GetText("ERR_POP_TITLE_CONNECT_FAIL"), TextManager.Instance.GetText("ERR_POP_TEXT_CONNECT_FAIL"), false, null, false);
			return;
		}
		_faceBookButton.gameObject.SetActive( false );
		_gamePlayButton.gameObject.SetActive( false );
		// If a session already exists, the SDK login is skipped and the completion handler runs
		// directly with success.
		if( FaceBookController.GetSharedInstance().IsFaceBookLoggedin() == false )
		FaceBookController.GetSharedInstance().FaceBookLogIn( FaceBookLoginComplete );
		else
		FaceBookLoginComplete( true );
	}
	
	/// <summary>
	/// On success it leaves guest mode and prepares the save-data manager before authorizing with
	/// the server. On failure it restores both buttons so the user can retry or play as a guest.
	/// </summary>
	void FaceBookLoginComplete( bool isSuccess )
	{
		Debug.Log("[[FaceBookLoginComplete]] " + isSuccess);
		if( isSuccess == true )
		{
			_faceBookButton.gameObject.SetActive( false );
			_gamePlayButton.gameObject.SetActive( false );
			
			UserInformationManager.GetSharedInstance().SetIsGuestMode( false );	
			
			UserSaveDataManager.Instance.Init();
			UserSaveDataManager.Instance.InitSetData(true);
			Authorized();		
		}
		else
		{
			_faceBookButton.gameObject.SetActive( true );
			_gamePlayButton.gameObject.SetActive( true );	
		}
	}
	
	void GamePlayButton( GameObject obj )
	{
		_faceBookButton.gameObject.SetActive( false );
		_gamePlayButton.gameObject.SetActive( false );
		
		UserInformationManager.GetSharedInstance().SetIsGuestMode( true );
		
		LoadingSceneManager.GetSharedInstance().LoadingScene( SceneType.Main, SceneType.Title );	
		
		// The result is unused; the call only makes sure the shared instance exists.
		GuestHeartManager.GetSharedInstance();
	}
	
	/// <summary>
	/// On success the buttons stay hidden and nothing else happens here; on failure both buttons
	/// come back.
	/// </summary>
	void AutoLoginComplete( bool isSuccess )
	{
		if( isSuccess == true )
		{
			_faceBookButton.gameObject.SetActive( false );
			_gamePlayButton.gameObject.SetActive( false );
		}	
		else
		{
			_faceBookButton.gameObject.SetActive( true );
			_gamePlayButton.gameObject.SetActive( true );
		}
	}
	
	/// <summary>
	/// The request delegate reads the user ID, nickname, picture URL and version only when the
	/// server core runs it. A response code of 0 marks the user authorized, then either uploads the
	/// existing local save or loads the main scene directly. Any other code is only logged.
	/// </summary>
	void Authorized()
	{
		WebServerManagerInstance core = WebServerManagerInstance.Instance();
		WebServerManagerInstance.RequstDelegate servertask = () => {
			
			WebProtocol.ToServer.Authorized auth = new WebProtocol.ToServer.Authorized();			
			
			string userID = UserInformationManager.GetSharedInstance().GetUserID();
			Debug.Log("UserID: " + userID);
			auth._externID 			= UserInformationManager.GetSharedInstance().GetUserID();
			auth._externNick 		= UserInformationManager.GetSharedInstance().GetNickName();
			auth._externPic 		= UserInformationManager.GetSharedInstance().GetProfileImageUrl();
			auth._secureSessionTicket 	= "1";
			auth._gameVersion		= VersionManager.GetSharedInstance().GetVersion();
			
			Debug.Log( auth._externNick );
			Debug.Log( auth._externPic );
			
			return auth; 
		}
		;
		
		WebServerManagerInstance.ResponseDelegate callback = (WebProtocol.Response res) =>{
			
			WebProtocol.ToClient.Authorized auth = res as WebProtocol.ToClient.Authorized;
			if(auth.code == 0)
			{
				UserInformationManager.GetSharedInstance().SetIsAuthorized(true);
				if(UserSaveDataManager.Instance.IsExixtFile())
				{
					PublishLocalData();
				}
				else
				{
					LoadingSceneManager.GetSharedInstance().LoadingScene(SceneType.Main, SceneType.Title);	
				}
			}
			else{
				Debug.Log("Error");
			}
		}
		;
		if( core.AsyncProcess(servertask, callback) == false )
		{
			return;
		}
	}
	
	/// <summary>
	/// Sends the wallet, items, costumes, selected costume and stage data from the local save. Code
	/// 0 deletes the local file so it is not uploaded again; on any other code the file is kept.
	/// The main scene loads either way.
	/// </summary>
	void PublishLocalData()
	{
		WebServerManagerInstance core = WebServerManagerInstance.Instance();
		WebServerManagerInstance.RequstDelegate servertask = () => { 
			WebProtocol.ToServer.PublishingAccount pub = new WebProtocol.ToServer.PublishingAccount(); 
			pub._wallet = UserSaveDataManager.Instance.GetWallet();
			pub._item = UserSaveDataManager.Instance.GetItem();
			pub._costume = UserSaveDataManager.Instance.GetCostume();
			pub._costumeSelect = UserSaveDataManager.Instance.GetCostumeSelected();
			pub._stageData = UserSaveDataManager.Instance.GetStageData();
			
			return pub; 
		}
		;
		
		WebServerManagerInstance.ResponseDelegate callback = (WebProtocol.Response res) =>{			
			WebProtocol.ToClient.PublishingAccount pub = res as WebProtocol.ToClient.PublishingAccount;
			if(pub.code == 0)
			{
				UserSaveDataManager.Instance.DeleteFile();
			}
			
			LoadingSceneManager.GetSharedInstance().LoadingScene(SceneType.Main, SceneType.Title);
		}
		;
		
		core.AsyncProcess(servertask, callback);
	}
}
