/*
 * Runs a popup that explains PvP grades, with two tabs that switch between a grade-info page and a
 * grade-reward list. Instance adds a new copy of the prefab under the given transform on each call
 * and records it as the shared instance. Awake caches the widgets, parks the panel above the
 * screen and makes the ten reward rows drag-scrollable; Start then slides it in and shows the tab
 * chosen by _isShowToggle. The tab buttons set that flag and call ShowInfo, and closing slides the
 * panel back up and destroys it when the tween finishes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class PvPGradeGuideController : SceneBehaviour {
	#region Path
	/// <summary>
	/// /Resources 부터 프리팹이 끝나는 곳까지
	/// </summary>
	private const string _rootPrefabPath = "Prefabs/02_UI_PVP/UI_PVP_GradeRewardInfo";
	#endregion
	
	#region Widget
	private UISprite _backgroundSprite;
    private UIButton _closeButton;
    private UIButton _GradeinfoButton;
    private UIButton _garadeRewradButton;
    
    private GameObject _GradeinfoObject;
    private GameObject _gradeRewardObject;
    private GameObject _TweenObject;
    
    private UILabel _gradeLabel;
    private UILabel _rewardLabel;
    
    /// <summary>
    /// False shows the grade-info tab and true shows the reward tab; ShowInfo reads it.
    /// </summary>
    private bool _isShowToggle;    

    private List<GameObject> dayList = new List<GameObject>();
    StringBuilder sb = new StringBuilder();
    #endregion
    
    #region Unity Methods
    private static PvPGradeGuideController _instance = null;
    /// <summary>
    /// Returns null for a null parent. Otherwise each call builds another popup, and _instance
    /// points at the newest one.
    /// </summary>
    public static PvPGradeGuideController Instance (Transform t) {
		if (t == null) {
			return null;
		}
		
		_instance = SceneBehaviour.AddStaticChild(t, _rootPrefabPath).AddComponent<PvPGradeGuideController>();		
		return _instance;
	}
	
	/// <summary>
	/// Returns the last popup created without building one, so it can be null.
	/// </summary>
	public static PvPGradeGuideController GetInstance() {
		return _instance;
	}
    
    void Awake () {
		_TweenObject = transform.FindChild("TweenObject").gameObject;
        // Starts 1800 units above its resting position, with a transparent background, so Start
        // can slide and fade it in.
        _TweenObject.transform.SetLocalPositionY(1800.0f);
        
		_backgroundSprite = transform.FindChild("Background").GetComponent <UISprite>();
		
		_backgroundSprite.alpha = 0.0f;
		
        _closeButton = transform.FindChild("TweenObject/Button_Close").GetComponent<UIButton>();        
        _GradeinfoButton = transform.FindChild("TweenObject/Button_GradeInfo").GetComponent<UIButton>();        
        _garadeRewradButton = transform.FindChild("TweenObject/Button_GradeRewardInfo").GetComponent<UIButton>();        
        
        _GradeinfoObject = (GameObject)transform.FindChild("TweenObject/GradeInfoContents").gameObject;
        _gradeRewardObject = (GameObject) transform.FindChild("TweenObject/GradeRewardContents").gameObject;
        
        UIEventListener.Get(_closeButton.gameObject).onClick += this.CloseButton;
        UIEventListener.Get(_GradeinfoButton.gameObject).onClick += this.GradeInfoButton;
        UIEventListener.Get(_garadeRewradButton.gameObject).onClick += this.GradeRewardButton;
        
        _gradeLabel = transform.FindChild("TweenObject/Button_GradeInfo/Label").GetComponent<UILabel>();
        _rewardLabel = transform.FindChild("TweenObject/Button_GradeRewardInfo/Label").GetComponent<UILabel>();
        
        // The grid is added at runtime and stacks the rows vertically in 600 by 60 cells.
        UIGrid grid = transform.FindChild("TweenObject/GradeRewardContents/Scroll View/GradeInfo").gameObject.AddComponent<UIGrid>();
        grid.arrangement = UIGrid.Arrangement.Vertical;
        grid.cellWidth = 600.0f;
        grid.cellHeight = 60.0f;
        
        // Expects rows named GradeInfo_1 to GradeInfo_10. A missing row makes FindChild return
        // null, and the .gameObject access then throws.
        for(int i = 0 ; i < 10 ; i++)
        {
            string str = "GradeInfo_"+(i+1);
            BoxCollider tempBoxCollider = transform.FindChild("TweenObject/GradeRewardContents/Scroll View/GradeInfo/"+str).gameObject.AddComponent<BoxCollider>();
            // A 400 by 60 trigger collider together with UIDragScrollView lets a drag that starts
            // on a row scroll the view.
            tempBoxCollider.size = new Vector3(400.0f,60.0f,1.0f);
            tempBoxCollider.isTrigger = true;
            transform.FindChild("TweenObject/GradeRewardContents/Scroll View/GradeInfo/"+str).gameObject.AddComponent<UIDragScrollView>();
            grid.AddChild(_gradeRewardObject.transform.FindChild("Scroll View/GradeInfo/"+str));        
        }        
        
    }
    
    void Start () {

        // Slides the panel from y 1800 to its resting position with EaseOutBack over 0.3 seconds,
        // while the background fades to full alpha.
        TweenManager.GetSharedInstance().PositionEase(_TweenObject, TweenManager.EaseType.EaseOutBack, Vector3.zero, 0.3f, true, null);
        TweenAlpha.Begin(_backgroundSprite.gameObject, 0.3f, 1.0f);
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Popup);
        
        // Shows whichever tab _isShowToggle selects, so calling SetShowToggle before Start picks
        // the opening tab.
        ShowInfo();
        
        AndroidBackButtonManager.GetSharedInstance().SetBackButtonEvent(BackButtonEvent);                
    }
    
    void ShowInfo()
    {
        // The active tab's button gets the on sprite and a white label; the other gets the off
        // sprite and the 61, 51, 29 label color.
        if(_isShowToggle == false)
        {
            _GradeinfoObject.SetActive(true);
            _gradeRewardObject.SetActive(false);
            _GradeinfoButton.normalSprite = "btn_bg_shop_on";
            _garadeRewradButton.normalSprite = "btn_bg_shop_off";
            _gradeLabel.color = Color.white;
            _rewardLabel.color = Utill.GetRGBColorUIColor(61.0f,51.0f,29.0f,255.0f);
        }
        else
        {
            _gradeRewardObject.SetActive(true);
            _GradeinfoObject.SetActive(false);
            _GradeinfoButton.normalSprite = "btn_bg_shop_off";
            _garadeRewradButton.normalSprite = "btn_bg_shop_on";
            _rewardLabel.color = Color.white;
            _gradeLabel.color = Utill.GetRGBColorUIColor(61.0f,51.0f,29.0f,255.0f);
        }    
    }
    
    void CloseButton(GameObject go)
    {
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
        // EndCloseTween runs when the slide-up completes and destroys the popup. The back handler
        // is removed at once, so the back key no longer reaches the popup during the 0.3-second
        // slide.
        TweenManager.GetSharedInstance().PositionEase(_TweenObject, TweenManager.EaseType.EaseInBack, new Vector3(0.0f, 1800.0f, 0.0f), 0.3f, true, EndCloseTween);
        TweenAlpha.Begin(_backgroundSprite.gameObject, 0.3f, 0.0f);
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Popup);
        AndroidBackButtonManager.GetSharedInstance().RemoveBackButtonEvent(BackButtonEvent);
    }

    private void EndCloseTween(object sender) {
        Destroy (gameObject);
    }
    
    private void BackButtonEvent() {
        this.CloseButton(null);
    }
    
    void GradeInfoButton(GameObject go)
    {
        print("GradeInfo");
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
        _isShowToggle = false;
        ShowInfo();
    }
    
    void GradeRewardButton(GameObject go)
    {
        print("GradeRewardButton");
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
        _isShowToggle = true;
        ShowInfo();        
    }
    
    /// <summary>
    /// Only sets the flag. The visible tab changes the next time ShowInfo runs, which Start does
    /// once and the tab buttons do on click.
    /// </summary>
    public void SetShowToggle(bool toggle)
    {
        _isShowToggle = toggle;
    }
	
    void Update()
    {
        
    }
    #endregion
}
