/*
 * Shows the boss intro popup for a PvE stage. Awake fills in the boss face and name from the stage
 * data and wires the OK button. Open slides the panel in from the left and stores a callback, and
 * DelayClose slides it out to the right before CloseTweenEnd hides the object. Outside the
 * tutorial the stored callback runs when the opening slide ends; in the tutorial it stays set and
 * runs after closing. The static Instance is whichever object ran Awake last.
 */
using System;
using System.Text;
using UnityEngine;

public class PVEPopUpController : MonoBehaviour
{
    private static PVEPopUpController _instance;

    private GameObject _blackBoard;
    private GameObject _PopupObject;
    private GameObject _okbutton;
    private UISprite _BossFaceSprite;
    private UILabel _BossName;
    private Common.NVoidEventHandler _hdr;
    private float _animduration;
    private float _animTim = 0.3f;
    private int spriteindex = 1;

    private StringBuilder sb = new StringBuilder();

    public static PVEPopUpController Instance
    {
        get { return _instance; }
    }



    void Awake()
    {
        _instance = this;
        _blackBoard = this.transform.FindChild("Background").gameObject;
        _PopupObject = this.transform.FindChild("TweenObject").gameObject;
        _okbutton = this.transform.FindChild("TweenObject/Button_Ok").gameObject;

        _BossFaceSprite = this.transform.FindChild("TweenObject/Popup/Sprite_Boss").GetComponent<UISprite>();
        _BossName = this.transform.FindChild("TweenObject/Popup/Label_BossName").GetComponent<UILabel>();

        // Clicking OK only starts the close animation; the popup stays active until CloseTweenEnd.
        UIEventListener.Get(_okbutton).onClick += DelayClose;

        _BossFaceSprite.spriteName = StageDataManager.Instance._stageData.bossinfo.spriteName;
        _BossFaceSprite.MakePixelPerfect();
        _BossName.text = StageDataManager.Instance._stageData.bossinfo.name;
    }


    void Update()
    { 
    
    }

    public void Open(Common.NVoidEventHandler hdr)
    {
        _blackBoard.SetActive(false);
        // Starting at x = -800 turns the tween to (0, 138) into a slide in from the left over
        // _animTim, which is 0.3 s.
        _PopupObject.transform.SetLocalPositionX( -800 );

        TweenManager.GetSharedInstance().PositionEase( _PopupObject, TweenManager.EaseType.Linear , new Vector3(0 , 138 , 0) , _animTim ,
                                                      true ,  new EventHandler(OpenTweenEnd) );
        _hdr = hdr;

        // In a tutorial stage the OK button is hidden only at the mission popup timing, so the
        // tutorial step drives the close. A tutorial stage at any other timing leaves the button
        // as it was.
        if (GamePlayManager.Instance._IsTutorialStage)
        {
            if (GameTutorialManager.Instance.IsTimingTutorial(TutorialTimingType.MissionPopup))
            {
                _okbutton.SetActive(false);
            }
        }
        else
        {
            _okbutton.SetActive(true);
        }

        AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_bossready", 1f);
    }

    void OpenTweenEnd(object obj)
    {
        if (GamePlayManager.Instance._IsTutorialStage == false)
        {
            // Outside the tutorial the callback fires when the popup finishes opening, not on
            // close; it is cleared once run, so CloseTweenEnd does not call it again.
            if (_hdr != null)
                _hdr();
            _hdr = null;
            _okbutton.SetActive(true);
        }
        else
        {
            // In a tutorial stage _hdr is kept here, so CloseTweenEnd calls it after the popup
            // closes.
            if (GameTutorialManager.Instance.IsTimingTutorial(TutorialTimingType.MissionPopup) == true)
            {
                GameTutorialManager.Instance.TutorialPlay();
            }
        }
    }

    public void DelayClose( GameObject obj )
    {
        AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/resuseSE/Pmg_e_btn", 1f);
        // The panel and the OK button both slide to x = 800 over the same duration while the
        // backdrop fades to alpha 0 over 0.2 s. Only the panel tween calls CloseTweenEnd.
        TweenManager.GetSharedInstance().PositionEase(_PopupObject, TweenManager.EaseType.EaseOutBack,
                                                        new Vector3(800, 138), _animTim,
                                                        true, new EventHandler(CloseTweenEnd));

        TweenManager.GetSharedInstance().PositionEase(_okbutton, TweenManager.EaseType.EaseOutBack,
                                                        new Vector3(800 , _okbutton.transform.localPosition.y), _animTim,
                                                        true );

        TweenAlpha.Begin(_blackBoard, 0.2f, 0f);
    }

    private void CloseTweenEnd( object obj )
    {
        // The whole popup object is deactivated first, then any callback left over from Open runs.
        this.gameObject.SetActive(false);
        if(_hdr != null)
            _hdr();
    }

}
