/*
 * Shows the PvP daily mission panel: a list of missions and an all-clear bar that tracks the first
 * entry of the user's daily mission list and lets the player claim its reward. Instance adds the
 * panel prefab under a given transform and attaches this component. Awake caches the widgets and
 * builds one item for each remaining mission, pairing it with data from the bundled PvPScript
 * JSON; Start then fills the all-clear bar and animates the panel in. The reward button sends a
 * DailyMissionReward request. On success, the cached mission state is set to Give and the bar, the
 * top currency display and the main scene's mission icon are refreshed. Closing tweens the panel
 * away and destroys it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using SimpleJSON;

public class PvPSeasonRewardInfoController : SceneBehaviour
{
	private const string		_rootPrefabPath = "Prefabs/0_UI/PVP/PVP_MissiondInfo";	
	private UISprite			_backgroundSprite;
	private UIButton		    _closeButton;
	private GameObject			_TweenObject;
	private UIScrollView		_missionScrollView;
	
	private UISlider			_allClearSlider;
	private UILabel				_allClearProgressLabel;
	private UIButton			_allClearRewardButton;
	private UILabel				_allClearRewardTextLabel;
	private GameObject			_allClearCheckObject;
	private List<GameObject>	dayList = new List<GameObject>();
	
	private StringBuilder		sb = new StringBuilder();
	
	/// <summary>
	/// Holds the most recent panel made by Instance; each call overwrites it, and destroying the
	/// panel does not reset it here.
	/// </summary>
	private static PvPSeasonRewardInfoController	_instance = null;
	
	public static PvPSeasonRewardInfoController Instance( Transform t )
	{
		// A null parent returns null without creating a panel.
		if ( t == null )
		{
			return null;
		}		
		
		_instance = SceneBehaviour.AddStaticChild( t, _rootPrefabPath ).AddComponent<PvPSeasonRewardInfoController>();
		
		return _instance;
	}

	public static PvPSeasonRewardInfoController GetInstance()
	{
		return _instance;
	}
	
	private void Awake()
	{
		
		_TweenObject = transform.FindChild( "TweenObject" ).gameObject;		
		// Places the panel 1800 units up; Start eases it to zero and CloseButton eases it back to
		// this same offset.
		_TweenObject.transform.SetLocalPositionY (1800);
		
		_backgroundSprite		=  transform.FindChild( "Sprite_Black" ).GetComponent<UISprite>();
		// The dark background starts fully transparent and Start fades it to alpha 1.
		_backgroundSprite.alpha = 0f;
		
		_closeButton			=  transform.FindChild( "TweenObject/Button_Close").GetComponent<UIButton>();
		UIEventListener.Get( _closeButton.gameObject ).onClick += CloseButton;

		// Mission definitions come from the bundled PvPScript text asset and are indexed in step
		// with the user's mission list.
		JSONNode dailyMissionData = JSON.Parse (((TextAsset)Resources.Load ("StageData/PvPScript")).ToString ()) ["DailyMission"];

		_missionScrollView = _TweenObject.transform.FindChild( "MissionScrollView" ).GetComponent<UIScrollView>();
		// Entry 0 of the mission list is the all-clear entry handled by AllClearSetting, so items
		// are built from entry 1 onward; with 7 entries, i runs 0 to 5 and pairs list[i+1] with
		// JSON [i+1].
		for ( int i = 0; i < UserInformationManager.GetSharedInstance().GetDailyMissionList().Count-1; i++ )
		{
			GameObject missionTemplateObject = Instantiate( Resources.Load( "Prefabs/0_UI/Item/Item_DailyMission" ) ) as GameObject;
			
			missionTemplateObject.transform.parent = _missionScrollView.transform;
			missionTemplateObject.transform.localScale = Vector3.one;
			// Items stack downward 120 units apart starting at y = 170; for example, the third
			// item (i = 2) sits at y = -70.
			missionTemplateObject.transform.localPosition = new Vector3( 0, 170 - i*120, 0 );
			
			DailyMissionItem item = missionTemplateObject.AddComponent< DailyMissionItem >();
			item.SetDailyMission(UserInformationManager.GetSharedInstance().GetDailyMissionList()[i+1], dailyMissionData[i+1]);
		}

		_allClearSlider				 = _TweenObject.transform.FindChild( "Mission_AllComplete/Progress Bar" ).GetComponent<UISlider>();
		_allClearProgressLabel		 = _TweenObject.transform.FindChild( "Mission_AllComplete/Progress Bar/Label" ).GetComponent<UILabel>();
		_allClearRewardButton		 = _TweenObject.transform.FindChild( "Mission_AllComplete/Button_Reward" ).GetComponent<UIButton>();
		_allClearRewardTextLabel	 = _TweenObject.transform.FindChild( "Mission_AllComplete/Button_Reward/Label_Get" ).GetComponent<UILabel>();
		_allClearCheckObject		 = _TweenObject.transform.FindChild( "Mission_AllComplete/Button_Reward/Sprite_Check" ).gameObject;

		UIEventListener.Get (_allClearRewardButton.gameObject).onClick += ProgressRewardButton;


	}
							
	
	
	
	
	// Use this for initialization
	private void Start () {
		AllClearSetting();
		TweenManager.GetSharedInstance().PositionEase(_TweenObject, TweenManager.EaseType.EaseOutBack, Vector3.zero, 0.3f, true);
		TweenAlpha.Begin(_backgroundSprite.gameObject, 0.3f, 1f);

		UISoundManager.GetShardInstance().PlayEffect (UISoundManager.SoundType.Popup);
	}
	
	private void StartStamp(object obj){

	}
	
	private void AllClearSetting()
	{
		DailyMission firstMission = UserInformationManager.GetSharedInstance().GetDailyMissionList()[0];
		
		// Progress counts toward six missions: progress 3 gives a slider value of 0.5 and the
		// label "3/6". The 6.0f keeps the division in floating point.
		_allClearSlider.value  = firstMission.progress/6.0f;
		_allClearProgressLabel.text = firstMission.progress + "/6";

		// Locked leaves the button as the prefab styled it. Every state other than Locked and
		// Reward, including Give after a claim, gets the claimed look with the check mark.
		if(firstMission.state == DailyRewardState.Locked)
		{
		}
		else if(firstMission.state == DailyRewardState.Reward)	// 보상 받을수 있음
		{
			_allClearRewardTextLabel.color = Color.white; /// 색상 
		}
		else
		{
			_allClearRewardButton.normalSprite = "bt_buy_blue2"; /// 버튼 색상
			_allClearCheckObject.SetActive(true);
		}
	}

	
	private void ProgressRewardButton( GameObject obj )
	{
		UISoundManager.GetShardInstance ().PlayEffect (UISoundManager.SoundType.Button);
		
		DailyMission firstMission = UserInformationManager.GetSharedInstance().GetDailyMissionList()[0];	
		
		// Only the Reward state can be claimed; in any other state the click just plays the sound.
		if(firstMission.state != DailyRewardState.Reward)
			return;
		
		// The button is disabled so a second click cannot send a duplicate claim while the request
		// is pending; only the success path enables it again.
		_allClearRewardButton.isEnabled = false;

		WebServer();
	}

	private void WebServer()
	{
		WebServerManagerInstance web = WebServerManagerInstance.Instance ();
		WebServerManagerInstance.RequstDelegate del = delegate() {
			WebProtocol.ToServer.DailyMissionReward send = new WebProtocol.ToServer.DailyMissionReward ();
			
			// Asks for reward index 0, the same entry whose state the success handler updates.
			send.index = 0;
			
			return send;
		};
		
		WebServerManagerInstance.ResponseDelegate response = delegate(WebProtocol.Response res) {
			WebProtocol.ToClient.DailyMissionReward receive = res as WebProtocol.ToClient.DailyMissionReward;
			if (receive.code == 0) {
				// The cached state is updated before AllClearSetting runs, so the button switches
				// to the claimed look with no new fetch.
				UserInformationManager.GetSharedInstance().GetDailyMissionList()[0].state = DailyRewardState.Give;

				PopUpController.Instance(UICamera.mainCamera.transform, StageTextScirptController.Instance.GetTextIndex(9),
				                         StageTextScirptController.Instance.GetTextIndex(251), false, null);
				_allClearRewardButton.isEnabled = true;
				AllClearSetting();

				// Other screens are refreshed only if they currently exist.
				if (GlobalTopGoodController.GetInstance() != null)
				{
					GlobalTopGoodController.GetInstance().UpdateMoney();
				}

				if(PvpMainSceneController.Instance != null)
				{
					PvpMainSceneController.Instance.SetDailyMissionIconPush();
				}

			} else if (WebProtocolErrorManager.ManagingWebWebProtocolError (UICamera.mainCamera.transform, receive.code, RetryConnect)) {
				
			} else {
				// Codes not handled by the error manager show the generic error popup. Handled
				// codes receive RetryConnect as their retry path.
				PopUpController.InstanceUnknownError(UICamera.mainCamera.transform);
			}
		};

		// If the request cannot be started, the progress indicator is ended and a network error
		// popup offers RetryConnect, which sends the same claim again.
		if (web.AsyncProcess (del, response) == false) {
			ProtocolProgressManager.GetSharedInstance (UICamera.mainCamera.transform).End ();
			PopUpController.Instance (UICamera.mainCamera.transform, TextManager.Instance.GetText ("ERR_POP_TITLE_NETWORK_ERROR"), 
			                          StageTextScirptController.Instance.GetTextIndex (66), false, RetryConnect);
		} 
	}

	private void RetryConnect(bool ison)
	{
		// The flag is ignored; every retry resends the index 0 claim.
		WebServer ();
	}

	private void CloseButton( GameObject go ){
		UISoundManager.GetShardInstance ().PlayEffect (UISoundManager.SoundType.Button);
		// EndCloseTween runs when the slide-out finishes and destroys the panel.
		TweenManager.GetSharedInstance().PositionEase(_TweenObject, TweenManager.EaseType.EaseInBack, new Vector3(0f, 1800f, 0), 0.3f, true, EndCloseTween);
		TweenAlpha.Begin(_backgroundSprite.gameObject, 0.3f, 0f);
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Popup);
	}

	private void EndCloseTween( object sender )
	{
		Destroy (gameObject);
	} 

	void Update () {
		
	}
}
