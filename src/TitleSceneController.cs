/*
 * Runs the title scene: it records the screen shape, fades the logo, waits for content download,
 * then chains server calls before leaving for the prologue or main scene. Each call passes a
 * request delegate and a response delegate to AsyncProcess. Code 0 moves on; other codes go to the
 * shared error handler or an unknown-error popup, and a failed send opens a network popup whose
 * retry reissues the same call. The order is download, Authorized, GetStageInfo, GetUserInfo, then
 * GetPvPInfo and SendReviewInfo, then NextScene.
 */
using UnityEngine;
using System.Collections;
public class TitleSceneController : SceneBehaviour
{
	private bool _isStageInfo = false;			// 스테이지에 관한 서버통신을 받았는지

	private bool _isGameFriendsInfo = false;		// 친구에 관한 서버통신이 끝났는지

	private UITexture _logoTexture;				// 로고 텍스쳐

	private UITexture _titleTexture;			// 타이틀 로고 텍스쳐
	private UILabel _titleMessageLabel;			// 타이틀 메세지 라벨 (접속중 보여지는 로딩메시지)

	private UILabel _versionLabel;				// 버전 정보 레이블

	private GameObject _logoObject;				// 로고 공간 오브젝트

    /// <summary>
    /// Set by GetSessionCallback, which then starts authorization.
    /// </summary>
    private string _secureSessionTicket = string.Empty;
    private ConTentsDeliveryController _cdn;

    // 상수 
    private const string _drarolioLogoPrefabPath = "Prefabs/UI/Logo/DRAROLIOlogo";
    private const string _titlePrefabPath = "Prefabs/UI/Logo/TitlePanel";
    private const string _termsPrefabPath = "Prefabs/UI/Logo/TermsPanel";

	private void Awake()
	{
		AwakeBehaviour ();
		
		// A 640x1136 screen gives designRatio 640 and deviceRatio about 0.563, so it is not wide.
		// A 768x1024 screen gives designRatio 852 and deviceRatio 0.75, so it is wide.
		float designRatio = (Screen.width * 1136f) / Screen.height;	// iphone5에서의 기준 비율

		float deviceRatio = (float)Screen.width / (float)Screen.height;		// 그 외 기기

		// Only the wide branch stores the device ratio; the narrow branch leaves the manager's
		// screen ratio as it was.
		if (deviceRatio > 0.57f) 
		{
			UserInformationManager.GetSharedInstance().SetIsDeviceWide(true);

			UserInformationManager.GetSharedInstance().SetScreenWidth(designRatio);
			UserInformationManager.GetSharedInstance().SetScreenRatio(deviceRatio);
		} 
		else 
		{
			UserInformationManager.GetSharedInstance().SetIsDeviceWide(false);

			UserInformationManager.GetSharedInstance().SetScreenWidth(designRatio);
		}

		_logoTexture = transform.FindChild ("DRAROLIOlogo/Logo").GetComponent<UITexture> ();
		_titleTexture = transform.FindChild ("DRAROLIOlogo/Title").GetComponent<UITexture> ();

		_titleMessageLabel = transform.FindChild ("DRAROLIOlogo/Label").GetComponent<UILabel> ();

		_versionLabel = transform.FindChild ("DRAROLIOlogo/Label_ver").GetComponent<UILabel> ();
		
		_titleMessageLabel.text = string.Empty;
		_versionLabel.text = string.Empty;
		
	}			// Awake

	private void Start()
	{
		StartCoroutine (LogoFadeOut ());
	}			// Start

