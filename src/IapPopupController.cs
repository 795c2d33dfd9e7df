/*
 * Shows an in-game banner for one of two purchasable packages. When the banner is tapped, it shows
 * a larger purchase popup built from a second prefab that shares the same child paths. A lazily
 * created singleton is placed under a camera transform, and Init must pick the package before the
 * banner button is used. Buying goes through the plugin store. On success the reward is granted
 * locally for guests or confirmed by the web server, while pooled ruby and coin sprites fly to the
 * wallet and their arrival callbacks count down to a reward popup. The close paths share the
 * _isBuySuccess, _isReward and _isUpdateWallet flags to decide whether closing is allowed and
 * whether goods still need refreshing.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections;
using System.Collections.Generic;

using Common;

using WebProtocol;

public class IapPopupController : MonoBehaviour
{
	private Camera 						_tk2dCamera;
	private UIButton 					_openPopupButton;

	private UIButton 					_buyButton;
	private UIButton 					_closeButton;

	/// <summary>
	/// 0 selects the starter package and any other value the master package. It also picks the
	/// prefab child Package_0N with N = _productID + 1, and the store product at index _productID +
	/// 5.
	/// </summary>
	private int 						_productID;
	private int 						_productOff = 0;
	/// <summary>
	/// Arrivals left before the reward popup opens; set in PurchaseSuccessCallback and counted down
	/// by both arrival handlers.
	/// </summary>
	private int 						_animationCount;
	/// <summary>
	/// Index of the next ruby sprite ProcessAnimation launches; _coinEffectCount does the same for
	/// coins.
	/// </summary>
	private int 						_effectCount;
	private int 						_coinEffectCount;
	private static string 				_bannerPrefabPath = "Prefabs/02_UI_InGame/BM_SpecialOffer_A";
	private static string 				_popupPrefabPath = "Prefabs/02_UI_InGame/BM_SpecialOffer_B";
	/// <summary>
	/// Child path of the chosen package, looked up in both the banner and the popup prefab.
	/// </summary>
	private string 						_objectPath;

	private GameObject 					_popupObject;
	private GameObject 					_tweenObject;
	private GameObject 					_createEffect;

	private Transform 					_uiRoot;

	/// <summary>
	/// Reward amounts per key (Ruby, Heart, Coin and item keys), read from the package info for
	/// this product.
	/// </summary>
	private Dictionary<string, int> 	_package;

	private UILabel 					_price;
	private UILabel 					_bannerTitleLabel;
	private UILabel 					_popupTitleLabel;

	private Vector3 					_rubydestPosition;
	private Vector3 					_coindestPosition;

	/// <summary>
	/// Set once the reward is granted, either locally for guests or by a server response with code
	/// 0.
	/// </summary>
	private bool 						_isReward;
	/// <summary>
	/// Set when the store reports success; blocks further buys and, until _isReward is set, blocks
	/// closing.
	/// </summary>
	private bool 						_isBuySuccess;
	/// <summary>
	/// Set once the arrival animation has refreshed the UI and saved goods.
	/// </summary>
	private bool						_isUpdateWallet;
	/// <summary>
	/// Set when the popup was opened, so Close only logs an unopened banner.
	/// </summary>
	private bool						_isClick;

	/// <summary>
	/// Pooled sprites, created on the first buy attempt and reset on later ones. _effect holds the
	/// ruby effects first and then the coin effects, matching the index ranges in the arrival
	/// handlers.
	/// </summary>
	private List<GameObject> 			_rubyObj = new List<GameObject>();
	private List<GameObject> 			_coinObj = new List<GameObject>();
	private List<GameObject> 			_effect = new List<GameObject>();

	private static IapPopupController 	_instance;
	/// <summary>
	/// Creates the banner only when no instance exists. Unity objects compare equal to null once
	/// destroyed, so a call after Close builds a fresh banner. The camera transform is kept as the
	/// parent for the popup.
	/// </summary>
	public static IapPopupController 	Instance(Transform cameraTransform)
	{
		if(_instance == null)
		{
			GameObject obj = Instantiate(Resources.Load(_bannerPrefabPath)) as GameObject;

			obj.transform.parent = cameraTransform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f); 
			
			IapPopupController component = obj.AddComponent<IapPopupController>();

			component._uiRoot = cameraTransform; 

			_instance = component;
		}

		return _instance;
	}
	
	void Awake()
	{
	}

	void Start()
	{
	}

	void Update () 
	{
	}
	
	/// <summary>
	/// Must run before the banner is tapped, since ProcessOpenPopup relies on the _productID and
	/// _objectPath set here.
	/// </summary>
	public void Init(int productID)
	{

		Debug.Log("Package" + _productID + "  Banner");

		_productID = productID;

		_package = UserInformationManager.GetSharedInstance().GetPackageItemInfo()[_productID];

		// Example: productID 1 gives TweenObject/Package_02.
		_objectPath = "TweenObject/Package_0" + (_productID + 1);

		
		_openPopupButton = transform.FindChild(_objectPath + "/Button_Buy").GetComponent<UIButton>();
		_bannerTitleLabel = transform.FindChild(_objectPath + "/Button_Buy/Label").GetComponent<UILabel>();
		
		_bannerTitleLabel.gameObject.AddComponent<LocalUIText>();
		
		if(_productID == 0)
		{
			_bannerTitleLabel.text = TextManager.Instance.GetText("CASHSHOP_STARTER_PACK_TITLE");
		}
		else
		{
			_bannerTitleLabel.text = TextManager.Instance.GetText("CASHSHOP_MASTER_PACK_TITLE");
		}
		
		
		// Both packages are hidden first so only the selected one shows, whatever the prefab's
		// default state.
		transform.FindChild("TweenObject/Package_01").gameObject.SetActive(false);
		transform.FindChild("TweenObject/Package_02").gameObject.SetActive(false);
		transform.FindChild(_objectPath).gameObject.SetActive(true); 
		
		// The banner starts 400 units below and eases up to its resting position over 0.7 s.
		gameObject.transform.localPosition = new Vector3(0.0f, -400.0f, 0.0f);
		
		TweenManager.GetSharedInstance().PositionEase(gameObject, TweenManager.EaseType.EaseOutBack, Vector3.zero, 0.7f,true);
		
		UIEventListener.Get(_openPopupButton.gameObject).onClick += ProcessOpenPopup;

		// Showing the banner resets the stage fail count to 0. Guests persist it through the save
		// data manager, signed-in players in PlayerPrefs under FAIL_COUNT.
		if(UserInformationManager.GetSharedInstance().GetIsGuestMode())
		{
			UserInformationManager.GetSharedInstance().SetStageFailCount(0); 
			UserSaveDataManager.Instance.SaveFailCount(); 
		}
		else
		{
			UserInformationManager.GetSharedInstance().SetStageFailCount(0); 
			PlayerPrefs.SetInt("FAIL_COUNT", UserInformationManager.GetSharedInstance().GetStageFailCount());
		}
	}
	
	/// <summary>
	/// Builds the purchase popup under the stored camera root and finds its parts under the same
	/// _objectPath as the banner, so both prefabs must share that hierarchy.
	/// </summary>
	private void ProcessOpenPopup(GameObject go)
	{
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button); 

		// The price comes from the store product at index _productID + 5, the same index
		// ProcessBuyButton buys.
		string price = PlugInManager._sharedInstance.GetProductPrice(PlugInManager._sharedInstance._androidProductID[_productID + 5]);

		_popupObject = Instantiate(Resources.Load(_popupPrefabPath)) as GameObject;
		
		_popupObject.transform.parent = _uiRoot;
		_popupObject.transform.localScale = Vector3.one; 
		_popupObject.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);


		_popupTitleLabel = _popupObject.transform.FindChild("TweenObject/Popup/Label_Title").GetComponent<UILabel>();

		_createEffect = _popupObject.transform.FindChild("TweenObject/Fx_Goods_Create").gameObject;

		_closeButton = _popupObject.transform.FindChild(_objectPath + "/Button_Close").GetComponent<UIButton>();
		_buyButton = _popupObject.transform.FindChild(_objectPath + "/Button_Buy").GetComponent<UIButton>();
		_price = _popupObject.transform.FindChild(_objectPath + "/Button_Buy/Label").GetComponent<UILabel>();

		_tk2dCamera = GameObject.Find("tk2dCamera").GetComponent<Camera>();

		_price.text = price;

		_popupTitleLabel.gameObject.AddComponent<LocalUIText>();
		
		if(_productID == 0)
		{
			_popupTitleLabel.text = TextManager.Instance.GetText("CASHSHOP_STARTER_PACK_TITLE");
		}
		else
		{
			_popupTitleLabel.text = TextManager.Instance.GetText("CASHSHOP_MASTER_PACK_TITLE");
		}
		
		UIEventListener.Get(_closeButton.gameObject).onClick += ProcessCloseButton; 
		UIEventListener.Get(_buyButton.gameObject).onClick += ProcessBuyButton; 
		
		// Routes the Android back button to the close handler, so the same guards apply.
		AndroidBackButtonManager.GetSharedInstance().SetBackButtonEvent(BackButtonEvent);  

		Debug.Log("Add Android BackButton Event"); 

		_tweenObject = _popupObject.transform.FindChild("TweenObject").gameObject;
		// Popup content starts 1000 units above and eases down over 0.3 s; closing reverses this.
		_tweenObject.transform.localPosition = new Vector3(0.0f, 1000.0f, 0.0f);
		
		_tweenObject.transform.FindChild("Package_01").gameObject.SetActive(false);
		_tweenObject.transform.FindChild("Package_02").gameObject.SetActive(false);
		
		// The creation effect stays hidden here and is restarted by CreateAnimationObject.
		_createEffect.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
		_createEffect.SetActive(false);

		_popupObject.transform.FindChild(_objectPath).gameObject.SetActive(true);

		TweenManager.GetSharedInstance().PositionEase(_tweenObject, TweenManager.EaseType.EaseOutBack, Vector3.zero, 0.3f, true);

		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Popup);

		// Marks the popup as opened so Close does not log the banner as dismissed unopened.
		_isClick = true; 

		if(_productID == 0)
		{
			Debug.Log("STARTER PACK : Bottom - true");
			Analytics.CustomEvent("STARTER PACK",  new Dictionary<string, object>{ { "Bottom" , true} });
		}
		else
		{
			Debug.Log("MASTER PACK : Bottom - true");
			Analytics.CustomEvent("MASTER PACK",  new Dictionary<string, object>{ { "Bottom" , true} }); 
		}
	}


	/**
	 * @brief	닫기버튼 프로세스 수행
	 * @param	[in]go 클릭된 버튼의 object
	 * @return	void 
	 * @date	2016.09.05
	 */
	private void ProcessCloseButton(GameObject go)
	{
		// Ignores closing while the store has succeeded but the reward is not granted yet. For
		// signed-in players this lasts until the server answers with code 0.
		if(_isBuySuccess && ! _isReward)
			return;
		
		_closeButton.isEnabled = false;

		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button); 
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Popup); 
		
		// After a reward, closing logs success, refreshes goods if the arrival animation has not,
		// and tears down both popup and banner. Without a reward only the popup slides away and
		// the banner stays.
		if(_isReward)
		{
			if(_productID == 0)
			{
				Debug.Log("STARTER PACK : Popup - true");
				Analytics.CustomEvent("STARTER PACK",  new Dictionary<string, object>{ { "Popup" , true} });
			}
			else
			{
				Debug.Log("MASTER PACK : Popup - true");
				Analytics.CustomEvent("MASTER PACK",  new Dictionary<string, object>{ { "Popup" , true} });  
			}

			if(! _isUpdateWallet)
				UpdateGoods();
			
			ProcessAllClose(true);
		}
		else
		{
			if(_productID == 0)
			{
				Debug.Log("STARTER PACK : Popup - false");
				Analytics.CustomEvent("STARTER PACK",  new Dictionary<string, object>{ { "Popup" , false} });
			}
			else
			{
				Debug.Log("MASTER PACK : Popup - false");
				Analytics.CustomEvent("MASTER PACK",  new Dictionary<string, object>{ { "Popup" , false} });  
			}

			// EndCloseTween destroys the popup once it has slid out. Tapping the banner again
			// builds a new popup and rebinds the buttons.
			TweenManager.GetSharedInstance().PositionEase(_tweenObject, TweenManager.EaseType.EaseOutBack, new Vector3(0.0f, 1000.0f, 0.0f), 0.3f, true, EndCloseTween);
		}
	}


	/**
	 * @brief	등장에 나왔던 UI들 모드 닫음
	 * @param	bool isSuccess 성공여부
	 * @return	void
	 * @date	2016.09.05
	 */
	private void ProcessAllClose(bool isSuccess)
	{
		// Also serves as the reward popup's callback. It applies the same pending-reward guard,
		// refreshes goods if still needed and turns the card and camera effects off. It then
		// slides the popup out, destroys the banner through Close, and leaves EndCloseTween to
		// destroy the popup when the tween ends.
		if(_isBuySuccess && ! _isReward)
			return;

		if(_isReward && ! _isUpdateWallet)
		{
			UpdateGoods();
		}

		_closeButton.isEnabled = false;

		GameCardManager.Instance.CardEffectTurnOff();
		
		EffectManager.GetSharedInstance().EffectCameraOnOff(false); 
		
		TweenManager.GetSharedInstance().PositionEase(_tweenObject, TweenManager.EaseType.EaseInBack, new Vector3(0.0f, 1000.0f, 0.0f), 0.3f, true, EndCloseTween);
		
		Close(); 
	}

	public void Close()
	{
		// Logs Bottom false only when the popup was never opened, then destroys the banner object
		// that carries this component.
		if(! _isClick)
		{
			if(_productID == 0)
			{
				Debug.Log("STARTER PACK : Bottom - false");
				Analytics.CustomEvent("STARTER PACK",  new Dictionary<string, object>{ { "Bottom" , false} });
			}
			else
			{
				Debug.Log("MASTER PACK : Bottom - false");
				Analytics.CustomEvent("MASTER PACK",  new Dictionary<string, object>{ { "Bottom" , false} }); 
			}

		}


		Destroy(gameObject); 
	}

	/// <summary>
	/// Destroys only the popup; the banner is left in place.
	/// </summary>
	private void EndCloseTween(object sender) 
	{
		Destroy(_popupObject); 
	}

	
	/**
	 * @brief	구매버튼이 선택됬을 경우 구매 프로세스 진행
	 * @param	[in]go 선택된 버튼의 오브젝트 
	 * @return	void
	 * @date	2016.09.29
	 */
	private void ProcessBuyButton(GameObject go)
	{
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button); 

		// Store index offset by 5; for example, the starter (0) buys index 5.
		int productId = _productID + 5;

		Debug.Log("ProcessBuyButton"); 

		// Once a purchase has succeeded, further taps do nothing. Animation objects are prepared
		// right away but hidden, so they are ready when the success callback starts the animation.
		// After a failed or cancelled attempt, another tap prepares them again.
		if(! _isBuySuccess)
		{
		    PlugInManager._sharedInstance.PurchaseProduct(
		        PlugInManager._sharedInstance._androidProductID[productId],
		        new PlugInManager.StringCallback(PurchaseSuccessCallback),
		        new PlugInManager.StringCallback(PurchaseFailedCallback),
		        new PlugInManager.StringCallback(PurchaseCancelCallback)
		    );

			CreateAnimationObject();
		}

		return;
	}


	private void PurchaseSuccessCallback(string purchaseInfo) 
	{
		// purchaseInfo is split on '|'. Field 1 is sent as the signed purchase data and field 2 as
		// its signature.
		string[] info = purchaseInfo.Split('|');
		
		_isBuySuccess = true;
		
		EffectManager.GetSharedInstance().MoveWanningEffectOnOff(Vector3.zero, false);  
		GameCardManager.Instance.CardEffectTurnOff(); 
		
		
		EffectManager.GetSharedInstance().EffectCameraOnOff(true); 
		
		OpenPackageItem(info[1], info[2]); 
		
		// Expected arrivals: 16 * (0 + 1) = 16 for the starter, 16 * (1 + 1) = 32 for the master.
		_animationCount = 16 * (_productID + 1); 
		_effectCount = 0;
		_coinEffectCount = 0;

		// Counters are reset just before the coroutine so each purchase starts at sprite 0.
		StartCoroutine(ProcessAnimation()); 
	}


	/// <summary>
	/// Failure and cancel only log. _isBuySuccess stays false, so the buy button can be tapped
	/// again.
	/// </summary>
	private void PurchaseFailedCallback(string productId) 
	{
		Debug.Log("Purchase Failed : " + productId);
	}

	private void PurchaseCancelCallback(string productId) 
	{
		Debug.Log("Purchase Cancelled : " + productId);
	}


	/// <summary>
	/// Sets the destination points the sprites ease to, restarts the creation effect, and either
	/// builds the pools or resets them.
	/// </summary>
	private void CreateAnimationObject()
	{
		AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_missionclear1", 1.0f); 
		
		_rubydestPosition = new Vector3(150.0f, 530.0f, 0.0f);
		_coindestPosition = new Vector3(-100.0f, 530.0f, 0.0f); 

		// Turning the effect off then on restarts it even if it is still active from an earlier
		// attempt.
		_createEffect.SetActive(false);
		_createEffect.SetActive(true);

		// The first call builds 16 rubies and, for the master only, 16 coins. CreateEffect then
		// gets 16 and 16, or 16 and 0 for the starter, because CreateCoinImg returns 0 there.
		// Arguments are evaluated left to right, so rubies are created first.
		if(_rubyObj.Count == 0)
			CreateEffect(CreateRubyImg(16), CreateCoinImg(16)); 

		else
		{
			// Later calls reset each pooled sprite to a random scale of 0.5–0.8, a random start
			// point, full alpha and hidden state, and hide its effect. Coin effects sit at indices
			// 16–31.
			for(int i = 0; i < 16; i++)
			{
				_rubyObj[i].transform.parent = _popupObject.transform;
				
				float randomScale = Random.Range(0.5f, 0.8f);
				float randomPositionX = Random.Range(-0.12f, 0.12f);
				float randomPositionY = Random.Range(0.18f,0.22f);
				
				_rubyObj[i].transform.GetComponent<UISprite>().alpha = 1.0f;
				_rubyObj[i].transform.localScale = new Vector3(randomScale, randomScale, 1.0f);
				_rubyObj[i].transform.position = new Vector3(randomPositionX, randomPositionY, 0.0f);
				
				_rubyObj[i].SetActive(false);

				_effect[i].SetActive(false);
			}
			
			for(int i = 0; i < 16; i++)
			{
				_coinObj[i].transform.parent = _popupObject.transform;
				
				float randomScale = Random.Range(0.5f, 0.8f);
				float randomPositionX = Random.Range(-0.12f, 0.12f);
				float randomPositionY = Random.Range(0.18f,0.22f);

				_coinObj[i].transform.GetComponent<UISprite>().alpha = 1.0f;
				_coinObj[i].transform.localScale = new Vector3(randomScale, randomScale, 1.0f);
				_coinObj[i].transform.position = new Vector3(randomPositionX, randomPositionY, 0.0f);
				
				_coinObj[i].SetActive(false);

				_effect[i + 16].SetActive(false); 
			}
		}
	}


	/// <summary>
	/// Launches one ruby and one coin per step, 0.1 s apart, by starting itself again as a new
	/// coroutine. Each sprite fades to alpha 0 over 2 s while easing to its destination in 0.4 s.
	/// Its arrival calls AnimationEndRuby or AnimationEndCoin.
	/// </summary>
	private IEnumerator ProcessAnimation() 
	{
		// With the Count - 1 bound and the stop at 15, rubies at indices 0–14 launch, which is 15
		// of 16. Coins use the same bound, so an empty coin pool launches none.
		if(_effectCount < _rubyObj.Count - 1)
		{
			_rubyObj[_effectCount].SetActive(true);
			
			TweenAlpha.Begin(_rubyObj[_effectCount].gameObject, 2.0f, 0.0f); 
			TweenManager.GetSharedInstance().PositionEase(_rubyObj[_effectCount], TweenManager.EaseType.EaseInOutSine, _rubydestPosition, 0.4f, true, AnimationEndRuby);
			
			_effectCount += 1;
		}
		
		if(_coinEffectCount < _coinObj.Count - 1)
		{
			_coinObj[_coinEffectCount].SetActive(true);
			
			TweenAlpha.Begin(_coinObj[_coinEffectCount].gameObject, 2.0f, 0.0f);
			TweenManager.GetSharedInstance().PositionEase(_coinObj[_coinEffectCount], TweenManager.EaseType.EaseInQuad, _coindestPosition, 0.4f, true, AnimationEndCoin);
			
			_coinEffectCount += 1;
		}
		
		yield return new WaitForSeconds(0.1f);
		
		// Recursion stops once 15 rubies have launched.
		if(_effectCount < 15)
			StartCoroutine(ProcessAnimation());
		
	}


	/// <summary>
	/// Each ruby arrival counts down _animationCount. Starter trace: 16 minus 15 arrivals reaches 1
	/// on the last ruby. That opens the reward popup with ProcessAllClose as its callback,
	/// refreshes goods and sets _isUpdateWallet.
	/// </summary>
	private void AnimationEndRuby(object obj)
	{
		_animationCount -= 1;
		
		if(_animationCount <= 1)
		{
			if(_productID == 0)
			{
				PopUpController.Instance(_popupObject.transform,
				                         TextManager.Instance.GetText("CASHSHOP_STARTER_PACK_TITLE"),
				                         TextManager.Instance.GetText("CASHSHOP_PACK_RECIVE"), true, ProcessAllClose, false);
			}
			else
			{
				PopUpController.Instance(_popupObject.transform,
				                         TextManager.Instance.GetText("CASHSHOP_MASTER_PACK_TITLE"),
				                         TextManager.Instance.GetText("CASHSHOP_PACK_RECIVE"), true, ProcessAllClose, false);
			}
			
			UpdateGoods(); 
			_isUpdateWallet = true; 
		}
		
		// Shows the first hidden effect in the ruby range (indices below the ruby count), with a
		// sound, one per arrival.
		for(int i = 0; i < _rubyObj.Count; i++)
		{
			if(! _effect[i].activeSelf)
			{
				AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/resuseSE/Pmg_e_itempurchase", 1.0f);  
				
				_effect[i].SetActive(true);
				break;
			}
		}
	}
	
	
	/// <summary>
	/// Coin arrivals share the countdown. Master trace: 32 minus 15 ruby and 15 coin arrivals
	/// leaves 2 after the thirtieth, matching this handler's threshold of 2.
	/// </summary>
	private void AnimationEndCoin(object obj)
	{
		_animationCount -= 1;
		
		if(_animationCount <= 2)
		{
			if(_productID == 0)
			{
				PopUpController.Instance(_popupObject.transform,
				                         TextManager.Instance.GetText("CASHSHOP_STARTER_PACK_TITLE"),
				                         TextManager.Instance.GetText("CASHSHOP_PACK_RECIVE"), true, ProcessAllClose, false);
			}
			else
			{
				PopUpController.Instance(_popupObject.transform,
				                         TextManager.Instance.GetText("CASHSHOP_MASTER_PACK_TITLE"),
				                         TextManager.Instance.GetText("CASHSHOP_PACK_RECIVE"), true, ProcessAllClose, false);
			}
			
			UpdateGoods(); 
			_isUpdateWallet = true; 
		}
		// Coin effects occupy the indices after the ruby effects.
		for(int i = _rubyObj.Count; i < _effect.Count; i++)
		{
			if(! _effect[i].activeSelf)
			{
				AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/resuseSE/Pmg_e_itempurchase", 1.0f); 
				
				_effect[i].SetActive(true);
				break;
			}
		}
	}
	
	
	
	/// <summary>
	/// Guests get wallet goods and items straight from _package, saved at once, and the reward is
	/// marked immediately. Signed-in players get it only after the server confirms.
	/// </summary>
	private void OpenPackageItem(string strInfo1 = "", string strInfo2 = "")
	{
		if(UserInformationManager.GetSharedInstance().GetIsGuestMode())
		{
			UserInformationManager.GetSharedInstance().GetWallet().AddGoods(WalletItemType.Gem, _package["Ruby"]); 
			UserInformationManager.GetSharedInstance().GetWallet().AddGoods(WalletItemType.Heart, _package["Heart"]); 
			UserInformationManager.GetSharedInstance().GetWallet().AddGoods(WalletItemType.Coin, _package["Coin"]); 
			
			UserInformationManager.GetSharedInstance().AddItems(4, _package["Tiger"]); 
			UserInformationManager.GetSharedInstance().AddItems(5, _package["Pig"]); 
			UserInformationManager.GetSharedInstance().AddItems(6, _package["StackPlus"]); 
			UserInformationManager.GetSharedInstance().AddItems(3, _package["3Line"]); 
			UserInformationManager.GetSharedInstance().AddItems(2, _package["Bat"]); 
			UserInformationManager.GetSharedInstance().AddItems(1, _package["Move3"]); 
			
			// Records the purchase in save data and marks the product as bought for this user.
			UserSaveDataManager.Instance.SaveIAP(_productID);
			
			
			UserInformationManager.GetSharedInstance().SetIsIAPByProductID(_productID); 
			
			_isReward = true; 
		}
		else
		{
			ServerPurcharsePackage(strInfo1, strInfo2); 
		}
	}
	
	/// <summary>
	/// The back button behaves like the close button; the null argument is not read there.
	/// </summary>
	private void BackButtonEvent()
	{
		ProcessCloseButton(null);
	}


	/**
	 * @brief	구매한 정보를 서버에 저장
	 * @param	[in]purchaseData 구매한 정보
	 * @param	[in]signatureData
	 * @return	void 
	 * @date	2016.09.05
	 */
	private void ServerPurcharsePackage(string purchaseData, string signatureData)
	{
		// Sends the store receipt to the web server. The package index is sent as _productID + 1
		// in text, so the starter sends "1". Only a response with code 0 marks the product bought
		// and sets _isReward; any other code leaves _isReward false.
		WebServerManagerInstance webServerManager = WebServerManagerInstance.Instance();
		
		WebServerManagerInstance.RequstDelegate request = () =>
		{
			WebProtocol.ToServer.PuchasePackage rtnRequest = new WebProtocol.ToServer.PuchasePackage();
			
			Debug.Log((_productID + 1).ToString()); 
			rtnRequest.package_idx = (_productID + 1).ToString();
			
			Debug.Log(rtnRequest.package_idx + " Success Buy"); 
			rtnRequest.signed_data = purchaseData; 
			rtnRequest.signature = signatureData; 
			
			return rtnRequest;
			
		};
		
		WebServerManagerInstance.ResponseDelegate response = (WebProtocol.Response res) =>
		{
			WebProtocol.ToClient.PuchasePackage rtnResponse = res as WebProtocol.ToClient.PuchasePackage;

			if(rtnResponse.code == 0)
			{
				UserInformationManager.GetSharedInstance().SetIsIAPByProductID(_productID); 

				_isReward = true; 
			}
		};
		
		// If the request cannot be started, the progress indicator is ended and a not-connected
		// popup is shown under the banner.
		if(! webServerManager.AsyncProcess(request, response))
		{
			ProtocolProgressManager.GetSharedInstance(transform).End();
			
			PopUpController.Instance(transform, StageTextScirptController.Instance.GetTextIndex(RequestText.STORE_NOT_CONNECT),
			                         StageTextScirptController.Instance.GetTextIndex(RequestText.CHAIN), false);
		}
	}


	/**
	 * @brief	보석, 하트, 코인 업데이트
	 * @return	void
	 * @date	2016.09.21
	 */ 
	private void UpdateGoods()
	{
		// Refreshes the top goods bar and the in-stage item UI only when they exist, then saves
		// the wallet and items.
		if(GlobalTopGoodController.GetInstance() !=null)
			GlobalTopGoodController.GetInstance().UpdateMoney();

		if(StageUIManager.GetSharedInstance() != null)
			StageUIManager.GetSharedInstance().GameItemSetting(false); 

		UserSaveDataManager.Instance.SaveWallet();
		UserSaveDataManager.Instance.SaveItem(); 

	}

	/// <summary>
	/// The starter package has no coins: it returns 0 and creates nothing, which also makes
	/// CreateEffect build no coin effects.
	/// </summary>
	private int CreateCoinImg(int count)
	{
		if(_productID == 0)
			return 0;
		
		for(int i = 0; i < count; i++)
		{
			// Clones the package's Item_02 sprite from the popup as the template.
			GameObject testObject = (Instantiate(_popupObject.transform.FindChild(_objectPath + "/Item_02/Sprite_Item")
			                                     ) as Transform).gameObject;
			
			testObject.transform.parent = _popupObject.transform;
			
			
			// Random scale 0.5–0.8 and a world start point with x in ±0.12 and y in 0.18–0.22;
			// hidden until launched.
			float randomScale = Random.Range(0.5f, 0.8f);
			float randomPositionX = Random.Range(-0.12f, 0.12f);
			float randomPositionY = Random.Range(0.18f,0.22f);
			
			testObject.transform.GetComponent<UISprite>().alpha = 1.0f;
			testObject.transform.localScale = new Vector3(randomScale, randomScale, 1.0f);
			testObject.transform.position = new Vector3(randomPositionX, randomPositionY, 0.0f);
			
			testObject.SetActive(false);
			
			_coinObj.Add(testObject);
		}

		return count;
	}

	/// <summary>
	/// Works like CreateCoinImg but clones Item_01 and runs for both packages.
	/// </summary>
	private int CreateRubyImg(int count)
	{
		for(int i = 0; i < count; i++)
		{
			GameObject testObject = (Instantiate(_popupObject.transform.FindChild(_objectPath + "/Item_01/Sprite_Item")
			                                     ) as Transform).gameObject;
			
			testObject.transform.parent = _popupObject.transform;
			
			
			float randomScale = Random.Range(0.5f, 0.8f);
			float randomPositionX = Random.Range(-0.12f, 0.12f);
			float randomPositionY = Random.Range(0.18f,0.22f);
			
			testObject.transform.GetComponent<UISprite>().alpha = 1.0f;
			testObject.transform.localScale = new Vector3(randomScale, randomScale, 1.0f);
			testObject.transform.position = new Vector3(randomPositionX, randomPositionY, 0.0f);
			
			testObject.SetActive(false);

			_rubyObj.Add(testObject);
		}

		return count;
	}


	/// <summary>
	/// Builds gain effects under the object named EffectManager: ruby effects at world point (0.26,
	/// 0.93), then coin effects at (-0.16, 0.93), all hidden. The arrival handlers' index ranges
	/// rely on this ruby-first order.
	/// </summary>
	private void CreateEffect(int rubyNum, int coinNum)
	{
		Transform parent = GameObject.Find("EffectManager").transform; 

		Vector3 rubyPosition = new Vector3(0.26f, 0.93f, 0.0f); 
		Vector3 coinPosition = new Vector3(-0.16f, 0.93f, 0.0f); 

		for(int i = 0; i < rubyNum; i ++)
		{
			GameObject effect = Instantiate(Resources.Load("Prefabs/03_FX/Fx_Goods_Gain")) as GameObject; 
			effect.name = "effect"; 
			effect.transform.parent = parent; 
			effect.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f); 
			effect.transform.position = rubyPosition; 

			effect.SetActive(false); 

			_effect.Add(effect); 
		}

		for(int i = 0; i < coinNum; i ++)
		{
			GameObject effect = Instantiate(Resources.Load("Prefabs/03_FX/Fx_Goods_Gain")) as GameObject;
			effect.name = "effect"; 
			effect.transform.parent = parent; 
			effect.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f); 
			effect.transform.position = coinPosition; 
			
			effect.SetActive(false); 
			
			_effect.Add(effect); 
		}
	}
}
