/*
 * Shows a four-page guide popup that slides down from above over a fading black backdrop and lets
 * the player page through it with Prev and Next. `_currentpage` drives which page object and which
 * indicator sprite are on. While the PVPINGAMETUTORIAL define contains "PVPTUTORIAL_NO", the close
 * button starts disabled and is only enabled on the last page. Leaving the last page, by Close or
 * by pressing Next again, sets the define to "PVPTUTORIAL_YES" and calls `PVPTutorialEnd` on the
 * game card manager. `Instance(t)` keeps one popup alive, and closing tweens it off screen and
 * then destroys it.
 */
using UnityEngine;

public class PvPGuideBookController  : SceneBehaviour
{
    private const string _rootPrefabPath = "Prefabs/02_UI_PVP/UI_PVP_Guide";
    private UIButton _closeButton;
    private UIButton _prevButton;
    private UIButton _nextButton;
    /// <summary>
    /// Only slots 0 to 3 are filled in Awake and read in SettingPageControl, from children Sprite_0
    /// to Sprite_3.
    /// </summary>
    private UISprite[] _pageContoller = new UISprite[6];
    /// <summary>
    /// Starts at 0, and Prev and Next clamp it to the range 0 to 3.
    /// </summary>
    private int _currentpage;
    private GameObject _blackBoard;
    private GameObject _TweenObject;
    private static PvPGuideBookController _instance = null;
    /// <summary>
    /// A null parent only returns the current popup, which may be null. With a parent, a popup is
    /// created only when none exists. Because Unity's equality treats a destroyed object as null, a
    /// new popup is created after a close.
    /// </summary>
    public static PvPGuideBookController Instance(Transform t)
    {
        if (t == null)
        {
            return _instance;
        }
        if (_instance == null)
        {
            _instance = AddStaticChild(t, _rootPrefabPath).AddComponent<PvPGuideBookController>();
        }
        return _instance;
    }
    public static PvPGuideBookController GetInstance()
    {
        return _instance;
    }

    private GameObject[] _guidePage = new GameObject[6];

    private void Awake()
    {
        // Every path must exist under the prefab, because a missing child makes FindChild return
        // null and the chained access throws.
        _TweenObject = transform.FindChild("TweenObject").gameObject;
        _closeButton = transform.FindChild("TweenObject/Button_Close").GetComponent<UIButton>();
        _prevButton = transform.FindChild("TweenObject/Control/Button_Prev").GetComponent<UIButton>();
        _nextButton = transform.FindChild("TweenObject/Control/Button_Next").GetComponent<UIButton>();

        for (int i = 0; i < 4; ++i)
        {
            _guidePage[i] = transform.FindChild("TweenObject/PVP_Guide/" + i).gameObject;
            _pageContoller[i] = transform.FindChild("TweenObject/Control/PageControl/Sprite_" + i).GetComponent<UISprite>();
        }
       
        _blackBoard = transform.FindChild("Sprite_Black").gameObject;
        // Starts the backdrop transparent so that Start can fade it to full alpha.
        _blackBoard.GetComponent<UISprite>().alpha = 0.0f;

        // Shows page 0 and hides the other three before the first frame.
        SettingPageControl();

        // Parks the panel 1000 units up, so that the tween in Start eases it down to the origin.
        _TweenObject.transform.SetLocalPositionY(1000.0f);

        UIEventListener.Get(_closeButton.gameObject).onClick += CloseButton;
        UIEventListener.Get(_prevButton.gameObject).onClick += PrevButton;
        UIEventListener.Get(_nextButton.gameObject).onClick += NextButton;
    }

