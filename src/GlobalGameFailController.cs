/*
 * Shows the stage-fail popup. Instance builds it from a prefab and stores the stage number before
 * Start runs. Awake wires the Close and Retry buttons and parks the panel off-screen. Start fills
 * the goal row with each mission's result and slides the panel in. For stage games the goal row
 * gets a check or fail mark per mission and is centred by count; other game types hide the row and
 * move the character and text to fill the space. Retry opens the ready popup for the same stage,
 * and Close or the Android back button returns to the main scene.
 */
using UnityEngine;
using System;

public class GlobalGameFailController : SceneBehaviour
{
    private const string _prefabPath = "Prefabs/02_UI_InGame/UI_Fail";

    private UIButton _closeButton;
    private UIButton _retryButton;
    private UIButton _facebookButton;

    private UILabel _stageNumLabel;
    private UISprite _backgroundSprte;
    private GameObject _tweenObject;

    private int _stageIndex;

    private static GlobalGameFailController _instance = null;

    public delegate void CallBuySuccess();

    /// <summary>
    /// Awake has already run when AddComponent returns, and SetStageIndex runs before Start uses
    /// the stage number. A null parent creates nothing and returns null.
    /// </summary>
    public static GlobalGameFailController Instance(Transform t, int stageindex)
    {
        if (t == null)
        {
            return null;
        }

        GameObject obj = SceneBehaviour.AddStaticChild(t, _prefabPath);
        GlobalGameFailController controller = obj.AddComponent<GlobalGameFailController>();

        _instance = controller;
        _instance.SetStageIndex(stageindex);

        return controller;
    }

    public static GlobalGameFailController GetSharedInstance()
    {
        return _instance;
    }

    private void Awake()
    {
        _tweenObject = base.transform.FindChild("TweenObject").gameObject;
        _backgroundSprte = base.transform.FindChild("Background").GetComponent<UISprite>();
        _closeButton = _tweenObject.transform.FindChild("Button_Close").GetComponent<UIButton>();
        _retryButton = _tweenObject.transform.FindChild("Button_Retry").GetComponent<UIButton>();
        _stageNumLabel = _tweenObject.transform.FindChild("Popup/Label_Title").GetComponent<UILabel>();

        UIEventListener.Get(_closeButton.gameObject).onClick += ProcessCloseButton;
        UIEventListener.Get(_retryButton.gameObject).onClick += ProcessRetryButton;

        // Parked 1000 units above the centre so Start can ease it down to zero.
        _tweenObject.transform.localPosition = new Vector3(0f, 1000f, 0f);

		// Members log a failed play to the web server; guests skip it.
		if(!UserInformationManager.GetSharedInstance().GetIsGuestMode())
			GamePlayManager.Instance.WebServerPlayLog(false);
    }

    // Use this for initialization
    private void Start()
    {
        // The goal row is set up before the slide-in, so the panel arrives already filled in.
        FailItemSetting();

        TweenManager.GetSharedInstance().PositionEase(_tweenObject, TweenManager.EaseType.EaseOutBack, Vector3.zero, 0.3f, true, null);

        AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_resultfail", 1);
        // The localized title is a format string that receives the stage number.
        _stageNumLabel.text = string.Format(TextManager.Instance.GetText("INGAME_FAIL_TITLE"), _stageIndex);

        AndroidBackButtonManager.GetSharedInstance().SetBackButtonEvent(BackButtonEvent);
    }

    public void SetStageIndex(int index)
    {
        _stageIndex = index;
    }

    // Update is called once per frame
    private void Update()
    {

    }

