/*
 * Shows one upgrade row for a costume, either its HP or its skill, and buys the next level of that
 * stat. Init sets the costume index and row type, then Start calls Settting, which reads the base
 * stats and current level from UserInformationManager and the prices from the CostumeUpgrade
 * section of the StageData/PvPScript JSON asset. A click checks guest mode and the wallet, then
 * shows a confirmation popup, and confirming leads to SendWebServer. That method applies the
 * upgrade locally in guest mode or sends a CostumeUpgrade request, then redraws the row and makes
 * the costume the selected one. The button is disabled while a purchase is pending and is
 * re-enabled when it is cancelled, redirected to a shop, fails or succeeds.
 */
using UnityEngine;

public class CostumeUpgradeBarItem : MonoBehaviour
{
    /// <summary>
    /// Only HP gets its own branch; SKILL1 and SKILL2 both go through the skill branches, which
    /// read Skill1 data.
    /// </summary>
    public enum UpgradeBarItemType
    {
        HP,
        SKILL1,
        SKILL2,
    };

    UISlider _upgradeSlider;
    UISprite _upgradeIconSprite;
    UISprite _upgradeIconSkillSprite;
    UILabel _currentValueLabel;
    UILabel _afterValueLabel;
    UIButton _upgradeButton;
    GameObject _maxUpgrade;
    UILabel _maxValueLabel;
    UILabel _infoTitleLabel;
    /// <summary>
    /// Key into both the user's costume dictionary and the CostumeUpgrade price table, where it is
    /// used as a string.
    /// </summary>
    int _costumeIndex;
    UpgradeBarItemType _itemType;
    /// <summary>
    /// Price of the next level, set by Settting and compared with the wallet in
    /// ProcessUpgradeButton.
    /// </summary>
    int _upgardePrice;
    /// <summary>
    /// Currency of the next level: false means coins and true means gems.
    /// </summary>
    bool _CoinOrCrystal;
    GameObject _arrowObject;
    CostumeInfo costumeinfo;
    /// <summary>
    /// Read only at the end of Settting, so the default false leaves the button disabled until
    /// SetOwnType(true) is called before a redraw.
    /// </summary>
    bool isOwn = false;

    void Awake()
    {
        // Each named child must exist under this object, or the GetComponent call that follows
        // throws.
        _upgradeIconSprite = transform.FindChild("Sprite_Icon").GetComponent<UISprite>();
        _upgradeSlider = transform.FindChild("Sprite_GaugeBg").GetComponent<UISlider>();
        _currentValueLabel = transform.FindChild("Label_Before").GetComponent<UILabel>();
        _afterValueLabel = transform.FindChild("Label_After").GetComponent<UILabel>();
        _upgradeButton = transform.FindChild("Button_Upgrade").GetComponent<UIButton>();
        _maxUpgrade = transform.FindChild("Button_Upgrade_Max").gameObject;
        _arrowObject = transform.FindChild("Sprite_Arrow").gameObject;
        _infoTitleLabel = transform.FindChild("Label_Title").GetComponent<UILabel>();

        // Registered once here, so the handler runs once per click for the life of the row.
        UIEventListener.Get(_upgradeButton.gameObject).onClick += ProcessUpgradeButton;
    }

    void Start()
    {
        // Init has to run before this, or the row draws costume 0 as an HP row.
        Settting();
    }

    public void Init(int index, UpgradeBarItemType type)
    {
        _costumeIndex = index;
        _itemType = type;
    }