	/// <summary>
	/// 로고 페이드 아웃
	/// </summary>
	private IEnumerator LogoFadeOut()
	{
		// The logo shows for 2 s and fades over 1 s; the extra 0.1 s lets the fade end before the
		// title appears.
		yield return new WaitForSeconds (2f);

		TweenAlpha.Begin (_logoTexture.gameObject, 1f, 0f);

		yield return new WaitForSeconds (1.1f);

		// An exact 0.75 ratio stretches the title most: 1 + 0.45 × 0.75 = 1.3375. Other wide
		// screens use 1 + 0.2 × ratio, so 0.6 gives 1.12, and narrow screens keep scale 1.
		if(UserInformationManager.GetSharedInstance().GetScreenRatio() == 0.75f)
		{
			_titleTexture.transform.localScale = new Vector3( 1f + 0.45f * UserInformationManager.GetSharedInstance().GetScreenRatio(), 1f, 1f);
		}
		else if (UserInformationManager.GetSharedInstance ().GetIsDeviceWide ()) 
		{
			_titleTexture.transform.localScale = new Vector3( 1f + 0.2f * UserInformationManager.GetSharedInstance().GetScreenRatio(), 1f, 1f);
		}

		_titleTexture.alpha = 1f;
		_titleMessageLabel.text = StageTextScirptController.Instance.GetTextIndex (130);
		_versionLabel.text = VersionManager.GetSharedInstance ().GetVersion ().ToString ();

        // Label 128 is set after Init returns; CdnCompleteEvent replaces it with 132 when the
        // download finishes.
        CdnStart();
        _titleMessageLabel.text = StageTextScirptController.Instance.GetTextIndex(128);
	}		// LogoFadeOut

    private void CdnStart()
    {
        ConTentsDeliveryController.Instance.Init(CdnCompleteEvent);
    }

    /// <summary>
    /// sender is cast to a GameObject and hidden before authorization starts, so the download
    /// callback must pass a GameObject.
    /// </summary>
    private void CdnCompleteEvent(object sender)
    {
        _titleMessageLabel.text = _titleMessageLabel.text = StageTextScirptController.Instance.GetTextIndex(132);
        GameObject obj = (GameObject)sender;
        obj.SetActive(false);

        WebServerAuthorized();

    }

    private void RetryPopup(bool isBool)
    {
        PopUpController.Instance(transform, TextManager.Instance.GetText("PVPNOTICE_TITLE"), StageTextScirptController.Instance.GetTextIndex(40), false, RetryPopup, true);
        _titleMessageLabel.text = StageTextScirptController.Instance.GetTextIndex(133);
    }

	private void GetSessionCallback( string session )
	{
		Debug.Log ("session : " + session);

		_secureSessionTicket = session;
		WebServerAuthorized ();
	}

	public void WebServerAuthorized()
	{
		WebServerManagerInstance webServer = WebServerManagerInstance.Instance();

        WebServerManagerInstance.RequstDelegate requestObject = delegate()
        {
			WebProtocol.ToServer.Authorized data = new WebProtocol.ToServer.Authorized ();

			// 다른 플랫폼 사용시 인증 과정이 변경될 수 있음
            data._externID = SystemInfo.deviceUniqueIdentifier;
            data._nortator_idx = 1;
			data._secureSessionTicket = "1";
			data._gameVersion = VersionManager.GetSharedInstance ().GetVersion ();
			
			return data;
		};

        WebServerManagerInstance.ResponseDelegate responseObject = delegate(WebProtocol.Response res)
        {
			WebProtocol.ToClient.Authorized response = (WebProtocol.ToClient.Authorized)res;

			// Success marks the user authorized and starts the stage request; each later step is
			// started from the previous step's response.
			if( response.code == 0 ) // 성공
			{
				UserInformationManager.GetSharedInstance().SetIsAuthorized(true);

                GetStageInfo();
			}
			else if( response.code == 14 )
			{
				PopUpController.Instance(_cameraTransform, StageTextScirptController.Instance.GetTextIndex(9), StageTextScirptController.Instance.GetTextIndex(68), true, DropUser);
			}
			else
			{
				if( WebProtocolErrorManager.ManagingWebWebProtocolError(_cameraTransform, response.code, RetryWebServerAuthorized) )
				{
					// 공통처리
				}
				else
				{
					// 개별처리
          			PopUpController.InstanceUnknownError(_cameraTransform);
				}
			}
		};

        if (! webServer.AsyncProcess(requestObject, responseObject) )
        {
            // 모두 처리 로직
            ProtocolProgressManager.GetSharedInstance(transform.parent).End();
            // The number in the network error text tells which step failed: 101 Authorized, 102
            // UserRestore, 103 GetUserInfo, 104 GetStageInfo.
            PopUpController.Instance(transform.parent, TextManager.Instance.GetText("ERR_POP_TITLE_NETWORK_ERROR"), TextManager.Instance.GetTextFormat("ERR_POP_TEXT_NETWORK_ERROR", 101), false, RetryWebServerAuthorized);
        }
	}			// WebServerAuthorized

