/*
 * Shows the season-end notice popup. It displays the days left, the remaining time in a coarse
 * unit, and the top-ranked entry: picture, costume sprite, name and star count. If the entry has
 * no usable picture URL, it shows a default image instead. Awake caches the widgets and hooks the
 * close button. Start fills in the values, eases the popup to the origin and fades in the
 * backdrop. Closing eases it up and destroys it.
 */
using UnityEngine;
using System;

public class PvPLeftTimePopUpController : SceneBehaviour
{
    private const string _rootPrefabPath = "Prefabs/02_UI_PVP/UI_PVP_SeasonEnd_Notice";
    private UILabel _leftTimeLabel;
    private UILabel _seasonEndLabel;
    private UITexture _texture;
    private UISprite _costumeSprite;
    private UILabel _nameLabel;
    private UILabel _keyCountLabel;
    private GameObject _blackBoard;
    private UIButton _closeButton;
    private UISprite _defaultImage;

    private static PvPLeftTimePopUpController _instance = null;
    public static PvPLeftTimePopUpController Instance(Transform t)
    {
        if (t == null)
        {
            return null;
        }
        // Each call with a parent creates a new popup and overwrites `_instance`. A null parent
        // returns null.
        _instance = AddStaticChild(t, _rootPrefabPath).AddComponent<PvPLeftTimePopUpController>();

        return _instance;
    }
    public static PvPLeftTimePopUpController GetInstance()
    {
        return _instance;
    }

    private void Awake()
    {
        Transform tweenObject = transform.FindChild("TweenObject");
        _leftTimeLabel = tweenObject.transform.FindChild("DayBg/Label_Day").GetComponent<UILabel>();
        _seasonEndLabel = tweenObject.transform.FindChild("Label_End_Num").GetComponent<UILabel>();
        _texture = tweenObject.transform.FindChild("Rank/Sprite_UserPicture/Texture").GetComponent<UITexture>();
        _defaultImage = tweenObject.transform.FindChild("Rank/Sprite_UserPicture/Sprite").GetComponent<UISprite>();
        _costumeSprite = tweenObject.transform.FindChild("Rank/Sprite_Character").GetComponent<UISprite>();
        _nameLabel = tweenObject.transform.FindChild("Rank/Label_UserName").GetComponent<UILabel>();
        _keyCountLabel = tweenObject.transform.FindChild("Rank/Label_KeyNum").GetComponent<UILabel>();
        _blackBoard = transform.FindChild("Background").gameObject;
        // Starts the backdrop transparent so that Start can fade it to full alpha.
        _blackBoard.GetComponent<UISprite>().alpha = 0.0f;
        _closeButton = transform.FindChild("TweenObject/Button_Close").GetComponent<UIButton>();

        UIEventListener.Get(_closeButton.gameObject).onClick += ProcessCloseButton;

        UIEventListener.Get(tweenObject.transform.FindChild("Button_Close").gameObject).onClick += ProcessCloseButton;
    }