    /// <summary>
    /// Fills the five fixed goal slots from the stage's achieve list and hides the unused ones. The
    /// mission counts are read at the same index as the achieve entries.
    /// </summary>
    private void FailItemSetting()
    {
        if (GamePlayManager.Instance._gameType == Common.GameType.Stage)
        {
            System.Collections.Generic.List<GameObject> _allMissionItems = new System.Collections.Generic.List<GameObject>();
            if (GamePlayManager.Instance.GetGameType() == Common.GameType.Stage)
            {
                // The prefab has five goal slots, named Sprite_Goal_01 to Sprite_Goal_05, so at
                // most five missions are shown.
                for (int i = 0; i < 5; i++)
                {
                    GameObject _missionItem = _tweenObject.transform.FindChild("Popup/Sprite_GoalBg/Sprite_Goal_0" + (i + 1)).gameObject;

                    if (i < GamePlayManager.Instance._stageData.achieveList.Count)
                    {
                        _allMissionItems.Add(_missionItem);

                        UISprite _goalIconSprite = _missionItem.transform.FindChild("Sprite_Goal").GetComponent<UISprite>();
                        UISprite _checkIconSprite = _missionItem.transform.FindChild("Sprite_Check").GetComponent<UISprite>();

                        StageAchieve _achieveInfo = GamePlayManager.Instance._stageData.achieveList[i];

                        _goalIconSprite.spriteName = StageUIManager.GetSharedInstance().GetPuzzleSpriteName(_achieveInfo.CardType);

                        // A mission counts as met when its progress is at least its aim. It gets
                        // the check icon; otherwise it gets the fail icon.
                        if (GamePlayManager.Instance._missionCount[i] >= _achieveInfo.AimCount)
                        {
                            _checkIconSprite.spriteName = "ic_check_mission2";
                        }
                        else
                        {
                            _checkIconSprite.spriteName = "ic_fail";
                        }
                    }
                    else
                    {
                        _missionItem.SetActive(false);
                    }
                }

                // Centres the shown items 92 units apart, each at (i - (n-1)/2) × 92. For example,
                // 4 items sit at -138, -46, 46 and 138. With no missions, nothing is moved.
                if (GamePlayManager.Instance._stageData.achieveList.Count == 1)
                {
                    _allMissionItems[0].transform.localPosition = new Vector3(0, 0);
                }
                else if (GamePlayManager.Instance._stageData.achieveList.Count == 2)
                {
                    _allMissionItems[0].transform.localPosition = new Vector3(-46, 0);
                    _allMissionItems[1].transform.localPosition = new Vector3(46, 0);
                }
                else if (GamePlayManager.Instance._stageData.achieveList.Count == 3)
                {
                    _allMissionItems[0].transform.localPosition = new Vector3(-92, 0);
                    _allMissionItems[1].transform.localPosition = new Vector3(0, 0);
                    _allMissionItems[2].transform.localPosition = new Vector3(92, 0);
                }
                else if (GamePlayManager.Instance._stageData.achieveList.Count == 4)
                {
                    _allMissionItems[0].transform.localPosition = new Vector3(-138, 0);
                    _allMissionItems[1].transform.localPosition = new Vector3(-46, 0);
                    _allMissionItems[2].transform.localPosition = new Vector3(46, 0);
                    _allMissionItems[3].transform.localPosition = new Vector3(138, 0);
                }
                else if (GamePlayManager.Instance._stageData.achieveList.Count == 5)
                {
                    _allMissionItems[0].transform.localPosition = new Vector3(-184, 0);
                    _allMissionItems[1].transform.localPosition = new Vector3(-92, 0);
                    _allMissionItems[2].transform.localPosition = new Vector3(0, 0);
                    _allMissionItems[3].transform.localPosition = new Vector3(92, 0);
                    _allMissionItems[4].transform.localPosition = new Vector3(184, 0);
                }
            }
        }
        else
        {
            // For non-stage game types the goal row is hidden, and the character and text are
            // moved to fill its space.
            _tweenObject.transform.FindChild("Popup/Sprite_GoalBg").gameObject.SetActive(false);

            _tweenObject.transform.FindChild("Popup/Character").transform.SetLocalPositionY(-10f);
            _tweenObject.transform.FindChild("Popup/Label_Txt").transform.SetLocalPositionY(-133f);
        }
    }

    private void ProcessRetryButton(GameObject obj)
    {
        AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_replaybtn", 1);
        // The ready popup is opened with the goods bar on screen, so the bar is created first if
        // no instance exists.
        if (GlobalTopGoodController.GetInstance() == null)
        {
            GlobalTopGoodController.Instance(UICamera.mainCamera.transform);
        }
        // Retry starts over through the ready popup for the same stage number.
        GlobalReadyController.Instance(UICamera.mainCamera.transform, _stageIndex);
    }

    /// <summary>
    /// Leaves for the main scene and then removes the back button event registered in Start.
    /// </summary>
    private void ProcessCloseButton(GameObject obj)
    {
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
        GamePlayManager.Instance.GameOut(SceneType.Main);
        AndroidBackButtonManager.GetSharedInstance().ClearBackButtonEvent();
    }

    void BackButtonEvent()
    {
        ProcessCloseButton(null);
    }
}
