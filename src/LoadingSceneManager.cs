/*
 * Moves the game between scenes by way of an intermediate loading scene. LoadingScene records the
 * source and target scenes and sets how many asynchronous loads must finish. A coroutine then
 * captures the current frame into a texture, switches to the loading scene and polls until that
 * scene is active. Once it is, the work for that transition starts, such as server requests or
 * clearing data, and each success calls LoadingComplete to lower the shared counter. LoadScene
 * polls until the counter is zero and the minimum time has passed, then loads the target
 * asynchronously. The object persists across loads, so its coroutines survive each switch.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class LoadingSceneManager : SceneController {
	const string _gameObjectName = "Loading";
	const string _backgroundPrefabName = "Prefabs/00_UI_New/UI_Loading";
	const string _loadingCirclePrefabName = "Prefabs/03_FX/Fx_UI_Loading";
	const string _rootGameObjectName = "UI Root";
	const string _cameraGameObjectName = "Camera";

	/// <summary>
	/// Minimum seconds from LoadingScene to the target load; LoadScene also waits this long after
	/// the loading scene appears before its first check.
	/// </summary>
	const float _minLoadingTime = 2.5f;

	/// <summary>
	/// Time.time captured in LoadingScene; LoadScene measures the elapsed time against it.
	/// </summary>
	float _loadingBeginTime;

	/// <summary>
	/// Snapshot of the last frame before leaving a scene, filled by ReadScreenBuffer and handed out
	/// by GetScreenBuffer.
	/// </summary>
	Texture2D _screenBuffer;

	/// <summary>
	/// Each message list has one entry, and OnLoadLevelEnd drops the first entry at once, so the
	/// timed text rotation only starts for lists of two or more.
	/// </summary>
	string[] _titleToMainMessage = new string[] {
		"Loading..",
	};
	string[] _mainToTitleMessage = new string[] {
		"Loading",
	};
	string[] _mainToPVPMessage = new string[] {
		"Loading",
	};

	/// <summary>
	/// _currentScene holds the scene being left until OnLoadLevelEnd sets it to Loading, then the
	/// target once LoadScene starts loading it; _loadScene is the target.
	/// </summary>
	SceneType _currentScene = SceneType.Title;
	SceneType _loadScene = SceneType.Title;

	UILabel _loadingLabel;
	List<string> _loadingTexts = new List<string>();
	
	/// <summary>
	/// Outstanding asynchronous loads for the current transition, set by SetLoadingCount and
	/// lowered by LoadingComplete; LoadScene proceeds only when it is exactly zero.
	/// </summary>
	int _loadingSomething = 0;

	/// <summary>
	/// True when CURRENT_STAGE is 0 while entering Play or MapTestPlay; here it only picks the
	/// message list.
	/// </summary>
	bool _isPvp = false;

	// 에러 발생가능성 높은 uiroot변수에 값대입절차 최적화
	Transform _uiRootTransform = null;

	static LoadingSceneManager _instance = null;
	/// <summary>
	/// Lazily creates the singleton object; AddComponent runs Awake immediately, so Awake's UI Root
	/// lookup uses whichever scene is loaded at the first call.
	/// </summary>
	public static LoadingSceneManager GetSharedInstance()
	{
		if(_instance == null)
		{
			GameObject go = new GameObject();
			go.name = "LoadingSceneManager";
			go.AddComponent<LoadingSceneManager>();
			_instance = go.GetComponent<LoadingSceneManager>();
			// Keeps the manager and its running coroutines alive through the switch to the loading
			// scene and then to the target.
			DontDestroyOnLoad(go);
		}
		return _instance;
	}

	/// <summary>
	/// Caps the frame rate at 60 and caches the UI Root transform, which the request handlers use
	/// as the parent for error popups.
	/// </summary>
	void Awake()
	{
		Debug.Log("LoadingSceneManager Awake");

		//fps setting
		Application.targetFrameRate = 60;

		//uiroot variable setting
		if(GameObject.Find(_rootGameObjectName) != null)
			_uiRootTransform = GameObject.Find(_rootGameObjectName).transform;
	}

	void SetLoadingCount(int count)
	{
		_loadingSomething = count;
	}

	void LoadingComplete()
	{
		_loadingSomething--;
	}

	int GetRemainLoadingCount()
	{
		return _loadingSomething;
	}

	/// <summary>
	/// currentType defaults to Title, so callers that omit it get the Title branches. The count set
	/// here must equal the LoadingComplete calls that OnLoadLevelEnd triggers for the same pair;
	/// for example, Title to Main for a non-guest is 5, one each for the user, friends, stage, PvP
	/// and gateway requests.
	/// </summary>
	public void LoadingScene( SceneType type , SceneType currentType = SceneType.Title)
	{
		_loadScene = type;
		_loadingTexts.Clear();
		_loadingBeginTime = Time.time;
		_currentScene = currentType;

		string[] message = null;

		if( _currentScene == SceneType.Title && _loadScene == SceneType.Main )
		{
			message = _titleToMainMessage;
		    if (!UserInformationManager.GetSharedInstance ().GetIsGuestMode ())
		    {
                SetLoadingCount(5);
			}
			else
			{
				SetLoadingCount( 0 );
			}
		}
		else if( _currentScene == SceneType.Play && _loadScene == SceneType.Main )
		{
			// Play to Main for a non-guest waits only for the GetUserInfo response.
			if (!UserInformationManager.GetSharedInstance ().GetIsGuestMode ()) {
                SetLoadingCount(1);
			} else {
				SetLoadingCount( 0 );
			}
		}
		else if( _loadScene == SceneType.Play )
		{
			// A current stage of 0 is treated as PvP.
			_isPvp = (int)DefineManager.Instance().GetDefine(DefineType.CURRENT_STAGE) == 0 ? true : false;

			if( ! _isPvp ) {
				message = _mainToTitleMessage;

				if (UserInformationManager.GetSharedInstance ().GetIsGuestMode()) {
                    SetLoadingCount(1);
				} else {
					// Non-guests wait for GetUserInfo plus the server stage data callback; guests
					// wait only for the local stage data callback.
					SetLoadingCount( 2 );
				}
			} else {
				message = _mainToPVPMessage;

				if (UserInformationManager.GetSharedInstance ().GetIsGuestMode()) {
                    SetLoadingCount(1);
				} else {
					SetLoadingCount( 2 );
				}
			}
		}
		else if( _loadScene == SceneType.MapTestPlay )
		{
			_isPvp = (int)DefineManager.Instance().GetDefine(DefineType.CURRENT_STAGE) == 0 ? true : false;

			if( ! _isPvp ) {
				message = _mainToTitleMessage;
				SetLoadingCount( 0 );
			} else {
				message = _mainToPVPMessage;
				SetLoadingCount( 0 );
			}
		}
		else if( _loadScene == SceneType.Pvp)
		{
            // Matches GetUserInfo and GetPvPInfo, each completing once.
            SetLoadingCount(2);
		}
		else if( _loadScene == SceneType.Title)
		{
			if(_currentScene != SceneType.Prologue)
			{
				// Matches the two Delete calls, each followed by LoadingComplete; leaving the
				// prologue clears nothing.
				SetLoadingCount(2);
			}
			else
			{
				SetLoadingCount( 0 );
			}
		}
		else
		{
			SetLoadingCount( 0 );
		}

		if( message != null )
		{
			for( int i = 0; i < message.Length; i++ )
				_loadingTexts.Add(message[i]);
		}

		if(_loadScene == SceneType.Main)
		{
			StartCoroutine( ReadScreenBuffer() );
		}else if(_loadScene == SceneType.Play)
		{
			StartCoroutine( ReadScreenBuffer() );
		}else
		{
			StartCoroutine( ReadScreenBuffer() );
		}
	}

	private void ReadScreenBufferCoroutine()
	{
		StartCoroutine( ReadScreenBuffer() );
	}
	private void CallDLCMaplist(UnityEngine.Object dlc)
	{
		StartCoroutine( ReadScreenBuffer() );
	}

	IEnumerator ReadScreenBuffer()
	{
		// ReadPixels reads the current render target, so the capture runs after the frame has
		// finished rendering.
		yield return new WaitForEndOfFrame();
		int screenWidth = Screen.width;
		int screenHeight = Screen.height;

		// Full-screen RGB24 texture with mipmaps; Apply uploads the copied pixels.
		_screenBuffer = new Texture2D( screenWidth , screenHeight , TextureFormat.RGB24 , true );
		_screenBuffer.ReadPixels( new Rect( 0, 0, screenWidth, screenHeight ) , 0, 0, true );
		_screenBuffer.Apply();

		// Synchronous load of the loading scene; OnLoadLevelEnd then polls until Unity reports it
		// as the loaded level.
		Application.LoadLevel(SceneTypeToString( SceneType.Loading ));

		StartCoroutine( OnLoadLevelEnd() );
	}

	void BeginAniamtion(Transform transform)
	{
		var loading = AddChild(transform, _gameObjectName);
		GameObject background = AddChild(_backgroundPrefabName, transform);
		
		background.SetActive( true );
	}


	/// <summary>
	/// Rechecks every 0.1 s by starting a fresh copy of itself until the loading scene is active,
	/// then starts the work whose completions LoadingScene counted.
	/// </summary>
	IEnumerator OnLoadLevelEnd()
	{
		yield return new WaitForSeconds(0.1f);

		if(Application.loadedLevelName != SceneTypeToString( SceneType.Loading ))
		{
			StartCoroutine( OnLoadLevelEnd() );
		}
		else
		{
			var stageNumber = (int)DefineManager.Instance().GetDefine(DefineType.CURRENT_STAGE);

			if( _currentScene == SceneType.Title)
			{
				if(_loadScene == SceneType.Main)
				{
					if (!UserInformationManager.GetSharedInstance ().GetIsGuestMode ()) {
						GetUserInfo();
						GetGameFriendsInfo();
						GetStageInfo();
						GetPvPInfo();
						GetGatewayInfo();
					}
				}
			}
			else if( _currentScene == SceneType.Play )
			{
				if( _loadScene == SceneType.Main )
				{
					if (!UserInformationManager.GetSharedInstance ().GetIsGuestMode ())
					{
						GetUserInfo();
					}
				}
			}

			// Guests load stage data locally; non-guests also refresh user info and fetch stage
			// data from the server. Hearts are saved whenever a stage is entered.
			if(_loadScene == SceneType.Play)
			{
				if(UserInformationManager.GetSharedInstance().GetIsGuestMode())
				{
					StageDataManager.Instance.LoadStageData(stageNumber, LoadingStageComplete );
				}
				else
				{
					GetUserInfo();
					StageDataManager.Instance.ServerLoadStageData(stageNumber, LoadingStageComplete);
				}
				GuestHeartManager.GetSharedInstance().SaveHeart();
			}
			else if(_loadScene == SceneType.Title)
			{
				if(_currentScene != SceneType.Prologue)
				{
					UserInformationManager.GetSharedInstance().Delete();
					LoadingComplete();
					
					UserSaveDataManager.Instance.Delete();
					LoadingComplete();
				}
			}
			else if(_loadScene == SceneType.Pvp)
			{
				GetUserInfo();
				GetPvPInfo();
			}
			else if(_loadScene == SceneType.Main)
			{
				// Entering Main reloads hearts here; this work is not counted.
				GuestHeartManager.GetSharedInstance().LoadHeart();
			}
			
			// Stays Loading until LoadScene sets _currentScene to the target.
			_currentScene = SceneType.Loading;
			
			// Builds the loading visuals under UI Root/Camera of the loading scene.
			Transform rootTransform = GameObject.Find(_rootGameObjectName).transform.FindChild(_cameraGameObjectName);
			
			BeginAniamtion(rootTransform);
			
			StartCoroutine( LoadScene( _loadScene ,_minLoadingTime));

			// The first message is dropped right away and each remaining one after a further
			// second.
			if(_loadingTexts.Count > 0)
			{
				_loadingTexts.RemoveAt(0);

				if(_loadingTexts.Count > 0)
				{
					StartCoroutine( ChangeLoadingText() );
				}
			}
		}
	}

	IEnumerator ChangeLoadingText()
	{
		yield return new WaitForSeconds(1f);

		if(_loadingTexts.Count != 0)
		{
			_loadingTexts.RemoveAt(0);
			
			if(_loadingTexts.Count > 0)
			{
				StartCoroutine( ChangeLoadingText() );
			}
		}
	}

	/// <summary>
	/// The first call waits the full minimum time, and later calls poll every 0.1 s. Example: if
	/// the transition began at t=10 and one response is still pending at t=13, it retries, then
	/// loads at the first check after the counter reaches 0.
	/// </summary>
	IEnumerator LoadScene(SceneType type , float delay = 0)
	{
		yield return new WaitForSeconds(delay);

		var isAllLoading = GetRemainLoadingCount() == 0 && _minLoadingTime < (Time.time - _loadingBeginTime);

		if(isAllLoading)
		{
			var sceneName = SceneTypeToString(type);

			// Scene types without a mapping return an empty name and are not loaded.
			if(!string.IsNullOrEmpty(sceneName))
			{
				_currentScene = type;
				Application.LoadLevelAsync(sceneName);
			}
		}
		else
		{
			StartCoroutine( LoadScene( _loadScene , 0.1f ) );
		}
	}

	/// <summary>
	/// Maps scene types to Unity scene names; CI and Title share one scene, as do Play and
	/// MapTestPlay.
	/// </summary>
	string SceneTypeToString( SceneType type )
	{
		switch(type)
		{
		case SceneType.Loading:
			return "0. Loading";
		case SceneType.CI:
			return "NewTitleScene";
		case SceneType.Title:
			return "NewTitleScene";
		case SceneType.Prologue:
			return "3.Prologue";
		case SceneType.Main:
			return "NewMapScene";
		case SceneType.Play:
			return "StageScene";
		case SceneType.MapTestPlay:
			return "StageScene";
		case SceneType.Pvp:
			return "4.battle";
		case SceneType.Cdn:
			return "4.Cdn";
		case SceneType.PVPInGameTutorial:
			return "5.ingametutorialload";
		default:
			return string.Empty;
		}
	}

	/// <summary>
	/// Returns the frame captured before the latest transition, or null before the first capture.
	/// </summary>
	public Texture2D GetScreenBuffer()
	{
		return _screenBuffer;
	}

	void LoadingStageComplete()
	{
		LoadingComplete();
	}

	void PvPSocketuserComplete()
	{
		LoadingComplete();
	}

	void CatchNetworkError()
	{
		// Connection failure popup whose OK button restarts the flow toward Title.
		PopUpController.Instance(UICamera.mainCamera.transform, TextManager.Instance.GetText("ERR_POP_TITLE_CONNECT_FAIL"), TextManager.Instance.GetText("ERR_POP_TEXT_CONNECT_FAIL"), false,  OnErrorOK, false);
	}

	void OnErrorOK(bool on)
	{
		// currentType defaults to Title here, so the count becomes 2, and user and save data are
		// deleted once the loading scene is reached.
		LoadingScene(SceneType.Title);
	}

	//------------------------------- User ----------------------------------

	void GetUserInfo()
	{
		WebServerManagerInstance webInstance = WebServerManagerInstance.Instance();
		WebServerManagerInstance.RequstDelegate requstFunc = () => 
		{
			var requestProtocol = new WebProtocol.ToServer.GetUserInfo();
			return requestProtocol;
		};

		// On success, restores a saved FAIL_COUNT before counting this load as done. Any failure,
		// including AsyncProcess refusing the request, shows the connection popup instead of
		// lowering the counter.
		WebServerManagerInstance.ResponseDelegate responseFunc = (WebProtocol.Response res) => 
		{
			var response = res as WebProtocol.ToClient.GetUserInfo;

			if (response.code == 0)
			{
				if(PlayerPrefs.HasKey("FAIL_COUNT"))
				{
					UserInformationManager.GetSharedInstance().SetStageFailCount(PlayerPrefs.GetInt("FAIL_COUNT"));
				}
				LoadingComplete();
			}
			else
			{
				CatchNetworkError();
			}
		};

		if (!webInstance.AsyncProcess(requstFunc, responseFunc))
		{
			CatchNetworkError();
		}
	}

	/// <summary>
	/// Sends the player's game friends list. Success counts one load as done; a nonzero code goes
	/// to WebProtocolErrorManager with a retry callback and falls back to an unknown-error popup
	/// when that returns false.
	/// </summary>
	private void GetGameFriendsInfo()
	{
		WebServerManagerInstance webInstance = WebServerManagerInstance.Instance();
		WebServerManagerInstance.RequstDelegate requstFunc = () => 
		{
			var requestProtocol = new WebProtocol.ToServer.GetGameFriendsInfo();
			requestProtocol._gameFriendsList = UserInformationManager.GetSharedInstance().GetGameFriendsList();
			return requestProtocol;
		};

		WebServerManagerInstance.ResponseDelegate responseFunc = (WebProtocol.Response res) => 
		{
			var response = res as WebProtocol.ToClient.GetGameFriendsInfo;
			
			if (response.code == 0)
			{
				LoadingComplete();
			}
			else
			{
				if(WebProtocolErrorManager.ManagingWebWebProtocolError( _uiRootTransform, response.code, RetryGetGameFriendsInfo ))
					return;
				else
					PopUpController.InstanceUnknownError(_uiRootTransform);
			}
		};
		
		if (!webInstance.AsyncProcess(requstFunc, responseFunc))
		{
			CatchNetworkError();
		}
	}

	/// <summary>
	/// Same request and error pattern as GetGameFriendsInfo, with no payload.
	/// </summary>
	private void GetStageInfo()
	{
		Debug.Log("LoadingSceneManager GetStageInfo");
		WebServerManagerInstance webInstance = WebServerManagerInstance.Instance();
		WebServerManagerInstance.RequstDelegate requstFunc = () => 
		{
			var requestProtocol = new WebProtocol.ToServer.GetStageInfo();
			return requestProtocol;
		};

		WebServerManagerInstance.ResponseDelegate responseFunc = (WebProtocol.Response res) => 
		{
			var response = res as WebProtocol.ToClient.GetStageInfo;
			
			if (response.code == 0)
			{
				LoadingComplete();
			}
			else
			{
				if(WebProtocolErrorManager.ManagingWebWebProtocolError( _uiRootTransform, response.code, RetryGetStageInfo ))
					return;
				else
					PopUpController.InstanceUnknownError(_uiRootTransform);
			}
		};
		
		if (!webInstance.AsyncProcess(requstFunc, responseFunc))
		{
			CatchNetworkError();
		}
	}

	/// <summary>
	/// Same pattern; the success counts toward both the Title to Main and the Pvp totals.
	/// </summary>
	private void GetPvPInfo()
	{
		WebServerManagerInstance webInstance = WebServerManagerInstance.Instance();
		WebServerManagerInstance.RequstDelegate requstFunc = () => 
		{
			var requestProtocol = new WebProtocol.ToServer.GetPvPInfo();
			return requestProtocol;
		};

		WebServerManagerInstance.ResponseDelegate responseFunc = (WebProtocol.Response res) => 
		{
			var response = res as WebProtocol.ToClient.GetPvPInfo;
			
			if (response.code == 0)
			{
				LoadingComplete();
			}
			else
			{
				if(WebProtocolErrorManager.ManagingWebWebProtocolError( _uiRootTransform, response.code, RetryGetPvPInfo ))
					return;
				else
					PopUpController.InstanceUnknownError(_uiRootTransform);
			}
		};
		
		if (!webInstance.AsyncProcess(requstFunc, responseFunc))
		{
			CatchNetworkError();
		}
	}

	/// <summary>
	/// Same pattern; called only on the Title to Main path for non-guests.
	/// </summary>
	private void GetGatewayInfo()
	{
		WebServerManagerInstance webInstance = WebServerManagerInstance.Instance();
		WebServerManagerInstance.RequstDelegate requstFunc = () => 
		{
			var requestProtocol = new WebProtocol.ToServer.GetGatewayInfo();
			return requestProtocol;
		};
		
		WebServerManagerInstance.ResponseDelegate responseFunc = (WebProtocol.Response res) => 
		{
			var response = res as WebProtocol.ToClient.GetGatewayInfo;
			
			if (response.code == 0)
			{
				LoadingComplete();
			}
			else
			{
				if(WebProtocolErrorManager.ManagingWebWebProtocolError( _uiRootTransform, response.code, RetryGetGatewayInfo ))
					return;
				else
					PopUpController.InstanceUnknownError(_uiRootTransform);
			}
		};
		
		if (!webInstance.AsyncProcess(requstFunc, responseFunc))
		{
			CatchNetworkError();
		}
	}

	//Common Error Occured Retry Functions
	void RetryGetGameFriendsInfo( bool isBool )
	{
		// Retries ignore their bool and reissue the request; a failure never lowered the counter,
		// so a later success still balances it.
		GetGameFriendsInfo();
	}

	void RetryGetStageInfo( bool isBool )
	{
		GetStageInfo();
	}
	
	void RetryGetGatewayInfo( bool isBool )
	{
		GetGatewayInfo();
	}
	
	void RetryGetPvPInfo( bool isBool )
	{
		GetPvPInfo();
	}
	
	void RetryGetUserInfo( bool isBool )
	{
		GetUserInfo();
	}

	/// <summary>
	/// Loads the title scene directly with LoadLevel, bypassing the loading scene, the capture and
	/// the counter.
	/// </summary>
	private void GoToMainScene( bool isBool )
	{
		Debug.Log("GoToMainScene " + isBool );
		Application.LoadLevel( SceneTypeToString(SceneType.Title) );
	}
}
