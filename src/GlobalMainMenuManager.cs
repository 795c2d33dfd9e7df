using UnityEngine;
using System.Collections;
using System;

public class GlobalMainMenuManager : MonoBehaviour
{
	private Transform _cameraTransform;

	//전역 인스턴스 변수 
	private static GlobalMainMenuManager _instance = null;
	public static GlobalMainMenuManager GetInstance()
	{
		return _instance;
	}

	private tk2dUIManager _tk2dUIManager;
	private UIPanel _uiPanel;
	private Camera _effectCamera;

	int loginCount = 0;
	int _tutorialIndex = 0;
	void Awake()
	{
		_instance = this;

		if (UserSaveDataManager.Instance == null)
		{
			UserSaveDataManager.Instance.Init();
		}

		_cameraTransform = UICamera.mainCamera.transform;

		GlobalTopGoodController.Instance(transform);
		_tk2dUIManager = GameObject.Find("tk2dUIManager").GetComponent<tk2dUIManager>();
		_uiPanel = GetComponent<UIPanel>();
		_effectCamera = GameObject.Find("EffectCamera").GetComponent<Camera>();

		print("height : " + _uiPanel.height);

		WebPicController.GetSharedInstance();

		GlobalBottomMenuController.Instance(transform).transform.SetLocalPositionY(-(_uiPanel.height * .5f) + 60);
		
		//backgroundmusic
		UISoundManager.GetShardInstance().PlayBackgroundMusic(UISoundManager.BGMType.MainScene);
	
		StartCoroutine(CheckAFKRollbook());

		
	}

	IEnumerator DelayPopBossRoulette()
	{
		yield return new WaitForSeconds(.5f);

		GlobalRouletteController.GetSharedInstance().PopBossRoulette();
		GlobalRouletteController.GetSharedInstance().SetCallBackClose(OnRouletteClose);

	}

	void OnRouletteClose()
	{


		if (UserInformationManager.GetSharedInstance().GetStageClearInfos().Count == 15)
		{

			PvPTutorialStart();

		}
	}

	// Use this for initialization
	void Start()
	{
		GlobalMapViewController.GetSharedInstance();
		GlobalMapViewController.GetSharedInstance().InitMap();
#if UNITY_ANDROID
		AndroidBackButtonManager.GetSharedInstance().ClearBackButtonEvent();
		AndroidBackButtonManager.GetSharedInstance().SetBackButtonEvent (BackButtonEvent);
#endif

		if (UserInformationManager.GetSharedInstance().GetRouletteRewardType().Count > 0)
		{
			GlobalRouletteController.Instance(transform);
			StartCoroutine(DelayPopBossRoulette());


		}

		//local Notification

		LocalNotificationManager.GetSharedInstance().RegistMissyouNotification();


		DateTime nextDay = TimeZone.CurrentTimeZone.ToUniversalTime(DateTime.Today);

		DateTime dtonWednesday = new DateTime(2016, 3, 15, 2, 0, 0);
		dtonWednesday = TimeZone.CurrentTimeZone.ToLocalTime(dtonWednesday);

		if (DateTime.Compare(dtonWednesday, DateTime.Now) < 0)
		{

			while (DateTime.Compare(dtonWednesday, DateTime.Now) < 0)
				{
					dtonWednesday = dtonWednesday.AddDays(7);
					Debug.Log(dtonWednesday);
				}

				LocalNotificationManager.GetSharedInstance().RegistSeasonOffNotification(dtonWednesday);

				dtonWednesday = dtonWednesday.AddDays(1);

				LocalNotificationManager.GetSharedInstance().RegistSeasonStartNotification(dtonWednesday);

		}




	}

	void BackButtonEvent()
	{
		PopUpController.Instance(
								 UICamera.mainCamera.transform
			, TextManager.Instance.GetText("POP_TITLE_QUIT")
			, TextManager.Instance.GetText("POP_TXT_QUIT")
			, true
			, QuitCallBack);

	}

	// Update is called once per frame
	void Update()
    {
    }