    void Settting()
    {
        // For a costume the user does not hold, the row keeps its prefab state and the isOwn check
        // below is skipped.
        if (!UserInformationManager.GetSharedInstance().GetCostumesDictionary().ContainsKey(_costumeIndex))
            return;
        costumeinfo = UserInformationManager.GetSharedInstance().GetCostumesInfo().Find(istype => istype.GetCostumeIndex() == _costumeIndex);
        Costume costume = UserInformationManager.GetSharedInstance().GetCostumesDictionary()[_costumeIndex];
        // The price asset is loaded and parsed again on every redraw, including after each
        // upgrade.
        SimpleJSON.JSONNode cost = SimpleJSON.JSON.Parse(((TextAsset)Resources.Load("StageData/PvPScript")).ToString());
        SimpleJSON.JSONNode info = cost["CostumeUpgrade"][_costumeIndex.ToString()];
        if (_itemType == UpgradeBarItemType.HP)
        {
            // Shown value is base plus level; e.g. base HP 5 at HPLevel 3 shows 8 now and 9 after.
            int n_current = costumeinfo.GetHP() + costume.HPLevel;
            _upgradeIconSprite.spriteName = "img_lobby_power";
            _upgradeIconSprite.MakePixelPerfect();
            _upgradeIconSprite.transform.localScale = new Vector3(1.2f,1.2f,1.2f);
            _currentValueLabel.text = n_current.ToString();
            _afterValueLabel.text = (n_current + 1).ToString();

            _infoTitleLabel.text = "HP";
            // Levels run 0 to 10, so HPLevel 4 fills the gauge to 0.4.
            _upgradeSlider.value = (float)costume.HPLevel / (float)10.0;

            // At level 10 the price, arrow and value labels are hidden and the max marker is
            // shown.
            if (costume.HPLevel >= 10)
            {
                _maxUpgrade.SetActive(true);
                _afterValueLabel.gameObject.SetActive(false);
                _upgradeButton.gameObject.SetActive(false);
                _currentValueLabel.gameObject.SetActive(false);
                _arrowObject.SetActive(false);
            }
            else
            {
                UISprite goodsIcon = _upgradeButton.transform.FindChild("Sprite_Goods").GetComponent<UISprite>();
                UILabel upgradePrice = _upgradeButton.transform.FindChild("Label").GetComponent<UILabel>();
                // Price is keyed by the next level, so HPLevel 3 reads info["hp"]["4"].
                upgradePrice.text = string.Format("{0:##,##}", info["hp"][(costume.HPLevel+1).ToString()].AsString);
                _upgardePrice = info["hp"][(costume.HPLevel + 1).ToString()].AsInt;

                // Next levels 1 to 7 cost coins and 8 to 10 cost gems; e.g. HPLevel 6 gives next
                // level 7 in coins, and HPLevel 7 gives next level 8 in gems.
                if (costume.HPLevel + 1 < 8)
                {
                    goodsIcon.spriteName = "ic_gold_s";
                    _CoinOrCrystal = false;
                }
                else
                {
                    _CoinOrCrystal = true;
                    goodsIcon.spriteName = "ic_ruby_s";
                }
                goodsIcon.MakePixelPerfect();
            }
        }
        else
        {
            _infoTitleLabel.text = "SKILL";
            int n_current2 = costumeinfo.GetSkill1Damage() + costume.Skill1Level;
            // The icon name is built from the skill type, so each type needs a matching sprite.
            _upgradeIconSprite.spriteName = "img_puzzle_card_type_" + costumeinfo.GetSkill1Type();
            _currentValueLabel.text = n_current2.ToString();
            _afterValueLabel.text = (n_current2 + 1).ToString();
            _upgradeSlider.value = (float)costume.Skill1Level / (float)10.0;

            if (costume.Skill1Level >= 10)
            {
                _maxUpgrade.SetActive(true);
                _afterValueLabel.gameObject.SetActive(false);
                _upgradeButton.gameObject.SetActive(false);
                _currentValueLabel.gameObject.SetActive(false);
                _arrowObject.SetActive(false);
            }
            else
            {
                UISprite goodsIcon = _upgradeButton.transform.FindChild("Sprite_Goods").GetComponent<UISprite>();
                UILabel upgradePrice = _upgradeButton.transform.FindChild("Label").GetComponent<UILabel>();
                upgradePrice.text = string.Format("{0:##,##}", info["skill"][(costume.Skill1Level + 1).ToString()].AsString);
                _upgardePrice = info["skill"][(costume.Skill1Level + 1).ToString()].AsInt;

                if (costume.Skill1Level + 1 < 8)
                {
                    goodsIcon.spriteName = "ic_gold_s";
							
						_CoinOrCrystal = false;
                }
                else
                {
                    goodsIcon.spriteName = "ic_ruby_s";
							
							_CoinOrCrystal = true;
                }
                goodsIcon.MakePixelPerfect();
            }
        }

		// Applied after either branch, so ownership overrides any button state left by an earlier
		// draw.
		if(isOwn) {
						_upgradeButton.isEnabled = true;
				}else{
					_upgradeButton.isEnabled = false;
				}
    }

