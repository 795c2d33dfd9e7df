/*
 * Drives one costume card in the character shop. SetCostumeIndex loads the costume's data from
 * UserInformationManager into the sprites, labels and price button. Refresh re-applies the
 * ownership-dependent buttons after the user data changes. The clicks wired in Awake lead to
 * selecting an owned costume, buying one, or opening the upgrade window. In guest mode, selection
 * and purchase change local data and save through UserSaveDataManager; otherwise they go through
 * WebServerManagerInstance and change local data only when the server reports success. Every
 * handler reads the shared costumeindex, so SetCostumeIndex must run before any click or Refresh.
 */
using UnityEngine;
using Common;
using UnityEngine.Advertisements;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Analytics;


public class GlobalCharacterShopItem : MonoBehaviour
{
	/// <summary>
	/// Index of the costume this card shows. It stays 0 until SetCostumeIndex is called, and every
	/// handler and Refresh look the costume up by it.
	/// </summary>
	private int costumeindex;
	private UIButton _buyGemButton;
	private UIButton _selectButton;
	private GameObject _selectedObject;
	private UISprite _characterSprite;
	private UILabel _stageRequireLabel;
	private UISprite _gradeCardSprite;
	private UILabel _costumenameSprite;
	private UIButton _conditionButton;

	private CostumeInfo.CostumeReward _rewardType;

	private bool _isNoneTerms;

	private UIButton _upgradeButton;
	/// <summary>
	/// Unlock price copied in SetCostumeIndex; only the guest purchase path reads it, to take that
	/// many gems from the wallet.
	/// </summary>
	private int _price;

	private StringBuilder sb = new StringBuilder();

	void Awake()
	{
		// Child names must match the prefab, because a missing child makes FindChild return null
		// and the GetComponent call throw. All fields are set here, before any handler can run.
		_buyGemButton = transform.FindChild("Button_Buy").GetComponent<UIButton>();
		// The card's own button acts as the select button; its normal sprite is swapped to show
		// the selected state.
		_selectButton = transform.GetComponent<UIButton>();
		_characterSprite = transform.FindChild("Sprite_Character").GetComponent<UISprite>();
		_selectedObject = transform.FindChild("Sprite_Check").gameObject;
		_gradeCardSprite = transform.FindChild("Sprite_Grade").GetComponent<UISprite>();
		_costumenameSprite = transform.FindChild("Label_Name").GetComponent<UILabel>();
		_upgradeButton = transform.FindChild("Button_Upgrade").GetComponent<UIButton>();
		_conditionButton = transform.FindChild("Button_Info").GetComponent<UIButton>();

		// Clicking anywhere on the card selects it, while the buy, info and upgrade child buttons
		// have their own handlers.
		UIEventListener.Get(gameObject).onClick += SelectCostumeButton;
		UIEventListener.Get(_buyGemButton.gameObject).onClick += BuyCostumeButton;
		UIEventListener.Get(_conditionButton.gameObject).onClick += ProcessInfoButton;
		UIEventListener.Get(_upgradeButton.gameObject).onClick += ProcessUpgradeButton;
	}

	void Start()
	{

	}

	/// <summary>
	/// Popup callback from the login prompt: a true answer reloads the Title scene, and false
	/// leaves the shop open.
	/// </summary>
	void OnLogin(bool isDone)
	{
		if (isDone)
		{
			LoadingSceneManager.GetSharedInstance().LoadingScene(SceneType.Title, SceneType.Title);
		}
	}

