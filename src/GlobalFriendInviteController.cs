/*
 * Builds and runs a popup with two tabs: one invites friends and one sends hearts to game friends.
 * Awake finds the prefab's widgets, wires their clicks, builds hidden list items from the user's
 * game-friend list and registers the back-button handler. Start opens the invite tab and slides
 * the panel in. Tab clicks set isTapToggle, which ViewSetting uses to choose the view and
 * guest-mode buttons. Sending hearts posts one request per checked friend and then rebuilds the
 * list. Closing slides the panel out and destroys it, and the back button destroys it at once.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Common;

/// <summary>
/// Holds one popup at a time through the static _instance. Its item list, the all-check flag and
/// the tab flag are shared by the tab, check and send handlers.
/// </summary>
public class GlobalFriendInviteController : SceneBehaviour {
    /// <summary>
    /// Resources path of the popup prefab that Instance passes to AddStaticChild.
    /// </summary>
    const string _rootPrefabPath = "Prefabs/00_UI_New/UI_InviteFriend";
    /// <summary>
    /// Resources path of the row prefab that InitFriendAllListSetting instantiates once for each
    /// friend.
    /// </summary>
    const string _scrollviewItemPath = "Prefabs/01_UI_Item/Item_Friends";

    /// <summary>
    /// Sprite names swapped onto the two tab buttons to show which tab is selected.
    /// </summary>
    const string _TapOnSpritename = "btn_bg_shop_on";
    const string _TapOffSpritename = "btn_bg_shop_off";

    //친구를 초대하는 옵젝들
    UIButton _InviteButton;
    //하트를 보내는 옵젝들
    UIButton _ButtonSend;
    UIButton _CloseButton;
    UIButton _loginButton;
    UIButton _AllFriendCheckButton;
    UIScrollView _FriendListScrollView;
    GameObject _TweenObject;
    GameObject _BackgroundObject;

    /// <summary>
    /// True while the "select all" box is on. ProcessAllCheckButton flips it, CheckBoxSetting
    /// pushes it to every row, and UnAllCheckBox clears it.
    /// </summary>
    private bool isAllCheckBox = false;
    /// <summary>
    /// False means the invite tab and true means the send-heart tab. ViewSetting reads it.
    /// </summary>
    private bool isTapToggle = false;

    UIButton _inviteTapButton;
    UIButton _sendTapButton;
    UIButton _inviteLoginButton;
    UILabel _inviteTapLabel;
    UILabel _sendTapLabel;


    GameObject _InviteViewObject;
    GameObject _HeartSendViewObject;

    /// <summary>
    /// Rows built by InitFriendAllListSetting. Each row holds one friend who has not yet been sent
    /// a heart.
    /// </summary>
    List<GlobalFriendHeartRequestItem> GameFrienditemList = new List<GlobalFriendHeartRequestItem>();

    #region Instance
    static GlobalFriendInviteController _instance = null;

    /// <summary>
    /// With a null transform this only returns the current instance and creates nothing. Otherwise
    /// it creates the popup under t on the first call and returns the same instance on later calls.
    /// A destroyed Unity object compares equal to null, so after a close the next call builds a
    /// fresh popup.
    /// </summary>
    public static GlobalFriendInviteController Instance(Transform t = null) {
        if (t == null) {
            return _instance;
        }
        if (_instance == null) {
            _instance = AddStaticChild(t, _rootPrefabPath).AddComponent<GlobalFriendInviteController>();
        }
        return _instance;
    }

    public static GlobalFriendInviteController GetSharedInstance() {
        return _instance;
    }
    #endregion


    #region UnityEvent

    void Awake() {
        _BackgroundObject = transform.FindChild("Background").gameObject;
        _TweenObject = transform.FindChild("TweenObject").gameObject;
        // Parks the panel 1000 units above its rest position so that the ease in Start can slide
        // it down to zero.
        _TweenObject.transform.localPosition = new Vector3(0, 1000, 0);

        _InviteButton = _TweenObject.transform.FindChild("UI_Contents_InviteFriend/Button_Invite").GetComponent<UIButton>();
        _ButtonSend = _TweenObject.transform.FindChild("UI_Contents_SendHeart/Button_SendHeart").GetComponent<UIButton>();
        _CloseButton = _TweenObject.transform.FindChild("Button_Close").GetComponent<UIButton>();
        _loginButton = _TweenObject.transform.FindChild("UI_Contents_SendHeart/Button_Login").GetComponent<UIButton>();
        _inviteLoginButton = _TweenObject.transform.FindChild("UI_Contents_InviteFriend/Button_Login").GetComponent<UIButton>();
        _AllFriendCheckButton = _TweenObject.transform.FindChild("UI_Contents_SendHeart/Button_AllSelect").GetComponent<UIButton>();
        _FriendListScrollView = _TweenObject.transform.FindChild("UI_Contents_SendHeart/Scroll View").GetComponent<UIScrollView>();

        _inviteTapButton = _TweenObject.transform.FindChild("Button_InviteFriend").GetComponent<UIButton>();
        _sendTapButton = _TweenObject.transform.FindChild("Button_SendHeart").GetComponent<UIButton>();
        _inviteTapLabel = _TweenObject.transform.FindChild("Button_InviteFriend/Label").GetComponent<UILabel>();
        _sendTapLabel = _TweenObject.transform.FindChild("Button_SendHeart/Label").GetComponent<UILabel>();
        _inviteTapLabel.text = TextManager.Instance.GetText("FRIEND_TAB_INVITE");
        _sendTapLabel.text = TextManager.Instance.GetText("FRIEND_TAB_SEND_HEART");

        _InviteViewObject = _TweenObject.transform.FindChild("UI_Contents_InviteFriend").gameObject;
        _HeartSendViewObject = _TweenObject.transform.FindChild("UI_Contents_SendHeart").gameObject;


        UIEventListener.Get(_inviteTapButton.gameObject).onClick += this.ProcessTapButton;
        UIEventListener.Get(_sendTapButton.gameObject).onClick += this.ProcessTapButton;

        UIEventListener.Get(_AllFriendCheckButton.gameObject).onClick += this.ProcessAllCheckButton;
        UIEventListener.Get(_CloseButton.gameObject).onClick += this.ProcessCloseButton;

        UIEventListener.Get(_ButtonSend.gameObject).onClick += this.ProcessHeartSend;
        UIEventListener.Get(_InviteButton.gameObject).onClick += this.ProcessInviteFriend;
        UIEventListener.Get(_loginButton.gameObject).onClick += this.ProcessLogin;
        UIEventListener.Get(_inviteLoginButton.gameObject).onClick += this.ProcessLogin;


        // The scroll panel stays disabled until DelayScrollView turns it on one second after the
        // heart tab lays out its rows.
        _FriendListScrollView.GetComponent<UIPanel>().enabled = false;

        // Rows are built here hidden. Only GameFriendListSetting activates and positions them.
        InitFriendAllListSetting();

        // This handler is removed only in EndCloseTween.
        AndroidBackButtonManager.GetSharedInstance().SetBackButtonEvent(BackButtonEvent);
    }

    void Start() {
        // isTapToggle starts false, so the popup always opens on the invite tab.
        ViewSetting(isTapToggle);


        TweenManager.GetSharedInstance().PositionEase(_TweenObject,
            TweenManager.EaseType.EaseOutBack, Vector3.zero, 0.3f, true, null);

        UISoundManager.GetShardInstance().PlayEffect(
           UISoundManager.SoundType.Popup);

        // In guest mode the invite button is replaced by a login button.
        if (UserInformationManager.GetSharedInstance().GetIsGuestMode()) {
            _inviteLoginButton.gameObject.SetActive(true);
            _InviteButton.gameObject.SetActive(false);
        }
    }
    #endregion

    /// <summary>
    /// Re-enables the main menu's UI input and loads the Title scene, the path a guest takes to log
    /// in.
    /// </summary>
    private void ProcessLogin(GameObject obj) {
        GlobalMainMenuManager.GetInstance().SetEnableTkUIManager(true);

        LoadingSceneManager.GetSharedInstance().LoadingScene(
           SceneType.Title, SceneType.Title);
    }

    #region ViewSetting
    /// <summary>
    /// Any click that does not come from the invite tab button is treated as the send-heart tab.
    /// The shown handlers register this only for the two tab buttons.
    /// </summary>
    void ProcessTapButton(GameObject obj) {
        UISoundManager.GetShardInstance().PlayEffect(
        UISoundManager.SoundType.Button);

        if (obj == _inviteTapButton.gameObject) {
            //초대하기를 눌렀을대.

            isTapToggle = false;

            _inviteTapButton.normalSprite = _TapOnSpritename;
            _sendTapButton.normalSprite = _TapOffSpritename;

            _inviteTapLabel.color = Color.white;
            // Draws the unselected tab's label in dark brown (61, 51, 29) while the selected one
            // is white.
            _sendTapLabel.color = Utill.GetRGBColorUIColor(61, 51, 29, 255);

        } else {
            //하트 보내기를 눌렀을대.

            isTapToggle = true;
            _inviteTapButton.normalSprite = _TapOffSpritename;
            _sendTapButton.normalSprite = _TapOnSpritename;
            _sendTapLabel.color = Color.white;
            _inviteTapLabel.color = Utill.GetRGBColorUIColor(61, 51, 29, 255);
        }

        ViewSetting(isTapToggle);
    }

    /// <summary>
    /// For each checked row it unchecks the row, marks it done and fires a heart request without
    /// waiting for the reply. Rows are rebuilt only if at least one heart was sent.
    /// </summary>
    void ProcessHeartSend(GameObject obj) {
        int heartCount = 0;

        UISoundManager.GetShardInstance().PlayEffect(
        UISoundManager.SoundType.Button);

        for (int i = 0; i < GameFrienditemList.Count; i++) {
            if (GameFrienditemList[i].GetIsFriendCheck()) {
                GameFrienditemList[i].SetCheck(false);
                GameFrienditemList[i].SetDoneRequest();
                //서버에 하트를 보냅니다.
                ProcessSendWebServer(GameFrienditemList[i].GetFriendUserIdx());
                heartCount++;
            }
        }

        if (heartCount > 0) {
            // Rebuilds the rows from the user's friend list. Friends whose isSendHeart flag is set
            // are left out.
            RefreshFriendList();

            // If "select all" was on, this call flips it off and unchecks every rebuilt row.
            if (isAllCheckBox) {
                ProcessAllCheckButton(null);
            }
        }
    }

    void ProcessInviteFriend(GameObject obj) {
        UISoundManager.GetShardInstance().PlayEffect(
        UISoundManager.SoundType.Button);

        // Hands the invite to the Facebook controller with an empty string argument.
        FaceBookController.GetSharedInstance().FriendGameInvite(string.Empty, true);
    }

    /// <summary>
    /// 하트를 보낸다.
    /// </summary>
    void ProcessSendWebServer(string user_idx) {

        // The request factory captures user_idx. The callback casts the reply to the
        // SendHeartToFriend response type.
        WebServerManagerInstance.Instance().AsyncProcess(
        () => new WebProtocol.ToServer.SendHeartToFriend {
            target_idx = user_idx
        },
            (WebProtocol.Response res) => {
                var realres = res as WebProtocol.ToClient.SendHeartToFriend;

                // Success and "already sent" both end quietly. Any other code goes first to the
                // shared error manager, and only if that returns false is an unknown-error popup
                // shown under the parent.
                if (realres.code == (int)ErrorCodeType.GracefulError_OK) {
                    //성공
                }
                else if (realres.code == (int)ErrorCodeType.Error_AlreadySendFriendHeart) {
                }
                else {
                    if (WebProtocolErrorManager.ManagingWebWebProtocolError(transform.parent, realres.code)) {
                        return;
                    }
                    PopUpController.InstanceUnknownError(transform.parent);
                }
            }
        );
    }

    /// <summary>
    /// Sends the same heart request again for the given user.
    /// </summary>
    void RetryProcessSendWebServer(string user_idx) {
        ProcessSendWebServer(user_idx);
    }
    /// <summary>
    /// False shows the invite view. True shows the heart view, and the friend rows are laid out
    /// only when the user is not a guest. In guest mode the rows stay hidden and the scroll panel
    /// stays disabled.
    /// </summary>
    void ViewSetting(bool istoggle) {
        if (false == istoggle) {
            _InviteViewObject.SetActive(true);
            _HeartSendViewObject.SetActive(false);
        }
        else {
            if (!UserInformationManager.GetSharedInstance().GetIsGuestMode()) {

                _AllFriendCheckButton.gameObject.SetActive(true);
                _loginButton.gameObject.SetActive(false);
                _inviteLoginButton.gameObject.SetActive(false);

                _InviteButton.gameObject.SetActive(true);
                _ButtonSend.gameObject.SetActive(true);
                _InviteViewObject.SetActive(false);
                _HeartSendViewObject.SetActive(true);

                FriendListSetting();
                // Reapplies the current "select all" state to the rows that were just shown.
                CheckBoxSetting(isAllCheckBox);
            }
            else {
                _AllFriendCheckButton.gameObject.SetActive(false);
                _loginButton.gameObject.SetActive(true);

                _InviteButton.gameObject.SetActive(false);
                _inviteLoginButton.gameObject.SetActive(true);

                _ButtonSend.gameObject.SetActive(false);
                _InviteViewObject.SetActive(false);
                _HeartSendViewObject.SetActive(true);
            }

        }
    }

    /// <summary>
    /// Each call starts a new one-second coroutine that enables the scroll panel.
    /// </summary>
    void FriendListSetting() {
        GameFriendListSetting();

        StartCoroutine(DelayScrollView());

    }

    IEnumerator DelayScrollView() {
        yield return new WaitForSeconds(1.0f);
        _FriendListScrollView.GetComponent<UIPanel>().enabled = true;
    }


    /// <summary>
    /// Runs from Awake and again from RefreshFriendList. Any rows already built are deleted before
    /// the list is rebuilt.
    /// </summary>
    void InitFriendAllListSetting() {
        //이전에 패널에 있던 리스트는 메모리에서 삭제시킨다.
        if (GameFrienditemList.Count != 0) {
            for (int i = 0; i < GameFrienditemList.Count; i++) {
                GameFrienditemList[i].Delete();
            }
            GameFrienditemList.Clear();
        }
        //플레이 가능한 친구 리스트를 생성한다.
        for (int i = 0; i < UserInformationManager.GetSharedInstance().GetGameFriendsList().Count; i++) {
            var friend_ = UserInformationManager.GetSharedInstance().GetGameFriendsList()[i];

            // Friends already sent a heart get no row.
            if (friend_.isSendHeart) {
                continue;
            }

            var obj_ = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load(_scrollviewItemPath)) as GameObject;
            obj_.transform.parent = _FriendListScrollView.transform;
            obj_.transform.localScale = Vector3.one;
            // The name and the index given to SetFriend use the position in the source friend
            // list. GameFriendListSetting later renames each row by its position among the rows.
            obj_.name = "Friend_" + i;

            var com_ = obj_.AddComponent<GlobalFriendHeartRequestItem>();

            com_.Init("send");

            com_.SetFriend(friend_, i, false, true);
            // Built inactive, so nothing shows until the heart tab calls GameFriendListSetting.
            obj_.SetActive(false);
            GameFrienditemList.Add(com_);
        }

    }

    /// <summary>
    /// Activates each row, reparents and renames it, refreshes it and stacks it 100 units apart
    /// from y = 210 downward. Row 0 sits at 210 and row 3 at 210 - 300 = -90.
    /// </summary>
    void GameFriendListSetting() {

        for (int i = 0; i < GameFrienditemList.Count; i++) {
            var obj_ = GameFrienditemList[i].gameObject;
            obj_.SetActive(true);
            obj_.transform.parent = _FriendListScrollView.transform;
            obj_.transform.localScale = Vector3.one;
            obj_.name = "Friend_" + i;
            var com_ = GameFrienditemList[i];
            com_.Refresh();

            if (i == 0) {
                obj_.transform.SetLocalPosition(0, 210, 0);
            }
            else {
                obj_.transform.SetLocalPosition(0, 210 - (100 * i), 0);
            }
        }
    }

    /// <summary>
    /// Flips the all-check flag and applies it to the box sprite and to every row.
    /// </summary>
    void ProcessAllCheckButton(GameObject obj) {
        isAllCheckBox = !isAllCheckBox;
        CheckBoxSetting(isAllCheckBox);
    }

    public bool GetIsAllCheckBox() {
        return isAllCheckBox;
    }

    /// <summary>
    /// Clears the all-check flag and shows the unchecked sprite but leaves each row's own check as
    /// it is.
    /// </summary>
    public void UnAllCheckBox() {
        isAllCheckBox = false;
        if (isAllCheckBox == false) {
            _AllFriendCheckButton.normalSprite = "ic_checkbox_off";
        }
        else {
            _AllFriendCheckButton.normalSprite = "ic_checkbox_on";
        }
    }

    /// <summary>
    /// The sprite follows the isAllCheckBox field and the rows follow isToggle. Every shown caller
    /// passes that field, so the two agree.
    /// </summary>
    void CheckBoxSetting(bool isToggle) {
        if (isAllCheckBox == false) {
            _AllFriendCheckButton.normalSprite = "ic_checkbox_off";
        }
        else {
            _AllFriendCheckButton.normalSprite = "ic_checkbox_on";
        }


        for (int i = 0; i < GameFrienditemList.Count; i++) {
            GameFrienditemList[i].SetCheck(isToggle);
        }
    }
    #endregion

    #region CallBack
    /// <summary>
    /// Disables the close button so that a second tap cannot start another close while the panel
    /// slides up 1000 units over 0.3 seconds. EndCloseTween runs when the slide ends.
    /// </summary>
    public void ProcessCloseButton(GameObject sender) {
        UISoundManager.GetShardInstance().PlayEffect(
        UISoundManager.SoundType.Button);

        _CloseButton.isEnabled = false;

        TweenManager.GetSharedInstance().PositionEase(_TweenObject,
            TweenManager.EaseType.EaseInBack, new Vector3(0, 1000f, 0), 0.3f, true, EndCloseTween);

        UISoundManager.GetShardInstance().PlayEffect(
          UISoundManager.SoundType.Popup);

        if (GlobalMainMenuManager.GetInstance() != null) {
            GlobalMainMenuManager.GetInstance().SetEnableTkUIManager(true);
        }
    }

    /// <summary>
    /// Runs at the end of the close slide or straight from the back button. It re-enables the menu
    /// UI, removes the back-button handler and destroys the popup.
    /// </summary>
    void EndCloseTween(System.Object sender) {
        if (GlobalMainMenuManager.GetInstance() != null) {
            GlobalMainMenuManager.GetInstance().SetEnableTkUIManager(true);
        }

        AndroidBackButtonManager.GetSharedInstance().RemoveBackButtonEvent(BackButtonEvent);


        UnityEngine.Object.Destroy(this.gameObject);
    }

    /// <summary>
    /// Skips the close animation and destroys the popup at once.
    /// </summary>
    void BackButtonEvent() {
        EndCloseTween(null);
    }
    #endregion

    // Update is called once per frame
    void Update() {

    }

    /// <summary>
    /// Deletes the current rows and clears the list first, so InitFriendAllListSetting starts from
    /// an empty list. FriendListSetting then shows and positions the rebuilt rows.
    /// </summary>
    void RefreshFriendList() {
        for (int i = 0; i < GameFrienditemList.Count; i++) {
            GameFrienditemList[i].Delete();
        }
        GameFrienditemList.Clear();

        InitFriendAllListSetting();
        FriendListSetting();
    }
}
