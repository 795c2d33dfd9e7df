/*
 * Drives a collapsible emoticon bar in the PvP screen. Awake finds a black background and five
 * emoticon buttons, stacks them hidden at the toggle button's x, and hooks their clicks.
 * SwitchEmoticon flips between expanded and collapsed by tweening the background's width and alpha
 * and the buttons' alpha and x over 0.3 seconds. DelayComplete then hides the buttons after a
 * collapse and unlocks the toggle. Update collapses an open, idle bar on any left mouse release,
 * unless an emoticon was clicked within the last 0.4 seconds.
 */
using UnityEngine;
using System.Collections;

public class PvPUIEmoticonButton : MonoBehaviour {

    private UISprite _blackBg;
    private UIButton _SwitchEmoticonButton;
    private UIButton[] _EmoticonButton;

    /// <summary>
    /// The background tweens between these widths, 82 collapsed and 600 expanded; its height stays
    /// at 92.
    /// </summary>
    private int MaxBlackBGWidth = 600;
    private int MinBlackBGWidth = 82;
    private int MaxBlackBGHeight = 92;

    /// <summary>
    /// True while a 0.3 second open or close tween runs; SwitchEmoticon ignores calls until
    /// DelayComplete clears it.
    /// </summary>
    private bool _isOnOff = false;
    private bool _isOpenOff = false; // 展開、收回的按鈕狀態

    private int selectType = 0;//表情是否被按下 0 沒有 1 有

    void Awake()
    {
        _blackBg = transform.FindChild("Bg_Black").GetComponent<UISprite>();
        _blackBg.alpha = 0;
        _blackBg.SetDimensions(MinBlackBGWidth, MaxBlackBGHeight);

        _EmoticonButton = new UIButton[5];

        _SwitchEmoticonButton = transform.FindChild("Button_Emoticon").GetComponent<UIButton>();
        _EmoticonButton[0] = transform.FindChild("Emoticon_Like").GetComponent<UIButton>();
        _EmoticonButton[1] = transform.FindChild("Emoticon_Sad").GetComponent<UIButton>();
        _EmoticonButton[2] = transform.FindChild("Emoticon_Angry").GetComponent<UIButton>();
        _EmoticonButton[3] = transform.FindChild("Button_Joke").GetComponent<UIButton>();
        _EmoticonButton[4] = transform.FindChild("Button_Hello").GetComponent<UIButton>();

        UIEventListener.Get(_SwitchEmoticonButton.gameObject).onClick += SwitchEmoticon;

        for (int i = 0; i < 5; i++)
        {
            _EmoticonButton[i].transform.SetLocalPositionX(_SwitchEmoticonButton.transform.localPosition.x);
            // Button index i maps to emoticon type i + 1, so Like is 1 and Hello is 5.
            _EmoticonButton[i].gameObject.AddComponent<PvPEmoticonButton>().SetEmoticonType((Common.PvPEmoticonType)(i + 1));
            UIEventListener.Get(_EmoticonButton[i].gameObject).onClick += EmoticonClick;

            _EmoticonButton[i].gameObject.SetActive(false);
        }
    }

    void Start()
    {
    }

    void SwitchEmoticon(GameObject go)
    {

        print("Click Switch");
        selectType = 0;
        if (!_isOnOff)
        {
            _isOnOff = true;
            _isOpenOff = !_isOpenOff;
            if (_isOpenOff)
            {
                TweenWidth.Begin(_blackBg, 0.3f, MaxBlackBGWidth);
                TweenAlpha.Begin(_blackBg.gameObject, 0.3f, 1);

                for (int i = 0; i < 5; i++)
                {
                    _EmoticonButton[i].gameObject.SetActive(true);
                    TweenAlpha.Begin(_EmoticonButton[i].gameObject, 0.3f, 1);
                    // Spreads the buttons 100 apart, so their x values are 98, 198, 298, 398 and
                    // 498.
                    TweenPosition.Begin(_EmoticonButton[i].gameObject, 0.3f, new Vector3(98 + i * 100, _EmoticonButton[i].transform.localPosition.y));
                }
            }
            else
            {
                TweenWidth.Begin(_blackBg, 0.3f, MinBlackBGWidth);
                TweenAlpha.Begin(_blackBg.gameObject, 0.3f, 0);

                for (int i = 0; i < 5; i++)
                {
                    TweenAlpha.Begin(_EmoticonButton[i].gameObject, 0.3f, 0);
                    TweenPosition.Begin(_EmoticonButton[i].gameObject, 0.3f, new Vector3(_SwitchEmoticonButton.transform.localPosition.x, _EmoticonButton[i].transform.localPosition.y));
                }
            }
            // Hidden buttons are deactivated only after the fade-out ends, so they stay visible
            // while fading.
            StartCoroutine(DelayComplete());
        }
    }

    IEnumerator DelayComplete()
    {
        yield return new WaitForSeconds(0.3f);
        if (_isOpenOff)
        {

        }
        else 
        {
            for (int i = 0; i < 5; i++)
            {
                _EmoticonButton[i].gameObject.SetActive(false);
            }
        }
        selectType = 0;
        _isOnOff = false;
    }

    void EmoticonClick(GameObject go)
    {
        // Sends nothing once three or more of this player's emoticons are listed.
        if (StageUIManager.GetSharedInstance()._MyemoticonList.Count > 2)
            return;
        selectType = 1;
        // Against the AI, the emoticon is also played locally as the player's own turn.
        if (GamePlayManager.Instance._isPlayerAI)
        {
            go.GetComponent<PvPEmoticonButton>().SendEmoticon(true);
            StageUIManager.GetSharedInstance().PvPEmoticonPlay(Common.Phase.MyTurn, go.GetComponent<PvPEmoticonButton>().GetEmoticonType());
        }
        else
        {
            go.GetComponent<PvPEmoticonButton>().SendEmoticon(false);
        }
        StartCoroutine(DelaySelect());
    }

    IEnumerator DelaySelect()
    {
        yield return new WaitForSeconds(0.4f);
        selectType = 0;
    }
    void Update()
    {
        // EmoticonClick holds selectType at 1 for 0.4 seconds, so releasing the mouse on an
        // emoticon does not also collapse the bar.
        if (Input.GetMouseButtonUp(0) && _isOpenOff && !_isOnOff && selectType == 0)
        {
            SwitchEmoticon(null);
        }
    }
}
