/*
 * Shows a PvP season reward info popup that slides in from above, fills the season start and end
 * labels from the shared PvP info, and slides back out to destroy itself. Awake sets the starting
 * state and labels. Start animates the popup in and registers the Android back handler. The close
 * path reverses both animations and removes that handler.
 */
using UnityEngine;
using System;

public class PvPRewardInfoController : SceneBehaviour {

    private const string _rootPrefabPath = "Prefabs/02_UI_PVP/UI_PVP_SeasonRewardInfo";

    // Objects / Components
    UISprite _backgroundSprite;
	UIButton _closeButton;
	UIButton _seasonButton;
	GameObject _seasonRewardObject;

    bool _isShowToggle;

	GameObject _TweenObject;

    UILabel _startseasonLabel;

    UILabel _endseasonLabel;

    /// <summary>
    /// Returns null when no parent is given. Otherwise each call adds a new prefab copy under t and
    /// overwrites the static reference, so GetInstance returns only the most recently created
    /// popup.
    /// </summary>
    public static PvPRewardInfoController Instance (Transform t) {
        if ( t == null )
            { return null; }
        _instance = AddStaticChild (t, _rootPrefabPath).AddComponent<PvPRewardInfoController>() as PvPRewardInfoController;
        return _instance;
    }

	public static PvPRewardInfoController GetInstance()
	{
		return _instance;
	}


    static PvPRewardInfoController _instance=null;

	System.Collections.Generic.List<GameObject> dayList = new System.Collections.Generic.List<GameObject>();

	System.Text.StringBuilder sb = new System.Text.StringBuilder();

	/// <summary>
	/// Parks the tween root 1800 units above its rest position and makes the background
	/// transparent, so Start's ease to zero and fade to 1 animate the popup in from off screen.
	/// </summary>
	void Awake () {
		_TweenObject = transform.FindChild("TweenObject").gameObject;
		_TweenObject.transform.SetLocalPositionY(1800.0f);

        _backgroundSprite = transform.FindChild("Background").GetComponent<UISprite>();
        _backgroundSprite.alpha = 0.0f;

		_closeButton = transform.FindChild("TweenObject/Button_Close").GetComponent<UIButton>();
		UIEventListener.Get(_closeButton.gameObject).onClick += CloseButton;

		_startseasonLabel = transform.FindChild("TweenObject/Notice/Label_SeasonStart_Day").GetComponent<UILabel>();
		_endseasonLabel = transform.FindChild("TweenObject/Notice/Label_SeasonEnd_Day").GetComponent<UILabel>();
		// While the season runs, the end label shows the largest nonzero unit of the remaining
		// time. For example, 2 days 5 hours gives "2 Day", 3 hours 40 minutes gives "3 Hour", and
		// 40 minutes gives "40 Minutes". After the season ends, both labels show the same
		// localized text.
		if(!UserInformationManager.GetSharedInstance().GetPvpInfo().IsSeasonEnd)
		{
			_startseasonLabel.text = UserInformationManager.GetSharedInstance().GetPvpInfo().GetSeasonStartTimeToString();
			TimeSpan s = UserInformationManager.GetSharedInstance().GetPvpInfo().GetSeasonEnd() - DateTime.UtcNow;
			if(s.Days > 0)
			{
					_endseasonLabel.text = string.Format("{0} Day",s.Days);
			}
			else if(s.Hours>0)
			{
					_endseasonLabel.text = string.Format("{0} Hour",s.Hours);
			}
			else
			{
					_endseasonLabel.text = string.Format("{0} Minutes",s.Minutes);
			}
		}
		else
		{
			_startseasonLabel.text = TextManager.Instance.GetText("PVP_REWARD_SEASON_END");
			_endseasonLabel.text = TextManager.Instance.GetText("PVP_REWARD_SEASON_END");
		}
	}
    
	void Start () {
		TweenManager.GetSharedInstance().PositionEase(_TweenObject, TweenManager.EaseType.EaseOutBack, Vector3.zero, 0.3f, true, null, null);

		TweenAlpha.Begin(_backgroundSprite.gameObject, 0.3f, 1.0f);

		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Popup);

		AndroidBackButtonManager.GetSharedInstance().SetBackButtonEvent(BackButtonEvent);
	}

	/// <summary>
	/// Also reached from the back button with a null sender. Slides the panel back to y 1800 and
	/// fades the background over 0.3 seconds. The object is destroyed only when the position tween
	/// calls EndCloseTween. The back handler is removed right away so another back press does not
	/// start a second close.
	/// </summary>
	void CloseButton (GameObject go) {
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);

		TweenManager.GetSharedInstance().PositionEase(_TweenObject, TweenManager.EaseType.EaseInBack, new Vector3(0.0f, 1800.0f, 0.0f), 0.3f, true, EndCloseTween, null);

		TweenAlpha.Begin(_backgroundSprite.gameObject, 0.3f, 0.0f);

		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Popup);
		
		AndroidBackButtonManager.GetSharedInstance().RemoveBackButtonEvent(BackButtonEvent);
	}

	void EndCloseTween (object sender) {
		Destroy(this.gameObject);
	}

	void BackButtonEvent () {
		CloseButton(null);
	}

    void SeasonShowButton(GameObject go) {
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
        _isShowToggle = true;
    }

    void PlayShowButton(GameObject go)
    {
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
        _isShowToggle = false;
    }

	public void SetShowToggle(bool toggle)
	{
		_isShowToggle = toggle;
	}

	void Update () {
	
	}
}
