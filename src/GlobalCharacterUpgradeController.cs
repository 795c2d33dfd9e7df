/*
 * Drives a popup that shows one costume's stats and either its upgrade bars or, when the costume
 * is not owned, a purchase button. A caller creates it with Instance, which instantiates the
 * prefab and runs Awake to cache child widgets. SetCostumeIndex must then be called before Start,
 * because Start, Init, Setting and BuyButtonSetting all read _costumeindex to look up the
 * costume's info and ownership. Opening and closing slide _tweenObject between y 1000 and the
 * origin while fading the black backdrop, and closing ends in EndCloseTween, which destroys the
 * popup. Buying goes from ProcessBuyCostume through a balance check to BuyCostume, which either
 * updates local data for guests or sends a server request and acts on the result code.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Common;

public class GlobalCharacterUpgradeController : SceneBehaviour
{
    const string					_prefabPath				= "Prefabs/00_UI_New/UI_Character_Upgrade";

    /// <summary>
    /// Loaded through Resources.Load in Init, so this path is relative to a Resources folder; one
    /// instance is made for each upgrade bar.
    /// </summary>
    const string                    _itemPrefabPath         = "Prefabs/01_UI_Item/Item_Character_Upgrade";

    #region Cache variables

    NVoidEventHandler callbackHdr;

    GameObject						_tweenObject;
    GameObject						_blackObject;

    UIScrollView					_scrollView;
    UISprite						_costumeSprite;
    UIButton						_closeButton;

    UILabel							_costumeNameLabel;
    UILabel							_costumeInfoLabel;
    UISprite						_gradeSprite;

    GameObject						_costumeObject;

    UILabel                         _healthLabel;

    UILabel                         _skillLabel;
    UISprite                        _skillIconSprite;

    /// <summary>
    /// Key used for every costume lookup in this class; it stays 0 unless SetCostumeIndex runs
    /// before Start.
    /// </summary>
    Int32							_costumeindex;

    UISprite						_backgroundSprite;
    UILabel							_titleShadowLabel;
    UISprite						_upgradeBackgroundSprite;

    GameObject						_lockInfoObject;

    UIButton						_buyButton;
    /// <summary>
    /// Filled in Start from the costume's unlock price and later subtracted from the gem balance on
    /// the guest purchase path.
    /// </summary>
    int								_price;
    
    CostumeInfo.CostumeReward       _rewardType;

    #endregion

    #region Instance

    /// <summary>
    /// Holds the most recently created popup and is never cleared; once that popup is destroyed,
    /// Unity's overloaded equality makes it compare equal to null.
    /// </summary>
    private static GlobalCharacterUpgradeController _instance = null;

    /// <summary>
    /// A null parent yields null and creates nothing. Otherwise each call builds a new popup under
    /// t and replaces the stored reference, and Awake runs during AddComponent, so the widget
    /// fields are ready when this returns.
    /// </summary>
    static public GlobalCharacterUpgradeController Instance(Transform t)
    {
		if(t == null)
			return null;

        _instance = SceneBehaviour
			.AddStaticChild(t, _prefabPath)
			.AddComponent<GlobalCharacterUpgradeController>();
        return _instance;
    }

    public static GlobalCharacterUpgradeController GetInstance()
    {
        return _instance;
    }

    #endregion

    #region UnityEvent

    /// <summary>
    /// Caches widgets by hierarchy path; if a path is missing from the prefab, FindChild returns
    /// null and the following member access throws.
    /// </summary>
    void Awake()
    {
        _tweenObject                                                        = transform.FindChild("TweenObject").gameObject;
        _blackObject                                                        = transform.FindChild("Sprite_Black").gameObject;

        _scrollView                                                         = _tweenObject.transform.FindChild("Scroll View").GetComponent<UIScrollView>();
        _costumeSprite                                                      = _tweenObject.transform.FindChild("Sprite_Costume/Sprite_Costume").GetComponent<UISprite>();
        _closeButton                                                        = _tweenObject.transform.FindChild("Sprite_Bg/Button_Close").GetComponent<UIButton>();
        
        _costumeNameLabel                                                   = _tweenObject.transform.FindChild("Sprite_Costume/Label_Name").GetComponent<UILabel>();
        _costumeInfoLabel                                                   = _tweenObject.transform.FindChild("Sprite_Costume/Label_Passive").GetComponent<UILabel>();
        _gradeSprite                                                        = _tweenObject.transform.FindChild("Sprite_Costume/Sprite_Grade").GetComponent<UISprite>();

        _healthLabel                                                        = _tweenObject.transform.FindChild("Sprite_Costume/Info_Upgrade_Hp/Label_Num").GetComponent<UILabel>();

        _skillLabel                                                         = _tweenObject.transform.FindChild("Sprite_Costume/Info_Upgrade_Skill01/Label_Num").GetComponent<UILabel>();
        _skillIconSprite                                                    = _tweenObject.transform.FindChild("Sprite_Costume/Info_Upgrade_Skill01/Sprite_icon").GetComponent<UISprite>();

        // Parks the panel 1000 units above its resting place so the ease in Start can slide it
        // down to the origin.
        _tweenObject.transform.localPosition                                = new Vector3(0.0f, 1000.0f, 0.0f);
        UIEventListener.Get(_closeButton.gameObject).onClick                += ProcessCloseButton;

        _backgroundSprite                                                   = _tweenObject.transform.FindChild("Sprite_Bg").GetComponent<UISprite>();
        _upgradeBackgroundSprite                                            = _tweenObject.transform.FindChild("Sprite_UpgradeBg").GetComponent<UISprite>();

        _buyButton                                                          = _tweenObject.transform.FindChild("Button_Buy").GetComponent<UIButton>();
        UIEventListener.Get(_buyButton.gameObject).onClick                  += ProcessBuyCostume;
    }

    /// <summary>
    /// Must be called in the same frame as Instance, before Start reads the index.
    /// </summary>
    public void SetCostumeIndex(Int32 index)
    {
        _costumeindex   = index;
    }

	/// <summary>
	/// Init runs first, so the stats, upgrade bars and buy button layout exist before the panel
	/// starts sliding in.
	/// </summary>
	void Start()
	{
        Init();

        TweenManager.GetSharedInstance().PositionEase(_tweenObject, TweenManager.EaseType.EaseOutBack, Vector3.zero  , 0.3f, true, null, null);
        TweenAlpha.Begin(_blackObject, 0.3f, 1.0f);

        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Popup);
		
        // Pairs with the RemoveBackButtonEvent call in ProcessCloseButton, so the back button
        // closes this popup only while it is open.
        AndroidBackButtonManager.GetSharedInstance().SetBackButtonEvent(BackButtonEvent);


		// These lines run after Init, so for a coin-priced costume the icon set here replaces the
		// one BuyButtonSetting chose, and the price label is rewritten with the same unlock price.
		CostumeInfo _costumeInfo = UserInformationManager.GetSharedInstance().GetCostumesInfo().Find(istype => istype.GetCostumeIndex() == _costumeindex);
		_price = UserInformationManager.GetSharedInstance().GetCostumesInfo().Find(istype => istype.GetCostumeIndex() == _costumeindex).GetUnlockPrice();

		// gold
		if (_costumeInfo.GetUnlockPriceType() == (int)CostumeInfo.CostumePriceType.Coin)
		{
			_buyButton.transform.FindChild("Sprite_Goods").GetComponent<UISprite>().spriteName = "ic_gold_s";
		}

		_buyButton.transform.FindChild("Label_Num").GetComponent<UILabel>().text = _price.ToString();
	}

	void BackButtonEvent()
	{
		// Reuses the close-button path; the sender is null because ProcessCloseButton ignores it.
		ProcessCloseButton (null);
	}

    void Update()
    {
        
    }

    /// <summary>
    /// Builds exactly two upgrade bars, HP first and SKILL1 second, and passes each the ownership
    /// flag. An unowned costume then gets a shorter background, hidden bars and a visible buy
    /// button; an owned one hides the buy button.
    /// </summary>
    void Init()
    {
        Setting();

        CostumeInfo costumeInfo = UserInformationManager.GetSharedInstance().GetCostumesInfo().Find(istype => istype.GetCostumeIndex() == _costumeindex);

        _costumeSprite.spriteName                                           = costumeInfo.GetName();
        _costumeSprite.MakePixelPerfect();

        bool ownTypeVar                                                     = UserInformationManager.GetSharedInstance().GetCostumesDictionary()[_costumeindex].GetOwnType() == Costume.OwnType.Own ? true : false;

        for (Int32 i = 0; i < 2; ++i)
        {
            GameObject itemObject = Instantiate(Resources.Load(_itemPrefabPath)) as GameObject;
            CostumeUpgradeBarItem itemScript = itemObject.AddComponent<CostumeUpgradeBarItem>();
            
            if (i == 0)
            {
                itemScript.Init(_costumeindex, CostumeUpgradeBarItem.UpgradeBarItemType.HP);
            }
            else
            {
                itemScript.Init(_costumeindex, CostumeUpgradeBarItem.UpgradeBarItemType.SKILL1);
            }

            if (ownTypeVar)
            {
                itemScript.SetOwnType(true);
            }
            else
            {
                itemScript.SetOwnType(false);
            }

            itemScript.transform.parent                                     = _scrollView.transform;
            itemScript.transform.localScale                                 = Vector3.one;
            // Stacks the bars 125 units apart: i = 0 sits at y 70 and i = 1 at y -55.
            itemScript.transform.localPosition                              = new Vector3(0.0f, 70.0f - (i * 125.0f), 0.0f);
        }

        if (!ownTypeVar)
        {
            _backgroundSprite.height                                        = 640;
            _upgradeBackgroundSprite.gameObject.SetActive(false);
            _scrollView.gameObject.SetActive(false);
            LockMessageSetting();
            BuyButtonSetting();
        }
        else
        {
            _buyButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Moves the buy button to y -175, below the shortened background. It fills in the price and
    /// currency icon only when the costume is Lock; any other unowned state keeps the prefab's
    /// values until Start overwrites them.
    /// </summary>
    void BuyButtonSetting()
    {
        _buyButton.transform.SetLocalPositionY(-175.0f);

        Costume.OwnType ownType                                             = UserInformationManager.GetSharedInstance().GetCostumesDictionary()[_costumeindex].GetOwnType();
        CostumeInfo costumeInfo                                             = UserInformationManager.GetSharedInstance().GetCostumesInfo().Find(istype => istype.GetCostumeIndex() == _costumeindex);

        UISprite _sprite                                                    = _buyButton.transform.FindChild("Sprite_Goods").GetComponent<UISprite>();
        UILabel _label                                                      = _buyButton.transform.FindChild("Label_Num").GetComponent<UILabel>();

        if (ownType == Costume.OwnType.Lock)
        {
            _label.text                                                     = costumeInfo.GetUnlockPrice().ToString();
            // A coin price type shows the gold icon and any other type shows the ruby icon;
            // MakePixelPerfect resets the sprite size before the 1.1 scale is applied.
            _sprite.spriteName                                              = (costumeInfo.GetUnlockPriceType() == (int)CostumeInfo.CostumePriceType.Coin) ? "ic_gold" : "ic_ruby";
            _sprite.MakePixelPerfect();
            _sprite.transform.localScale                                    = new Vector3(1.1f, 1.1f, 1.1f);
        }
    }

    void LockMessageSetting()
    {
    }
    
    #endregion

    /// <summary>
    /// Public so UpgradeSucess can redraw the panel after an upgrade. Each displayed stat is the
    /// base value plus the owned level: a base HP of 100 with HPLevel 3 shows "103".
    /// </summary>
    public void Setting()
    {
        CostumeInfo costumeInfo                                             = UserInformationManager.GetSharedInstance().GetCostumesInfo().Find(istype => istype.GetCostumeIndex() == _costumeindex);
        // Builds the icon name from the skill type, so a skill type of 2 gives
        // "img_puzzle_card_type_2_s".
        _skillIconSprite.spriteName                                         = "img_puzzle_card_type_" + costumeInfo.GetSkill1Type() + "_s";
        _costumeNameLabel.text                                              = costumeInfo.GetDisplayName();

        _gradeSprite.spriteName                                             = costumeInfo.GetGradeSpriteName();
        _gradeSprite.MakePixelPerfect();

        Costume costumeLevel                                               = UserInformationManager.GetSharedInstance().GetCostumesDictionary()[_costumeindex];
        _healthLabel.text                                                   = (costumeInfo.GetHP() + costumeLevel.HPLevel).ToString();
        _skillLabel.text                                                    = (costumeInfo.GetSkill1Damage() + costumeLevel.Skill1Level).ToString();
    }

    /// <summary>
    /// Redraws the stats with the new levels and, if the top currency bar exists, refreshes its
    /// totals to show the spent currency.
    /// </summary>
    public void UpgradeSucess()
    {
        Setting();

        if(GlobalTopGoodController.GetInstance() != null)
        {
            GlobalTopGoodController.GetInstance().UpdateMoney();
        }
    }

    /// <summary>
    /// Plays one of five animator states at random and returns to idle after half a second through
    /// AnimationReset.
    /// </summary>
    public void ProcessCostumePlay(GameObject obj)
	{
		// Integer Random.Range excludes its maximum, so the +1 lets KID be chosen as well as HI.
		Common.AnimationState state = (Common.AnimationState)UnityEngine.Random.Range ((int)Common.AnimationState.HI, (int)Common.AnimationState.KID + 1);

        switch (state)
        {
            case Common.AnimationState.HI:
                _costumeObject.GetComponent<Animator> ().Play ("hi");
				StartCoroutine (AnimationReset(_costumeObject));
                break;

            case Common.AnimationState.LIKE:
                _costumeObject.GetComponent<Animator> ().Play ("smile");
				StartCoroutine (AnimationReset(_costumeObject));
                break;

            case Common.AnimationState.SAD:
                _costumeObject.GetComponent<Animator> ().Play ("sad");
				StartCoroutine (AnimationReset(_costumeObject));
                break;

            case Common.AnimationState.ANGLY:
                _costumeObject.GetComponent<Animator> ().Play ("angry");
				StartCoroutine (AnimationReset(_costumeObject));
                break;

            case Common.AnimationState.KID:
                _costumeObject.GetComponent<Animator> ().Play ("teasing");
				StartCoroutine (AnimationReset(_costumeObject));
                break;
        }
    }

    /// <summary>
    /// Waits 0.5 seconds of scaled time and then forces the idle state, cutting off the reaction
    /// clip at that point.
    /// </summary>
    IEnumerator AnimationReset(GameObject obj)
    {
		yield return new WaitForSeconds (0.5f);
        obj.GetComponent<Animator> ().Play ("idle");
    }

    /// <summary>
    /// Disabling the close button stops a second click from starting another close tween while the
    /// first one is running.
    /// </summary>
    public void ProcessCloseButton(GameObject sender)
    {
        _closeButton.isEnabled = false;
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);

        if (PvpMainSceneController.Instance != null)
        {
            PvpMainSceneController.Instance.SetCharacterInfo();
        }

        // Slides the panel back up to y 1000 over 0.3 seconds and calls EndCloseTween when the
        // ease finishes, which destroys the popup.
        TweenManager.GetSharedInstance().PositionEase(_tweenObject, TweenManager.EaseType.EaseInBack, new Vector3(0.0f, 1000.0f, 0.0f), 0.3f, true, new EventHandler(this.EndCloseTween), null);
        TweenAlpha.Begin(_blackObject.gameObject, 0.3f, 0.0f);

        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Popup);
		
        AndroidBackButtonManager.GetSharedInstance().RemoveBackButtonEvent(BackButtonEvent);
    }

    /// <summary>
    /// Callback for the login prompt: a confirm sends the player to the Title scene through the
    /// loading scene, and a decline leaves the popup open.
    /// </summary>
    void OnLogin(bool isDone)
    {
        if (isDone)
        {
            LoadingSceneManager.GetSharedInstance().LoadingScene(SceneType.Title, SceneType.Title);
        }
    }

	/// <summary>
	/// A false flag does nothing, so a declined retry popup ends the attempt. This method is also
	/// handed to the network-error and protocol-error popups as their callback, which makes a
	/// confirm there re-run the whole purchase.
	/// </summary>
	void BuyCostume(bool isBool)
	{
		if (isBool)
        {
            // The guest path completes the purchase locally: it records the costume, deducts
            // _price gems, saves, and destroys the popup without a close tween or server call.
            if (UserInformationManager.GetSharedInstance().GetIsGuestMode())
            {
                UserInformationManager.GetSharedInstance().BuyCostume(_costumeindex);
                UserInformationManager.GetSharedInstance().GetWallet().AddGoods(WalletItemType.Gem, -_price);      

                if (GlobalTopGoodController.GetInstance() != null)
                {
                    GlobalTopGoodController.GetInstance().UpdateMoney();
                }

                UserSaveDataManager.Instance.SaveCostume();

                EndCloseTween(null);
            }
            else
            {
                WebServerManagerInstance webServerManagerInstance                                               = WebServerManagerInstance.Instance();
                // Builds the request lazily with the current index when the web manager asks for
                // it.
                WebServerManagerInstance.RequstDelegate requstDelegate                                          = () =>
                {
                    WebProtocol.ToServer.BuyCostume buyCostume                                                  = new WebProtocol.ToServer.BuyCostume();
                    buyCostume._costumeIndex                                                                    = _costumeindex;
                    return buyCostume;
                };

                WebServerManagerInstance.ResponseDelegate responseDelegate                                      = (WebProtocol.Response res) =>
                    {
                        WebProtocol.ToClient.BuyCostume buyCostume                                              = res as WebProtocol.ToClient.BuyCostume;
                        // Code 0 is the success path; the other codes seen here pick which popup
                        // follows.
                        if (buyCostume.code                                                                     == 0)
                        {
                            UserInformationManager.GetSharedInstance().BuyCostume(_costumeindex);

                            string costume_name                                                                 = "Costume " + _costumeindex;
                            UnityEngine.Debug.Log("Character : Buy Character - " + costume_name);

                            UnityEngine.Analytics.Analytics.CustomEvent("Character",                                               
                                new Dictionary<string, object>() { { "Buy Character", costume_name } });

                            if (GlobalTopGoodController.GetInstance() != null)
                            {
                                GlobalTopGoodController.GetInstance().UpdateMoney();
                            }

                            // The shop list is redrawn so the newly bought costume shows as owned
                            // there.
                            GlobalCharacterShopController.GetInstance().CostumeListRefresh();

                            // Destroys the popup at once, skipping the close tween. The
                            // back-button handler registered in Start is removed first.
                            AndroidBackButtonManager.GetSharedInstance().RemoveBackButtonEvent(BackButtonEvent);
                            EndCloseTween(null);
                        }
                        else if (buyCostume.code                                                                == 9)
                        {
                            // Code 9 shows a message popup; which text appears, and whether the
                            // gem shop is offered on confirm, depends on the guest-shop-off flag.
                            if (UserInformationManager.GetSharedInstance().GetIsGuestShopOff())
                            {
                                PopUpController.Instance(transform.parent, StageTextScirptController.Instance.GetTextIndex(38), StageTextScirptController.Instance.GetTextIndex(144));
                            }
                            else
                            {
                                PopUpController.Instance(UICamera.mainCamera.transform, StageTextScirptController.Instance.GetTextIndex(38), StageTextScirptController.Instance.GetTextIndex(26), true, OpenGemShop);
                            }
                        }
                        else if (buyCostume.code                                                                == 23 || buyCostume.code == 25)
                        {
                            // Codes 23 and 25 share one popup that offers the coin shop on
                            // confirm.
                            PopUpController.Instance(UICamera.mainCamera.transform, StageTextScirptController.Instance.GetTextIndex(38), StageTextScirptController.Instance.GetTextIndex(73), true, OpenCoinShop);
                        }
                        else
                        {
                            // The error manager gets BuyCostume as its retry callback; when it
                            // reports that it handled the code, the generic unknown-error popup is
                            // skipped.
                            if (WebProtocolErrorManager.ManagingWebWebProtocolError(UICamera.mainCamera.transform, buyCostume.code, BuyCostume))
                            {
                                return;
                            }

                            PopUpController.InstanceUnknownError(UICamera.mainCamera.transform);
                        }
                    };

                // A false return means the request was not sent: the progress indicator is ended
                // and a network-error popup offers BuyCostume again as a retry.
                if(!webServerManagerInstance.AsyncProcess(requstDelegate, responseDelegate))
                {
                    ProtocolProgressManager.GetSharedInstance(UICamera.mainCamera.transform).End();
                    PopUpController.Instance(UICamera.mainCamera.transform, TextManager.Instance.GetText("ERR_POP_TITLE_NETWORK_ERROR"),
                        StageTextScirptController.Instance.GetTextIndex(66), false,
                        BuyCostume);                
                }
            }
        }
	}

	/// <summary>
	/// Guests get a login prompt instead of a purchase. Everyone else passes a balance check: price
	/// type 4 is compared with the gem balance and type 3 with the coin balance, and the purchase
	/// goes ahead only if the price fits.
	/// </summary>
	void ProcessBuyCostume(GameObject obj)
	{
		if (UserInformationManager.GetSharedInstance().GetIsGuestMode()) {
			// Parented two levels up rather than under this popup, so the prompt lives outside
			// this popup's hierarchy.
			PopUpController.Instance(transform.parent.parent, TextManager.Instance.GetText ("REQUIRE_LOGIN_TITLE"), TextManager.Instance.GetText ("REQUIRE_LOGIN_TEXT"), true, OnLogin);
			return;
		}

		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);

		CostumeInfo costumeInfo                                             = UserInformationManager.GetSharedInstance().GetCostumesInfo().Find(istype => istype.GetCostumeIndex() == _costumeindex);

		if (costumeInfo.GetUnlockPriceType() == 4 && costumeInfo.GetUnlockPrice() <= UserInformationManager.GetSharedInstance().GetWallet().GetGem())
		{
			BuyCostume(true);
		}
		else if (costumeInfo.GetUnlockPriceType() == 3 && costumeInfo.GetUnlockPrice() <= UserInformationManager.GetSharedInstance().GetWallet().GetCoin())
		{
			BuyCostume(true);
		}
		else
		{
			// When the balance is too low, type 4 opens the gem shop and every other type,
			// including 3, opens the coin shop.
			if(costumeInfo.GetUnlockPriceType() == 4)
			{
				OpenGemShop(true);
			}
			else
			{
				OpenGoldShop(true);
			}
		}
	}

	void OpenGemShop(bool isBool)
	{
		if(isBool)
			GlobalGoodShopController.Instance (UICamera.mainCamera.transform , GlobalGoodShopController.GlobalGoodShopType.Gem) ;
	}

	void OpenGoldShop(bool isBool)
	{
		if(isBool)
			GlobalGoodShopController.Instance (UICamera.mainCamera.transform , GlobalGoodShopController.GlobalGoodShopType.Coin) ;
	}

	/// <summary>
	/// Used as the confirm callback of the code 23 and 25 popup; it opens the same coin shop as
	/// OpenGoldShop.
	/// </summary>
	void OpenCoinShop(bool isBool)
	{
		if(isBool)
			GlobalGoodShopController.Instance (UICamera.mainCamera.transform , GlobalGoodShopController.GlobalGoodShopType.Coin) ;
	}

    /// <summary>
    /// Takes a sender so it fits the tween's EventHandler callback; the argument is ignored. Unity
    /// destroys the object at the end of the current frame.
    /// </summary>
    void EndCloseTween(System.Object sender)
    {
        Destroy(gameObject);
    }

	/// <summary>
	/// Makes index the selected costume, refreshes the shop list and the PvP scene when they exist,
	/// and then closes through the normal close path.
	/// </summary>
	public void SelectCostume(int index)
	{
		UserInformationManager.GetSharedInstance().SetSelectCostume(index);

        if (GlobalCharacterShopController.GetInstance() != null)
        {
            GlobalCharacterShopController.GetInstance().CostumeListRefresh();
        }
            
		if (PvpMainSceneController.Instance != null)
		{
			PvpMainSceneController.Instance.SelectCostume(index);
		}
		ProcessCloseButton (null);
	}

	/// <summary>
	/// Retry callback that ignores its flag and re-applies the selection for the costume this popup
	/// shows.
	/// </summary>
	void SelectRetryConnect(bool ison)
	{
		SelectCostume (_costumeindex);
	}
}
