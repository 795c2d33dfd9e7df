/*
 * Shows the mailbox popup. It fetches the user's mails from the server, lists them as rows, and
 * lets the user accept each one, which updates local user data and the rows on screen. Each call
 * to Instance builds a new popup and overwrites the static reference. In guest mode no mails are
 * requested; a login button is shown instead and leads to the title scene. Rows are named
 * Item_Mail_0, Item_Mail_1 and so on, and that suffix is the index into UserInformationManager's
 * mail list, so accept handling renames rows to keep the two in step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GlobalMailBoxController : SceneBehaviour
{
    /// <summary>
    /// Last popup created by Instance; GetSharedInstance returns it.
    /// </summary>
    private static GlobalMailBoxController _instance = null;
    private const string _prefabPath = "Prefabs/00_UI_New/UI_MailBox";
    private UIButton _closeButton;
    private UIButton _AllAcceptButton;
    private UISprite _backgroundSprte;
    private GameObject _tweenObject;
    private bool _isKeyItem;
    private UIButton _facebookLogin;

    /// <summary>
    /// Returns null for a null parent. Otherwise it always adds a fresh copy of the prefab, so two
    /// calls give two popups and only the second is kept in the static field.
    /// </summary>
    public static GlobalMailBoxController Instance(Transform t)
    {
        if (t == null)
            return null;

        GameObject sgm = SceneBehaviour.AddStaticChild(t, GlobalMailBoxController._prefabPath);
        GlobalMailBoxController result = sgm.AddComponent<GlobalMailBoxController>();
        GlobalMailBoxController._instance = result;
        return result;
    }

    public static GlobalMailBoxController GetSharedInstance()
    {
        return GlobalMailBoxController._instance;
    }

    private void Awake()
    {
        this._tweenObject = base.transform.FindChild("TweenObject").gameObject;
        this._backgroundSprte = base.transform.FindChild("Background").GetComponent<UISprite>();
        this._closeButton = this._tweenObject.transform.FindChild("Button_Close").GetComponent<UIButton>();
        this._AllAcceptButton = this._tweenObject.transform.FindChild("Button_AcceptAll").GetComponent<UIButton>();
        this._facebookLogin = this._tweenObject.transform.FindChild("Button_Login").GetComponent<UIButton>();
        // Guests get the login button and lose the accept-all button. For signed-in users the
        // accept-all button is left as the prefab has it.
        if (UserInformationManager.GetSharedInstance().GetIsGuestMode())
        {
            this._facebookLogin.gameObject.SetActive(true);
            this._AllAcceptButton.gameObject.SetActive(false);
        }
        else
        {
            this._facebookLogin.gameObject.SetActive(false);
        }
        UIEventListener.Get(this._closeButton.gameObject).onClick += this.ProcessCloseButton;
        UIEventListener.Get(this._facebookLogin.gameObject).onClick += this.OnLogin;
        // The mail fetch starts only for signed-in users; in guest mode the scroll view keeps
        // whatever the prefab holds.
        if (!UserInformationManager.GetSharedInstance().GetIsGuestMode())
        {
            GetMails();
        }
        AndroidBackButtonManager.GetSharedInstance().SetBackButtonEvent(this.BackButtonEvent);
    }

    /// <summary>
    /// Asks the server for mail. On code 0 the mail badges on the bottom menu and the PvP screen
    /// are refreshed when those screens exist, and rows are built from UserInformationManager's
    /// mail list. Other codes go first to the shared protocol error handler and fall back to an
    /// unknown-error popup.
    /// </summary>
    private void GetMails()
    {
        WebServerManagerInstance webServerManagerInstance = WebServerManagerInstance.Instance();
        WebServerManagerInstance.RequstDelegate reqCallback = () => new WebProtocol.ToServer.GetMail();
        WebServerManagerInstance.ResponseDelegate resCallback = delegate (WebProtocol.Response res)
        {
            WebProtocol.ToClient.GetMail getMail = res as WebProtocol.ToClient.GetMail;
            if (getMail.code == 0)
            {
                if (GlobalBottomMenuController.GetInstance() != null)
                {
                    GlobalBottomMenuController.GetInstance().SetMailboxNotiUI();
                }
                if (PvpMainSceneController.Instance != null)
                {
                    PvpMainSceneController.Instance.SetMailboxNotiUI();
                }

                SetScrollItem(UserInformationManager.GetSharedInstance().GetMails());
                return;
            }
            else if (WebProtocolErrorManager.ManagingWebWebProtocolError(base.transform.parent, getMail.code, null))
            {
                return;
            }
            else
            {
                PopUpController.InstanceUnknownError(base.transform.parent);
            }
        };
        // AsyncProcess returning false means the request did not start. The progress indicator is
        // ended and a network error popup is shown with 304 as its format argument; the accept
        // call uses 305.
        if (!webServerManagerInstance.AsyncProcess(reqCallback, resCallback))
        {
            ProtocolProgressManager.GetSharedInstance(base.transform.parent).End();
            PopUpController.Instance(base.transform.parent, TextManager.Instance.GetText("ERR_POP_TITLE_NETWORK_ERROR"), TextManager.Instance.GetTextFormat("ERR_POP_TEXT_NETWORK_ERROR", new object[]
            {
                304
            }), false, null, false);
        }
    }

    /// <summary>
    /// Removes every existing row, then adds one row per mail. Rows sit 117 units apart, starting
    /// at y = 245: mail 0 at 245, mail 1 at 128, mail 3 at -106. Each row's name suffix must equal
    /// its list index because ProcessAcceptButton reads it back.
    /// </summary>
    public void SetScrollItem(List<Mail> mailList)
    {
        Transform transform = this._tweenObject.transform.Find("Scroll View");
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            GameObject scrollItem = transform.GetChild(i).gameObject;
            // Object.Destroy removes the old rows at the end of the frame, not at once.
            UnityEngine.Object.Destroy(scrollItem);
        }
        for (int i = 0; i < mailList.Count; i++)
        {
            GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/01_UI_Item/Item_Mail"));
            gameObject.transform.parent = this._tweenObject.transform.Find("Scroll View");
            gameObject.transform.localScale = Vector3.one;
            gameObject.transform.localPosition = new Vector3(0f, 245f - (float)i * 117f, 0f);
            gameObject.name = "Item_Mail_" + i;
            UISprite component = gameObject.transform.Find("Sprite_Icon").GetComponent<UISprite>();
            UILabel component2 = gameObject.transform.Find("Label").GetComponent<UILabel>();
            UIButton component3 = gameObject.transform.Find("Button_Accept").GetComponent<UIButton>();
            UILabel component4 = gameObject.transform.Find("Label_Expired").GetComponent<UILabel>();
            // Every button starts with the accept text; the REQUEST_HEART and GATE cases below
            // replace it with the send text.
            component3.transform.GetComponentInChildren<UILabel>().text = TextManager.Instance.GetText("MAIL_ACCEPT");
            // Types not listed here keep the icon sprite set in the row prefab.
            switch (mailList[i].GetItemType())
            {
                case UserItemType.COIN:
                    component.spriteName = "ic_gold";
                    break;
                case UserItemType.GEM:
                    component.spriteName = "ic_ruby";
                    break;
                case UserItemType.HEART:
                    component.spriteName = "ic_heart";
                    break;
                case UserItemType.REQUEST_HEART:
                    component3.transform.GetComponentInChildren<UILabel>().text = TextManager.Instance.GetText("MAIL_SEND");
                    component.spriteName = "ic_heart";
                    break;
                case UserItemType.BAT:
                    component.spriteName = "img_ready_item_3";
                    break;
                case UserItemType.WIND:
                    component.spriteName = "img_ready_item_2";
                    break;
                case UserItemType.MOVE3:
                    component.spriteName = "img_ready_item_4";
                    break;
                case UserItemType.HAND:
                    component.spriteName = "img_ingame_item_tiger";
                    break;
                case UserItemType.PIG:
                    component.spriteName = "img_ingame_item_pig";
                    break;
                case UserItemType.ALLSTACK:
                    component.spriteName = "img_ingame_item_stackplus";
                    break;
                case UserItemType.HEALTH:
                    component.spriteName = "img_ingame_item_meat";
                    break;
                case UserItemType.GATE:
                    component3.transform.GetComponentInChildren<UILabel>().text = TextManager.Instance.GetText("MAIL_SEND");
                    component.spriteName = "ic_key_send";
                    break;
                case UserItemType.KEY:
                    component.spriteName = "ic_key_request";
                    break;
            }
            component2.text = mailList[i].GetMessage();
            // Every row's button gets the same handler; the row is identified later from the
            // button's parent name.
            UIEventListener.Get(component3.gameObject).onClick += this.ProcessAcceptButton;
            // Time left until expiry, measured against local time. More than a day shows whole
            // days, so 2 days 5 hours gives D-2. Under a day but at least an hour shows hours and
            // minutes, such as 3h 15m. Otherwise only minutes are shown.
            TimeSpan timeSpan = mailList[i].GetExpireDate() - DateTime.Now;
            if (timeSpan.Days > 0)
            {
                component4.text = "D-" + timeSpan.Days;
            }
            else if (timeSpan.Hours > 0)
            {
                component4.text = timeSpan.Hours + "h " + timeSpan.Minutes + "m";
            }
            else
            {
                component4.text = timeSpan.Minutes + "m";
            }
        }
    }

    /// <summary>
    /// Handles a row's accept button. The button stays disabled while the request runs; it is
    /// re-enabled when the heart limit blocks the accept or an unknown error comes back.
    /// </summary>
    private void ProcessAcceptButton(object obj)
    {
        GameObject go = obj as GameObject;
        // "Item_Mail_" is 10 characters long, so Substring(10) turns Item_Mail_7 into 7, the
        // mail's index in the shared mail list.
        int index = int.Parse(go.transform.parent.name.Substring(10));
        go.GetComponent<UIButton>().isEnabled = false;
        Debug.Log("Mail Accept Button Index" + index);
        Mail mail = UserInformationManager.GetSharedInstance().GetMails()[index];
        // A heart mail is not accepted while the wallet already holds 5 or more hearts; a notice
        // is shown and no request is sent.
        if (mail.GetItemType() == UserItemType.HEART && UserInformationManager.GetSharedInstance().GetWallet().GetHeart() >= 5)
        {
            PopUpController.Instance(base.transform.parent, TextManager.Instance.GetText("PVPNOTICE_TITLE"), StageTextScirptController.Instance.GetTextIndex(52), false, null, false);
            go.GetComponent<UIButton>().isEnabled = true;
            return;
        }
        WebServerManagerInstance webServerManagerInstance = WebServerManagerInstance.Instance();
        // The server identifies the mail by its post index, not by its row index.
        WebServerManagerInstance.RequstDelegate reqCallback = () => new WebProtocol.ToServer.AcceptMail
        {
            _postIndex = mail.GetPostIndex()
        };
        WebServerManagerInstance.ResponseDelegate resCallback = delegate (WebProtocol.Response res)
        {
            WebProtocol.ToClient.AcceptMail acceptMail = res as WebProtocol.ToClient.AcceptMail;
            if (acceptMail.code == 0)
            {
                switch (mail.GetItemType())
                {
                    // A key mail has three outcomes: an old-key notice, a duplicate-key error, or
                    // filling a helper slot in the gate given by the mail's item count.
                    case UserItemType.KEY:
                        if (acceptMail._isOldKeyMail)
                        {
                            PopUpController.Instance(base.transform.parent, StageTextScirptController.Instance.GetTextIndex(48), StageTextScirptController.Instance.GetTextIndex(81), false, null, false);
                            break;
                        }
                        else if (acceptMail._isAlreadyUsekeyMail)
                        {
                            PopUpController.Instance(base.transform.parent, TextManager.Instance.GetText("ERR_POP_TITLE_DUPLICATION_KEY"), TextManager.Instance.GetText("ERR_POP_TEXT_DUPLICATION_KEY"), false, null, false);
                            break;
                        }
                        else
                        {
                            List<GatewayInfomation> gateInfomation = UserInformationManager.GetSharedInstance().GetGateInfomation();
                            // The item count is used as a 1-based gate number, so a count of 2
                            // reads gateInfomation[1]. The block is skipped when there are fewer
                            // gates than that.
                            if (gateInfomation.Count >= mail.GetItemCount())
                            {
                                bool flag = false;
                                GatewayInfomation gatewayInfomation = gateInfomation[mail.GetItemCount() - 1];
                                // The first zero entry in the gate's help list receives the
                                // sender's user ID plus 3. If no entry is zero, nothing is
                                // written.
                                for (int i = 0; i < gatewayInfomation.GetHelpList().Count; i++)
                                {
                                    if (gatewayInfomation.GetHelpList()[i] == 0)
                                    {
                                        gatewayInfomation.GetHelpList()[i] = int.Parse(mail.GetSendUser()) + 3;
                                        flag = true;
                                        break;
                                    }
                                }
                                if (flag && GlobalMapViewController.GetSharedInstance() != null)
                                {
                                }
                                // num counts the positive help entries after the write above.
                                int num = 0;
                                for (int j = 0; j < gatewayInfomation.GetHelpList().Count; j++)
                                {
                                    if (gatewayInfomation.GetHelpList()[j] > 0)
                                    {
                                        num++;
                                    }
                                }
                                // The gate is treated as open once 3 slots are positive. Otherwise
                                // a new gate-opened notice is set for registration time plus 12
                                // hours per slot still empty. For example, one filled slot gives
                                // +24 h and two give +12 h.
                                LocalNotificationManager.GetSharedInstance().RemoveLocalNotification(LocalNotificationManager.LocalNotificationID.GateOpened);
                                if (num == 3)
                                {
                                    gatewayInfomation.SetIsGateWayOpen(true);
                                    PopUpController.Instance(base.transform.parent, StageTextScirptController.Instance.GetTextIndex(48), StageTextScirptController.Instance.GetTextIndex(82), true, null, false);
                                }
                                else
                                {
                                    LocalNotificationManager.GetSharedInstance().RegistGateOpenedNotification(TimeZone.CurrentTimeZone.ToLocalTime(gatewayInfomation.GetRegDate()).AddHours((double)(12 * (3 - num))));
                                }
                            }
                            break;
                        }
                    case UserItemType.HEALTH:
                        break;
                    case UserItemType.COIN:
                        break;
                    case UserItemType.GEM:
                        break;
                    case UserItemType.HEART:
                        break;
                    case UserItemType.TOTALITEM:
                        break;
                }
                // Item types from 301 to 399 are added to the inventory as the type minus 300; for
                // example, type 305 adds item 5 with the mail's item count.
                int itemType = (int)mail.GetItemType();
                if (itemType > 300 && itemType < 400)
                {
                    UserInformationManager.GetSharedInstance().AddItems(itemType - 300, mail.GetItemCount());
                }
                // The mail is removed from the shared list at the index taken from the row name.
                // The rows after it must then shift down one place so their names still match list
                // indexes.
                UserInformationManager.GetSharedInstance().GetMails().RemoveAt(index);
                if (GlobalBottomMenuController.GetInstance() != null)
                {
                    GlobalBottomMenuController.GetInstance().SetMailboxNotiUI();
                }
                if (PvpMainSceneController.Instance != null)
                {
                    PvpMainSceneController.Instance.SetMailboxNotiUI();
                }
                GlobalTopGoodController.GetInstance().UpdateMoney();
                // Rows after the accepted one move up a slot. With rows 0 to 4 and row 2 accepted,
                // rows 3 and 4 become Item_Mail_2 at y = 11 and Item_Mail_3 at y = -106. The
                // accepted row is still a child during this loop, so childCount still counts it
                // and the loop reaches the last row.
                for (int k = index + 1; k < this._tweenObject.transform.Find("Scroll View").childCount; k++)
                {
                    Transform transform = this._tweenObject.transform.Find("Scroll View/Item_Mail_" + k);
                    transform.name = "Item_Mail_" + (k - 1);
                    transform.localPosition = new Vector3(0f, 245f - (float)(k - 1) * 117f, 0f);
                }
                // Removes the accepted row after the rows below it have been renamed.
                NGUITools.Destroy(go.transform.parent.gameObject);
                return;
            }
            else if (WebProtocolErrorManager.ManagingWebWebProtocolError(base.transform.parent, acceptMail.code, null))
            {
                // When the shared error handler takes the code, the button stays disabled.
                return;
            }
            else
            {
                PopUpController.InstanceUnknownError(base.transform.parent);
                go.GetComponent<UIButton>().isEnabled = true;
            }
        };
        // If the request cannot start, the progress indicator is ended and a network error popup
        // is shown with 305 as its format argument.
        if (!webServerManagerInstance.AsyncProcess(reqCallback, resCallback))
        {
            ProtocolProgressManager.GetSharedInstance(base.transform.parent).End();
            PopUpController.Instance(base.transform.parent, TextManager.Instance.GetText("ERR_POP_TITLE_NETWORK_ERROR"), TextManager.Instance.GetTextFormat("ERR_POP_TEXT_NETWORK_ERROR", new object[]
            {
                305
            }), false, null, false);
        }
    }

    /// <summary>
    /// Disables the close button so repeated presses do not restart the tween, then slides the
    /// panel to y = 1000 over 0.3 seconds and destroys it in close. The main menu's TkUI manager is
    /// turned back on when a main menu exists. The back-button handler is removed so the Android
    /// back key no longer reaches this popup.
    /// </summary>
    private void ProcessCloseButton(GameObject obj)
    {
        this._closeButton.isEnabled = false;
        TweenManager.GetSharedInstance().PositionEase(this._tweenObject, TweenManager.EaseType.EaseOutBack, new Vector3(0f, 1000f, 0f), 0.3f, true, new EventHandler(this.close), null);
        if (GlobalMainMenuManager.GetInstance() != null)
        {
            GlobalMainMenuManager.GetInstance().SetEnableTkUIManager(true);
        }
        AndroidBackButtonManager.GetSharedInstance().RemoveBackButtonEvent(this.BackButtonEvent);
    }

    /// <summary>
    /// Turns the main menu's TkUI manager back on and loads the title scene, where a guest can log
    /// in.
    /// </summary>
    private void OnLogin(GameObject obj)
    {
        GlobalMainMenuManager.GetInstance().SetEnableTkUIManager(true);
        LoadingSceneManager.GetSharedInstance().LoadingScene(SceneType.Title, SceneType.Title);
    }

    private void BackButtonEvent()
    {
        this.ProcessCloseButton(null);
    }

    /// <summary>
    /// Tween end callback; destroys the whole popup object.
    /// </summary>
    private void close(object obj)
    {
        UnityEngine.Object.Destroy(base.gameObject);
    }
}