    private void Start()
    {
        // A value of zero or less shows "D-day". Otherwise 5 days left shows "D-5".
        if (UserInformationManager.GetSharedInstance().GetPvpInfo().GetSeasonLeftDay() <= 0)
        {
            _leftTimeLabel.text = "D-day";
        }
        else
        {
            _leftTimeLabel.text = "D-" + UserInformationManager.GetSharedInstance().GetPvpInfo().GetSeasonLeftDay().ToString();
        }


        // Takes the largest nonzero unit. A gap of 1 day 3 hours shows "1 Day", 0 days 5 hours
        // shows "5 Hour", and 42 minutes shows "42 Minutes". If the end time has passed, the span
        // is negative and falls to the minutes branch, showing zero or a negative count.
        TimeSpan gap = UserInformationManager.GetSharedInstance().GetPvpInfo().GetSeasonEnd() - DateTime.UtcNow;

        if(gap.Days > 0)
        {
            _seasonEndLabel.text = string.Format("{0} Day",gap.Days);
        }
        else if(gap.Hours > 0)
        {
            _seasonEndLabel.text = string.Format("{0} Hour",  gap.Hours);
        }
        else
        {
            _seasonEndLabel.text = string.Format("{0} Minutes", gap.Minutes);
        }


        PvPRankItem item = UserInformationManager.GetSharedInstance().GetPvpInfo().firstRankItem;
        // The picture branch runs only for a non-empty URL containing neither "???" nor "false".
        // Any other URL takes the placeholder branch.
        if (item._picUrl.Length > 0 && !item._picUrl.Contains("???")  && !item._picUrl.Contains("false"))
        {
            _texture.enabled = true;
            WebPicController.GetSharedInstance().GetWebPic(item._picUrl, _texture);

            _defaultImage.gameObject.SetActive(false);

            // Maps costume types 0 to 11 to sprite names. Any other value leaves the prefab's
            // sprite name as it was.
            if (item._costumeType == 0)
            {
                _costumeSprite.spriteName = "Rabbit";
            }
            else if (item._costumeType == 1)
            {
                _costumeSprite.spriteName = "Soldier";
            }
            else if (item._costumeType == 2)
            {
                _costumeSprite.spriteName = "Alice";
            }
            else if (item._costumeType == 3)
            {
                _costumeSprite.spriteName = "Mouse";
            }
            else if (item._costumeType == 4)
            {
                _costumeSprite.spriteName = "Cheshirecat";
            }
            else if (item._costumeType == 5)
            {
                _costumeSprite.spriteName = "HeartQueen";
            }
            else if (item._costumeType == 6)
            {
                _costumeSprite.spriteName = "Madhatter";
            }
            else if (item._costumeType == 7)
            {
                _costumeSprite.spriteName = "Larva";
            }
            else if (item._costumeType == 8)
            {
                _costumeSprite.spriteName = "SnowWhite";
            }
            else if (item._costumeType == 9)
            {
                _costumeSprite.spriteName = "Flamingo";
            }
            else if (item._costumeType == 10)
            {
                _costumeSprite.spriteName = "Mushroom";
            }
            else if (item._costumeType == 11)
            {
                _costumeSprite.spriteName = "Cinderella";
            }
            // MakePixelPerfect sizes the sprite to its native pixels, and the 0.4 scale then
            // shrinks it for this slot.
            _costumeSprite.MakePixelPerfect();
            _costumeSprite.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
            _nameLabel.text = item._name;
            // A star count of 12 shows "x12".
            _keyCountLabel.text = "x" + item._starCount;
        }
        else
        {
            // The fallback hides the texture, costume and name, and shows "0" with no "x" prefix.
            _texture.enabled = false;  


            _defaultImage.gameObject.SetActive(true);
            _costumeSprite.gameObject.SetActive(false);
            _nameLabel.gameObject.SetActive(false);
            _keyCountLabel.text = "0";
        }

        TweenManager.GetSharedInstance().PositionEase(gameObject, TweenManager.EaseType.EaseOutBack, new Vector3(0.0f, 0.0f, 0.0f), 0.3f, true, null);
        TweenAlpha.Begin(_blackBoard.gameObject, 0.3f, 1.0f);
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Popup);
    }


    private void ProcessCloseButton(GameObject obj)
    {
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
        // Eases up to y 1000 over 0.3 s, and EndCloseTween then destroys the popup.
        TweenManager.GetSharedInstance().PositionEase(gameObject, TweenManager.EaseType.EaseInBack, new Vector3(0.0f, 1000.0f, 0.0f), 0.3f, true, EndCloseTween);
        TweenAlpha.Begin(_blackBoard.gameObject, 0.3f, 0.0f);
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Popup);
    }

    private void EndCloseTween(object sender)
    {
        Destroy(gameObject);
    }


}
