/*
 * Runs a currency shop popup with a gold tab and a gem tab. Instance creates the popup, and Init
 * records the starting tab before Start calls TapSetting, which shows the matching list. Awake
 * wires one buy button per list child and fills gem prices from the platform plug-in. Gold buys
 * spend gems, either locally for guests or through a server exchange. Gem buys go through the
 * store purchase and then either credit gems locally or send the receipt to the server. Closing
 * slides the panel away, destroys it and invokes an optional callback.
 */
using UnityEngine;
using System.Collections.Generic;
using Common;

/// <summary>
/// The tier arrays are parallel. The same index picks the amount, price and server product for one
/// buy button, and _currentIndex carries that index from the click to the purchase callbacks.
/// </summary>
public class GlobalGoodShopController : SceneBehaviour
{
    const string _prefabPath = "Prefabs/00_UI_New/UI_GoodsShop";

    /// <summary>
    /// Invoked on every close through ProcessCloseButton, whether or not anything was bought.
    /// </summary>
    CallBuySuccess _callBuySuccess;

    private int _stageIndex;
    GameObject _tweenObject;
    UIButton _closeButton;
    UISprite _backgroundSprite;
    public enum GlobalGoodShopType
    {
        Coin,
        Gem
    }

    string SeletTapSpritename = "btn_bg_shop_on";
    string UnSeletTapSpritename = "btn_bg_shop_off";

    GlobalGoodShopType _shopType;

    UIButton _TapGemButton;
    UIButton _TapCoinButton;

    GameObject _GoldListObject;
    GameObject _RubyListObject;

    List<GameObject> _RubybuyBtnObjectList = new List<GameObject>();
    List<GameObject> _GoldbuyBtnObjectList = new List<GameObject>();

    /// <summary>
    /// Gold tier i gives _goldamount[i] coins for _goldprice[i] gems. Tier 0 gives 5000 coins for
    /// 10 gems.
    /// </summary>
    int[] _goldamount = new int[] { 5000, 16000, 27500, 57500, 125000 };
    int[] _goldprice = new int[] { 10, 30, 50, 100, 200 };

    /// <summary>
    /// Gems credited locally to guests, and the value passed to CheckVIP.
    /// </summary>
    int[] _rubyamount = new int[] { 10, 53, 110, 240, 670 };

    /// <summary>
    /// These amounts build the server product names. Gem tier 1 is "gem50" on the server but
    /// credits 53 gems to a guest.
    /// </summary>
    int[] _serverRubyamount = new int[] { 10, 50, 100, 200, 500 };
    int[] _serverGoldamount = new int[] { 5000, 15000, 25000, 50000, 100000 };


    /// <summary>
    /// Set on each buy click and read later by the purchase callbacks, so it always reflects the
    /// most recent click.
    /// </summary>
    int _currentIndex;
    #region Instance

    static GlobalGoodShopController _instance = null;
    /// <summary>
    /// A null parent returns null. Every other call creates a new popup and replaces _instance.
    /// AddComponent runs Awake at once, and Init then sets the type before Start reads it.
    /// </summary>
    public static GlobalGoodShopController Instance(
        Transform t,
        GlobalGoodShopType type,
        int stageIndex = 0)
    {
        if(t == null) {
            return null;
        }
        var buildingObject_ = AddStaticChild(t, _prefabPath);
        var instance_ = buildingObject_.AddComponent<GlobalGoodShopController>();

        instance_.Init(type, stageIndex);

        _instance = instance_;

        return instance_;
    }

    public static GlobalGoodShopController GetSharedInstance()
    {
        return _instance;
    }

    #endregion

    #region SceneBehaviour