		/// <summary>
		/// Callback of the login-required popup; a confirm sends the player to the Title scene.
		/// </summary>
		void OnLogin(bool isDone){
				if (isDone) {
						LoadingSceneManager.GetSharedInstance ().LoadingScene (SceneType.Title, SceneType.Title);
				}
		}

    void ProcessUpgradeButton(GameObject obj)
    {
				// Guest players get only the login prompt; no currency check or purchase follows.
				if(UserInformationManager.GetSharedInstance().GetIsGuestMode()){
						PopUpController.Instance(transform.parent.parent,TextManager.Instance.GetText("REQUIRE_LOGIN_TITLE"),TextManager.Instance.GetText("REQUIRE_LOGIN_TEXT"),true,OnLogin);
						return;
				}

				// Disabled first to block repeat clicks; the cancel, shop and result paths turn it
				// back on.
				_upgradeButton.isEnabled = false;
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
        Costume costume = UserInformationManager.GetSharedInstance().GetCostumesDictionary()[_costumeIndex];
        // Currency follows _CoinOrCrystal as set by the last Settting.
        if (_CoinOrCrystal == false)
        {
            print(UserInformationManager.GetSharedInstance().GetWallet().GetCoin().ToString());
            if (UserInformationManager.GetSharedInstance().GetWallet().GetCoin() >= _upgardePrice)
            {
                if(_itemType == 0)
                {
                    // Confirmation text from index 228 gets the display name and the same current
                    // and next values the row labels show.
                    string st = string.Format(StageTextScirptController.Instance.GetTextIndex(228), costumeinfo.GetDisplayName(), (costumeinfo.GetHP() + costume.HPLevel).ToString(), (costumeinfo.GetHP() + costume.HPLevel + 1).ToString());
                    PopUpController.Instance(UICamera.mainCamera.transform, TextManager.Instance.GetText("CHAR_UPGRADE_UPGRADE_HP"), st, true, UpgradeConfirm);
                }
                else
                {
                    string st = string.Format(StageTextScirptController.Instance.GetTextIndex(229), costumeinfo.GetDisplayName(), (costumeinfo.GetSkill1Damage() + costume.Skill1Level).ToString(), (costumeinfo.GetSkill1Damage() + costume.Skill1Level + 1).ToString());
                    PopUpController.Instance(UICamera.mainCamera.transform, TextManager.Instance.GetText("CHAR_UPGRADE_UPGRADE_SKILL"), st, true, UpgradeConfirm);
                }
                
            }
            else
            {
                // Too few coins opens the coin shop instead of a confirmation, and the button is
                // usable again right away.
                GlobalGoodShopController.Instance(transform.parent.parent.parent, GlobalGoodShopController.GlobalGoodShopType.Coin, 0);
					_upgradeButton.isEnabled = true;
            }
            
        }
        else
        {
            // Gem path mirrors the coin path, differing only in balance and shop type.
            if (UserInformationManager.GetSharedInstance().GetWallet().GetGem() >= _upgardePrice)
            {
                if (_itemType == 0)
                {
                    string st = string.Format(StageTextScirptController.Instance.GetTextIndex(228), costumeinfo.GetDisplayName(), (costumeinfo.GetHP() + costume.HPLevel).ToString(), (costumeinfo.GetHP() + costume.HPLevel + 1).ToString());
                    PopUpController.Instance(UICamera.mainCamera.transform, TextManager.Instance.GetText("CHAR_UPGRADE_UPGRADE_HP"), st, true, UpgradeConfirm);
                }
                else
                {
                    string st = string.Format(StageTextScirptController.Instance.GetTextIndex(229), costumeinfo.GetDisplayName(), (costumeinfo.GetSkill1Damage() + costume.Skill1Level).ToString(), (costumeinfo.GetSkill1Damage() + costume.Skill1Level + 1).ToString());
                    PopUpController.Instance(UICamera.mainCamera.transform, TextManager.Instance.GetText("CHAR_UPGRADE_UPGRADE_SKILL"), st, true, UpgradeConfirm);
                }
            }
            else
            {
                GlobalGoodShopController.Instance(transform.parent.parent.parent, GlobalGoodShopController.GlobalGoodShopType.Gem, 0);
					_upgradeButton.isEnabled = true;
            }
        }       
    }

