/*
 * Shows one daily mission row. Awake caches the row's child widgets and hooks the reward button.
 * SetDailyMission stores the mission's live state and its JSON definition, and Start fills the
 * widgets from both. Tapping the button sends a reward request carrying the mission index. On
 * success the local mission list entry becomes Give and the row switches to its claimed look.
 * Network failures and error codes open popups whose retry path re-sends the same request.
 */
using UnityEngine;
using SimpleJSON;
public class DailyMissionItem : MonoBehaviour {

	private UISprite _icon;

	private UISlider _progressSlider ;

	private UILabel _titleLabel;

	private UILabel _discriptionLabel;

	private UILabel _progressLabel;

	private UILabel _rewardCountLabel;

	private UISprite _rewardIconSprite;

	private UIButton _rewardButton;

	/// <summary>
	/// _mission supplies live values (progress, state, index) and _dataNOde supplies the fixed text
	/// and targets; Setting needs both to be non-null.
	/// </summary>
	private DailyMission _mission;

	private JSONNode _dataNOde;

	private UISprite _stampSprite;

	private UILabel _rewardButtonLabel;

	private GameObject _completeObject;

	private void Awake()
	{
		_icon = transform.FindChild("Sprite_MissionIcon").GetComponent<UISprite>();

		_progressSlider = transform.FindChild("Progress Bar").GetComponent<UISlider>();

		_titleLabel = transform.FindChild("Label_MissionName").GetComponent<UILabel>();

		_discriptionLabel = transform.FindChild("Label_Mission").GetComponent<UILabel>();

		_progressLabel = transform.FindChild("Label_Progress").GetComponent<UILabel>();

		_rewardCountLabel = transform.FindChild("Button_Reward/Label_Num").GetComponent<UILabel>();

		_rewardIconSprite = transform.FindChild("Button_Reward/Sprite_RewardImg").GetComponent<UISprite>();

		_rewardButtonLabel = transform.FindChild("Button_Reward/Label_Get").GetComponent<UILabel>();

		_rewardButton = transform.FindChild("Button_Reward").GetComponent<UIButton>();

		_stampSprite = transform.FindChild("Sprite_Stamp").GetComponent<UISprite>();

		// Hooked once here; the handler reads _mission at tap time, so SetDailyMission must have
		// run before any tap.
		UIEventListener.Get(_rewardButton.gameObject).onClick += ProcessRewardButton;

		_completeObject = transform.FindChild ("Sprite_CompleteBg").gameObject;
	}

	private void Start()
	{
		Setting ();
	}

	/// <summary>
	/// Must be called before Start. Setting reads both values only once, in Start, and a later call
	/// here does not refresh the widgets.
	/// </summary>
	public void SetDailyMission(DailyMission mission, JSONNode node)
	{
		_mission = mission;

		_dataNOde = node;
	}

	private void Setting()
	{
		// The node is read for name, max, item, count and text keys.
		string name = _dataNOde ["name"].AsString;
		int max = _dataNOde ["max"].AsInt;
		string itemType = _dataNOde ["item"].AsString;
		int count = _dataNOde ["count"].AsInt;
		string content = _dataNOde ["text"].AsString;

		_rewardCountLabel.text = count.ToString ();
		_discriptionLabel.text = content;
		_titleLabel.text = name;
		_progressLabel.text = _mission.progress.ToString()+"/"+ max;
		// Float division: progress 3 with max 5 shows "3/5" and fills the bar to 0.6.
		_progressSlider.value = (float)_mission.progress / (float)max;

		// Only the exact string "gem" picks the crystal sprite; any other item value, including a
		// missing key, gets the gold one.
		if (itemType == "gem")
		{
			_rewardIconSprite.spriteName = "img_crystal_small";
		}
		else 
		{
			_rewardIconSprite.spriteName = "img_gold_small";
		}
		_rewardIconSprite.MakePixelPerfect ();
		_rewardIconSprite.transform.localScale = new Vector3 (0.5f, 0.5f, 0.5f);

		// Reward gives the claimable button look; Give hides the button and shows the stamp and
		// completed background; any other state keeps the prefab's default look.
		if (_mission.state == DailyRewardState.Reward)
		{
			_rewardButtonLabel.color = Color.white;
			_rewardButton.normalSprite = "bt_buy_blue";
		}
		else if (_mission.state == DailyRewardState.Give)
		{
			_rewardButton.gameObject.SetActive(false);

			_stampSprite.gameObject.SetActive(true);

			_completeObject.SetActive(true);
		}
	}
	