    void Awake()
    { 
        _tweenObject = transform.FindChild("TweenObject").gameObject;
        // Parks the panel 1000 units up, and Start eases it down to zero.
        _tweenObject.transform.localPosition = new Vector3(0, 1000, 0);
        _closeButton = _tweenObject.transform.FindChild("Button_Close").GetComponent<UIButton>();
        _backgroundSprite = transform.FindChild("Background").GetComponent<UISprite>();

        _TapGemButton = _tweenObject.transform.FindChild("Button_Ruby").GetComponent<UIButton>();
        _TapCoinButton = _tweenObject.transform.FindChild("Button_Gold").GetComponent<UIButton>();

        _GoldListObject = _tweenObject.transform.FindChild("UI_GoodsShop_Gold").gameObject;
        _RubyListObject = _tweenObject.transform.FindChild("UI_GoodsShop_Ruby").gameObject;

        for (int i = 0; i < _RubyListObject.transform.childCount; i++) {
            // Children are expected to be named Sprite_Ruby_01, Sprite_Ruby_02 and so on. When i
            // is 0 the path is "Sprite_Ruby_01/Button_Buy".
            var buttonobj_ = _RubyListObject.transform.FindChild("Sprite_Ruby_0" + (i + 1) + "/Button_Buy").gameObject;
            UIEventListener.Get(buttonobj_).onClick += this.ProcessRubyBuyButton;

            // Looks up the store price for the product at the same index as the child.
            string priceStr = PlugInManager._sharedInstance.GetProductPrice(PlugInManager._sharedInstance._androidProductID[i]);

            // Only buttons that have a price are recorded. A button's position in this list is
            // what ProcessRubyBuyButton later uses as the product index.
            if (priceStr != null) {
                buttonobj_.transform.FindChild("Label_Price").GetComponent<UILabel>().text = priceStr;
                _RubybuyBtnObjectList.Add(buttonobj_);
            }
        }

        for (int i = 0; i < _GoldListObject.transform.childCount; i++) {
            var buttonobj_ = _GoldListObject.transform.FindChild("Sprite_Gold_0" + (i + 1) + "/Button_Buy").gameObject;
            UIEventListener.Get(buttonobj_).onClick += this.ProcessGoldBuyButton;
            _GoldbuyBtnObjectList.Add(buttonobj_);
        }

        UIEventListener.Get(_closeButton.gameObject).onClick += this.ProcessCloseButton;
        UIEventListener.Get(_TapCoinButton.gameObject).onClick += this.ProcessTapButton;
        UIEventListener.Get(_TapGemButton.gameObject).onClick += this.ProcessTapButton;
        
    }

    void Start()
    {
        TapSetting();

        TweenManager.GetSharedInstance().PositionEase(_tweenObject, 
            TweenManager.EaseType.EaseOutBack, Vector3.zero, 0.3f, true, null);

        UISoundManager.GetShardInstance().PlayEffect(
           UISoundManager.SoundType.Popup);

        // Registered here and removed in ProcessCloseButton.
        AndroidBackButtonManager.GetSharedInstance().SetBackButtonEvent(BackButtonEvent);
    }
    #endregion

    #region Method
    /// <summary>
    /// Stores the starting tab. TapSetting reads it in Start. _stageIndex is only stored.
    /// </summary>
    void Init(GlobalGoodShopType type, int stageIndex = 0)
    {
        _stageIndex = stageIndex;
        _shopType = type;
    }

    /// <summary>
    /// Colours the tabs and shows one list. The selected tab gets the "on" sprite and a white
    /// label, and the other tab gets the "off" sprite and a dark brown label.
    /// </summary>
    void TapSetting()
    { 
        var goldLabel = _TapCoinButton.transform.FindChild("Label").GetComponent<UILabel>();
        var rubyLabel = _TapGemButton.transform.FindChild("Label").GetComponent<UILabel>();

        if (_shopType == GlobalGoodShopType.Gem) {
            _TapGemButton.normalSprite = SeletTapSpritename;
            _TapCoinButton.normalSprite = UnSeletTapSpritename;

            goldLabel.color = Utill.GetRGBColorUIColor(61, 51, 29, 255);
            rubyLabel.color = Color.white;

            _GoldListObject.SetActive(false);
            _RubyListObject.SetActive(true);
        }
        else {
            _TapCoinButton.normalSprite = SeletTapSpritename;
            _TapGemButton.normalSprite = UnSeletTapSpritename;

            rubyLabel.color = Utill.GetRGBColorUIColor(61, 51, 29, 255);
            goldLabel.color = Color.white;

            _GoldListObject.SetActive(true);
            _RubyListObject.SetActive(false);
        }
    }

    #endregion

    #region Callback

    /// <summary>
    /// The button's position in the list picks the tier. With 40 gems, tier 2 (price 50) switches
    /// to the gem tab, while tier 1 (price 30) goes on to GoldBuySucess.
    /// </summary>
    void ProcessGoldBuyButton(GameObject obj)
    {
        var index = _GoldbuyBtnObjectList.FindIndex(istype => istype == obj);
        _currentIndex = index;

        if(_goldprice[index] > UserInformationManager.GetSharedInstance().GetWallet().GetGem()) {
            //가지고 있는 것보다 더 많을 경우 젬 구매 팝업을 띄운다.
            SwapTap();
        }
        else {
            GoldBuySucess(true);
        }
    }