	private void RetryWebServerAuthorized(bool isBool)
	{
		WebServerAuthorized ();
	}

	private void DropUser(bool isDrop)

	{
		// With isDrop false nothing is sent, so the title flow stops at this popup.
		if (isDrop)
		{
			_titleMessageLabel.text = StageTextScirptController.Instance.GetTextIndex(69);
			WebServerManagerInstance webServer = WebServerManagerInstance.Instance();
			
			WebServerManagerInstance.RequstDelegate requestObject = delegate()
            {
				WebProtocol.ToServer.UserRestore data = new WebProtocol.ToServer.UserRestore ();
				
				// The restore request uses the stored user ID rather than the device identifier
				// sent by Authorized.
				data._externID = UserInformationManager.GetSharedInstance().GetUserID();
				
				return data;
			};
			
			WebServerManagerInstance.ResponseDelegate responseObject = delegate(WebProtocol.Response res)
            {
				WebProtocol.ToClient.UserRestore response = (WebProtocol.ToClient.UserRestore)res;
				
				// Success retries sign-in so the title flow moves on after a restore.
				if( response.code == 0 ) // 성공
				{
					WebServerAuthorized();
				}
				else
				{
					if( WebProtocolErrorManager.ManagingWebWebProtocolError(_cameraTransform, response.code, RetryDropUser) )
					{
						// 공통처리
					}
					else
					{
						// 개별처리
						PopUpController.InstanceUnknownError(_cameraTransform);
					}
				}
			};
			
			if (! webServer.AsyncProcess(requestObject, responseObject) )
			{
				// 모두 처리 로직
				ProtocolProgressManager.GetSharedInstance(transform.parent).End();
				PopUpController.Instance(transform.parent, TextManager.Instance.GetText("ERR_POP_TITLE_NETWORK_ERROR"), TextManager.Instance.GetTextFormat("ERR_POP_TEXT_NETWORK_ERROR", 102), false, RetryDropUser);
			}
		}	// if
	}

	private void RetryDropUser(bool isBool)
	{
		// Retries always pass true, so the restore is re-sent without asking again.
		DropUser (true);
	}

	private void ClearData(int clearType)
	{
		// Wipes every PlayerPrefs key except GAME_VERSION, which is read before DeleteAll and
		// written back after. It then re-inits defines, pauses the main music, clears three
		// managers' data and reloads the CI scene.
		string gameVersion = PlayerPrefs.GetString ("GAME_VERSION");

		PlayerPrefs.DeleteAll ();

		DefineManager.Instance().Init();

		PlayerPrefs.SetString ("GAME_VERSION", gameVersion);

		// 배경음은 일단 멈추고
        UISoundManager.GetShardInstance().PauseBackgroundMusic(UISoundManager.BGMType.MainScene);
		WebPicController.GetSharedInstance().ClearData();
		UserInformationManager.GetSharedInstance().ClearData ();
		DownloadContentsManager.GetSharedInstance ().ClearData ();

		// CI 씬으로 이동
		LoadingSceneManager.GetSharedInstance().LoadingScene(SceneType.CI, SceneType.Title);
	}		// ClearData
    		
