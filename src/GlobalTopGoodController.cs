/*
 * Shows the player's hearts, coins and gems in a top bar, runs the heart recharge timer and opens
 * the shop windows from the plus buttons. All values come from the wallet in
 * UserInformationManager: UpdateMoney writes them to the labels through SetGoods. FixedUpdate
 * advances the wallet's heart timer, adds a heart when it runs out and shows the remaining time.
 * Recharging stops at five hearts, where the label reads FULL and the heart buy button is hidden.
 * When the app resumes from pause, a non-guest player's wallet is fetched from the server and the
 * labels are refreshed.
 */
using UnityEngine;


/// <summary>
/// 상점 재화 관리
/// </summary>
public class GlobalTopGoodController : SceneBehaviour		// 하트, 골드, 크리스탈
{
	public enum GoodsType
	{
		Heart = 0,
		Coin = 1,
		Gem = 2,
		/// <summary>
		/// SetGoods has no case for Money, so passing it changes no label.
		/// </summary>
		Money = 3
	};

	private const string _rootPrefabPath = "Prefabs/00_UI_New/UI_Goods";
	private const string _heartFullText = "FULL";
	/// <summary>
	/// At this many hearts the timer stops, the label shows _heartFullText and the heart buy button
	/// is hidden.
	/// </summary>
	private const int _heartMax = 5;
	/// <summary>
	/// Seconds; the heart timer restarts from this value after each heart added below the cap.
	/// </summary>
	private const int _rechargeTime = 1800;		// 30분
	private const int _TicketrechargeTime = 1800;		// 30분
	private UILabel _heartCountLabel;
	private UILabel _heartTimerLabel;
	private UILabel _coinLabel;
	private UILabel _gemLabel;
	private UIButton _heartButton;
	private UIButton _coinButton;
	private UIButton _gemButton;

	private GameObject _HeartGameObject;

	/// <summary>
	/// Sums frame time so hearts are saved about every five seconds rather than on every tick.
	/// </summary>
	private float _tmpHeartTimer = 0.0f;
	private float _pauseTime = 0.0f;
    /// <summary>
    /// True while a wallet request started in OnApplicationPause waits for its response.
    /// </summary>
    public bool _isRefresh = false;
	#region singleton
	private static GlobalTopGoodController _instance = null;
	
	/// <summary>
	/// Keeps a single bar: a null t returns the current instance, and a new prefab is attached only
	/// when none exists yet.
	/// </summary>
	public static GlobalTopGoodController Instance(Transform t = null)
	{
		if (t == null)
		{
			return _instance;
		}

		if (_instance == null)
		{
			GameObject rootObject = AddStaticChild(t, _rootPrefabPath);
			_instance = rootObject.AddComponent<GlobalTopGoodController>();
		}

		return _instance;
	}
	
	public static GlobalTopGoodController GetInstance()
	{
		return _instance;
	}
	#endregion

	void Awake()
	{
        // Guest hearts are loaded before any label is set or the first timer tick runs.
        GuestHeartManager.GetSharedInstance().LoadHeart();
		Debug.Log("TopGoodsController Awake");
		_heartCountLabel = transform.FindChild("Sprite_HeartBg/Sprite_Heart/Label").GetComponent<UILabel>();
		_heartTimerLabel = transform.FindChild("Sprite_HeartBg/Label_HeartTime").GetComponentInChildren<UILabel>();
		_coinLabel = transform.FindChild("Sprite_GoldBg/Label_GoldNum").GetComponentInChildren<UILabel>();
		_gemLabel = transform.FindChild("Sprite_CrystalBg/Label_CrystalNum").GetComponentInChildren<UILabel>();
		_heartButton = transform.FindChild("Sprite_HeartBg/Button_Plus").GetComponent<UIButton>();
		_coinButton = transform.FindChild("Sprite_GoldBg/Button_Plus").GetComponent<UIButton>();
		_gemButton = transform.FindChild("Sprite_CrystalBg/Button_Plus").GetComponent<UIButton>();

		UIEventListener.Get (_heartButton.gameObject).onClick += OnBuyHeart;
		UIEventListener.Get (_coinButton.gameObject).onClick += OnBuyCoin;
		UIEventListener.Get (_gemButton.gameObject).onClick += OnBuyGem;

        // With the guest shop off, only the gem buy button is hidden.
        if(UserInformationManager.GetSharedInstance().GetIsGuestShopOff())
        {
            _gemButton.gameObject.SetActive(false);
        }
	}

