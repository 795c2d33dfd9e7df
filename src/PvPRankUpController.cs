/*
 * Runs the grade-up popup. The Instance property creates the prefab and attaches this component on
 * first access. Awake caches the badge, reward and OK widgets. Start moves the popup under the
 * stage UI at zero scale and spawns a falling-paper effect. OpenRankUp scales the popup to full
 * size and fills badge and reward for the current grade. OK stores a flag for grade 1 and leaves
 * the PvP scene.
 */
using UnityEngine;

public class PvPRankUpController : MonoBehaviour
{
    private static PvPRankUpController _instance;

    private UISprite _BadgeSprite;
    private UILabel _RankLabel;

    private UISprite _RewardSprite;
    private UILabel _RewardLabel;

    private UIButton _OkButton;

    /// <summary>
    /// Creates the popup only while no instance exists; after the object is destroyed, Unity's null
    /// comparison is true again, so the next access builds a fresh one.
    /// </summary>
    public static PvPRankUpController Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject obj = Instantiate(Resources.Load("Prefabs/02_UI_PVP/UI_PVP_GradeUp")) as GameObject;
                _instance = obj.AddComponent<PvPRankUpController>();
            }

            return _instance;
        }
    }

    void Awake()
    {
        _BadgeSprite = transform.FindChild("Badge/badge").GetComponent<UISprite>();
        _RankLabel = transform.FindChild("Badge/Label_Num").GetComponent<UILabel>();

        _RewardSprite = transform.FindChild("Reward/Reward").GetComponent<UISprite>();
        _RewardLabel = transform.FindChild("Reward/Reward/Label").GetComponent<UILabel>();

        _OkButton = transform.FindChild("Button_Ok").GetComponent<UIButton>();
        UIEventListener.Get(_OkButton.gameObject).onClick += CloseButton;
    }

    void Start()
    {
        transform.parent = StageUIManager.GetSharedInstance().transform;
        // Zero scale hides the popup until OpenRankUp's ease grows it to full size.
        transform.localScale = Vector3.zero;

        GameObject obj = Instantiate(Resources.Load("Prefabs/Effects/FX_Falling_Paper")) as GameObject;
        // The effect is placed under the same parent as the popup, not under the popup, so the
        // popup's zero scale does not hide it; it sits 560 units above that parent's origin.
        obj.transform.parent = transform.parent;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = new Vector3(0, 560, 0);

        obj.GetComponent<ParticleSystem>().Play();
    }

    public void OpenRankUp()
    {
        TweenManager.GetSharedInstance().ScaleEase(this.gameObject, TweenManager.EaseType.EaseOutBack,
            Vector3.one, 0.5f, OpenTweenEnd, null);

        SetGrade();
    }

    /// <summary>
    /// Runs when the opening scale tween ends: sets IsGradeRewardStamp on the user data and plays
    /// the level-up sound.
    /// </summary>
    void OpenTweenEnd(object obj)
    {
        UserInformationManager.GetSharedInstance().IsGradeRewardStamp = true;

        AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/pvp/Pmg_e_levelup", 1);
    }

    void Update()
    {

    }

    void SetGrade()
    {
        PvPInfo pvpInfo = UserInformationManager.GetSharedInstance().GetPvpInfo();

        _RankLabel.text = pvpInfo.GetGrade().ToString();
        // Same badge bands as PvPRankListItem.GetBadgeName: 8 to 10 green, 6 to 7 bronze, 4 to 5
        // silver, 2 to 3 gold, anything else ranker.
        if (8 <= pvpInfo.GetGrade() && pvpInfo.GetGrade() <= 10)
        {
            _BadgeSprite.spriteName = "img_badge_green";
        }
        else if (6 <= pvpInfo.GetGrade() && pvpInfo.GetGrade() <= 7) 
        {
            _BadgeSprite.spriteName = "img_badge_bronze";
        }
        else if (4 <= pvpInfo.GetGrade() && pvpInfo.GetGrade() <= 5)
        {
            _BadgeSprite.spriteName = "img_badge_silver";
        }
        else if (2 <= pvpInfo.GetGrade() && pvpInfo.GetGrade() <= 3)
        {
            _BadgeSprite.spriteName = "img_badge_gold";
        }
        else 
        {
            _BadgeSprite.spriteName = "img_badge_ranker";
        }
            

        _BadgeSprite.MakePixelPerfect();
        _BadgeSprite.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);

        var script = SimpleJSON.JSON.Parse(((TextAsset)Resources.Load("StageData/PvPScript")).ToString());
        // The reward table is indexed by grade minus one, e.g. grade 3 reads entry 2, so the grade
        // must be at least 1 and within the table.
        var reward = script["PvPReward"][pvpInfo.GetGrade() - 1];

        SetNextGradeSprite(reward["item"].AsString, reward["count"].AsInt);

    }
    private void SetNextGradeSprite(string type, int count)
    {
        var rewardSprite = transform.FindChild("Reward/Reward").GetComponent<UISprite>();
        var rewardLabel = transform.FindChild("Reward/Reward/Label").GetComponent<UILabel>();

        // An item type outside the five listed keeps the sprite's current name, while the count
        // label is still set, e.g. a count of 5 shows "x5".
        switch (type)
        {
            case "gem":
                rewardSprite.spriteName = "ic_ruby";
                break;
            case "coin":
                rewardSprite.spriteName = "ic_gold";
                break;
            case "tiger":
                rewardSprite.spriteName = "img_ingame_item_pig";
                break;
            case "galbi":
                rewardSprite.spriteName = "img_ingame_item_meat";
                break;
            case "heart":
                rewardSprite.spriteName = "ic_heart";
                break;
        }
        rewardLabel.text = "x" + count.ToString();

        rewardSprite.MakePixelPerfect();
    }

    void CloseButton(GameObject obj)
    {
        PvPInfo pvpInfo = UserInformationManager.GetSharedInstance().GetPvpInfo();
        
        // Reaching grade 1 is recorded under the "Grade1" key in PlayerPrefs before the scene is
        // left.
        if (pvpInfo.GetGrade() == 1)
        {
            PlayerPrefs.SetInt("Grade1", 1);
        }
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
        GamePlayManager.Instance.GameOut(SceneType.Pvp);
    }

    void Close(object obj)
    {
        Destroy(gameObject);
    }
}