    private void Start()
    {
        // During the in-game tutorial the player cannot close before reaching page 3, where
        // NextButton re-enables the button.
        if(((string)DefineManager.Instance().GetDefine(DefineType.PVPINGAMETUTORIAL)).Contains("PVPTUTORIAL_NO"))
        {
            _closeButton.isEnabled = false;
        }

        TweenManager.GetSharedInstance().PositionEase(_TweenObject, TweenManager.EaseType.EaseOutBack, new Vector3(0.0f, 0.0f, 0.0f), 0.3f, true, null);
        TweenAlpha.Begin(_blackBoard.gameObject, 0.3f, 1.0f);
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Popup);

        // Routes the Android back key to BackButtonEvent. CloseButton removes this again.
        AndroidBackButtonManager.GetSharedInstance().SetBackButtonEvent(BackButtonEvent);
    }

    private void CloseButton(GameObject obj)
    {
        // Closing on the last page while the tutorial is pending counts as finishing it. The
        // GamePlayManager check lets the guide close when no game is running.
        if (_currentpage == 3 && ((string)DefineManager.Instance().GetDefine(DefineType.PVPINGAMETUTORIAL)).Contains("PVPTUTORIAL_NO"))
        {
            DefineManager.Instance().SetDefine(DefineType.PVPINGAMETUTORIAL, "PVPTUTORIAL_YES");
            if (GamePlayManager.Instance != null)
            {
                GamePlayManager.Instance.GetGameCardManager().PVPTutorialEnd();
            }
        }

        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
        // Eases up to y 1800, above the 1000 start, and EndCloseTween destroys the object once the
        // 0.3 s tween ends.
        TweenManager.GetSharedInstance().PositionEase(_TweenObject, TweenManager.EaseType.EaseInBack, new Vector3(0.0f, 1800.0f, 0.0f), 0.3f, true, EndCloseTween);
        TweenAlpha.Begin(_blackBoard.gameObject, 0.3f, 0.0f);
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Popup);

        AndroidBackButtonManager.GetSharedInstance().RemoveBackButtonEvent(BackButtonEvent);
    }

    private void EndCloseTween(object sender)
    {
        Destroy(gameObject);
    }

    private void BackButtonEvent()
    {
        // Ignores the back key while Close is disabled, so the tutorial cannot be skipped this
        // way.
        if (!_closeButton.isEnabled)
        {
            return;
        }
        CloseButton(null);
    }

    private void PrevButton(GameObject obj)
    {
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
        // On page 0, Prev gives -1, which is clamped back to 0, so the view is only redrawn.
        _currentpage--;
        if(_currentpage < 0)
        {
            _currentpage = 0;
        }
        SettingPageControl();
    }

    private void NextButton(GameObject obj)
    {
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
         // Trace: on page 3, Next gives 4, which is clamped to 3. If the tutorial is still
         // pending, the define is set first, so the CloseButton call no longer sees
         // "PVPTUTORIAL_NO" and `PVPTutorialEnd` has to be called here.
         _currentpage++;
        if (_currentpage > 3)
        {
            _currentpage = 3;

            if (((string)DefineManager.Instance().GetDefine(DefineType.PVPINGAMETUTORIAL)).Contains("PVPTUTORIAL_NO"))
            {
                DefineManager.Instance().SetDefine(DefineType.PVPINGAMETUTORIAL, "PVPTUTORIAL_YES");
                CloseButton(null);
                if (GamePlayManager.Instance != null)
                {
                    GamePlayManager.Instance.GetGameCardManager().PVPTutorialEnd();
                }
            }

        }
        else if(_currentpage == 3)
        {
            _closeButton.isEnabled = true;
        }
         
        SettingPageControl();
    }

    private void SettingPageControl()
    {
        // Exactly one of the four pages and indicators is on: the one equal to `_currentpage`.
        for (int i = 0; i < 4; ++i)
        {
            if (_currentpage == i)
            {
                _pageContoller[i].spriteName = "ic_page_on";
				_guidePage[i].SetActive (true);
            }
            else
            {
                _pageContoller[i].spriteName = "ic_page_off";
				_guidePage[i].SetActive (false);
            }
        }
    }

    private void Update()
    {
    }
}
