/*
 * Runs a twelve-card PvP roulette popup: a fixed table of items is dealt face up, a free or
 * coin-paid spin asks the server for the prize, the cards flip face down, and the player picks one
 * to reveal it. Control passes back and forth with PvPRoulletItem: StartRollette makes every card
 * run BackCard, and each card calls TouchReady when it becomes tappable. A tapped card calls
 * SelectCard and then SelectEnd, and delayGetItemComplete closes the round. The _isBuy flag pauses
 * the per-frame free-spin timer from a successful reply until the round ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PvPRoulletController : SceneBehaviour {

	private const string _roulettePrefabPath = "Prefabs/0_UI/Event/PVP_Roulette";
	
	const string _aniplay_open_Name = "fx_stageclear_Roulette_1";
	const string _aniplay_loop_Name = "fx_stageclear_Roulette_3";

	static PvPRoulletController _instance;
	
	List<PvPRoulletItem> roulletItemList = new List<PvPRoulletItem>();
	UIButton _coinButton;
	UIButton _freeButton;
	UIButton _closeButton;
	UISprite _blackSprite;
 	UILabel _TimeLabel;

 	
	GameObject _fxRoulletStarObject;
	GameObject _NoticeObject;
	GameObject _SelectNoticeObject;
	GameObject _GetItemObject;

	bool _isBuy;

	UserItemType _getitemType;
	int _getitemCount;
	
	UISprite _freePushCheckSprite;

	/// <summary>
	/// Parallel tables: entry i gives the item type code and count dealt to card i in Awake, and
	/// SelectCard reuses them as the pool for decoy cards. Every (code, count) pair here is
	/// distinct, which SelectCard's retry loop depends on.
	/// </summary>
	int[] itemList = new int[12]{ 304, 901, 305, 201, 501, 201, 101, 901, 901, 201,307,1001};
	int[] itemCountList = new int[12]{ 2, 1, 2, 1, 3, 100, 50000, 3, 20, 20, 2,1 };//수량

	public static PvPRoulletController Instance(Transform t)
	{
			if (t == null){ return null; }
			
			_instance = AddStaticChild (t,	_roulettePrefabPath).AddComponent<PvPRoulletController> ();
			return _instance;
	}

	public static PvPRoulletController GetSharedInstance()
	{
		return _instance;
	}

	/// <summary>
	/// Cards are looked up by name suffix 0 to 11, so the prefab needs exactly those children. The
	/// panel starts at scale zero for Start's ease-in, and the first LeftTime call sets the buttons
	/// before the popup appears.
	/// </summary>
	void Awake()
	{
			for(int i = 0; i < 12; i++)
			{
					PvPRoulletItem items = transform.FindChild("CARDPOSITION_SAMPLE/Card_Basic_"+i).gameObject.AddComponent<PvPRoulletItem>();
					items.SetItemType((UserItemType)itemList[i],itemCountList[i]);
					roulletItemList.Add(items);
			}


			_coinButton = transform.FindChild("Button_Charged").GetComponent<UIButton>();
			_freeButton = transform.FindChild("Button_Free").GetComponent<UIButton>();
			_blackSprite = transform.FindChild("Sprite_Black").GetComponent<UISprite>();
			_NoticeObject = transform.FindChild("Notice_NextFreeGacha").gameObject;
			 _TimeLabel = _NoticeObject.transform.FindChild("LeftTimeLabel").GetComponent<UILabel>();
			
			_GetItemObject  =transform.FindChild("Get_Item").gameObject;
			_GetItemObject.SetActive(false);


			_SelectNoticeObject  =transform.FindChild("Notice_SelectCard").gameObject;
			_SelectNoticeObject.SetActive(false);

			_fxRoulletStarObject  =transform.FindChild("RouletteStar").gameObject;
			_fxRoulletStarObject.SetActive(false);

			_closeButton = transform.FindChild("Button_Close").GetComponent<UIButton>();
			_freePushCheckSprite = transform.FindChild("FreeSpin_Push/Sprite_Check").GetComponent<UISprite>();

			UIEventListener.Get(_coinButton.gameObject).onClick += ChargeRolettButton;
			UIEventListener.Get(_freeButton.gameObject).onClick += FreeChargeRolettButton;
			UIEventListener.Get(_closeButton.gameObject).onClick += CloseButton;
			
			UIEventListener.Get (transform.FindChild ("FreeSpin_Push/Sprite_bg").gameObject).onClick += FreePushOnOffButton;
			transform.localScale = Vector3.zero;
			
			LeftTime();

			// Any stored value other than "off" shows the free-spin push check as enabled.
			if (DefineManager.Instance().GetDefine(DefineType.FREEPUSHGACHA).ToString() == "off")
			{
					_freePushCheckSprite.enabled = false;
			}
			else
			{
					_freePushCheckSprite.enabled = true;
			}
	}

	/// <summary>
	/// Called every frame from Update outside a round. With a free spin available, only the free
	/// button shows. Otherwise the coin button shows, enabled, with the time left until the next
	/// free spin. Once that time is reached, the free flag is set so the next call switches to the
	/// free button.
	/// </summary>
	void LeftTime()
	{
			if (UserInformationManager.GetSharedInstance().GetFreeGacha().GetIsFreeGacha())
			{
					//무료
					_freeButton.gameObject.SetActive(true);
					_coinButton.gameObject.SetActive(false);
					_NoticeObject.SetActive(false);
			}
			else
			{
					_NoticeObject.SetActive(true);

					_freeButton.gameObject.SetActive(false);
					_coinButton.gameObject.SetActive(true);
					_coinButton.isEnabled = true;

					System.DateTime refreshtime = UserInformationManager.GetSharedInstance().GetFreeGacha().GetRefreshFreeTime();
					System.TimeSpan sub = refreshtime - System.DateTime.Now;
			  		// Only the Hours and Minutes components are shown, so a span of 2:15:30
			  		// displays 2 and 15.
			  		_TimeLabel.text  = sub.Hours.ToString()+"시간 "+sub.Minutes.ToString()+"분 남음";

			  		if (sub.TotalMilliseconds <= 0)
			  		{
			  				UserInformationManager.GetSharedInstance().GetFreeGacha().SetIsFreeGacha(true);
			  		}
			}
	}

	void Start () 
	{
		TweenManager.GetSharedInstance().ScaleEase(this.gameObject, TweenManager.EaseType.EaseOutBack, Vector3.one, 0.3f, null, null);

		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Popup);

		TweenAlpha.Begin(_blackSprite.gameObject, 0.3f, 1.0f);
	}

	bool ischargeButton;
	void FreeChargeRolettButton (GameObject obj) 
	{
			// The shared ischargeButton flag blocks a second spin request, free or paid, until the
			// server replies.
			if (ischargeButton)
			{
					return;
			}

			ischargeButton = true;

			_closeButton.isEnabled = false;

			_fxRoulletStarObject.SetActive(false);

			_freeButton.gameObject.SetActive(false);
		
			UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);

			WebServerCharge();
	}

	void ChargeRolettButton (GameObject obj) 
	{
			if (ischargeButton)
			{
					return;
			}

			ischargeButton = true;

			_closeButton.isEnabled = false;

			_coinButton.isEnabled = false;

			_fxRoulletStarObject.SetActive(false);

			_coinButton.gameObject.SetActive(false);
		
			UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);

			// A spin is requested only with a coin balance of at least 1500. Otherwise the guards
			// are restored and a notice offers the coin shop. The hidden coin button comes back on
			// the next Update, because LeftTime reactivates and enables it.
			if(UserInformationManager.GetSharedInstance().GetWallet().GetCoin() >= 1500)
			{
					WebServerCharge();
			}
			else
			{
					//코인이 없다.
					ischargeButton = false;
					_closeButton.isEnabled = true;

					PopUpController.Instance(this.transform.parent, TextManager.Instance.GetText("PVPNOTICE_TITLE"), StageTextScirptController.Instance.GetTextIndex(73), false, OpenCoinShop, false);
			}
	}

	/// <summary>
	/// Sends a card gacha request, and the reply handler runs later. Until a successful reply sets
	/// _isBuy, Update keeps calling LeftTime, which can show the spin buttons again while the
	/// request is pending. The ischargeButton flag is what keeps a second request from going out.
	/// </summary>
	void WebServerCharge()
	{
			WebServerManagerInstance sw = WebServerManagerInstance.Instance();
			WebServerManagerInstance.RequstDelegate requestDelegate = delegate() 
			{
					var protocol = new WebProtocol.ToServer.GetCardGacha();
					return protocol;
			};

			WebServerManagerInstance.ResponseDelegate responseDelegate = delegate(WebProtocol.Response res) 
			{
					WebProtocol.ToClient.GetCardGacha response = res as WebProtocol.ToClient.GetCardGacha;

					// On code 0, the prize type and count are stored for SelectCard and SelectEnd.
					// If the free flag is still set, it is cleared and the next free spin is
					// scheduled four hours from now. _isBuy is set before StartRollette so Update
					// stops calling LeftTime, which would otherwise bring the hidden buttons back
					// during the round.
					if (response.code == 0)
					{
							ischargeButton = false;
							_getitemType = response.type;
							_getitemCount = response.count;

							if (UserInformationManager.GetSharedInstance().GetFreeGacha().GetIsFreeGacha())
							{
									UserInformationManager.GetSharedInstance().GetFreeGacha().SetIsFreeGacha(false);
									UserInformationManager.GetSharedInstance().GetFreeGacha().SetRefreshFreeTime(System.DateTime.Now.AddHours(4));
							}

							if (GlobalTopGoodController.GetInstance() != null)
							{
									GlobalTopGoodController.GetInstance().UpdateMoney();
							}

							_freeButton.gameObject.SetActive(false);
							_coinButton.gameObject.SetActive(false);

							_isBuy = true;

							StartRollette();
					}
					else if (response.code == 23)
					{
							//코인이 없다
							ischargeButton = false;
							_closeButton.isEnabled = true;
							PopUpController.Instance(this.transform.parent, TextManager.Instance.GetText("ERR_POP_TITLE_NETWORK_ERROR"), StageTextScirptController.Instance.GetTextIndex(73), false, OpenCoinShop, false);
					}
					else
					{
							ischargeButton = false;
							_closeButton.isEnabled = true;
							if(WebProtocolErrorManager.ManagingWebWebProtocolError(this.transform.parent, response.code, RetryConnect))
							{
							}
							else
							{
								PopUpController.InstanceUnknownError(this.transform.parent);
							}
					}
			};


			bool isSuccess = sw.AsyncProcess(requestDelegate, responseDelegate);
			// When the request cannot be queued, the progress indicator is ended and a network
			// error popup offers RetryConnect. ischargeButton stays set on this path.
			if(isSuccess == false)
			{
					ProtocolProgressManager.GetSharedInstance(this.transform.parent).End();
					PopUpController.Instance(this.transform.parent, TextManager.Instance.GetText("ERR_POP_TITLE_NETWORK_ERROR"), StageTextScirptController.Instance.GetTextIndex(66), false, RetryConnect, false);
			}
	}

	void OpenCoinShop(bool isbool)
	{
			GlobalGoodShopController.Instance(this.transform.parent,GlobalGoodShopController.GlobalGoodShopType.Coin,0);
	}

	/// <summary>
	/// Re-arms the guards that the failure paths cleared, so the close button and a second spin
	/// stay blocked during the retried request.
	/// </summary>
	void RetryConnect(bool isBool)
	{
			ischargeButton = true;
			_closeButton.isEnabled = false;
			WebServerCharge();
	}

	/// <summary>
	/// Each card flips face down and then calls TouchReady by itself when its coroutine finishes.
	/// </summary>
	void StartRollette()
	{
			for(int i = 0; i < roulletItemList.Count; i++)
			{
					roulletItemList[i].BackCard();
			}
			
			AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/pvp/Pmg_e_freecard1",1f);
	}

	public void TouchReady()
	{
			_SelectNoticeObject.SetActive(true);
	}

	/// <summary>
	/// Called by the tapped card, which gets the prize. Each other card gets a random table entry
	/// as a decoy, drawing indices until an unmarked one comes up. Indices matching the prize are
	/// marked first so no decoy repeats it, and each used index is marked so decoys differ. The
	/// loop ends only while unmarked indices remain. With 12 distinct entries, at most one index is
	/// pre-marked, which leaves 11 for the 11 decoys. Every card is then made untappable, so only
	/// one pick counts.
	/// </summary>
	public void SelectCard(PvPRoulletItem items)
	{
			Dictionary<int,bool> removeList= new Dictionary<int, bool>();
	
			items.SetItem(_getitemType,_getitemCount);

			
			Dictionary<UserItemType,int> validItem = new Dictionary<UserItemType, int>() {{_getitemType,_getitemCount}};

			//넣어줘야할 아이템리스트를 찾는다.
			for (int i = 0; i < itemList.Length; i++)
			{
					if (itemList[i] == (int)_getitemType && itemCountList[i] == _getitemCount)
					{
							removeList.Add(i, true);
					}
			}
			
			//중복확인해서 아이템 넣어준다.
			for (int i = 0; i < roulletItemList.Count; i++)
			{
					if (roulletItemList[i] == items)
					{
							roulletItemList[i].SetItem(_getitemType,_getitemCount);
					}
					else
					{
							bool download = true;
							
							while(download)
							{
									int randomindex = Random.Range(0,(int) itemList.Length);

									if (removeList.ContainsKey(randomindex))
									{
											continue;
									}

									roulletItemList[i].SetItem((UserItemType)itemList[randomindex],itemCountList[randomindex]);
									removeList.Add(randomindex, true);
									download = false;
							}
					}

					roulletItemList[i].SetIsTouch(false);
			}
	}

	/// <summary>
	/// Reveals the decoys on the other cards; the tapped card has already started its own flip.
	/// Prize types without a case keep the sprite name already on the panel. The star effect and
	/// prize panel scale in after a 0.4 second delay, and delayGetItemComplete ends the round three
	/// seconds later.
	/// </summary>
	public void SelectEnd(PvPRoulletItem item)
	{
			for (int i = 0; i < roulletItemList.Count; i++)
			{
					if (roulletItemList[i] != item)
					{
							roulletItemList[i].FrontCard();
					}
			}

			_GetItemObject.SetActive(true);
			_GetItemObject.transform.localScale = Vector3.zero;

			AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/pvp/Pmg_e_freecard4",1f);

			UISprite itemSprite = _GetItemObject.transform.FindChild("Sprite_Item").GetComponent<UISprite>();
			UILabel quantityLabel= _GetItemObject.transform.FindChild("Label_Quantity").GetComponent<UILabel>();
			
			switch(_getitemType) 
			{
				case UserItemType.COIN: 
					itemSprite.spriteName = "img_pvp_gacha_getitem_gold";
					break;

				case UserItemType.GEM: 
					itemSprite.spriteName = "img_pvp_gacha_getitem_gem";
					break;

				case UserItemType.TICKET: 
					itemSprite.spriteName = "img_pvp_gacha_getitem_ticket";
					break;

				case UserItemType.HAND: 
					itemSprite.spriteName = "img_pvp_gacha_getitem_tiger";
					break;

				
				case UserItemType.PIG: 
					itemSprite.spriteName = "img_pvp_gacha_getitem_pig";
					break;

				case UserItemType.HEALTH: 
					itemSprite.spriteName = "img_pvp_gacha_getitem_health";
					break;

				case UserItemType.HEART: 
					itemSprite.spriteName = "img_pvp_gacha_getitem_heart";
					break;
				
				case UserItemType.GOLDTICKET: 
					itemSprite.spriteName = "img_pvp_gacha_getitem_goldticket";
					break;
					
				
			}
			itemSprite.MakePixelPerfect();

			quantityLabel.text = "x" + _getitemCount.ToString();
			_SelectNoticeObject.SetActive(false);

			_fxRoulletStarObject.SetActive(true);
			_fxRoulletStarObject.transform.localScale = Vector3.zero;

			TweenManager.GetSharedInstance().ScaleEaseDelay(_fxRoulletStarObject, TweenManager.EaseType.EaseOutBack, new Vector3(300,300,300), 0.3f, 0.4f, null, null);
			
			TweenManager.GetSharedInstance().ScaleEaseDelay(_GetItemObject, TweenManager.EaseType.EaseOutBack, Vector3.one, 0.3f, 0.4f, null, null);

			AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_roulletlucky",1f);
			
			StartCoroutine(delayGetItemComplete());
	}

	IEnumerator delayGetItemComplete()
	{
			yield return new WaitForSeconds(3);
			// Shrinks the star and prize panel, and scaleend hides them when the star finishes.
			// Clearing _isBuy lets Update resume LeftTime, so the spin buttons come back.
			TweenManager.GetSharedInstance().ScaleEase(_fxRoulletStarObject, TweenManager.EaseType.EaseOutCirc, Vector3.zero, 0.3f,scaleend, null);
			TweenManager.GetSharedInstance().ScaleEase(_GetItemObject, TweenManager.EaseType.EaseOutCirc, Vector3.zero, 0.3f, null, null);
	       
	        _closeButton.isEnabled = true;
	        _isBuy = false;
	        
	    
                  // Syncs stored per-mission counts with the daily mission list. Mission i uses
                  // slot i-1 and mission 0 is skipped, so the array needs at least Count-1 slots.
                  // A changed nonzero progress is stored and queues an achievement popup for
                  // ArchiveType i, while progress 0 only resets the slot. Example: mission 2 with
                  // progress 3 and slot 1 holding 2 stores 3 and queues popup 2.
                  int[] dailyrewardCount = PlayerPrefsX.GetIntArray("DailyCount",0,6);

                  for (int i = 1; i < UserInformationManager.GetSharedInstance().GetDailyMissionList().Count; i++)
                {
                        DailyMission missionInfo = UserInformationManager.GetSharedInstance().GetDailyMissionList()[i];
                        if (dailyrewardCount[i - 1] != missionInfo.progress)
                        {
                              if (missionInfo.progress == 0)
                                    {
                                          //초기화 되어 내려옮
                                          dailyrewardCount[i - 1] = 0;
                                    }
                              else
                              {
                                    dailyrewardCount[i - 1] = missionInfo.progress;
                                    PvPArchivementController.Instance.AddArchvepopUp((PvPArchivementController.ArchiveType)i);
                              }
                                    //보상갯수가 다르기 때문에 보여줌.
                        }
              }

                PlayerPrefsX.SetIntArray("DailyCount",dailyrewardCount);
	}
	
	void scaleend(object obj)	
	{	
		_fxRoulletStarObject.SetActive(false);
		_GetItemObject.SetActive(false);
	}
	
	void FreePushOnOffButton(GameObject obj)
	{
			// Toggles the stored setting between "off" and "on"; any value other than "off" counts
			// as on and becomes "off".
			if (DefineManager.Instance().GetDefine(DefineType.FREEPUSHGACHA).ToString() == "off")
			{
					DefineManager.Instance().SetDefine(DefineType.FREEPUSHGACHA,"on");
					_freePushCheckSprite.enabled = true;
			}
			else
			{
					DefineManager.Instance().SetDefine(DefineType.FREEPUSHGACHA,"off");
					_freePushCheckSprite.enabled = false;
			}
	}


	/// <summary>
	/// The close button is disabled from a spin press until the round ends or the request fails.
	/// The panel moves up 1000 units while the backdrop fades, and EndCloseTween destroys it when
	/// the move finishes.
	/// </summary>
	void CloseButton (GameObject obj) {
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
		
		TweenManager.GetSharedInstance().PositionEase(this.gameObject, TweenManager.EaseType.EaseInBack, new Vector3(0.0f, 1000.0f, 0.0f), 0.3f, true, EndCloseTween, null);

		TweenAlpha.Begin(_blackSprite.gameObject, 0.3f, 0.0f);

		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Popup);
	}

	void EndCloseTween (object sender) {
		Destroy(this.gameObject);
	}


	void Update () 
	{
		if (!_isBuy)
		{
			LeftTime();
		}
	}
}
