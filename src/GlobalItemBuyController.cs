/*
 * Shows a purchase popup for one item type and reports the result through callbacks. Instance
 * creates the popup under the camera, and Alert stores the type and callbacks. Start runs after
 * that and fills in the sprite, count and price in ItemInit, then slides the panel in. A buy with
 * too few gems or coins opens the matching currency shop and notifies the shop callback. An
 * affordable buy that has a purchase callback deducts the price from the wallet, slides out and
 * reports true, while closing reports false. The object is destroyed when its exit tween ends.
 */
using UnityEngine;

public class GlobalItemBuyController : SceneController
{
    private const string _prefabPath = "Prefabs/00_UI_New/UI_Popup_ItemBuy";

    /// <summary>
    /// The purchase callback gets true for a completed buy and false on close. The shop callback
    /// gets true when a shop is opened and false when that shop closes.
    /// </summary>
    public delegate void CallButton( bool isDone );
    private GameObject _popUp;

    private CallButton _callback;
    private CallButton _callShop;

    private GameObject _tweenObject;
    private UIButton _buyButton;
    private UIButton _closeButton;
    private GameObject _backGroundObject;
    private UILabel _titleLabel;
    private UILabel _bodyLabel;
    private UILabel _itemCountLabel;
    private UISprite _itemSprite;
    private UISprite _moneyTypeSprite;

    /// <summary>
    /// Stored by Alert before Start, and ItemInit branches on it.
    /// </summary>
    public Common.ItemType _itemType;
    /// <summary>
    /// Set to Gem in Awake. Only MOVE3PLUS switches it to Coin.
    /// </summary>
    public Common.WalletItemType _walletType;
    public int _itemCount;
    public int _price;
    /// <summary>
    /// Alert runs right after AddComponent and before Start, so ItemInit sees the stored type and
    /// callbacks.
    /// </summary>
    public static GlobalItemBuyController Instance( Transform cameraTransform, Common.ItemType type, CallButton callback = null, CallButton callback2 = null )
    {
        GameObject root = ( GameObject )GameObject.Instantiate( Resources.Load( _prefabPath ) );
        root.transform.parent = cameraTransform;
        root.transform.localScale = Vector3.one;
        root.AddComponent<GlobalItemBuyController>();

        GlobalItemBuyController popup = root.GetComponent<GlobalItemBuyController>();
        popup.Alert( type, callback, callback2 );

        return popup;
    }

    void Awake()
    {
        _tweenObject = transform.FindChild( "TweenObject" ).gameObject;
        _buyButton = _tweenObject.transform.FindChild( "Button_Buy" ).GetComponent<UIButton>();
        _closeButton = _tweenObject.transform.FindChild( "Button_Close" ).GetComponent<UIButton>();

        _backGroundObject = transform.FindChild( "Background" ).gameObject;

        _titleLabel = _tweenObject.transform.FindChild( "Popup/Label_ItemName" ).GetComponent<UILabel>();
        _bodyLabel = _tweenObject.transform.FindChild( "Popup/Label_ItemInformation" ).GetComponent<UILabel>();
        _itemCountLabel = _tweenObject.transform.FindChild( "Popup/Label_ItemNum" ).GetComponent<UILabel>();
        _itemSprite = _tweenObject.transform.FindChild( "Popup/Sprite_Item" ).GetComponent<UISprite>();
        _moneyTypeSprite = _tweenObject.transform.FindChild( "Button_Buy/Sprite_Goods" ).GetComponent<UISprite>();

        _walletType = Common.WalletItemType.Gem;

        // Starts off-screen above. Start eases it to y=100 rather than to the centre.
        _tweenObject.transform.localPosition = new Vector3(0f, 1000f, 0f);

        UIEventListener.Get( _closeButton.gameObject ).onClick += ProcessCloseButton;
        UIEventListener.Get( _buyButton.gameObject ).onClick += ProcessBuyButton;
    }

    // Use this for initialization
    void Start()
    {
        TweenManager.GetSharedInstance().PositionEase( _tweenObject, TweenManager.EaseType.EaseOutBack, new Vector3( 0f, 100f, 0f ), 0.3f, true, null, null );
        // Fades the background to 0.8 alpha over 0.1 seconds.
        TweenAlpha.Begin( _backGroundObject.gameObject, 0.1f, 0.8f );

        UISoundManager.GetShardInstance().PlayEffect( UISoundManager.SoundType.Popup );

        ItemInit();

        AndroidBackButtonManager.GetSharedInstance().SetBackButtonEvent( BackButtonEvent );
    }

    void Alert( Common.ItemType type, CallButton callback = null, CallButton callback2 = null )
    {
        _callback = callback;
        _callShop = callback2;
        _itemType = type;
    }

	/// <summary>
	/// ItemInit runs in Start and overwrites _price for every type that has a case except
	/// MOVE5PLUS. A price set before Start therefore lasts only for MOVE5PLUS or a type with no
	/// case. A call after Start changes the stored price but not the label.
	/// </summary>
	public void SetPrice( int price )
	{
		_price = price;
	}