	private void ProcessRewardButton(GameObject obj)
	{
		// Finish (the same value as Give, already claimed) blocks the claim; any other state still
		// sends the request if the button is tapped.
		if (_mission.state == DailyRewardState.Finish) {
						return;
				}

		UISoundManager.GetShardInstance ().PlayEffect (UISoundManager.SoundType.Button);

		WebServer ();
	}

	private void WebServer()
	{		
		WebServerManagerInstance webServer = WebServerManagerInstance.Instance();
		
		// The request builder reads _mission when it runs, so a retry sends the index current at
		// that time.
		WebServerManagerInstance.RequstDelegate requestObject = delegate()
		{
			
			WebProtocol.ToServer.DailyMissionReward data = new WebProtocol.ToServer.DailyMissionReward();
			
			data.index = _mission.index;
			
			return data;
		};

		WebServerManagerInstance.ResponseDelegate responseObject = delegate(WebProtocol.Response res)
		{
			WebProtocol.ToClient.DailyMissionReward response = (WebProtocol.ToClient.DailyMissionReward)res;
						
			if( response.code == 0) // 성공
			{
				// The manager's list is indexed by mission.index, so that index must also be this
				// mission's position in the list.
				UserInformationManager.GetSharedInstance().GetDailyMissionList()[_mission.index].state = DailyRewardState.Give;

				PopUpController.Instance(UICamera.mainCamera.transform, StageTextScirptController.Instance.GetTextIndex(9), StageTextScirptController.Instance.GetTextIndex(251), false, null);
				// Same visual change as the Give branch of Setting, done in place because Setting
				// does not run again.
				_rewardButton.gameObject.SetActive(false);

				_stampSprite.gameObject.SetActive(true);

				_completeObject.SetActive(true);

				// The main scene controller may not exist; when it does, its daily mission icon is
				// updated.
				if(PvpMainSceneController.Instance != null)
				{
					PvpMainSceneController.Instance.SetDailyMissionIconPush();
				}
			}
			else
			{
				// Codes the shared handler recognises get its popup with RetryConnect as the
				// retry; any other code gets the generic unknown-error popup.
				if( WebProtocolErrorManager.ManagingWebWebProtocolError(UICamera.mainCamera.transform, response.code, RetryConnect) )
				{
					// 공통처리
				}
				else
				{
					// 개별처리
					PopUpController.InstanceUnknownError(UICamera.mainCamera.transform);
				}
			}
		};
		
		// False from AsyncProcess means the request was not sent: the progress indicator is ended
		// and a network error popup offers RetryConnect.
		if (! webServer.AsyncProcess(requestObject, responseObject) )
		{
			// 모두 처리 로직
			ProtocolProgressManager.GetSharedInstance(UICamera.mainCamera.transform).End();
			PopUpController.Instance(UICamera.mainCamera.transform, TextManager.Instance.GetText("ERR_POP_TITLE_NETWORK_ERROR"), StageTextScirptController.Instance.GetTextIndex(66), false, RetryConnect);
		}
	}

	/// <summary>
	/// The popup's flag is ignored; every call re-sends the same reward request.
	/// </summary>
	private void RetryConnect(bool ison)
	{
		WebServer ();
	}

	private void Update()
	{

	}
}