    /// <summary>
    /// Starts a store purchase for the tier at this button's position in the gem list.
    /// </summary>
    void ProcessRubyBuyButton(GameObject obj)
    {
        var index = _RubybuyBtnObjectList.FindIndex(istype => istype == obj);
        _currentIndex = index;

        RubyBuySucess(true);
    }


    /// <summary>
    /// Toggles between the two tabs and plays the button sound.
    /// </summary>
    void SwapTap()
    {
        UISoundManager.GetShardInstance().PlayEffect(
        UISoundManager.SoundType.Button);

        if (_shopType == GlobalGoodShopType.Gem) {
            _shopType = GlobalGoodShopType.Coin;
        }
        else {
            _shopType = GlobalGoodShopType.Gem;
        }

        TapSetting();
    }

    /// <summary>
    /// Any click that does not come from the gem tab selects the coin tab.
    /// </summary>
    void ProcessTapButton(GameObject obj)
    {
        UISoundManager.GetShardInstance().PlayEffect(
        UISoundManager.SoundType.Button);

        if (_TapGemButton.gameObject == obj) {
            _shopType = GlobalGoodShopType.Gem;
        }
        else {
            _shopType = GlobalGoodShopType.Coin;
        }

        TapSetting();
    }

    /// <summary>
    /// Only acts when isdone is true. Guests are charged and credited on the device. Other users
    /// send "coin" plus the server amount, for example "coin25000" for tier 2.
    /// </summary>
    void GoldBuySucess(bool isdone)
    {
        if (isdone) {
            if (UserInformationManager.GetSharedInstance().GetIsGuestMode()) {
                GoldBuyProcess(_currentIndex);
            }
            else {
                var id = "coin" + _serverGoldamount[_currentIndex];
                ExchangeProtocol(id);
            }
            
        }
    }

    /// <summary>
    /// The plug-in calls one of the three callbacks when the store purchase ends.
    /// </summary>
    void RubyBuySucess(bool isdone)
    {
        if (isdone) {
            PlugInManager._sharedInstance.PurchaseProduct(
                    PlugInManager._sharedInstance._androidProductID[_currentIndex],
                    PurchaseSuccessCallback, PurchaseFailedCallback, PurchaseCancelCallback);
        }
    }

    void PurchaseSuccessCallback(string purchaseInfo)
    {
        // Expects a '|'-separated string. The server path sends fields 1 and 2 as the signed data
        // and the signature, so at least three fields are needed.
        var purchaseValues = purchaseInfo.Split(new char[] { '|'});

        var id = "gem" + _rubyamount[_currentIndex];
        //realcash 업적 체크
        Singleton<AchieveMgr>.Instance.CheckVIP(_rubyamount[_currentIndex]);

        if (UserInformationManager.GetSharedInstance().GetIsGuestMode()) {
            RubyBuyProcess(_currentIndex);
        }
        else {
            id = "gem" + _serverRubyamount[_currentIndex];
            BuyGemProtocol(id, purchaseValues[1], purchaseValues[2]);
        }
    }

    /// <summary>
    /// A failed or cancelled purchase is only logged. No currency changes.
    /// </summary>
    void PurchaseFailedCallback(string productId)
    {
        Debug.Log("Purchase Failed : " + productId);
    }

    void PurchaseCancelCallback(string productId)
    {
        Debug.Log("Purchase Cancelled : " + productId);
    }

    /// <summary>
    /// Sends the store receipt for server-side crediting. On success it refreshes the top money
    /// bar. On failure it destroys the popup and then reports the code.
    /// </summary>
    void BuyGemProtocol(string productName, string purchaseData, string signatureData)
    {
        WebServerManagerInstance.Instance().AsyncProcess(
            () => new WebProtocol.ToServer.PurchaseGem
            { 
            _productName = productName,
            signed_data = purchaseData,
            signature = signatureData
            },

            (WebProtocol.Response res) =>
            {
                var realres = res as WebProtocol.ToClient.PurchaseGem;
                if (realres.code == (int)ErrorCodeType.GracefulError_OK) {
                    GlobalTopGoodController.GetInstance().UpdateMoney();
                }
                else {
                    // Unity defers Destroy to the end of the frame, so transform.parent can still
                    // be read below in the same callback.
                    EndCloseTween(null);

                    if (WebProtocolErrorManager.ManagingWebWebProtocolError(transform.parent, realres.code)) {
                        return;
                    }

                    PopUpController.InstanceUnknownError(transform.parent);
                }
            });
    }