	// Use this for initialization
	void Start ()
	{
		Debug.Log ("TopGoodsController Start");

		Init();

		// Fills all labels once at start; later changes need UpdateMoney or SetGoods.
		UpdateMoney();
	}

    void Update()
    {

    }
	
	/// <summary>
	/// Runs in FixedUpdate, where Time.deltaTime returns the fixed timestep, so each tick advances
	/// the timer by one step.
	/// </summary>
	void FixedUpdate ()
	{
		UpdateHeartTimer();
	}

	void Init()
	{
	}

	/// <summary>
	/// Shows or hides the heart plus button; GetBuyHeartAbled reads the same active flag back.
	/// </summary>
	public void SetBuyHeartDisable(bool isDisable)
	{
		_heartButton.gameObject.SetActive(!isDisable);
	}

	public bool GetBuyHeartAbled()
	{
		return _heartButton.gameObject.activeSelf;
	}

	/// <summary>
	/// 재화 갱신(내 재화 올리기)
	/// </summary>
	public void UpdateMoney()
	{
		// Only hides the button at the cap; showing it again below the cap happens in
		// UpdateHeartTimer.
		if(UserInformationManager.GetSharedInstance().GetWallet().GetHeart() >= _heartMax)
		{
			SetBuyHeartDisable(true);
		}
        SetGoods (GoodsType.Heart, 		UserInformationManager.GetSharedInstance().GetWallet().GetHeart ());
		SetGoods (GoodsType.Coin, 		UserInformationManager.GetSharedInstance().GetWallet().GetCoin ());
		SetGoods (GoodsType.Gem,		UserInformationManager.GetSharedInstance().GetWallet().GetGem ());

		Debug.Log ("Update money");
	}

	public void SetGoods (GoodsType type, int number) {
		// The ##,## pattern adds group separators but prints nothing for zero: 1234567 gives
		// "1,234,567", while 0 gives "", so the fallback writes "0".
		string str = string.Format("{0:##,##}", number);
		
		if (string.IsNullOrEmpty(str)) {
			str = number.ToString();
		}
	
		switch (type) {
			case GoodsType.Heart:
				_heartCountLabel.text = str;
			
				// Below the cap the timer label is left alone for UpdateHeartTimer to fill.
				if (number >= _heartMax) {
					_heartTimerLabel.text = _heartFullText;
				}
				break;

			case GoodsType.Coin:
				_coinLabel.text = str;
				break;
				
		case GoodsType.Gem:
				_gemLabel.text = str;
				break;
		}
	}

	void UpdateHeartTimer()
	{
		// Runs only below the cap: it shows the buy button again, advances the wallet timer and
		// shows the countdown; at or above the cap a tick does nothing.
		if (UserInformationManager.GetSharedInstance().GetWallet().GetHeart() < _heartMax)		// 하트 갯수가 5개 이상이 아니면
		{
			if(GetBuyHeartAbled() == false)
				SetBuyHeartDisable(false);
			
			// The wallet returns the seconds left after this step is taken off.
			float sec = UserInformationManager.GetSharedInstance().GetWallet().UpdateHeartTimer(Time.deltaTime);
			
			if (sec <= 0)
			{
				// With a cap of 5: at 3 hearts an expired timer adds a heart, making 4, and
				// restarts at 1800 seconds; at 4 hearts the next expiry adds the fifth, shows
				// FULL, zeroes the timer and hides the buy button.
				if (UserInformationManager.GetSharedInstance().GetWallet().GetHeart() < (_heartMax - 1))		// 하트 갯수가 4개보다 적다면, 5개가 될때까지 하트시간 리셋하며 갱신
				{
					SetGoods(GoodsType.Heart, UserInformationManager.GetSharedInstance().GetWallet().AddHeart());
					sec = _rechargeTime;
					UserInformationManager.GetSharedInstance().GetWallet().SetHeartTimer(_rechargeTime);
				}
				else if(UserInformationManager.GetSharedInstance().GetWallet().GetHeart() >= (_heartMax - 1))		// 하트 갯수가 4개 이상이라면, 
				{		//*초과하여 4개가 될때는 5개에서 3개가 될 때 생산량이 적게 나옴
					SetGoods(GoodsType.Heart, UserInformationManager.GetSharedInstance().GetWallet().AddHeart());
					_heartTimerLabel.text = _heartFullText;
					sec = 0;
					UserInformationManager.GetSharedInstance().GetWallet().SetHeartTimer(0);
					SetBuyHeartDisable(true);
				}
			}
			
			if(sec > 0){
				// Minutes and seconds from the truncated value, so 125.7 seconds shows "02:05".
				_heartTimerLabel.text = string.Format("{0:D2}:{1:D2}", (int)sec / 60, (int)sec % 60);
			}
			
			// Once more than 5 seconds of ticks have added up, the hearts are saved and the
			// counter starts again.
			_tmpHeartTimer += Time.deltaTime;
			if(_tmpHeartTimer > 5.0f)
			{
				UserSaveDataManager.Instance.SaveHeart();
				_tmpHeartTimer = 0.0f;
			}
		}
	}
	
