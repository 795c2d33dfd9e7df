/*
 * Shows last season's PvP result: the player's own rank block plus a scrolling list of ranker
 * rows, both read from the user's PvP info. Awake looks up the child widgets and parks the root
 * 1000 units up. Start fills the player's block, then builds one row per ranker, then slides the
 * popup in and fades in the background. The close button slides it up to 1800 and fades it out.
 * When that slide ends, EndCloseTween opens a season reward popup under the same parent and
 * destroys this one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class PvPPrevSeasonResultController : SceneBehaviour 
{
    private const string _rootPrefabPath = "Prefabs/02_UI_PVP/UI_PVP_SeasonResult";

    private UIButton        _closeButton;
    private UILabel         _myRankNameLabel;
    private UITexture       _myPictureTexture;
    private UISprite        _defaultTexture;
    private UILabel         _myRankLabel;
    private UILabel         _myGradeLabel;
    private UILabel         _myKeyCountLabel;
    private UISprite        _myCostumeSprite;
    private UISprite        _myGradeSprite;
    private UISprite        _myRankSprite;
    private UISprite        _backgroundSprite;
    private UIScrollView    _rankerscrollview;

    /// <summary>
    /// Overwritten by each Instance call. Instances returns the latest popup, or null before the
    /// first call.
    /// </summary>
    private static PvPPrevSeasonResultController _instance = null;
    public static PvPPrevSeasonResultController Instance(Transform t) {
        
        // With no parent nothing is created and null is returned.
        if (t == null) return null;
        _instance = SceneBehaviour.AddStaticChild(t, _rootPrefabPath).AddComponent<PvPPrevSeasonResultController>();

        return _instance;
    }

    public static PvPPrevSeasonResultController Instances
    {
        get
        {
            return _instance;
        }
    }

    void Awake()
    {
        Transform uiTransform = transform.FindChild("TweenObject");
        _closeButton    = uiTransform.FindChild("Button_Close"                  ).GetComponent<UIButton>();
       
        _backgroundSprite = transform.FindChild("Background").GetComponent<UISprite>();

        _myRankNameLabel    = uiTransform.FindChild("MyRank/Label_UserName").GetComponent<UILabel>();
        _myPictureTexture   = uiTransform.FindChild("MyRank/Sprite_UserPicture/Texture") .GetComponent<UITexture>();
        _myRankLabel        = uiTransform.FindChild("MyRank/Label_Rank")         .GetComponent<UILabel>();
        _myKeyCountLabel    = uiTransform.FindChild("MyRank/Label_KeyNum")    .GetComponent<UILabel>();
        _myCostumeSprite    = uiTransform.FindChild("MyRank/Sprite_Character").GetComponent<UISprite>();
        _rankerscrollview   =uiTransform.FindChild("RankScrollView").GetComponent<UIScrollView>();
        _myRankSprite       = uiTransform.FindChild("MyRank/Sprite_RankTrophy").GetComponent<UISprite>();
        _defaultTexture     =uiTransform.FindChild("MyRank/Sprite_UserPicture/Sprite").GetComponent<UISprite>();
        _myGradeLabel       =uiTransform.FindChild("MyRank/Sprite_Badge/Label_Num").GetComponent<UILabel>();
        _myGradeSprite      = uiTransform.FindChild("MyRank/Sprite_Badge").GetComponent<UISprite>();

        UIEventListener.Get(_closeButton.gameObject).onClick    += CloseButton;
        
        // Starts off screen above; Start eases the root to zero.
        transform.SetLocalPositionY(1000.0f);
    }

    /// <summary>
    /// Nickname and costume are set before the grade check, but grade 0 hides the whole MyRank
    /// block. Ranks below 4 use a trophy sprite named by rank, for example rank 2 gives
    /// "img_rank_pvp_2". Other ranks use the label: the formatted rank only when grade is 1,
    /// otherwise the no-rank text. For example, grade 3 with rank 15 shows the no-rank text, badge
    /// "img_badge_gold" and grade label "3".
    /// </summary>
    private void MyRankSetting()
    {
        _myRankNameLabel.text = UserInformationManager.GetSharedInstance().GetNickName();

        // The costume number is appended directly, for example type 2 gives "img_costume_2".
        // Ranker rows map it through GetCostumeName instead.
        _myCostumeSprite.spriteName = "img_costume_" + UserInformationManager.GetSharedInstance().GetPvpInfo().PrevSeasonMYRankITem._costumeType;
        _myCostumeSprite.MakePixelPerfect();
        // MakePixelPerfect sizes the sprite to its source, then the 0.4 scale shrinks it to fit
        // the block.
        _myCostumeSprite.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);

        print("MY RNAK : " + UserInformationManager.GetSharedInstance().GetPvpInfo().PrevSeasonMYRankITem._rank);
        if (UserInformationManager.GetSharedInstance().GetPvpInfo().PrevSeasonMYRankITem._grade == 0)
        {
            transform.FindChild("TweenObject/MyRank").gameObject.SetActive(false);
        }

        else
        {
            if (UserInformationManager.GetSharedInstance().GetPvpInfo().PrevSeasonMYRankITem._rank < 4)
            {
                _myRankLabel.gameObject.SetActive(false);
                _myRankSprite.spriteName = "img_rank_pvp_" +
                                           UserInformationManager.GetSharedInstance().GetPvpInfo().PrevSeasonMYRankITem._rank;
            }
            else
            {
                _myRankLabel.gameObject.SetActive(true);
                if (UserInformationManager.GetSharedInstance().GetPvpInfo().PrevSeasonMYRankITem._grade == 1)
                {
                    _myRankLabel.text = string.Format(TextManager.Instance.GetText("PVP_RANK_FORMAT"),
                        UserInformationManager.GetSharedInstance().GetPvpInfo().PrevSeasonMYRankITem._rank);
                }
                else
                {
                    _myRankLabel.text = TextManager.Instance.GetText("PVP_NO_RANK");
                }
                _myRankSprite.gameObject.SetActive(false);

            }
            if (UserInformationManager.GetSharedInstance().GetPvpInfo().PrevSeasonMYRankITem._grade.ToString() == string.Empty)
            {
                _myGradeLabel.text = "-";
            }
            else
            {
                _myGradeLabel.text = UserInformationManager.GetSharedInstance().GetPvpInfo().PrevSeasonMYRankITem._grade.ToString();
            }
            _myGradeSprite.spriteName = GetBadgeName(UserInformationManager.GetSharedInstance().GetPvpInfo().PrevSeasonMYRankITem._grade);
            // Star count with an "x" prefix and a fixed suffix, for example 7 gives "x7" plus the
            // suffix.
            _myKeyCountLabel.text = "x" + UserInformationManager.GetSharedInstance().GetPvpInfo().PrevSeasonMYRankITem._starCount + "개";

            // The default picture sprite is hidden whenever the block is shown, even when the
            // photo texture ends up disabled below.
            _defaultTexture.gameObject.SetActive(false);
            // The web picture is fetched only when the profile URL is non-empty and contains
            // neither marker string. Otherwise the photo texture is turned off.
            if (UserInformationManager.GetSharedInstance().GetProfileImageUrl().Length > 0 &&
                !UserInformationManager.GetSharedInstance().GetProfileImageUrl().Contains("???") && !UserInformationManager.GetSharedInstance().GetProfileImageUrl().Contains("false"))
            {
                _myPictureTexture.enabled = true;
                WebPicController.GetSharedInstance().GetWebPic(UserInformationManager.GetSharedInstance().GetProfileImageUrl(), _myPictureTexture);
            }
            else
            {
                _myPictureTexture.enabled = false;
            }
        }
        
    }

    /// <summary>
    /// Creates one row per ranker under the scroll view. Each row sits 110 units below the previous
    /// one, starting at y 184: row 0 at 184, row 1 at 74, row 2 at -36. Tie labels are filled in as
    /// each run of equal ranks ends.
    /// </summary>
    private void RankerSetting()
    {
        // Holds the tie labels of the current run of equal ranks. It is emptied after each run is
        // labelled.
        List<UILabel> tied                            = new List<UILabel>();
        for (int i=0; i<UserInformationManager.GetSharedInstance().GetPvpInfo().GetPrevSeasonRankerList().Count; i++)
        {
            GameObject go                   = Instantiate(Resources.Load("Prefabs/01_UI_Item/Item_PVP_RankResult")) as GameObject;
            go.transform.parent             = _rankerscrollview.transform;
            go.transform.localScale         = Vector3.one;
            go.transform.localPosition      = new Vector3(0.0f, 184 - (i * 110), 0.0f);

            UILabel name                    = go.transform.FindChild("Label_UserName").GetComponent<UILabel>();
            UILabel keyString               = go.transform.FindChild("Label_KeyNum").GetComponent<UILabel>();
            UISprite costume                = go.transform.FindChild("Sprite_Character").GetComponent<UISprite>();
            UITexture photo                 = go.transform.FindChild("Sprite_UserPicture/Texture").GetComponent<UITexture>();
            UILabel tiedLabel               = go.transform.FindChild("Label_Tied").GetComponent<UILabel>();
            // Hidden by default, so only rows inside a closed tie run show it.
            tiedLabel.gameObject.SetActive(false);
            GameObject rankTrophy           = go.transform.FindChild("Sprite_RankTrophy").gameObject;
            UILabel rankLabel               = go.transform.FindChild("Label_Rank").GetComponent<UILabel>();
            List<PvPRankItem> rList                   = UserInformationManager.GetSharedInstance().GetPvpInfo().GetPrevSeasonRankerList();
            if (i<rList.Count)
            {
                if (i < rList.Count -1)
                {
                    // A row whose rank matches the next row is held in tied. The first row with a
                    // different rank closes the run, and so does the last row. That closing row
                    // is added to the run before counting, so the label shows the full count.
                    // For example, ranks 2, 2, 2 show "Tied 3" on all three.
                    if (rList[i]._rank ==rList[i+1]._rank)
                    {
                        tied.Add(tiedLabel);
                    }
                    else
                    {
                        if (tied.Count >0)
                        {
                            tied.Add(tiedLabel);
                            for (int j=0; j<tied.Count; j++)
                            {
                                tied[j].text = "Tied "+tied.Count;
                                tied[j].gameObject.SetActive(true);
                            }
                            tiedLabel.text = "Tied " + tied.Count;
                            tiedLabel.gameObject.SetActive(true);
                            tied.Clear();
                        }
                    }   
                }
                else
                {
                    // The last row has no next row to compare with, so any open run is closed
                    // here. For example, ranks 5, 5 at the end: row 0 joins the run and row 1
                    // closes it, so both rows show "Tied 2".
                    if (tied.Count > 0)
                    {
                        tied.Add(tiedLabel);
                        for (int j = 0; j < tied.Count; j++)
                        {
                            tied[j].text = "Tied " + tied.Count;
                            tied[j].gameObject.SetActive(true);
                        }
                        tiedLabel.text = "Tied " + tied.Count;
                        tiedLabel.gameObject.SetActive(true);
                        tied.Clear();
                    }
                }
                  

                 // Ranks above 3 show the formatted rank text. Ranks 1 to 3 show a trophy sprite
                 // named by rank, for example rank 1 gives "img_rank_pvp_1".
                 if (rList[i]._rank > 3)
                {
                    rankTrophy.SetActive(false);
                    rankLabel.gameObject.SetActive(true);
                    rankLabel.text = string.Format(TextManager.Instance.GetText("PVP_RANK_FORMAT"), rList[i]._rank);
                }
                else
                {
                    rankLabel.gameObject.SetActive(false);
                    rankTrophy.GetComponent<UISprite>().spriteName = "img_rank_pvp_" + rList[i]._rank;
                }
                name.text           = rList[i]._name;
                keyString.text      = "x" + rList[i]._starCount;
                // Costume types outside 0 to 11 give a null sprite name.
                costume.spriteName  = GetCostumeName(rList[i]._costumeType);
                costume.MakePixelPerfect();
                costume.transform.localScale = new Vector3(0.4f,0.4f,0.4f);
             
                // Uses the same URL checks as the player's own picture.
                if (rList[i]._picUrl.Length > 0 &&
                    !rList[i]._picUrl.Contains("???") && !rList[i]._picUrl.Contains("false"))
                {
                    photo.enabled = true;
                    WebPicController.GetSharedInstance().GetWebPic(rList[i]._picUrl, photo);
                }
                else
                {
                    photo.enabled = false;
                    
                }
            }
            
        }
    }
    // Use this for initialization
    void Start () 
    {
        // Both blocks are filled before the slide-in starts, so they are populated when the popup
        // appears.
        MyRankSetting();
        RankerSetting();
        TweenManager.GetSharedInstance().PositionEase(gameObject, TweenManager.EaseType.EaseOutBack, Vector3.zero, 0.3f, true, null, null);
        TweenAlpha.Begin(_backgroundSprite.gameObject, 0.3f, 1.0f);
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Popup);
    }

    /// <summary>
    /// The slide-up target of 1800 differs from the 1000 start position. EndCloseTween only runs
    /// when this tween completes.
    /// </summary>
    private void CloseButton(GameObject go)
    {
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
        TweenManager.GetSharedInstance().PositionEase(gameObject, TweenManager.EaseType.EaseInBack, new Vector3(0.0f, 1800.0f, 0), 0.3f, true, EndCloseTween, null);
        TweenAlpha.Begin(_backgroundSprite.gameObject, 0.3f, 0.0f);
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Popup);
    }

    /// <summary>
    /// A fixed table from costume number to sprite name, for example 4 gives "Cheshirecat". Any
    /// other value returns null.
    /// </summary>
    string GetCostumeName(int type)
    {
        if (type == 0)
            return "Rabbit";
        if (type == 1)
            return "Soldier";
        if (type == 2)
            return "Alice";
        if (type == 3)
            return "Mouse";
        if (type == 4)
            return "Cheshirecat";
        if (type == 5)
            return "HeartQueen";
        if (type == 6)
            return "Madhatter";
        if (type == 7)
            return "Larva";
        if (type == 8)
            return "SnowWhite";
        if (type == 9)
            return "Flamingo";
        if (type == 10)
            return "Mushroom";
        if (type == 11)
            return "Cinderella";
        return null;
    }

    /// <summary>
    /// Grades 2 to 10 map to bands. Every other value, including 1, 0 and anything above 10, gets
    /// the ranker badge.
    /// </summary>
    string GetBadgeName(int grade)
    {
        // For example, grade 9 gives green, 7 gives bronze and 3 gives gold.
        if (grade >= 8 && grade <=10)
            return "img_badge_green";
        if (grade >= 6 && grade <=7)
            return "img_badge_bronze";
        if (grade >= 4 && grade <= 5)
            return "img_badge_silver";
        if (grade >= 2 && grade <= 3)
            return "img_badge_gold";
        return "img_badge_ranker";
    }

    private void EndCloseTween(object sender)
    {
       // The reward popup is attached to this popup's parent, not to this object, so destroying
       // this object on the next line leaves the reward popup in place.
       PopUpController.Instance(transform.parent, TextManager.Instance.GetText("PVP_SEASONEND_REWARD_TITLE"), TextManager.Instance.GetText("PVP_SEASONEND_REWARD_TEXT"), false, null, false);
        Destroy(gameObject);
    }

	// Update is called once per frame
	void Update () 
    {
	}
}