    /// <summary>
    /// The request is built as Exchange2, and the reply is cast to the Exchange response type.
    /// </summary>
    void ExchangeProtocol(string productName)
    {
        WebServerManagerInstance.Instance().AsyncProcess(
            () => new WebProtocol.ToServer.Exchange2
            {
                product_name = productName
            },
            (WebProtocol.Response res) =>
            {
                var realres = res as WebProtocol.ToClient.Exchange;
                if (realres.code == (int)ErrorCodeType.GracefulError_OK) {
                    GlobalTopGoodController.GetInstance().UpdateMoney();
                }
                else {
                    EndCloseTween(null);

                    if (WebProtocolErrorManager.ManagingWebWebProtocolError(transform.parent, realres.code)) {
                        return;
                    }

                    PopUpController.InstanceUnknownError(transform.parent);
                }
            });
    }

    /// <summary>
    /// Adds the tier's coins and subtracts its gem price by adding a negative amount, then saves
    /// the wallet. Tier 0 adds 5000 coins and removes 10 gems.
    /// </summary>
    void GoldBuyProcess(int index)
    {
        UserInformationManager.GetSharedInstance().GetWallet().AddGoods(Common.WalletItemType.Coin, _goldamount[index]);
        UserInformationManager.GetSharedInstance().GetWallet().AddGoods(Common.WalletItemType.Gem, -(_goldprice[index]));
        UserSaveDataManager.Instance.SaveWallet();

        if (GlobalTopGoodController.GetInstance() != null) {
            GlobalTopGoodController.GetInstance().UpdateMoney();
        }
    }

    /// <summary>
    /// Credits the guest-side gem amount, saves the wallet and refreshes the top bar if it exists.
    /// </summary>
    void RubyBuyProcess(int index)
    {
        UserInformationManager.GetSharedInstance().GetWallet().AddGoods(Common.WalletItemType.Gem, _rubyamount[index]);
        UserSaveDataManager.Instance.SaveWallet();

        if(GlobalTopGoodController.GetInstance() != null) {
            GlobalTopGoodController.GetInstance().UpdateMoney();
        }
    }

    /// <summary>
    /// Disables the close button against repeat taps, slides the panel up over 0.3 seconds and
    /// destroys it in EndCloseTween. It also unregisters the back button and fires the close
    /// callback right away rather than after the slide.
    /// </summary>
    public void ProcessCloseButton(GameObject sender)
    {
        UISoundManager.GetShardInstance().PlayEffect(
        UISoundManager.SoundType.Button);

        _closeButton.isEnabled = false;

        TweenManager.GetSharedInstance().PositionEase(_tweenObject,
            TweenManager.EaseType.EaseInBack, new Vector3(0, 1000f, 0), 0.3f, true, EndCloseTween);

        UISoundManager.GetShardInstance().PlayEffect(
            UISoundManager.SoundType.Popup);

        if (GlobalMainMenuManager.GetInstance() != null) {
            GlobalMainMenuManager.GetInstance().SetEnableTkUIManager(true);
        }

        AndroidBackButtonManager.GetSharedInstance().RemoveBackButtonEvent(BackButtonEvent);

        if (_callBuySuccess != null)
        {
            _callBuySuccess();
        }
    }
    #endregion

    /// <summary>
    /// Sets the callback that ProcessCloseButton invokes.
    /// </summary>
    public void SetPoupEndCallBack(CallBuySuccess callBack)
    {
        _callBuySuccess = callBack;
    }

    void EndCloseTween(System.Object sender)
    {
        UnityEngine.Object.Destroy(this.gameObject);
    }

    /// <summary>
    /// Runs the same animated close as the close button.
    /// </summary>
    void BackButtonEvent()
    {
        ProcessCloseButton(null);
    }

    void Update()
    {

    }

    /// <summary>
    /// Signature of the callback that runs when the shop closes.
    /// </summary>
    public delegate void CallBuySuccess();
}