    // 유저 정보 요청 함수
    private void GetUserInfo()
    {        
        WebServerManagerInstance webServer = WebServerManagerInstance.Instance();

        WebServerManagerInstance.RequstDelegate requestObject = delegate()
        {
            WebProtocol.ToServer.GetUserInfo data = new WebProtocol.ToServer.GetUserInfo();

			return data;
        };
        
        WebServerManagerInstance.ResponseDelegate responseObject = delegate(WebProtocol.Response res)
        {
            // 웹서버로 부터 받은 결과
            WebProtocol.ToClient.GetUserInfo response = (WebProtocol.ToClient.GetUserInfo)res;

            // 정상 수신 했을 경우
            if (response.code == 0)
            {
                // SendReviewInfo is called right after GetPvPInfo issues its request, not from the
                // PvP response.
                GetPvPInfo();
                SendReviewInfo();
            }
            else
            {
                if (WebProtocolErrorManager.ManagingWebWebProtocolError(_cameraTransform, response.code, RetryGetUserInfo))
                {
                    // 공통처리
                }
                else
                {
                    // 개별처리
                    PopUpController.InstanceUnknownError(_cameraTransform);
                }
            }
        };

        if (!webServer.AsyncProcess(requestObject, responseObject))
        {
            // 모두 처리 로직
            ProtocolProgressManager.GetSharedInstance(transform.parent).End();
            PopUpController.Instance(transform.parent, TextManager.Instance.GetText("ERR_POP_TITLE_NETWORK_ERROR"), TextManager.Instance.GetTextFormat("ERR_POP_TEXT_NETWORK_ERROR", 103), false, RetryGetUserInfo);
        }
    }

    private void SendReviewInfo()
    {
        // 리뷰임시 사용하는 조건식
        if (DefineManager.Instance().IsDefine(DefineType.REVIEW).ToString() != "true" || UserInformationManager.GetSharedInstance().GetIsReview())
        {
            NextScene();
            return;
        }
        WebServerManagerInstance webServer = WebServerManagerInstance.Instance();

        WebServerManagerInstance.RequstDelegate requestObject = delegate()
        {
            WebProtocol.ToServer.SetReview data = new WebProtocol.ToServer.SetReview();
            data.isReview = true;
            return data;
        };

        WebServerManagerInstance.ResponseDelegate responseObject = delegate(WebProtocol.Response res)
        {
            WebProtocol.ToClient.SetReview response = (WebProtocol.ToClient.SetReview)res;

            // Only success calls NextScene; any other code, or a failed send, shows an error popup.
            if (response.code == 0)
            {
               NextScene();
               Debug.Log("SetReview Success");
            }
            else
            {
                if (WebProtocolErrorManager.ManagingWebWebProtocolError(_cameraTransform, response.code, RetrySendReviewInfo))
                {
                    // 공통처리
                }
                else
                {
                    // 개별처리
                    PopUpController.InstanceUnknownError(_cameraTransform);
                }
            }
        };
        if (!webServer.AsyncProcess(requestObject, responseObject))
        {
            // 모두 처리 로직
            ProtocolProgressManager.GetSharedInstance(transform.parent).End();
            PopUpController.Instance(transform.parent, TextManager.Instance.GetText("ERR_POP_TITLE_NETWORK_ERROR"), StageTextScirptController.Instance.GetTextIndex(66), false, RetrySendReviewInfo);
        }
    }

    private void RetrySendReviewInfo(bool isBool)
    {
        SendReviewInfo();
    }
    
    // 다시 연결 요청 처리	
    private void RetryGetUserInfo( bool isBool)	
    {		
        GetUserInfo();
    }	
    
    // stageInfo 받아오기
    private void GetStageInfo()
    {
        WebServerManagerInstance webServer = WebServerManagerInstance.Instance();

        WebServerManagerInstance.RequstDelegate requestObject = delegate()
        {
            WebProtocol.ToServer.GetStageInfo data = new WebProtocol.ToServer.GetStageInfo();
            return data; 
        };

        WebServerManagerInstance.ResponseDelegate responseObject = delegate(WebProtocol.Response res)
        {
            WebProtocol.ToClient.GetStageInfo response = (WebProtocol.ToClient.GetStageInfo)res;
                        
            if (response.code == 0)
            {
                // Records that stage info arrived; user info is only requested after this point.
                _isStageInfo = true;

                GetUserInfo();
            }
            else
            {
                if (WebProtocolErrorManager.ManagingWebWebProtocolError(_cameraTransform, response.code, RetryGetStageInfo))
                {
                   // 공통처리
                }
                else
                {
                    // 개별처리
                    PopUpController.InstanceUnknownError(_cameraTransform);
                }
            }
        };
        if (!webServer.AsyncProcess(requestObject, responseObject))
        {
            // 모두 처리 로직
            ProtocolProgressManager.GetSharedInstance(transform.parent).End();
            PopUpController.Instance(transform.parent, TextManager.Instance.GetText("ERR_POP_TITLE_NETWORK_ERROR"), TextManager.Instance.GetTextFormat("ERR_POP_TEXT_NETWORK_ERROR", 104), false, RetryGetStageInfo);
        }
    }