    /// <summary>
    /// Yes starts the purchase; No just re-enables the button.
    /// </summary>
    void UpgradeConfirm(bool isBool)
    {
        if (isBool)
        {
            SendWebServer();
        }
        else
        {
            _upgradeButton.isEnabled = true;
        }
    }

    /// <summary>
    /// Re-enables the button in both cases and opens the coin shop only on Yes.
    /// </summary>
    void OpenCoinShop(bool isBool)
    {
        if (isBool)
        {
				_upgradeButton.isEnabled = true;
            GlobalGoodShopController.Instance(UICamera.mainCamera.transform, GlobalGoodShopController.GlobalGoodShopType.Coin, 0);
        }
        else
        {
				_upgradeButton.isEnabled = true;
        }
    }

    /// <summary>
    /// Same as OpenCoinShop but opens the gem shop.
    /// </summary>
    void OpenGemShop(bool isBool)
    {
        if (isBool)
        {
				_upgradeButton.isEnabled = true;
            GlobalGoodShopController.Instance(UICamera.mainCamera.transform, GlobalGoodShopController.GlobalGoodShopType.Gem, 0);
        }
        else
        {
				_upgradeButton.isEnabled = true;
        }
    }

    /// <summary>
    /// Guest mode applies the upgrade on the device; otherwise it goes to the server and the row
    /// redraws from the response.
    /// </summary>
    void SendWebServer()
    {
			if(UserInformationManager.GetSharedInstance().GetIsGuestMode()){
					Costume costume = UserInformationManager.GetSharedInstance().GetCostumesDictionary()[_costumeIndex];

					if(_CoinOrCrystal){
							// The price is removed by adding its negative, in the currency chosen
							// when the row was drawn.
							UserInformationManager.GetSharedInstance().GetWallet().AddGoods(Common.WalletItemType.Gem,-_upgardePrice);
					}else{
							UserInformationManager.GetSharedInstance().GetWallet().AddGoods(Common.WalletItemType.Coin,-_upgardePrice);
					}
				if(_itemType == 0)
				{
					// Raises the level on the shared Costume object, which Settting then reads to
					// redraw the row.
					costume.HPLevel ++;   
				}
				else
				{
					costume.Skill1Level++;
				}

				Settting();

				_upgradeButton.isEnabled = true;
				GlobalCharacterUpgradeController.GetInstance ().UpgradeSucess ();

					// An upgraded costume also becomes the selected one unless it already is.
					if(UserInformationManager.GetSharedInstance().GetSelectCostume()!=_costumeIndex){
							SelectCostume(_costumeIndex);
					}

					// Saves after the level, wallet and selection changes so guest progress is
					// kept.
					UserSaveDataManager.Instance.SaveAllInfo();

			}
			else{
					WebServerManagerInstance webServerManager = WebServerManagerInstance.Instance();
					// Server upgrade type is 1 for HP and 2 for either skill row.
					WebServerManagerInstance.RequstDelegate requeset = delegate() {
							return new WebProtocol.ToServer.CostumeUpgrade()
							{
									costumeindex = _costumeIndex,
									upgradeType = (_itemType == UpgradeBarItemType.HP) ? (int)1 : (int)2
							};
					};

					WebServerManagerInstance.ResponseDelegate res = delegate(WebProtocol.Response r) {
							var _res = r as WebProtocol.ToClient.CostumeUpgrade;

							// On success the row is redrawn from UserInformationManager data. With
							// any other code an error popup is shown; the button is re-enabled unless
							// that popup retries the request.
							if(_res.code == 0)
							{
									Settting();
									_upgradeButton.isEnabled = true;
									GlobalCharacterUpgradeController.GetInstance ().UpgradeSucess ();

									if(UserInformationManager.GetSharedInstance().GetSelectCostume()!=_costumeIndex){
											SelectCostume(_costumeIndex);
									}
							}
							else
							{
									if (!WebProtocolErrorManager.ManagingWebWebProtocolError (UICamera.mainCamera.transform, _res.code, RetryConnect)) {
											_upgradeButton.isEnabled = true;
											PopUpController.InstanceUnknownError (UICamera.mainCamera.transform);
									}
							}
					};

					// When the request cannot be queued, the progress indicator is closed and a
					// network-error popup retries it; the button stays disabled until that ends.
					if(!webServerManager.AsyncProcess(requeset, res))
					{
						ProtocolProgressManager.GetSharedInstance(UICamera.mainCamera.transform).End();
						PopUpController.Instance (UICamera.mainCamera.transform, TextManager.Instance.GetText ("ERR_POP_TITLE_NETWORK_ERROR"), StageTextScirptController.Instance.GetTextIndex (66), false, RetryConnect);
					}

			}
    }
		