    private void Authorized()
    {
		WebServerManagerInstance webServerInstance =
			WebServerManagerInstance.Instance();

		WebServerManagerInstance.RequstDelegate rd =
			delegate ()
		{
			WebProtocol.ToServer.Authorized req = new WebProtocol.ToServer.Authorized();
			req._externID = SystemInfo.deviceUniqueIdentifier;
			req._secureSessionTicket = "1";
			req._gameVersion = VersionManager.GetSharedInstance().GetVersion();

			return req;
		};

		WebServerManagerInstance.ResponseDelegate req1 = delegate (WebProtocol.Response res)
		{
			WebProtocol.ToClient.Authorized aRes = res as WebProtocol.ToClient.Authorized;

			if (aRes.code == 0)
			{
				UserInformationManager.GetSharedInstance().SetIsAuthorized(true);

				GetStageInfo();
			}
			else
			{
				if (WebProtocolErrorManager.ManagingWebWebProtocolError(_cameraTransform, aRes.code, RetryAuthorized))
				{

				}
				else
				{
					PopUpController.InstanceUnknownError(_cameraTransform);
				}
			}
		};



		if (webServerInstance.AsyncProcess(rd, req1))
		{
		}
		else
		{
			ProtocolProgressManager.GetSharedInstance(transform).End();

			PopUpController.Instance(transform, TextManager.Instance.GetText("ERR_POP_TITLE_NETWORK_ERROR"), TextManager.Instance.GetTextFormat("ERR_POP_TEXT_NETWORK_ERROR", 204), false, RetryAuthorized);
		}
	}

	private void RetryAuthorized(bool isBool)
	{
		Authorized();
	}



	private void GetUserInfo()
	{
		WebServerManagerInstance webServerInstance =
			WebServerManagerInstance.Instance();

		WebServerManagerInstance.RequstDelegate rd =
			delegate ()
		{
			WebProtocol.ToServer.GetUserInfo req = new WebProtocol.ToServer.GetUserInfo();

			return req;
		};

		WebServerManagerInstance.ResponseDelegate req1 = delegate (WebProtocol.Response res)
		{
			WebProtocol.ToClient.GetUserInfo aRes = res as WebProtocol.ToClient.GetUserInfo;

			if (aRes.code == 0)
			{
				loginCount++;
			}
			else
			{
				if (WebProtocolErrorManager.ManagingWebWebProtocolError(_cameraTransform, aRes.code, RetryGetUserInfo))
				{
				}
				else
				{
					PopUpController.InstanceUnknownError(_cameraTransform);
				}
			}
		};

		if (webServerInstance.AsyncProcess(rd, req1))
		{
		}
		else
		{
			ProtocolProgressManager.GetSharedInstance(transform).End();
			PopUpController.Instance(transform, TextManager.Instance.GetText("ERR_POP_TITLE_NETWORK_ERROR"), TextManager.Instance.GetTextFormat("ERR_POP_TEXT_NETWORK_ERROR", 205), false, RetryGetUserInfo);
		}
	}

	private void RetryGetUserInfo(bool isbool)
	{
		GetUserInfo();
	}

	private void GetPvPInfo()
	{

		WebServerManagerInstance webServerInstance =
		  WebServerManagerInstance.Instance();


		WebServerManagerInstance.RequstDelegate rd =
			delegate ()
			{
				WebProtocol.ToServer.GetPvPInfo req = new WebProtocol.ToServer.GetPvPInfo();

				return req;
			};

		WebServerManagerInstance.ResponseDelegate req1 = delegate (WebProtocol.Response res)
		{
			WebProtocol.ToClient.GetPvPInfo aRes = res as WebProtocol.ToClient.GetPvPInfo;

			if (aRes.code == 0)
			{
			}
			else
			{
				if (WebProtocolErrorManager.ManagingWebWebProtocolError(transform.parent, aRes.code, GetInfoRetryConnect))
				{
				}
				else
				{
					PopUpController.InstanceUnknownError(transform.parent);
				}
			}
		};



		if (webServerInstance.AsyncProcess(rd, req1))
		{
		}
		else
		{
			ProtocolProgressManager.GetSharedInstance(transform.parent).End();

			PopUpController.Instance(transform.parent, TextManager.Instance.GetText("ERR_POP_TITLE_NETWORK_ERROR"), StageTextScirptController.Instance.GetTextIndex(66), false, GetInfoRetryConnect);
		}
	}

	private void GetInfoRetryConnect(bool isBool)
	{
		GetPvPInfo();
	}

	private void GetStageInfo()
	{
		WebServerManagerInstance webServerInstance =
			WebServerManagerInstance.Instance();

		WebServerManagerInstance.RequstDelegate rd =
			delegate ()
			{
				WebProtocol.ToServer.GetStageInfo req = new WebProtocol.ToServer.GetStageInfo();

				return req;
			};

		WebServerManagerInstance.ResponseDelegate req1 = delegate (WebProtocol.Response res)
		{
			WebProtocol.ToClient.GetStageInfo aRes = res as WebProtocol.ToClient.GetStageInfo;

			if (aRes.code == 0)
			{
				loginCount++;

				GetUserInfo();
				GlobalMapViewController.GetSharedInstance().InitMap();
			}
			else
			{
				if (WebProtocolErrorManager.ManagingWebWebProtocolError(_cameraTransform, aRes.code, RetryGetStageInfo))
				{
				}
				else
				{
					PopUpController.InstanceUnknownError(_cameraTransform);
				}
			}
		};



		if (webServerInstance.AsyncProcess(rd, req1))
		{
		}
		else
		{
			ProtocolProgressManager.GetSharedInstance(transform).End();
			PopUpController.Instance(transform, TextManager.Instance.GetText("ERR_POP_TITLE_NETWORK_ERROR"), TextManager.Instance.GetTextFormat("ERR_POP_TEXT_NETWORK_ERROR", 206), false, RetryGetStageInfo);
		}
	}