	void BuyCostumeButton(GameObject go)
	{
		// Guests cannot buy from this button; they get a login prompt whose answer goes to
		// OnLogin.
		if (UserInformationManager.GetSharedInstance().GetIsGuestMode())
		{
			PopUpController.Instance(transform.parent.parent, TextManager.Instance.GetText("REQUIRE_LOGIN_TITLE"), TextManager.Instance.GetText("REQUIRE_LOGIN_TEXT"), true, OnLogin);
		}
		else
		{
			UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);

			// Precondition: the costume list holds an entry for costumeindex. Otherwise Find
			// returns null and the price check that follows throws.
			CostumeInfo a = UserInformationManager.GetSharedInstance().GetCostumesInfo().Find(istype => istype.GetCostumeIndex() == costumeindex);

			// Both currencies compare the wallet against GetUnlockPrice, the price that
			// SetCostumeIndex shows on the button.
			if (a.GetUnlockPriceType() == (int)CostumeInfo.CostumePriceType.Gem && a.GetUnlockPrice() <= UserInformationManager.GetSharedInstance().GetWallet().GetGem())
			{
				BuyCostume(true);
			}
			else if (a.GetUnlockPriceType() == (int)CostumeInfo.CostumePriceType.Coin && a.GetUnlockPrice() <= UserInformationManager.GetSharedInstance().GetWallet().GetCoin())
			{
				BuyCostume(true);
			}
			else
			{
				// Reached when the wallet is short or the price type is neither gem nor coin.
				// OpenGemShop then picks the gem or coin shop from the price type.
				OpenGemShop(true);
			}
		}
	}

	void UnlockCostume(bool isBool)
	{
		if (isBool)
		{
			UserInformationManager.GetSharedInstance().UnlockCostume(costumeindex);
			Refresh();

			if (GlobalTopGoodController.GetInstance() != null)
			{
				GlobalTopGoodController.GetInstance().UpdateMoney();
			}
		}
	}

	/// <summary>
	/// Popup callback that, given true, opens the goods shop matching the costume's price type. A
	/// coin costume therefore leads to the coin shop even from the gem-shortage popup.
	/// </summary>
	void OpenGemShop(bool isBool)
	{
		if (isBool)
		{
			CostumeInfo a = UserInformationManager.GetSharedInstance().GetCostumesInfo().Find(istype => istype.GetCostumeIndex() == costumeindex);

			if (a.GetUnlockPriceType() == (int)CostumeInfo.CostumePriceType.Gem)
			{
				GlobalGoodShopController.Instance(UICamera.mainCamera.transform, GlobalGoodShopController.GlobalGoodShopType.Gem);
			}
			else
			{
				GlobalGoodShopController.Instance(UICamera.mainCamera.transform, GlobalGoodShopController.GlobalGoodShopType.Coin);
			}
		}
	}

	/// <summary>
	/// The bool signature lets this method also serve as the retry callback of the error popups
	/// below; false does nothing.
	/// </summary>
	void BuyCostume(bool isBool)
	{
		if (isBool)
		{
			if (UserInformationManager.GetSharedInstance().GetIsGuestMode())
			{
				// Guest path: the purchase is applied to local data and saved immediately, without
				// any server request.
				UserInformationManager.GetSharedInstance().BuyCostume(costumeindex);
				// Guest purchases always deduct gems, whatever the costume's price type. For
				// example, a coin costume priced 500 still removes 500 gems here.
				UserInformationManager.GetSharedInstance().GetWallet().AddGoods(WalletItemType.Gem, -_price);
				Refresh();

				if (GlobalTopGoodController.GetInstance() != null)
				{
					GlobalTopGoodController.GetInstance().UpdateMoney();
				}

				UserSaveDataManager.Instance.SaveCostume();
			}
			else
			{
				WebServerManagerInstance webinstance = WebServerManagerInstance.Instance();
				// AsyncProcess builds the request from the first lambda and hands the reply to the
				// second; a false return leads to the network error popup below.
				if (!webinstance.AsyncProcess(() => new WebProtocol.ToServer.BuyCostume { _costumeIndex = costumeindex },
					(WebProtocol.Response response) =>
					{
						WebProtocol.ToClient.BuyCostume res = response as WebProtocol.ToClient.BuyCostume;
						if (res.code == (int)ErrCode.ErrSuccess)
						{
							// Local ownership changes only after the server reports success, and
							// before Refresh, so the card redraws as owned.
							UserInformationManager.GetSharedInstance().BuyCostume(costumeindex);

							// For example, costumeindex 7 is sent to Unity Analytics as event
							// "Character" with "Buy Character" set to "Costume 7".
							string CostumeName = "Costume " + costumeindex;

							Debug.Log("Character : Buy Character - " + CostumeName);
							Analytics.CustomEvent("Character", new Dictionary<string, object>
								{
									{ "Buy Character", CostumeName },
								});

							Refresh();

							if (GlobalTopGoodController.GetInstance() != null)
							{
								GlobalTopGoodController.GetInstance().UpdateMoney();
							}
						}
						else if (res.code == (int)ErrCode.ErrGemNotEnoughMoney)
						{
							// With the guest shop switched off, only an informational popup with
							// no callback appears; otherwise the popup's answer is passed to
							// OpenGemShop.
							if (UserInformationManager.GetSharedInstance().GetIsGuestShopOff())
							{
								PopUpController.Instance(transform.parent, StageTextScirptController.Instance.GetTextIndex(38), StageTextScirptController.Instance.GetTextIndex(144), false);
							}
							else
							{
								PopUpController.Instance(UICamera.mainCamera.transform, StageTextScirptController.Instance.GetTextIndex(38), StageTextScirptController.Instance.GetTextIndex(26), true, OpenGemShop);
							}
						}
						else if (res.code == (int)ErrCode.ErrCoinNotEnoughMoney || res.code == (int)ErrCode.ErrCashNotEnoughMoney)
						{
							// A coin or cash shortage offers the coin shop instead.
							PopUpController.Instance(UICamera.mainCamera.transform, StageTextScirptController.Instance.GetTextIndex(38), StageTextScirptController.Instance.GetTextIndex(73), true, OpenCoinShop);
						}
						else if (!WebProtocolErrorManager.ManagingWebWebProtocolError(UICamera.mainCamera.transform, res.code, BuyCostume))
						{
							PopUpController.InstanceUnknownError(UICamera.mainCamera.transform);
						}
					}))
				{
					// AsyncProcess refused the request, so the progress indicator is closed here,
					// and the popup's answer re-enters BuyCostume to try again.
					ProtocolProgressManager.GetSharedInstance(UICamera.mainCamera.transform).End();
					PopUpController.Instance(UICamera.mainCamera.transform, TextManager.Instance.GetText("ERR_POP_TITLE_NETWORK_ERROR"), StageTextScirptController.Instance.GetTextIndex(66), false, BuyCostume);
				}
			}
		}
	}

	void OpenCoinShop(bool isBool)
	{
		if (isBool)
		{
			GlobalGoodShopController.Instance(UICamera.mainCamera.transform, GlobalGoodShopController.GlobalGoodShopType.Coin);
		}
	}

	void SelectCostumeButton(GameObject go)
	{
		// 이미 사용중인 의상은 누를 필요가 없다.
		if (costumeindex == UserInformationManager.GetSharedInstance().GetSelectCostume())
			return;

		// Only owned costumes can be selected; costumes still in the Buy or Unlock state ignore
		// the click.
		if (UserInformationManager.GetSharedInstance().GetCostumesDictionary()[costumeindex].GetOwnType() != Costume.OwnType.Own)
			return;
		
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
		SelectCostume(costumeindex);
	}

	/// <summary>
	/// Selects a costume and passes the choice on: the shop controller refreshes the whole list so
	/// the previous card loses its highlight, and the PvP scene, if present, switches its
	/// character.
	/// </summary>
	public void SelectCostume(int index)
	{

		if (UserInformationManager.GetSharedInstance().GetIsGuestMode())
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
			// Only the guest path saves the selection locally; the server path does not call
			// SaveSelectCostume.
			UserSaveDataManager.Instance.SaveSelectCostume();
			Refresh();
		}
		else
		{
			WebServerManagerInstance webinstance = WebServerManagerInstance.Instance();
			if (!webinstance.AsyncProcess(() => new WebProtocol.ToServer.SelectCostume { _costume_idx = index },
				(WebProtocol.Response response) =>
				{
					WebProtocol.ToClient.SelectCostume res = response as WebProtocol.ToClient.SelectCostume;
					// A code of 0 counts as success; any other code goes to the error manager with
					// RetryConnect as the retry callback.
					if (res.code == 0)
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
						Refresh();
					} 
					else if (!WebProtocolErrorManager.ManagingWebWebProtocolError(UICamera.mainCamera.transform, res.code, RetryConnect))
					{
						PopUpController.InstanceUnknownError(UICamera.mainCamera.transform);
					}
				}))
			{
				ProtocolProgressManager.GetSharedInstance(UICamera.mainCamera.transform).End();
				PopUpController.Instance(UICamera.mainCamera.transform, TextManager.Instance.GetText("ERR_POP_TITLE_NETWORK_ERROR"), StageTextScirptController.Instance.GetTextIndex(66), false, RetryConnect);
			}
		}

	}

	/// <summary>
	/// Retry callback for SelectCostume; it ignores the popup's bool and always resends the
	/// selection for this card's costume.
	/// </summary>
	void RetryConnect(bool isBool)
	{
		SelectCostume(costumeindex);
	}

	void PreviewCostumeButton(GameObject go)
	{
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
		PvpMainSceneController.Instance.PreviewCharacter(costumeindex);

		// 인사
		AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/pvp/Pmg_e_laugh");
	}

	void ProcessUpgradeButton(GameObject go)
	{
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
		GlobalCharacterUpgradeController.Instance(UICamera.mainCamera.transform).SetCostumeIndex(costumeindex);
	}

	/// <summary>
	/// The info button opens the same upgrade window as the upgrade button, for the same costume.
	/// </summary>
	void ProcessInfoButton(GameObject obj)
	{
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
		GlobalCharacterUpgradeController.Instance(UICamera.mainCamera.transform).SetCostumeIndex(costumeindex);
	}

	/// <summary>
	/// Fills the card for one costume and must be called after Awake. The costume must exist both
	/// in the costume list and in the costumes dictionary.
	/// </summary>
	public void SetCostumeIndex(int index)
	{
		costumeindex = index;

		CostumeInfo a = UserInformationManager.GetSharedInstance().GetCostumesInfo().Find(istype => istype.GetCostumeIndex() == costumeindex);

		_characterSprite.spriteName = a.GetName();
		_characterSprite.MakePixelPerfect();
		// The 0.7 scale is set after MakePixelPerfect has sized the sprite, so the character shows
		// at 70 percent of that size.
		_characterSprite.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
		_buyGemButton.transform.FindChild("Label").GetComponent<UILabel>().text = a.GetUnlockPrice().ToString();
		// The price is the unlock price, also for coin costumes, which change only the icon below.
		_price = (UserInformationManager.GetSharedInstance().GetCostumesInfo().Find(istype => istype.GetCostumeIndex() == costumeindex).GetUnlockPrice());

		_gradeCardSprite.spriteName = a.GetGradeSpriteName();
		_gradeCardSprite.MakePixelPerfect();

		// Coin costumes switch the price icon to the gold sprite, while gem costumes keep the icon
		// already on the button.
		if (a.GetUnlockPriceType() == (int)CostumeInfo.CostumePriceType.Coin)
		{
			_buyGemButton.transform.FindChild("Sprite_Goods").GetComponent<UISprite>().spriteName = string.Format("ic_gold_s");
		}
		_buyGemButton.transform.FindChild("Label").GetComponent<UILabel>().text = _price.ToString();

		_costumenameSprite.text = a.GetDisplayName();
		Costume.OwnType type = UserInformationManager.GetSharedInstance().GetCostumesDictionary()[costumeindex].GetOwnType();


		// Cleared first, so only the currently selected owned costume ends up with the check mark.
		_selectedObject.SetActive(false);
		if (type == Costume.OwnType.Own)
		{
			_upgradeButton.gameObject.SetActive(true);
			// The selected owned costume gets the highlighted background and the check mark, and
			// no buy button.
			if (UserInformationManager.GetSharedInstance().GetSelectCostume() == costumeindex)
			{
				_selectButton.normalSprite = string.Format("fr_character_bgOn");
				_selectedObject.SetActive(true);
				_buyGemButton.gameObject.SetActive(false);
			}
			else
			{
				_selectButton.normalSprite = string.Format("fr_character_bg");
				_buyGemButton.gameObject.SetActive(false);
				_selectedObject.SetActive(false);
			}
		}
		else if (type == Costume.OwnType.Unlock)
		{
			// Costumes in the Unlock state show neither the upgrade nor the buy button.
			_upgradeButton.gameObject.SetActive(false);
			_buyGemButton.gameObject.SetActive(false);

		}
		else if (type == Costume.OwnType.Buy)
		{
			_upgradeButton.gameObject.SetActive(false);
			_buyGemButton.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Re-applies the ownership view after a purchase, unlock or selection change, without
	/// reloading sprites or prices. Unlike SetCostumeIndex, it only turns the upgrade button on,
	/// for owned costumes, and leaves it as it is in the other states.
	/// </summary>
	public void Refresh()
	{
		Costume.OwnType type = UserInformationManager.GetSharedInstance().GetCostumesDictionary()[costumeindex].GetOwnType();

		_selectedObject.SetActive(false);

		if (type == Costume.OwnType.Own)
		{
			_upgradeButton.gameObject.SetActive(true);
			if (UserInformationManager.GetSharedInstance().GetSelectCostume() == costumeindex)
			{
				_selectButton.normalSprite = string.Format("fr_character_bgOn");
				_selectedObject.SetActive(true);
				_buyGemButton.gameObject.SetActive(false);
			}
			else
			{
				_selectButton.normalSprite = string.Format("fr_character_bg");
				_selectedObject.SetActive(false);
				_buyGemButton.gameObject.SetActive(false);
			}
		}
		else if (type == Costume.OwnType.Unlock)
		{
			_buyGemButton.gameObject.SetActive(false);

		}
		else if (type == Costume.OwnType.Buy)
		{
			_buyGemButton.gameObject.SetActive(true);
		}
	}

	void Update()
	{

	}
}