		/// <summary>
		/// Sends the whole upgrade request again whatever the popup reports.
		/// </summary>
		void RetryConnect(bool ison){
				SendWebServer ();
		}

    void Update()
    {

    }

    /// <summary>
    /// Takes effect on the next Settting call, such as the one in Start or after an upgrade.
    /// </summary>
    public void SetOwnType(bool ison)
    {
        isOwn = ison;
    }
	
	/// <summary>
	/// Makes a costume the selected one, locally with a save in guest mode or after the server
	/// accepts it, then refreshes the character shop list and PvP scene when they exist.
	/// </summary>
	public void SelectCostume(int index)
	{
			if (UserInformationManager.GetSharedInstance().GetIsGuestMode()) {
					UserInformationManager.GetSharedInstance ().SetSelectCostume (index);

					if (GlobalCharacterShopController.GetInstance () != null) {
							GlobalCharacterShopController.GetInstance ().CostumeListRefresh ();
					}

					if (PvpMainSceneController.Instance != null) {
							PvpMainSceneController.Instance.SelectCostume (index);
					}

					// Only the selection is saved here; server mode has no local save.
					UserSaveDataManager.Instance.SaveSelectCostume ();

			} else {
					WebServerManagerInstance webServerManager = WebServerManagerInstance.Instance ();
					WebServerManagerInstance.RequstDelegate requeset = delegate() {
							return new WebProtocol.ToServer.SelectCostume () {
									_costume_idx = index,
							};
					};

					WebServerManagerInstance.ResponseDelegate res = delegate(WebProtocol.Response r) {
							WebProtocol.ToClient.SelectCostume _res = r as WebProtocol.ToClient.SelectCostume;

							if (_res.code == 0) {
									UserInformationManager.GetSharedInstance ().SetSelectCostume (index);

									if (GlobalCharacterShopController.GetInstance () != null) {
											GlobalCharacterShopController.GetInstance ().CostumeListRefresh ();
									}

									if (PvpMainSceneController.Instance != null) {
											PvpMainSceneController.Instance.SelectCostume (index);
									}
							} else {

									if (!WebProtocolErrorManager.ManagingWebWebProtocolError (UICamera.mainCamera.transform, _res.code, SelectRetryConnect)) {
											PopUpController.InstanceUnknownError (UICamera.mainCamera.transform);
									}
							}
					};

					if (!webServerManager.AsyncProcess (requeset, res)) {
							ProtocolProgressManager.GetSharedInstance (UICamera.mainCamera.transform).End ();

							PopUpController.Instance (UICamera.mainCamera.transform, TextManager.Instance.GetText ("ERR_POP_TITLE_NETWORK_ERROR"), StageTextScirptController.Instance.GetTextIndex (66), false, SelectRetryConnect);
					}
			}
	}

	/// <summary>
	/// Retries with this row's _costumeIndex rather than the index passed before; the calls in this
	/// file pass that same index.
	/// </summary>
	void SelectRetryConnect(bool ison){
			SelectCostume (_costumeIndex);
	}
}
