/*
 * Shows the PvP ready popup. It slides in from above, shows the player's counts of three match
 * items and lets the player buy any item they lack. Ready needs at least one heart and then starts
 * matchmaking through PvPPlayManager; with no hearts it opens the heart shop. While waiting,
 * Update counts toward _maxWaitingTime and then requests an AI match over the socket or shows a
 * connection error. Closing slides the popup back up and destroys it when the tween ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SocketProtocol;
using UnityEngine.Analytics;

public class GlobalPvPItemReadyController : SceneBehaviour
{
    #region Constance
    private const string _rootPrefabPath = "Prefabs/02_UI_PVP/UI_PVP_Ready";
    /// <summary>
    /// Seconds of matchmaking before Update falls back to an AI match.
    /// </summary>
    public const float _maxWaitingTime = 10.0f;
    #endregion
    #region Private Field
    private UISprite _costumeSprite;
    private UITexture _userTexture;
    private UILabel _totalRank;
    private UILabel _weeklyRank;
    private UILabel _point;

    /// <summary>
    /// Item ID of the last tapped button (4, 5 or 7), read by ItemBuySuccess.
    /// </summary>
    private int _selectItemIndex = 0;
    private UIButton _itemButton_1;
    private UIButton _itemButton_2;
    private UIButton _itemButton_3;
    private List<UIButton> _itemButtonList;

    private UIButton _buyTicketButton;
    public GameObject _waitPopup;
    /// <summary>
    /// Seconds since Ready; advances only while _isReady is true.
    /// </summary>
    public float _waitingTimer = 0.0f;
    public float _waitingAdd = 0.0f;

    private UIButton _readyButton;
    private UIButton _closeButton;
    private UISprite _backgroundSprite;
    /// <summary>
    /// True while waiting for an opponent; cleared on timeout, OnWaitCancel or CancelPvPGame.
    /// </summary>
    public bool _isReady = false;
    #endregion

    #region Instance & Method
    static GlobalPvPItemReadyController _instance = null;
    /// <summary>
    /// Each call builds a new popup under t from the prefab and replaces the static reference. When
    /// t is null it returns null and creates nothing.
    /// </summary>
    public static GlobalPvPItemReadyController Instance(Transform t)
    {
        if (t == null) return null;

        GameObject obj = GlobalPvPItemReadyController.AddStaticChild(t, _rootPrefabPath);

        _instance = obj.AddComponent<GlobalPvPItemReadyController>();
        return _instance;
    }

    public static GlobalPvPItemReadyController GetInstance()
    {
        return _instance;
    }

    void Awake()
    {
        // Starts 1000 units above the centre so Start can ease it down.
        base.transform.localPosition = new Vector3(0, 1000, 0);
        _itemButtonList = new List<UIButton>();
        // Binds Button_Item_01 to 03 in order, so list index i lines up with _itemKey[i] in
        // SetItemInfomation.
        for (int i = 0; i < 3; i++)
        {
            string _itemButtonName = "Button_Item_0" + (i + 1);
            UIButton _itemButton = base.transform.FindChild("TweenObject/Item/" + _itemButtonName).GetComponent<UIButton>();
            _itemButtonList.Add(_itemButton);
            UIEventListener.Get(_itemButton.gameObject).onClick += ProcessItemButton;
        }
        _readyButton = base.transform.FindChild("TweenObject/Button_Start").GetComponent<UIButton>();
        _closeButton = base.transform.FindChild("TweenObject/Button_Close").GetComponent<UIButton>();
        _backgroundSprite = base.transform.FindChild("Background").GetComponent<UISprite>();

        UIEventListener.Get(_readyButton.gameObject).onClick += ProcessReadyButton;
        UIEventListener.Get(_closeButton.gameObject).onClick += ProcessCloseButton;
    }

    void Start()
    {
        // Eases in over 0.3 seconds while the background fades to 0.8 alpha.
        TweenManager.GetSharedInstance().PositionEase(base.gameObject, 
                                                        TweenManager.EaseType.EaseOutBack, 
                                                        Vector3.zero,
                                                        0.3f, 
                                                        true);
        TweenAlpha.Begin(_backgroundSprite.gameObject, 0.1f, 0.8f);
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Popup);

        SetItemInfomation();
        // Routes the Android back button to the same close path; removed again in
        // ProcessCloseButton.
        AndroidBackButtonManager.GetSharedInstance().SetBackButtonEvent(BackButtonEvent);
    }

    void ProcessItemButton(GameObject sender)
    {
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
        // Reads the index from the last character of the object name, e.g. Button_Item_02 gives 2,
        // which maps to item 5.
        int _buttonIndex = int.Parse(sender.name.Substring(sender.name.Length - 1, 1));
        int _item = 4;
        if (_buttonIndex == 1)
            _item = 4;
        else if (_buttonIndex == 2)
            _item = 5;
        else if (_buttonIndex == 3)
            _item = 7;

        _selectItemIndex = _item;

        Dictionary<int, int> _userItems = UserInformationManager.GetSharedInstance().GetItems();
        // The buy popup opens only when the item is absent or at zero; with stock the tap only
        // records the selection.
        if (!_userItems.ContainsKey(_item) || _userItems[_item] <= 0)
        {
            if (_buttonIndex == 1)//블록 1개 파괴
            {
                GlobalItemBuyController.Instance(this.transform.parent, Common.ItemType.ONEBLOCK, ItemBuySuccess);
            }
            else if (_buttonIndex == 2)//퀸 상하좌우 파괴
            {
                GlobalItemBuyController.Instance(this.transform.parent, Common.ItemType.ONELINE, ItemBuySuccess);
            }
            else if (_buttonIndex == 3)//체력 회복
            {
                GlobalItemBuyController.Instance(this.transform.parent, Common.ItemType.HPRecover, ItemBuySuccess);
            }
        }
        Debug.Log(_buttonIndex);
    }

    /// <summary>
    /// On success it grants three of the selected item, saves wallet and items, and refreshes the
    /// badges and top money display. Outside guest mode it then confirms the purchase with the
    /// server.
    /// </summary>
    void ItemBuySuccess(bool isdone)
    {
        if (isdone)
        {
            UserInformationManager.GetSharedInstance().AddItems(_selectItemIndex, 3);
            UserSaveDataManager.Instance.SaveWallet();
            UserSaveDataManager.Instance.SaveItem();
            SetItemInfomation();
            if (GlobalTopGoodController.GetInstance() != null)
            {
                GlobalTopGoodController.GetInstance().UpdateMoney();
            }
            if (UserInformationManager.GetSharedInstance().GetIsGuestMode() == false)
            {
                ServerCofirm(_selectItemIndex);
            }
        }
    }

    /// <summary>
    /// The request lambda shows the progress indicator and builds a BuyItem request with item type
    /// 0. The response lambda hides the indicator and, on code 0, sends an analytics event and
    /// saves again.
    /// </summary>
    void ServerCofirm(int itemType)
    {
        WebServerManagerInstance _instance = WebServerManagerInstance.Instance();
        _instance.AsyncProcess(
            () =>
            {
                ProtocolProgressManager.GetSharedInstance(this.transform.parent).Begin();
                WebProtocol.ToServer.BuyItem _request = new WebProtocol.ToServer.BuyItem();
                _request._itemIndex = itemType;
                _request._itemType = 0;
                return _request;
            },
            (WebProtocol.Response res) =>
            {
                ProtocolProgressManager.GetSharedInstance(this.transform.parent).End();
                WebProtocol.ToClient.BuyItem _toClient = res as WebProtocol.ToClient.BuyItem;
                
                if (_toClient.code == 0)
                {
                    Debug.Log("Item Buy : PvP Item Buy - " + (Common.ItemType)itemType);
                    Analytics.CustomEvent("item Buy", new Dictionary<string, object>
                        {
                            { "PvP Item Buy", ((Common.ItemType)itemType).ToString()}
                        });
                    UserSaveDataManager.Instance.SaveItem();
                    UserSaveDataManager.Instance.SaveWallet();
                }
            });
    }

    /// <summary>
    /// Key order 4, 5, 7 matches the button order. A nonzero count shows the number badge;
    /// otherwise the plus sprite shows and the hidden label gets the count or 0. "n0" formats with
    /// group separators and no decimals.
    /// </summary>
    public void SetItemInfomation()
    {
        Dictionary<int, int> _latestUserItems = UserInformationManager.GetSharedInstance().GetItems();
        List<int> _itemKey = new List<int>();
        _itemKey.Add(4);
        _itemKey.Add(5);
        _itemKey.Add(7);

        for (int i = 0; i < 3; i++)
        {
            if (_latestUserItems.ContainsKey(_itemKey[i]) && _latestUserItems[_itemKey[i]] != 0)
            {
                _itemButtonList[i].transform.FindChild("Sprite_NumPlus").gameObject.SetActive(false);
                _itemButtonList[i].transform.FindChild("Sprite_NumBg").gameObject.SetActive(true);

                _itemButtonList[i].transform.FindChild("Sprite_NumBg/Label_ItemNum").GetComponent<UILabel>().text = _latestUserItems[_itemKey[i]].ToString("n0");
            }
            else
            {
                _itemButtonList[i].transform.FindChild("Sprite_NumPlus").gameObject.SetActive(true);
                _itemButtonList[i].transform.FindChild("Sprite_NumBg").gameObject.SetActive(false);

                int _itemCount = _latestUserItems.ContainsKey(_itemKey[i]) ? _latestUserItems[_itemKey[i]] : 0;
                _itemButtonList[i].transform.FindChild("Sprite_NumBg/Label_ItemNum").GetComponent<UILabel>().text = _itemCount.ToString("n0");
            }
        }
    }

    void ProcessReadyButton(GameObject sender)
    {
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
        // Hearts act as the PvP entry ticket.
        int _ticketNum = UserInformationManager.GetSharedInstance().GetWallet().GetHeart();
        if (_ticketNum > 0)
        {
            // Shows the loading screen, touches SocketServerManagerInstance and restarts the wait
            // timer. It then connects fresh, or retries over an existing connection, with
            // CallPvpSearchComplete as the match-found callback.
            PvPGameLoadingContoller.Instance.Show();

            SocketServerManagerInstance.Instance();
            _isReady = true;
            _waitingTimer = 0.0f;

            if (PvPPlayManager.Instance.GetisConnect() == false)
            {
                PvPPlayManager.Instance.SetSearchUserCompleteEvent(CallPvpSearchComplete);
                PvPPlayManager.Instance.Init();
            }
            else
            {
                PvPPlayManager.Instance.SetSearchUserCompleteEvent(CallPvpSearchComplete);
                PvPPlayManager.Instance.RetryGamePlay();
            }
        }
        else
        {
            GlobalHeartShopController.Instance(this.transform.parent,0);
        }
    }

    /// <summary>
    /// Opens the heart shop only when the confirm result is true.
    /// </summary>
    void OpenHeartShop(bool isBool)
    {
        if(isBool == false)
            return;

        GlobalHeartShopController.Instance(this.transform.parent, 0);
    }

    /// <summary>
    /// Starts matchmaking like ProcessReadyButton, but without the heart check and without
    /// resetting the timer.
    /// </summary>
    void TicketZeroPopUpConfirm()
    {
        _isReady = true;
        PvPGameLoadingContoller.Instance.Show();
        if (PvPPlayManager.Instance.GetisConnect() == false)
        {
            PvPPlayManager.Instance.SetSearchUserCompleteEvent(CallPvpSearchComplete);
            PvPPlayManager.Instance.Init();
        }
        else
        {
            PvPPlayManager.Instance.SetSearchUserCompleteEvent(CallPvpSearchComplete);
            PvPPlayManager.Instance.RetryGamePlay();
        }
    }

    /// <summary>
    /// Stops the wait and drops the PvP socket connection.
    /// </summary>
    public void OnWaitCancel(GameObject go)
    {
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
        _isReady = false;
        _waitingTimer = 0.0f;
        PvPPlayManager.Instance.PvPSocketDisconnect();
        OnWaitClosed();
    }

    void OnWaitClosed()
    {

    }

    /// <summary>
    /// Opponent found: clears earlier versus info and sets the current stage to 0 before the
    /// loading screen continues.
    /// </summary>
    void CallPvpSearchComplete()
    {
        UserInformationManager.GetSharedInstance().ClearVersusInfo();
        DefineManager.Instance().SetDefine(DefineType.CURRENT_STAGE, 0);
        PvPGameLoadingContoller.Instance.EnemySearchingComplete();
    }

    /// <summary>
    /// sender is null when the back button triggers this. Otherwise the close button is disabled so
    /// repeated taps cannot start a second close tween. The object is destroyed in EndCloseTween
    /// after the 0.3-second ease-out.
    /// </summary>
    void ProcessCloseButton(GameObject sender)
    {
        if (sender != null)
        {
            sender.GetComponent<UIButton>().isEnabled = false;
        }
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
        TweenManager.GetSharedInstance().PositionEase(base.gameObject, 
                                                        TweenManager.EaseType.EaseInBack, 
                                                        new Vector3(0, 1000, 0),
                                                        0.3f,
                                                        true,
                                                        EndCloseTween);
        TweenAlpha.Begin(_backgroundSprite.gameObject, 0.3f, 0);
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Popup);

        if (PvpMainSceneController.Instance != null)
        {
            PvpMainSceneController.Instance.ReturnController();
        }
        AndroidBackButtonManager.GetSharedInstance().RemoveBackButtonEvent(BackButtonEvent);
    }

    public void CancelPvPGame()
    {
        PvPPlayManager.Instance.PvPSocketDisconnect();
        _waitingTimer = 0.0f;
        _isReady = false;
    }

    void EndCloseTween(object sender)
    {
        Destroy(this.gameObject);
    }

    void BackButtonEvent()
    {
        ProcessCloseButton(null);
    }

    /// <summary>
    /// With _maxWaitingTime at 10 and 60 frames per second, the fallback runs after about 600
    /// frames. _isReady is cleared first so it runs only once.
    /// </summary>
    void Update()
    {
        if (_isReady == true)
        {
            _waitingTimer += Time.deltaTime;
            if (_waitingTimer >= _maxWaitingTime)
            {
                _isReady = false;
                if (PvPSocketManager.Instance.GetIsConnect() == true)
                {
                    // CallResponse runs when the server answers the AI join request.
                    PvPSocketManager.Instance.SetJoinAIEventHDR(CallResponse);
                    SocketProtocol.ToServer.JoinAiPlay _request = new SocketProtocol.ToServer.JoinAiPlay();
                    SocketServerManagerInstance.Instance().Send(_request);
                }
                else
                {
                    // Closing this error popup cancels the wait through the loading controller.
                    PopUpController.Instance(this.transform.parent, TextManager.Instance.GetText("PVPNOTICE_TITLE"), TextManager.Instance.GetText("ERR_POP_TEXT_PVP2"), false, ConnectError);
                }

            }
        }
    }

    void ConnectError(bool isok)
    {
        PvPGameLoadingContoller.Instance.OnWaitCancel(null);
    }

    /// <summary>
    /// Closes the socket, builds both versus entries from the two userinfo slots with a flag for
    /// whose turn comes first, and stores them as AI mode. It then lets the loading screen
    /// continue.
    /// </summary>
    void CallResponse()
    {
        PvPPlayManager.Instance.PvPSocketDisconnect();
        VersusUser[] _versusUser = new VersusUser[2];
        for (int i = 0; i < 2; i++)
        { 
            _versusUser[i] = new VersusUser(PvPPlayManager.Instance.userinfo.info[i]._idx.ToString(), 
                                            (int)PvPPlayManager.Instance.userinfo.info[i]._costume,
                                            PvPPlayManager.Instance.userinfo.info[i].turn == Common.Phase.MyTurn);
        }
        UserInformationManager.GetSharedInstance().SetVersusInfo(VersusMode.AI, _versusUser);
        DefineManager.Instance().SetDefine(DefineType.CURRENT_STAGE, 0);
        PvPGameLoadingContoller.Instance.EnemySearchingComplete();
    }

    /// <summary>
    /// Shows the loading screen after a 0.3-second delay.
    /// </summary>
    IEnumerator DelayChangeScene()
    {
        yield return new WaitForSeconds(0.3f);
        PvPGameLoadingContoller.Instance.Show();
    }
    #endregion
}