    void ItemInit()
    {
        switch( _itemType )
        {
        // Heart5 keeps the prefab's count label and the default Gem currency.
        case Common.ItemType.Heart5:
            _itemSprite.spriteName = "ic_heart";
			_price = 10;
            break;
        case Common.ItemType.MOVE3PLUS:
            _itemSprite.spriteName = "img_ready_item_1_select";
            _itemCountLabel.text = "x3";
            _moneyTypeSprite.spriteName = "ic_gold_s";
            _walletType = Common.WalletItemType.Coin;
			_price = 2000;
            break;
        case Common.ItemType.ONECARDCLEAR:
            _itemSprite.spriteName = "img_ready_item_2_bat";
            _itemCountLabel.text = "x3";
            _price = 25;
            break;
        case Common.ItemType.THREELINE:
            _itemSprite.spriteName = "img_ready_item_3_3line";
            _itemCountLabel.text = "x3";
            _price = 30;
            break;
            
        case Common.ItemType.ONELINE:
            _itemSprite.spriteName = "img_ingame_item_pig";
            _itemCountLabel.text = "x3";
            _price = 30;
            break;
        case Common.ItemType.ONEBLOCK:
            _itemSprite.spriteName = "img_ingame_item_tiger";
            _itemCountLabel.text = "x3";
            _price = 30;
            break;
        case Common.ItemType.CARD1PLUS:
            _itemSprite.spriteName = "img_ingame_item_stackplus";
            _itemCountLabel.text = "x3";
            _price = 35;
            break;
        case Common.ItemType.HPRecover:
            _itemSprite.spriteName = "img_ingame_item_meat";
            _itemCountLabel.text = "x3";
            _price = 30;
            break;

        case Common.ItemType.MOVE5PLUS:
            _itemSprite.spriteName = "img_ready_item_4";
            break;
        }

        // Both text lookups receive the item type's name as an extra argument.
        _bodyLabel.text = TextManager.Instance.GetText( "ITEM_BUY_TEXT", _itemType.ToString() );
        _titleLabel.text = TextManager.Instance.GetText( "ITEM_BUY_TITLE", _itemType.ToString() );

        UILabel price = _buyButton.transform.FindChild( "Label_Price" ).GetComponent<UILabel>();
        // Uses a group separator, so 2000 shows as "2,000".
        price.text = string.Format("{0:##,##}", _price);
    }

    public void ProcessBuyButton( GameObject obj )
    {
        // Disables the button component while the purchase is decided. The shortfall branches turn
        // it back on.
        _buyButton.enabled = false;
        // Compares against the currency chosen in ItemInit: the MOVE3PLUS price of 2000 is checked
        // against coins, and a price of 30 is checked against gems.
        if( _walletType == Common.WalletItemType.Gem && _price > UserInformationManager.GetSharedInstance().GetWallet().GetGem() )
        {
            UISoundManager.GetShardInstance().PlayEffect( UISoundManager.SoundType.Button );

            _buyButton.enabled = true;
            if (GlobalGoodShopController.GetSharedInstance() == null)
            {
                GlobalGoodShopController.Instance(UICamera.mainCamera.transform, GlobalGoodShopController.GlobalGoodShopType.Gem);
                // OnShopClose is hooked up only when this popup opened the shop, so a shop that
                // was already open gives no close callback. The shop callback is told true in both
                // cases.
                GlobalGoodShopController.GetSharedInstance().SetPoupEndCallBack(OnShopClose);
            }

            if( _callShop != null )
                _callShop( true );
        }
		else if( _walletType == Common.WalletItemType.Coin && _price > UserInformationManager.GetSharedInstance().GetWallet().GetCoin() )
		{
			UISoundManager.GetShardInstance().PlayEffect( UISoundManager.SoundType.Button );

			_buyButton.enabled = true;
			if (GlobalGoodShopController.GetSharedInstance() == null)
			{
				GlobalGoodShopController.Instance(UICamera.mainCamera.transform, GlobalGoodShopController.GlobalGoodShopType.Coin);
				GlobalGoodShopController.GetSharedInstance().SetPoupEndCallBack(OnShopClose);
			}

			if( _callShop != null )
				_callShop( true );
		}
        else if( _callback != null )
		{
            // The price is taken from the local wallet before the popup eases out.
            UserInformationManager.GetSharedInstance().GetWallet().AddGoods(_walletType, -_price);

            UISoundManager.GetShardInstance().PlayEffect( UISoundManager.SoundType.Button );

            TweenManager.GetSharedInstance().PositionEase( _tweenObject, TweenManager.EaseType.EaseInExpo, new Vector3( 0f, 1000f, 0f ), 0.3f, true, new EventHandler( EndCloseTween ), null );
            UISoundManager.GetShardInstance().PlayEffect( UISoundManager.SoundType.Popup );
            AndroidBackButtonManager.GetSharedInstance().RemoveBackButtonEvent( BackButtonEvent );
            // Runs before the 0.3-second exit tween finishes, so the caller reacts while the popup
            // still exists.
            _callback( true );
        }
    }

    void OnShopClose()
    {
        if( _callShop != null )
            _callShop( false );
    }

    public void ProcessCloseButton( GameObject sender )
    {
        // Reported before the exit tween starts.
        if( _callback != null )
            _callback( false );

        // Disables the close button component to block repeated taps.
        _closeButton.enabled = false;

        UISoundManager.GetShardInstance().PlayEffect( UISoundManager.SoundType.Button );

        TweenManager.GetSharedInstance().PositionEase( _tweenObject, TweenManager.EaseType.EaseInExpo, new Vector3( 0f, 1000f, 0f ), 0.3f, true, new EventHandler( EndCloseTween ), null );
        UISoundManager.GetShardInstance().PlayEffect( UISoundManager.SoundType.Popup );

        AndroidBackButtonManager.GetSharedInstance().RemoveBackButtonEvent( BackButtonEvent );
    }

    void EndCloseTween( object sender )
    {
        Destroy( gameObject );
    }

    void BackButtonEvent()
    {
        ProcessCloseButton( null );
    }


}
