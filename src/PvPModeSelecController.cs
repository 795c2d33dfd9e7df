/*
 * Shows a popup for picking a PvP ticket mode and routes the player on to the next screen.
 * Instance loads the prefab under a parent and attaches the controller. Awake finds the child
 * widgets, wires the buttons and parks the panel above the screen. Start slides the panel in and
 * fades in the dark backdrop. ProcessTicket writes the chosen ticket type into the user's PvP
 * info, then opens one of three things: a ticket popup, a message popup, or the item-ready screen.
 * Every close animation ends in EndCloseTween, which destroys the popup.
 */
using UnityEngine;
using System.Collections;

public class PvPModeSelecController : SceneBehaviour
{
    private const string _PrefabPath = "Prefabs/0_UI/PVP/PVP_ModeSelect_UI";

    /// <summary>
    /// Overwritten on each Instance call, so GetSharedInstance returns the most recently created
    /// popup.
    /// </summary>
    private static PvPModeSelecController _instance;

    private GameObject _tweenObject;
    private GameObject _blackobject;

    private UIButton _closeButton;
    private UIButton _normalButton;
    private UIButton _goldButton;
    private UIButton _eventGoldButton;

    public static PvPModeSelecController Instance(Transform t)
    {
        // With no parent there is nowhere to attach the prefab, so the caller gets null and
        // nothing is created.
        if (t == null) return null;

        _instance = SceneBehaviour.AddStaticChild(t, _PrefabPath).AddComponent<PvPModeSelecController>();
        return _instance;

    }

    public static PvPModeSelecController GetSharedInstance()
    {
        return _instance;
    }

    void Awake()
    {
        _tweenObject = transform.FindChild("TweenObject").gameObject;
        _blackobject = transform.FindChild("Sprite_Black").gameObject;

        _closeButton = _tweenObject.transform.FindChild("Button_Close").GetComponent<UIButton>();
        _normalButton = _tweenObject.transform.FindChild("Button_Ticket_Normal").GetComponent<UIButton>();
        _goldButton = _tweenObject.transform.FindChild("Button_Ticket_Gold").GetComponent<UIButton>();
        _eventGoldButton = _tweenObject.transform.FindChild("Button_Ticket_Event").GetComponent<UIButton>();

        UIEventListener.Get(_closeButton.gameObject).onClick += ProcessCloseButton;
        UIEventListener.Get(_normalButton.gameObject).onClick += ProcessTicket;
        UIEventListener.Get(_goldButton.gameObject).onClick += ProcessTicket;
        UIEventListener.Get(_eventGoldButton.gameObject).onClick += ProcessTicket;

        // At 1500 the panel sits above the view. Start eases it down to zero, and both close paths
        // ease it back to 1500.
        _tweenObject.transform.SetLocalPositionY(1500.0f);

        // The event button stays disabled, and its branch in ProcessTicket does nothing.
        _eventGoldButton.isEnabled = false;
    }

    void Start()
    {
        TweenManager.GetSharedInstance().PositionEase(_tweenObject, TweenManager.EaseType.EaseOutBack, Vector3.zero, 0.3f, true, null, null);
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Popup);
        TweenAlpha.Begin(_blackobject, 0.3f, 1f);
    }

    private void ProcessCloseButton(GameObject obj)
    {
        // The main controller is told to return before the slide-out starts, so the popup animates
        // away while the main scene is already active.
        PvpMainSceneController.Instance.ReturnController();

        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
        TweenManager.GetSharedInstance().PositionEase(_tweenObject, TweenManager.EaseType.EaseInBack, new Vector3(0.0f, 1500.0f, 0), 0.3f, true, EndCloseTween, null);
        TweenAlpha.Begin(_blackobject.gameObject, 0.3f, 0f);
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Popup);
    }

    void ClosePopUP()
    {
        TweenManager.GetSharedInstance().PositionEase(_tweenObject, TweenManager.EaseType.EaseInBack, new Vector3(0.0f, 1500.0f, 0), 0.3f, true, EndCloseTween, null);
        TweenAlpha.Begin(_blackobject.gameObject, 0.3f, 0f);
    }

    /// <summary>
    /// All three ticket buttons share this handler, and the clicked object is compared with each
    /// button to pick a branch. The ticket type is stored before any check, so it stays set even
    /// when a popup blocks entry.
    /// </summary>
    private void ProcessTicket(GameObject obj)
    {
        if (_normalButton.gameObject == obj)
        {
            UserInformationManager.GetSharedInstance().GetPvpInfo().PVPTicketType = PvPTicketType.NORMAL;
            if (UserInformationManager.GetSharedInstance().GetWallet().GetHeart() == 0)
            {
                // With zero hearts, confirming goes through TicketZeroPopUpConfirm. The second
                // argument is false for normal tickets and true for gold.
                PvPTicketPopUpController.Instance(transform.parent).SetConfirmEvent(TicketZeroPopUpConfirm,false);
            }
            else
            {
                GlobalPvPItemReadyController.Instance(transform.parent);
                ClosePopUP();
            }
        }
        else if (_goldButton.gameObject == obj)
        {
            UserInformationManager.GetSharedInstance().GetPvpInfo().PVPTicketType = PvPTicketType.GOLD;
            // Gold entry needs grade exactly 1. Any other grade shows a message popup and leaves
            // this popup open.
            if (UserInformationManager.GetSharedInstance().GetPvpInfo().GetGrade() != 1)
            {
                PopUpController.Instance(transform.parent, StageTextScirptController.Instance.GetTextIndex(9), StageTextScirptController.Instance.GetTextIndex(227), false, null, false);
            }
            else if (UserInformationManager.GetSharedInstance().GetWallet().GetHeart() == 0)
            {
                PvPTicketPopUpController.Instance(transform.parent).SetConfirmEvent(TicketZeroPopUpConfirm,true);
            }
            else
            {
                GlobalPvPItemReadyController.Instance(transform.parent);
                ClosePopUP();
            }
        }
        else if (_eventGoldButton.gameObject==obj)
        {

        }
    }

    /// <summary>
    /// Does the same as the non-zero-heart branch, once the ticket popup confirms.
    /// </summary>
    void TicketZeroPopUpConfirm()
    {
        GlobalPvPItemReadyController.Instance(transform.parent);
        ClosePopUP();
    }

    /// <summary>
    /// Completion callback for both close tweens. Destroying the object here means it only
    /// disappears after it has slid off screen.
    /// </summary>
    private void EndCloseTween(object sender)
    {
        Destroy(gameObject);
    }
}