    // 다시 연결 요청 처리	
    private void RetryGetStageInfo( bool isBool)	
    {		
        GetStageInfo();
    }	
    		
    // pvp 정보 받아오기
    private void GetPvPInfo()
    {        
        WebServerManagerInstance webServer = WebServerManagerInstance.Instance();

        WebServerManagerInstance.RequstDelegate requestObject = delegate()
        {
            WebProtocol.ToServer.GetPvPInfo data = new WebProtocol.ToServer.GetPvPInfo();

			return data;
        };
        
        WebServerManagerInstance.ResponseDelegate responseObject = delegate(WebProtocol.Response res)
        {
            // 웹서버로 부터 받은 결과
            WebProtocol.ToClient.GetPvPInfo response = (WebProtocol.ToClient.GetPvPInfo)res;

            // 정상 수신 했을 경우
            if (response.code == 0)
            {
            }
            else
            {
                if (WebProtocolErrorManager.ManagingWebWebProtocolError(transform.parent, response.code, GetInfoRetryConnect))
                {
                    // 공통처리
                }
                else
                {
                    // 개별처리
                    PopUpController.InstanceUnknownError(transform.parent);
                }
            }
        };

        if (!webServer.AsyncProcess(requestObject, responseObject))
        {
            // 모두 처리 로직
            ProtocolProgressManager.GetSharedInstance(transform.parent).End();
            PopUpController.Instance(transform.parent, TextManager.Instance.GetText("ERR_POP_TITLE_NETWORK_ERROR"), StageTextScirptController.Instance.GetTextIndex(66), false, GetInfoRetryConnect);
        }
    }
    
    // 다시 연결 요청 처리	
    private void GetInfoRetryConnect( bool isBool)	
    {
       
        GetPvPInfo();
    }

    private void NextScene()
    {
        // A main-scene block shows a notice whose confirmation runs BlockPopUpComplete, resetting
        // local data and returning to the CI scene instead of moving on.
        if (UserInformationManager.GetSharedInstance().GetIsMainSceneBlock())
        {
			PopUpController.Instance(transform, TextManager.Instance.GetText("PVPNOTICE_TITLE"), StageTextScirptController.Instance.GetTextIndex(16), false, BlockPopUpComplete);
        }
        else
        {
			DefineManager.Instance ().SetDefine (DefineType.NOW_LOGIN, "true");

			// Prologue stays 0 until the prologue's Next button passes its last cut and stores 1,
			// so a device without that key sees the prologue first.
			int isPrologue = PlayerPrefs.GetInt ("Prologue", 0);

			if( isPrologue == 0 )
			{
				LoadingSceneManager.GetSharedInstance().LoadingScene(SceneType.Prologue, SceneType.Title);
			}
			else
			{
				// 메인씬으로 이동
				LoadingSceneManager.GetSharedInstance().LoadingScene(SceneType.Main, SceneType.Title);              
			}
        }
    }

	private void BlockPopUpComplete(bool isDone)
	{
		// Same reset as ClearData: GAME_VERSION survives DeleteAll, then the managers are cleared
		// and the CI scene loads. isDone is not read.
		string gameVersion = PlayerPrefs.GetString ("GAME_VERSION");

		PlayerPrefs.DeleteAll ();

		DefineManager.Instance().Init();

		PlayerPrefs.SetString ("GAME_VERSION", gameVersion);

		// 배경음은 일단 멈추고
        UISoundManager.GetShardInstance().PauseBackgroundMusic(UISoundManager.BGMType.MainScene);
		WebPicController.GetSharedInstance().ClearData();
		UserInformationManager.GetSharedInstance().ClearData ();
		DownloadContentsManager.GetSharedInstance ().ClearData ();

		// CI 씬으로 이동
		LoadingSceneManager.GetSharedInstance().LoadingScene(SceneType.CI, SceneType.Title);
	}

}			// class TitleSceneController