	private void RetryGetStageInfo(bool isBool)
	{
		GetStageInfo();
	}

	IEnumerator CheckAFKRollbook()
	{
		yield return new WaitForSeconds(0.0f);
		if (UserInformationManager.GetSharedInstance().GetAlreadyAttend() == false)
		{
			if (UserInformationManager.GetSharedInstance().GetAfkAttendCount() > 0 &&
			   UserInformationManager.GetSharedInstance().GetAfkAttendCount() < 5 )
			{
			}
			else
			{
				StartCoroutine(CheckRollbook());
			}
		}
		else
		{
			StartCoroutine(CheckRollbook());
		}

	}

	public IEnumerator CheckRollbook()
	{
		yield return new WaitForSeconds(0.0f);
		if (UserInformationManager.GetSharedInstance().GetAlreadyAttend() == false)
		{
			UserInformationManager.GetSharedInstance().SetAlreadyAttend(true);


		}
		else
		{
			CheckTutorial();
		}
	}

	public void CheckTutorial()
	{
		_tutorialIndex = int.Parse(DefineManager.Instance().GetDefine(DefineType.UI_TUTORIAL).ToString());

		StagePlayResult lastplayResult = UserInformationManager.GetSharedInstance().GetStagePlayResult();
		if (lastplayResult != null)
		{ //튜토리얼 도중 게임을 플레이하는 경우 튜토리얼 사라짐. 위험 체크
			return;
		}

		bool isFirstPlay = false;
		if (UserInformationManager.GetSharedInstance().GetStageClearInfos().Count == 1)
		{
			foreach(var Stage in UserInformationManager.GetSharedInstance().GetStageClearInfos())
			{
				if (Stage.Value.GetClearScore() == 0)
				{
					isFirstPlay = true;
				}
			}
		}

		if (UserInformationManager.GetSharedInstance().GetIsGuestMode() == false &&
			(UserInformationManager.GetSharedInstance().GetStageClearInfos().Count > 0) ||
			(UserInformationManager.GetSharedInstance().GetIsGuestMode() == true &&
			 UserInformationManager.GetSharedInstance().GetStageClearInfos().Count > 0 &&
			 isFirstPlay == false))
		{
			_tutorialIndex = 1;
			DefineManager.Instance().SetDefine(DefineType.UI_TUTORIAL, "1");

			if (UserInformationManager.GetSharedInstance().GetTutorialStep() == 0 &&
				UserInformationManager.GetSharedInstance().GetStageClearInfos().Count >= 15)
			{
				UserInformationManager.GetSharedInstance().SetTutorialStep(1);
			}
		}
		
		
		if (_tutorialIndex == 0 &&
			 UserInformationManager.GetSharedInstance().GetTutorialStep() == 0)
		{
				
			Tutorial();
		}


		else if (UserInformationManager.GetSharedInstance().GetStageClearInfos().Count >= 15 &&
				 UserInformationManager.GetSharedInstance().GetTutorialStep() == 1)
		{
			PvPTutorialStart();
		}


	}

	private void PvPTutorialStart()
	{
		if (UserInformationManager.GetSharedInstance().GetIsGuestMode() == false ||
		   (UserInformationManager.GetSharedInstance().GetIsGuestMode() == true &&
			UserInformationManager.GetSharedInstance().GetStageClearInfos().Count == 15))
		{
			if (GetInstance() != null && UserInformationManager.GetSharedInstance().GetIsGuestMode() == true)
			{
				GetInstance().SetEnableTkUIManager(false);
			}
			TutorialController.Instance(transform).StartTutorial(15);
		}
	}

	void Tutorial()
	{
	}

	void QuitCallBack(bool isdone)
	{
		Debug.Log(isdone);
		if (isdone)
		{
			Application.Quit();
		}

		_IsAppQuitPopUp = false;
	}

	bool _IsAppQuitPopUp;

	public void SetEnableTkUIManager(bool scroll)
	{
		_tk2dUIManager.enabled = scroll;

		if (GlobalMapViewController.GetSharedInstance() != null)
		{
			GlobalMapViewController.GetSharedInstance().isPressmap = false;
		}

	}

	public Camera GetEffectCamera()
	{
		return _effectCamera;
	}


	void OnGUI()
	{
	}
}
