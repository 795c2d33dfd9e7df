/*
 * Shows a popup that lists game friends who can be asked for a gate key, lets the user tick some
 * or all of them, and sends the ticked IDs to the server. Instance builds the popup under a parent
 * transform once and keeps it in a static field. Awake caches child widgets and sets fixed texts;
 * Start then wires the button handlers, plays the open tween and sound, and builds the list.
 * Sending rebuilds the list from user data and resets the select-all box. Closing tweens the panel
 * away and destroys the object when the tween ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GlobalKeyRequestController : SceneBehaviour
{
    /// <summary>
    /// The single shared popup; only Instance sets it, when it creates the object.
    /// </summary>
    private static GlobalKeyRequestController _instance = null;
    private const string _rootPrefabPath = "Prefabs/00_UI_New/UI_HeartRequest";
    private const string _scrollviewItemPath = "Prefabs/01_UI_Item/Item_Friends";

    /// <summary>
    /// Gate number sent with the key request; it is assigned once, when Instance creates the popup.
    /// </summary>
    public int _gateIndex;
    private GameObject _tweenObject;
    private GameObject _scrollView;
    private UIButton _sendButton;
    private UIButton _closeButton;
    private UIButton _InviteButton;
    private UIButton _AllFriendCheckButton;
    private UILabel _titleLabel;
    /// <summary>
    /// Row components currently shown, in display order; InitFriendList appends to it and
    /// RefreshFriendList empties it.
    /// </summary>
    private List<GlobalFriendKeyRequestItem> GameFrienditemList = new List<GlobalFriendKeyRequestItem>();
    /// <summary>
    /// Select-all state; each press of the select-all button flips it, and CheckBoxSetting applies
    /// it to the sprite and to every row.
    /// </summary>
    private bool isAllCheckBox = false;

    /// <summary>
    /// With no parent it only returns the current popup, which may be null. With a parent it builds
    /// the popup once. Later calls return the existing popup and ignore their gateIndex, so the
    /// index is the one from the first creating call.
    /// </summary>
    public static GlobalKeyRequestController Instance(Transform t = null, int gateIndex = 0)
    {
        if (t == null)
            return _instance;

        if (_instance == null)
        {
            GameObject sgm = SceneBehaviour.AddStaticChild(t, GlobalKeyRequestController._rootPrefabPath);
            _instance = sgm.AddComponent<GlobalKeyRequestController>();
            _instance._gateIndex = gateIndex;
        }
        return _instance;
    }

    public static GlobalKeyRequestController GetSharedInstance()
    {
        return _instance;
    }

    /// <summary>
    /// Awake runs inside AddComponent, before Instance assigns _gateIndex, so only child lookups
    /// and fixed texts are done here. Each FindChild path must exist in the prefab, or the lookup
    /// yields null and the chained call throws.
    /// </summary>
    private void Awake()
    {
        this._tweenObject = base.transform.FindChild("TweenObject").gameObject;
        this._scrollView = base.transform.FindChild("TweenObject/Scroll View").gameObject;
        this._sendButton = base.transform.FindChild("TweenObject/Button_SendHeart").GetComponent<UIButton>();
        this._InviteButton = base.transform.FindChild("TweenObject/Button_Invite").GetComponent<UIButton>();
        this._closeButton = base.transform.FindChild("TweenObject/Button_Close").GetComponent<UIButton>();
        this._titleLabel = base.transform.FindChild("TweenObject/Popup/Label_Title").GetComponent<UILabel>();
        this._AllFriendCheckButton = base.transform.FindChild("TweenObject/Button_AllSelect").GetComponent<UIButton>();
        this._titleLabel.text = TextManager.Instance.GetText("GATE_KEY_REQUEST_TITLE");
        UILabel label = this._sendButton.transform.FindChild("Label").GetComponent<UILabel>();
        label.text = TextManager.Instance.GetText("GATE_POP_BTN_FRIEND_REQUEST");
    }

    private void Start()
    {
        UIEventListener.Get(this._sendButton.gameObject).onClick += this.ProcessSendButton;
        UIEventListener.Get(this._closeButton.gameObject).onClick += this.ProcessCloseButton;
        UIEventListener.Get(this._AllFriendCheckButton.gameObject).onClick += this.ProcessAllCheckButton;
        UIEventListener.Get(this._InviteButton.gameObject).onClick += this.ProcessInviteFriend;
        // Eases the panel to the local origin over 0.3 seconds with an overshoot ease; closing
        // eases it back up to y = 1000.
        TweenManager.GetSharedInstance().PositionEase(this._tweenObject, TweenManager.EaseType.EaseOutBack, Vector3.zero, 0.3f, true, null, null);
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Popup);
        this.InitFriendList();
        // The Android back key closes the popup the same way the close button does.
        AndroidBackButtonManager.GetSharedInstance().SetBackButtonEvent(this.BackButtonEvent);
    }

    private void BackButtonEvent()
    {
        this.ProcessCloseButton(null);
    }

    private void Update()
    {
    }

    /// <summary>
    /// A friend gets a row only if no gateway request has that friend's extern_id and the friend is
    /// not already flagged isRequestKey. Rows are first created inactive and collected; the second
    /// loop then activates and places them.
    /// </summary>
    private void InitFriendList()
    {
        int num = 0;
        List<GatewayRequest> gateWayRequest = UserInformationManager.GetSharedInstance().GetGateWayRequest();
        List<Friend> friendList = UserInformationManager.GetSharedInstance().GetGameFriendsList();
        for (int i = 0; i < friendList.Count; i++)
        {
            if (gateWayRequest.Find((GatewayRequest istype) => istype.GetID() == friendList[i].extern_id) == null
                && !friendList[i].isRequestKey)
            {
                GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load(GlobalKeyRequestController._scrollviewItemPath)) as GameObject;
                gameObject.transform.parent = this._scrollView.transform;
                gameObject.transform.localScale = Vector3.one;
                // num counts only the friends that pass the filter, so row names stay contiguous
                // even when friends are skipped.
                gameObject.name = "Friend_" + num;
                GlobalFriendKeyRequestItem component = gameObject.AddComponent<GlobalFriendKeyRequestItem>();
                Friend friend = new Friend();
                friend = friendList[i];
                friend.friendFriendNickName = friendList[i].friendFriendNickName;
                friend.profileImgUrl = friendList[i].profileImgUrl;
                component.SetFriend(friend, num, false);
                gameObject.SetActive(false);
                this.GameFrienditemList.Add(component);
                num++;
            }
        }
        // Rows are stacked downward from y = 268, 100 units apart: row 0 at 268, row 1 at 168, row
        // 3 at -32. The j == 0 branch gives the same value as the general formula.
        for (int j = 0; j < this.GameFrienditemList.Count; j++)
        {
            GameObject gameObject2 = this.GameFrienditemList[j].gameObject;
            gameObject2.SetActive(true);
            gameObject2.transform.parent = this._scrollView.transform;
            gameObject2.transform.localScale = Vector3.one;
            gameObject2.name = "Friend_" + j;
            GlobalFriendKeyRequestItem globalFriendKeyRequestItem = this.GameFrienditemList[j];
            globalFriendKeyRequestItem.Refresh();
            if (j == 0)
            {
                gameObject2.transform.SetLocalPosition(new float?(0f), new float?(268f), new float?(0f));
            }
            else
            {
                gameObject2.transform.SetLocalPosition(new float?(0f), new float?(268f - 100f * (float)j), new float?(0f));
            }
        }
    }

    /// <summary>
    /// Collects the user IDs of ticked rows, unticks those rows and marks them as requested.
    /// Nothing is sent when no row is ticked.
    /// </summary>
    private void ProcessSendButton(GameObject sender)
    {
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
        List<string> list = new List<string>();
        for (int i = 0; i < this.GameFrienditemList.Count; i++)
        {
            if (this.GameFrienditemList[i].GetIsFriendCheck())
            {
                this.GameFrienditemList[i].SetCheck(false);
                this.GameFrienditemList[i].SetDoneRequest();
                list.Add(this.GameFrienditemList[i].GetFriendUserID());
            }
        }
        if (list.Count > 0)
        {
            // The rows are rebuilt before the send, so the new rows come from InitFriendList's
            // filter over current user data and not from the old row objects.
            this.RefreshFriendList();
            this.ProcessSendWebServer(this._gateIndex, list);
            // If select-all was on, toggling it once turns it off, switches the sprite to off and
            // unticks every new row.
            if (this.isAllCheckBox)
            {
                this.ProcessAllCheckButton(null);
            }
        }
    }

    private void ProcessCloseButton(GameObject sender)
    {
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
        // Disabling the button stops a second press from starting another close tween while the
        // first one runs.
        this._closeButton.isEnabled = false;
        // Moves the panel up to y = 1000 in 0.3 seconds; EndCloseTween then destroys the popup.
        TweenManager.GetSharedInstance().PositionEase(this._tweenObject, TweenManager.EaseType.EaseInBack, new Vector3(0f, 1000f, 0f), 0.3f, true, new EventHandler(this.EndCloseTween), null);
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Popup);
    }

    private void ProcessInviteFriend(GameObject obj)
    {
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
        FaceBookController.GetSharedInstance().FriendGameInvite(string.Empty, true);
    }

    private void EndCloseTween(object sender)
    {
        UnityEngine.Object.Destroy(base.gameObject);
    }

    /// <summary>
    /// Calls Delete on every row, empties the list and builds it again, so row names and positions
    /// restart from index 0.
    /// </summary>
    private void RefreshFriendList()
    {
        for (int i = 0; i < this.GameFrienditemList.Count; i++)
        {
            this.GameFrienditemList[i].Delete();
        }
        this.GameFrienditemList.Clear();
        this.InitFriendList();
    }

    /// <summary>
    /// Posts a SendOpenEpisode request that carries the gate index as type and the selected friend
    /// IDs.
    /// </summary>
    private void ProcessSendWebServer(int gateWayIdx, List<string> helpFriendsIDList)
    {
        WebServerManagerInstance webServerManagerInstance = WebServerManagerInstance.Instance();
        WebServerManagerInstance.RequstDelegate reqCallback = () => new WebProtocol.ToServer.SendOpenEpisode
        {
            type = gateWayIdx,
            _helpFriendsList = helpFriendsIDList
        };
        WebServerManagerInstance.ResponseDelegate resCallback = delegate (WebProtocol.Response res)
        {
            WebProtocol.ToClient.SendOpenEpisode sendOpenEpisode = res as WebProtocol.ToClient.SendOpenEpisode;
            if (sendOpenEpisode.code == 0)
            {
                return;
            }
            if (sendOpenEpisode.code == 24)
            {
                return;
            }
        };
        webServerManagerInstance.AsyncProcess(reqCallback, resCallback);
    }

    private void ProcessAllCheckButton(GameObject obj)
    {
        this.isAllCheckBox = !this.isAllCheckBox;
        this.CheckBoxSetting(this.isAllCheckBox);
    }

    /// <summary>
    /// The sprite follows the isAllCheckBox field, while the rows take isToggle. The only caller
    /// passes the field, so the two agree.
    /// </summary>
    private void CheckBoxSetting(bool isToggle)
    {
        if (!this.isAllCheckBox)
        {
            this._AllFriendCheckButton.normalSprite = "ic_checkbox_off";
        }
        else
        {
            this._AllFriendCheckButton.normalSprite = "ic_checkbox_on";
        }
        for (int i = 0; i < this.GameFrienditemList.Count; i++)
        {
            this.GameFrienditemList[i].SetCheck(isToggle);
        }
    }
}
