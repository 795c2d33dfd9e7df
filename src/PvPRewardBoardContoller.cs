/*
 * Shows the PvP reward board: fifteen day slots, each with a reward count from the PvPScript JSON
 * and a stamp decided by the player's grade. Awake loads the JSON, puts the board 1000 units above
 * centre and collects the slots "DAY1" to "DAY15". Start slides the board in, fades in the
 * backdrop and fills the slots. When StartStampEvent is called before Start, the slot for the
 * current grade starts unstamped and gets its stamp after an effect plays. Closing slides the
 * board out, notifies PvpMainSceneController and destroys the board when the tween ends.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

using SimpleJSON;

public class PvPRewardBoardContoller : SceneBehaviour
{
    #region StaticFactoryMethod
    const string _rootPrefabPath = "Prefabs/0_UI/PVP/PVPStamp_UI";

    static PvPRewardBoardContoller _instance = null;

    /// <summary>
    /// A null parent returns null and leaves _instance unchanged; otherwise every call builds a new
    /// board under the parent and overwrites _instance with it.
    /// </summary>
    public static PvPRewardBoardContoller Instance(Transform t)
    {
        if (t == null)
        {
            return null;
        }
        _instance = AddStaticChild(t, _rootPrefabPath).AddComponent<PvPRewardBoardContoller>();
        return _instance;
    }

    public static PvPRewardBoardContoller GetInstance()
    {
        return _instance;
    }
    #endregion

    UISprite _backgroundSprite;
    UIButton _closeButton;
    bool _isEffectEvent;
    GameObject _fxStampGameObject;
    JSONNode itemJson;

    List<GameObject> dayList = new List<GameObject>();
    StringBuilder sb = new StringBuilder();

    void Awake()
    {
        itemJson = JSON.Parse(((TextAsset)Resources.Load("StageData/PvPScript")).ToString());

        transform.localPosition = new Vector3(0, 1000, 0);
        
        // Builds the names "DAY1" to "DAY15", so dayList index i holds the slot for day i + 1.
        for (int i = 1; i < 16; i++)
        {
            sb.Remove(0, sb.Length);
            sb.Append("DAY");
            sb.Append(i.ToString());
            GameObject dayObj = transform.FindChild(sb.ToString()).gameObject;
            dayList.Add(dayObj);
        }

        _backgroundSprite = transform.FindChild("Sprite_Black").GetComponent<UISprite>();
        _backgroundSprite.alpha = 0;

        _closeButton = transform.FindChild("Button_Close").GetComponent<UIButton>();
        UIEventListener.Get(_closeButton.gameObject).onClick += ProcessCloseButton;

        //Effect
        _fxStampGameObject = transform.FindChild("fx_pvp_Stamp").gameObject;
      
    }


    /** 보상 보드가 생성된 후 호출되는 함수. */
    void Start()
    {
        TweenManager.GetSharedInstance().PositionEase(this.gameObject, TweenManager.EaseType.EaseOutBack,
            Vector3.zero, 0.3f, true, OpenTweenEnd, null);

        TweenAlpha.Begin(_backgroundSprite.gameObject, 0.3f, 1f);

        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Popup);

        //set List
        SetReward();
    }

    /// <summary>
    /// Only runs the stamp effect when StartStampEvent was called. The effect is moved onto the
    /// stamp of slot grade minus one, e.g. grade 3 uses DAY3, so the grade must be 1 to 15 or the
    /// list index throws.
    /// </summary>
    void OpenTweenEnd(object obj)
    {
        
        if (_isEffectEvent)
        {
            PvPInfo info = UserInformationManager.GetSharedInstance().GetPvpInfo();

            _fxStampGameObject.transform.position = dayList[info.GetGrade() - 1].transform.FindChild("Sprite_Stamp").position;
            _fxStampGameObject.SetActive(true);

            StartCoroutine(StampEnd());

        }
    }

    /// <summary>
    /// The stamp of the current grade turns on, and the effect turns off, 1.5 seconds after the
    /// effect appears.
    /// </summary>
    IEnumerator StampEnd()
    { 
        yield return new WaitForSeconds(0.5f);
        PvPInfo info = UserInformationManager.GetSharedInstance().GetPvpInfo();

        yield return new WaitForSeconds(1.0f);
        dayList[info.GetGrade() - 1].transform.FindChild("Sprite_Stamp").gameObject.SetActive(true);
        _fxStampGameObject.SetActive(false);
    }

    /** pvp 등급 정보를 받아와 보상 리스트에 표시한다. */
    void SetReward()
    {
        PvPInfo info = UserInformationManager.GetSharedInstance().GetPvpInfo();
        
        // Each slot gets "x" plus the count from the reward entry at the same index.
        for (var i = 0; i < dayList.Count; i++)
        {
            var tempItem = dayList[i];
            var grade = itemJson["PvPReward"][i];
            tempItem.transform.FindChild("Reward/Label").GetComponent<UILabel>().text = "x" + grade["count"].AsString;

            // Without the event, a day is stamped when its number is at least the grade; e.g.
            // grade 3 stamps DAY3 to DAY15. With the event, the comparison is strict, so DAY3
            // stays empty until StampEnd turns it on.
            if (_isEffectEvent == false)
            {
                if (info.GetGrade() <= i + 1)
                {
                    tempItem.transform.FindChild("Sprite_Stamp").gameObject.SetActive(true);
                }
                else
                {
                    tempItem.transform.FindChild("Sprite_Stamp").gameObject.SetActive(false);
                }
            }
            else
            {
                if (info.GetGrade() < i + 1)
                {
                    tempItem.transform.FindChild("Sprite_Stamp").gameObject.SetActive(true);
                }
                else
                {
                    tempItem.transform.FindChild("Sprite_Stamp").gameObject.SetActive(false);
                }
            }
        }
    }

    void Update()
    {

    }

    void ProcessCloseButton(GameObject sender)
    {
        // Disables the clicked button so a second click cannot start another close while the tween
        // runs.
        if (sender != null)
        {
            sender.GetComponent<UIButton>().isEnabled = false;
        }
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);

        TweenManager.GetSharedInstance().PositionEase(this.gameObject, TweenManager.EaseType.EaseInBack,
            new Vector3(0, 1000, 0), 0.3f, true, EndCloseTween, null);

        TweenAlpha.Begin(_backgroundSprite.gameObject, 0.3f, 0f);

        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Popup);

		// The main scene is told right away, not when the slide-out tween ends.
		PvpMainSceneController.Instance.StampClose();
    }

    /// <summary>
    /// Must be called before Start runs, e.g. in the same frame as Instance, because SetReward and
    /// OpenTweenEnd read the flag; Start runs later than AddComponent, which makes that order work.
    /// </summary>
    public void StartStampEvent()
    {
        _isEffectEvent = true;
    }

    /** 창을 닫는 트윈이 끝난 후 호출되는 함수. */
    void EndCloseTween(object sender)
    {
        Destroy(gameObject);
    }
}
