/*
 * Shows the heart shop popup, with the current heart count and a refill countdown that is read
 * from the wallet every frame. It has buttons to buy hearts for gems, ask friends for hearts, log
 * in with Facebook or close. A buy takes one of three paths: a stock of 5 or more disables the
 * button, guests with at least 10 gems pay locally and save through UserSaveDataManager, and
 * non-guests send a "heart5" exchange to the server. With too few gems the gem shop opens instead.
 * The popup slides in from y=1000 in Start and slides back out before it is destroyed on close.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class GlobalHeartShopController : SceneBehaviour
{
    private const string _prefabPath = "Prefabs/00_UI_New/UI_HeartShop";

    public delegate void CallBuySuccess();

    private CallBuySuccess _callBuySuccess;

    /// <summary>
    /// Set by Instance. A value of 0 makes closing re-enable the main menu's TkUI manager.
    /// </summary>
    private int _stageIndex;

    private GameObject _tweenObject;
    private UIButton _closeButton;
    private UISprite _backgroundSprite;
    private UIButton _buyButton;
    private UIButton _requestFriendButton;
    private UIButton _facebookLoginButton;

    private UILabel _heartCountLabel;
    private UILabel _heartTimerLabel;

    private static GlobalHeartShopController _instance = null;
    /// <summary>
    /// Returns null for a null parent. Otherwise every call builds a new popup and replaces the
    /// shared reference, so an earlier popup stays in the scene but can no longer be reached
    /// through GetSharedInstance.
    /// </summary>
    public static GlobalHeartShopController Instance( Transform t, int stageIndex = 0 )
    {
        if( t == null )
        {
            return null;
        }

        GlobalHeartShopController controller = ( AddStaticChild( t, _prefabPath ) ).AddComponent<GlobalHeartShopController>();
        controller.Init( stageIndex );
        _instance = controller;
        return _instance;
    }

    public static GlobalHeartShopController GetSharedInstance()
    {
        return _instance;
    }

    void Awake()
    {
        _tweenObject = transform.FindChild("TweenObject").gameObject;
        _tweenObject.transform.localPosition = new Vector3(0f, 1000f, 0f);
        _closeButton = _tweenObject.transform.FindChild("Button_Close").GetComponent<UIButton>();
        _backgroundSprite = transform.FindChild("Background").GetComponent<UISprite>();
        _buyButton = _tweenObject.transform.FindChild("Button_BuyHeart").GetComponent<UIButton>();
        _requestFriendButton = _tweenObject.transform.FindChild("Button_RequestFriend").GetComponent<UIButton>();
        _facebookLoginButton = _tweenObject.transform.FindChild("Button_FaceBook").GetComponent<UIButton>();
        _heartCountLabel = _tweenObject.transform.FindChild("Popup/Label_HeartNum").GetComponent<UILabel>();
        _heartTimerLabel = _tweenObject.transform.FindChild("Popup/Label_Time").GetComponent<UILabel>();

        UIEventListener.Get(_closeButton.gameObject).onClick += ProcessCloseButton;
        UIEventListener.Get(_buyButton.gameObject).onClick += ProcessHeartBuyButton;
        UIEventListener.Get(_requestFriendButton.gameObject).onClick += ProcessHeartRequestButton;
        UIEventListener.Get(_facebookLoginButton.gameObject).onClick += OnLogin;

        int heart = UserInformationManager.GetSharedInstance().GetWallet().GetHeart();
        // With zero hearts the timer label keeps its prefab text, and with 5 or more it shows
        // "00:00". Update overwrites both labels every frame after this.
        if (heart == 0) {
        }
        else if (heart >= 5)
        {
            _heartTimerLabel.text = "00:00";
        }
        _heartCountLabel.text = heart.ToString();

        // The Facebook reward badge stays visible only in guest mode.
        if(!UserInformationManager.GetSharedInstance().GetIsGuestMode())
        {
			_tweenObject.transform.FindChild( "Sprite_FaceBook_Reward" ).gameObject.SetActive( false );
        }
        
        // Here the back button is registered in Awake, and ProcessCloseButton removes it.
        AndroidBackButtonManager.GetSharedInstance().SetBackButtonEvent( BackButtonEvent );
    }

    void Start()
    {
        _requestFriendButton.gameObject.SetActive(true);
        // Guests see the Facebook login button in place of the friend request button.
        if (UserInformationManager.GetSharedInstance().GetIsGuestMode())
        {
            _requestFriendButton.gameObject.SetActive(false);
            _facebookLoginButton.gameObject.SetActive(true);
        }
        TweenManager.GetSharedInstance().PositionEase( _tweenObject, TweenManager.EaseType.EaseOutBack, Vector3.zero, 0.3f, true, null, null );
        UISoundManager.GetShardInstance().PlayEffect( UISoundManager.SoundType.Popup );
    }


    void Init( int stageIndex = 0 )
    {
        _stageIndex = stageIndex;
    }

    void ProcessHeartBuyButton( GameObject obj )
    {
        int heart = UserInformationManager.GetSharedInstance().GetWallet().GetHeart();

        // A stock of 5 or more greys out the clicked button and buys nothing. obj is that button.
        if (heart >= 5)
        {
            obj.GetComponent<UIButton>().isEnabled = false;
            return;
        }

        if(UserInformationManager.GetSharedInstance().GetWallet().GetGem() >= 10) 
        {
			if(UserInformationManager.GetSharedInstance().GetIsGuestMode())
			{
                // Guests pay 10 gems and are topped up to exactly 5 hearts: with 2 hearts, 5 - 2 =
                // 3 are added. The timer is then reset, and both the hearts and the wallet are
                // saved locally.
                UserInformationManager.GetSharedInstance().GetWallet().AddGoods(Common.WalletItemType.Gem, -10);
                UserInformationManager.GetSharedInstance().GetWallet().AddGoods(Common.WalletItemType.Heart, 5 - heart);
                UserInformationManager.GetSharedInstance().GetWallet().SetHeartTimer(0f);
                if (GlobalTopGoodController.GetInstance() != null)
                {
                    GlobalTopGoodController.GetInstance().UpdateMoney();
                }
                UserSaveDataManager.Instance.SaveHeart();
                UserSaveDataManager.Instance.SaveWallet();
                Debug.Log("Heart Buy : true");
                Analytics.CustomEvent("Heart Buy", new Dictionary<string, object>()
                {
                    { "Heart", true }
                });
            }
			else
			{
                // Non-guests ask the server. The response handler shown here only updates the
                // notification, the money display and analytics.
                ExchangeProtocol("heart5");
			}
		}
		else
		{
            // Opens the gem shop unless one is already open.
            if (GlobalGoodShopController.GetSharedInstance() == null)
            {
                GlobalGoodShopController.Instance(UICamera.mainCamera.transform, GlobalGoodShopController.GlobalGoodShopType.Gem);
            }
        }
    }

    /// <summary>
    /// Makes the same gem and guest checks as the buy button, but only when isdone is true. It does
    /// not check the heart count, and its guest branch adds a flat 5 hearts, so 2 hearts become 7.
    /// </summary>
    void HeartSuccess(bool isdone)
    {
		if (isdone)
		{
            if(UserInformationManager.GetSharedInstance().GetWallet().GetGem() >= 10) 
            {
				if(UserInformationManager.GetSharedInstance().GetIsGuestMode())
				{
                    UserInformationManager.GetSharedInstance().GetWallet().AddGoods(Common.WalletItemType.Gem, -10);
                    UserInformationManager.GetSharedInstance().GetWallet().AddGoods(Common.WalletItemType.Heart, 5);
                    UserInformationManager.GetSharedInstance().GetWallet().SetHeartTimer(0);
                    if (GlobalTopGoodController.GetInstance() != null)
                    {
                        GlobalTopGoodController.GetInstance().UpdateMoney();
                    }
                    UserSaveDataManager.Instance.SaveHeart();
                    UserSaveDataManager.Instance.SaveWallet();
                }
				else
				{
                    ExchangeProtocol("heart5");
				}
            }
            else
            {
                if (GlobalGoodShopController.GetSharedInstance() == null)
                {
                    GlobalGoodShopController.Instance(UICamera.mainCamera.transform, GlobalGoodShopController.GlobalGoodShopType.Gem);
                }
            }
        }
    }

    void ExchangeProtocol(string productName)
    {
        WebServerManagerInstance webServerIns = WebServerManagerInstance.Instance();
        WebServerManagerInstance.RequstDelegate requstDelegate = delegate ()
        {
            WebProtocol.ToServer.Exchange2 toServer = new WebProtocol.ToServer.Exchange2();

            toServer.product_name = productName;
            return toServer;
        };

        WebServerManagerInstance.ResponseDelegate responseDelegate = delegate (WebProtocol.Response res)
        {
            WebProtocol.ToClient.Exchange response = res as WebProtocol.ToClient.Exchange;

            // Only code 0 is acted on, and other codes produce no feedback here.
            if (response.code == 0)
            {
				// Once hearts reach 5, the pending heart recharge notification is removed.
				if(UserInformationManager.GetSharedInstance().GetWallet().GetHeart() >= 5)
				{
                    LocalNotificationManager.GetSharedInstance().RemoveLocalNotification( LocalNotificationManager.LocalNotificationID.HeartRecharge );
				}

                if (GlobalTopGoodController.GetInstance() != null)
                {
                    GlobalTopGoodController.GetInstance().UpdateMoney();
                }

                Debug.Log("Heart Buy : true");
                Analytics.CustomEvent("Heart Buy", new Dictionary<string, object>()
                {
                    { "Heart", true }
                });
			}
		};

		webServerIns.AsyncProcess(requstDelegate, responseDelegate);
	}

	void OnLogin( GameObject obj )
	{
        // Hands the scene loader SceneType.CI and SceneType.Title.
        LoadingSceneManager.GetSharedInstance().LoadingScene(SceneType.CI, SceneType.Title);
	}

	void ProcessHeartRequestButton( GameObject obj )
	{
		// Opens the friend request popup under this popup's parent, or reuses the one that already
		// exists.
		GlobalHeartRequestController.Instance( this.transform.parent );
	}

	public void ProcessCloseButton( GameObject sender )
	{
		UISoundManager.GetShardInstance().PlayEffect( UISoundManager.SoundType.Button );

		// Blocks a second close tween from repeated taps.
		_closeButton.isEnabled = false;
        TweenManager.GetSharedInstance().PositionEase( _tweenObject, TweenManager.EaseType.EaseInBack, new Vector3( 0f, 1000f, 0f ), 0.3f, true, new EventHandler( EndCloseTween ), null );
        UISoundManager.GetShardInstance().PlayEffect( UISoundManager.SoundType.Popup );
        // Input goes back to the main menu's TkUI manager only when this popup was opened with
        // stage index 0.
        if( GlobalMainMenuManager.GetInstance() != null && _stageIndex == 0 )
	        GlobalMainMenuManager.GetInstance().SetEnableTkUIManager( true );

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

	// Update is called once per frame
	void Update()
	{
		// The timer is read every frame. For example, 125.7 seconds truncates to 125, which is 2
		// minutes and 5 seconds and shows as "02:05".
		float heartTimer = UserInformationManager.GetSharedInstance().GetWallet().GetHeartTimer();
		// A timer at or below zero shows "00:00", and the count label is fixed at "5" rather than
		// read from the wallet.
		if (heartTimer <= 0f)
		{
            _heartTimerLabel.text = "00:00";
            _heartCountLabel.text = "5";
        }
        else if (heartTimer > 0f)
		{
			_heartTimerLabel.text = string.Format("{0:D2}:{1:D2}", (int)heartTimer / 60, (int)heartTimer % 60);
            _heartCountLabel.text = UserInformationManager.GetSharedInstance().GetWallet().GetHeart().ToString();
        }
	}
}