	public void Close()
	{
        // Guest hearts are saved before the bar is destroyed.
        GuestHeartManager.GetSharedInstance().SaveHeart();

        Destroy(gameObject);
    }

    void OnApplicationPause(bool pause)
    {
        // Runs only when the app resumes (pause is false) and only for non-guest players.
        if (!pause && !UserInformationManager.GetSharedInstance().GetIsGuestMode())
        {
            WebServerManagerInstance.Instance().AsyncProcess(
            () =>
            {

                // The first callback builds the request and marks the refresh as running.
                WebProtocol.ToServer.GetWallet sendProtocol = new WebProtocol.ToServer.GetWallet();

                _isRefresh = true; // In processing
                return sendProtocol;
            }
            ,
            (WebProtocol.Response res) =>
            {
                // Code 0 means success and redraws all labels from the wallet; any other code is
                // only logged.
                WebProtocol.ToClient.GetWallet recvProtocol = res as WebProtocol.ToClient.GetWallet;

                _isRefresh = false;
                // end processing

                // success?
                if (recvProtocol.code == 0)
                {
                    UpdateMoney();
                    // update money
                }
                else
                {
                    UnityEngine.Debug.Log("ERROR");
                }
            });
        }
    }

	void OnBuyHeart(GameObject go)
	{
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);

		// Opens nothing while a heart shop, goods shop or invite window is already up, so only one
		// of these windows exists at a time.
		if( GlobalGoodShopController.GetSharedInstance() != null || 
			GlobalHeartShopController.GetSharedInstance() != null ||
			GlobalFriendInviteController.GetSharedInstance() != null )
			return;

		// The main menu's UI manager is turned off before a shop opens, but only when a main menu
		// exists.
		if (GlobalMainMenuManager.GetInstance() != null)
			GlobalMainMenuManager.GetInstance().SetEnableTkUIManager(false);

		GlobalHeartShopController.Instance(transform.parent);
	}

	void OnBuyCoin(GameObject go)
	{		
		Debug.Log (go .name);
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);

		if( GlobalHeartShopController.GetSharedInstance() != null ||
			GlobalGoodShopController.GetSharedInstance() != null ||
			GlobalFriendInviteController.GetSharedInstance() != null )
			return;

		if (GlobalMainMenuManager.GetInstance() != null)
			GlobalMainMenuManager.GetInstance().SetEnableTkUIManager(false);

		// Coins and gems share one shop window, which the type argument tells apart.
		GlobalGoodShopController.Instance(transform.parent, GlobalGoodShopController.GlobalGoodShopType.Coin);
	}
	
	void OnBuyGem(GameObject go)
	{
		Debug.Log (go .name);
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);

		if( GlobalHeartShopController.GetSharedInstance() != null ||
			GlobalGoodShopController.GetSharedInstance() != null ||
			GlobalFriendInviteController.GetSharedInstance() != null )
			return;

		if (GlobalMainMenuManager.GetInstance() != null)
			GlobalMainMenuManager.GetInstance().SetEnableTkUIManager(false);

		GlobalGoodShopController.Instance(transform.parent, GlobalGoodShopController.GlobalGoodShopType.Gem);
	}
}
