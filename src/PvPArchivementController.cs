/*
 * Shows a queue of PvP daily-mission achievement popups one after another from one lazily created
 * controller. Callers get Instance and queue mission types with AddArchvepopUp. Awake builds the
 * popup from a prefab, and Start fills it for the first queued type and calls Play. Play slides
 * the panel in and runs PlayCoroutineStep1, which plays the frame effect and then sets _isSlider.
 * Update animates the slider for one second and starts PlayCoroutineStep2, which slides the panel
 * out and then either shows the next queued type or destroys the controller.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class PvPArchivementController : MonoBehaviour {

    /// <summary>
    /// Each value's integer indexes both the user's daily mission list and the DailyMission array
    /// of the PvP script data, so this order must match those lists.
    /// </summary>
    public enum ArchiveType
    {
        AllClear = 0,
        One,
        Two,
        Three,
        Four,
        Five,
        Six
    };

    private GameObject _archivementPopupObject;
    public int _currentindex;
    UISlider slider;
    GameObject _fxObject;

    /// <summary>
    /// Popups to show, in order. It must hold at least one entry before Start runs, because Start
    /// reads index 0.
    /// </summary>
    private List<ArchiveType> _archivelist = new List<ArchiveType>();

         
    public bool _isSlider;
    /// <summary>
    /// Slider target set by SetArchvePopUpObject, as progress divided by the mission maximum.
    /// </summary>
    public float _sliderx;
    public float _originsliderx;


    /// <summary>
    /// Elapsed time of the current slider animation. It is reset to zero when it reaches _maxtime,
    /// so the next popup starts from zero.
    /// </summary>
    private float _durationTime = 0f;
    float _maxtime = 1f;

    #region S
    private static PvPArchivementController _instance = null;

    public static PvPArchivementController Instance
    {
        get
        {
            // AddComponent runs Awake at once, while Start waits for a later frame. Types queued
            // right after this first access are therefore already in the list when Start reads it.
            if (_instance == null)
            {
                GameObject pvpArchivementController = new GameObject();
                pvpArchivementController.name = "PvPArchivementController";
                _instance = pvpArchivementController.AddComponent<PvPArchivementController>();
                pvpArchivementController.transform.parent = UICamera.mainCamera.transform;
                pvpArchivementController.transform.localScale = Vector3.one;
                pvpArchivementController.transform.localPosition = Vector3.one;
            }
            return _instance;
        }
    }


    /// <summary>
    /// Unlike Instance, returns null when no controller exists instead of creating one.
    /// </summary>
    public static PvPArchivementController GetInstance()
    {
        return _instance;
    }
    #endregion

    public void AddArchvepopUp(ArchiveType type)
    {
        _archivelist.Add(type);
    }

    void Awake()
    {
        _archivementPopupObject = Instantiate(Resources.Load("Prefabs/00_UI_New/PVP_Archivement_popup")) as GameObject;
        _archivementPopupObject.transform.parent = transform;
        _archivementPopupObject.transform.localPosition = new Vector3(0, -220, 0);
        _archivementPopupObject.transform.localScale = Vector3.one;

        _fxObject = _archivementPopupObject.transform.FindChild("PVP_ARCHIVEMENT/fx_frame").gameObject;
        slider = _archivementPopupObject.transform.FindChild("PVP_ARCHIVEMENT/Slider").GetComponent<UISlider>();
       
    }

	void Start () {


        

        SetArchvePopUpObject(_archivelist[0]);
        Play();
     
	}

   
    void Play()
    {
        // Counted when a popup starts, so PlayCoroutineStep2 can compare it with the queue length.
        // With two queued types it is 1 after the first, so the second is shown; then it is 2 and
        // the controller is destroyed.
        _currentindex++;

        TweenManager.GetSharedInstance().PositionEase(_archivementPopupObject, TweenManager.EaseType.EaseOutSine, Vector3.zero, 0.3f, true, null, null);
        
        StartCoroutine(PlayCoroutineStep1());

        if (PvpMainSceneController.Instance != null)
        {
            PvpMainSceneController.Instance.SetDailyMissionIconPush();
        }
    }

    IEnumerator PlayCoroutineStep1()
    {
        // Waits out the 0.3 second slide-in before the frame effect starts.
        yield return new WaitForSeconds(0.3f);

        _fxObject.SetActive(true);
        _fxObject.GetComponent<Animation>()["fx_archivement_frame"].time = 0;
        _fxObject.GetComponent<Animation>().Play("fx_archivement_frame");

        // The effect gets one second, then is rewound and hidden, and setting _isSlider hands the
        // slider animation to Update.
        yield return new WaitForSeconds(1f);

        _isSlider = true;
        _fxObject.GetComponent<Animation>()["fx_archivement_frame"].time = 0;
        _fxObject.SetActive(false);

        AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/pvp/Pmg_e_challengeS", 1f);
    }

    IEnumerator PlayCoroutineStep2()
    {
        yield return new WaitForSeconds(1f);

        TweenManager.GetSharedInstance().PositionEase(_archivementPopupObject, TweenManager.EaseType.EaseOutSine, new Vector3(0, -220, 0), 0.3f, true, null, null);

        yield return new WaitForSeconds(0.3f);

        if (_currentindex < _archivelist.Count)
        {
            SetArchvePopUpObject(_archivelist[_currentindex]);
            Play();
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    public void SetArchvePopUpObject(ArchiveType type)
    {
        UISprite icon = _archivementPopupObject.transform.FindChild("PVP_ARCHIVEMENT/Icon/Sprite_type0").GetComponent<UISprite>();
        UILabel archiveName = _archivementPopupObject.transform.FindChild("PVP_ARCHIVEMENT/Label_Archivement").GetComponent<UILabel>();
        UILabel discribeName = _archivementPopupObject.transform.FindChild("PVP_ARCHIVEMENT/Label").GetComponent<UILabel>(); 
        UISprite rewardSprite = _archivementPopupObject.transform.FindChild("PVP_ARCHIVEMENT/Reward_Item/Sprite").GetComponent<UISprite>();
        UILabel rewardLabel= _archivementPopupObject.transform.FindChild("PVP_ARCHIVEMENT/Reward_Item/Label").GetComponent<UILabel>();

        // The same enum value picks the user's live progress and the static script entry for that
        // mission. The script asset is parsed again on every call.
        DailyMission dailyMission = UserInformationManager.GetSharedInstance().GetDailyMissionList()[(int)type];

        JSONNode pvpScriptNode = JSON.Parse(((TextAsset)Resources.Load("StageData/PvPScript")).ToString());

        JSONNode dailyMissionNode = pvpScriptNode["DailyMission"][(int)type];

        #region Mission data
        string name = dailyMissionNode["name"].AsString;
        int max = dailyMissionNode["max"].AsInt;
        string item = dailyMissionNode["item"].AsString;
        int count = dailyMissionNode["count"].AsInt;
        string text = dailyMissionNode["text"].AsString;
        #endregion

        discribeName.text = text;

        archiveName.text = dailyMission.progress + " / " + max;
        // Example: progress 3 of max 5 shows "3 / 5", sets the target to 0.6 and starts the slider
        // at 0.4, so Update animates the step just completed.
        _sliderx = (float)dailyMission.progress / max;
        slider.value = (float)(dailyMission.progress - 1) / max;
         
        
        rewardLabel.text = "x" + count;

        // Any item other than "gem" shows the gold icon.
        if (item == "gem")
        {
            rewardSprite.spriteName = "img_crystal_small";
        }
        else
        {
            rewardSprite.spriteName = "img_gold_small";
        }

        rewardSprite.MakePixelPerfect();
    }

    void Update()
    {
        if (_isSlider)
        {
            _durationTime += Time.deltaTime;

            // The current value is passed back in as the start each frame, while t runs from 0 to
            // 1 over _maxtime seconds.
            slider.value = TweenManager.clerp(slider.value, _sliderx, _durationTime / _maxtime);

            if (_durationTime >= _maxtime)
            {
                _isSlider = false;
                _durationTime = 0f;
                StartCoroutine(PlayCoroutineStep2());
            }
        }
    }
}
