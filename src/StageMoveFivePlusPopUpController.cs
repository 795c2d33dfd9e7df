/*
 * Sells extra moves for gems, priced by earlier purchases and discounted in chance mode. Open sets
 * the mode, the price and which buy button shows. Buying checks the balance, asks for
 * confirmation, then calls the web server. On success it opens the stage pop-up, whose callback
 * TweenEnd hides this one. Closing without buying shows the stage fail result or, in chance mode,
 * cancels the NPC warning.
 */
using UnityEngine;

public class StageMoveFivePlusPopUpController : MonoBehaviour {

	public StageMoveFivePlusPopUpController()
	{
		
	}
	
	/// <summary>
	/// Looks up child objects by path and wires the buttons; it must run before Open, which uses
	/// every cached reference.
	/// </summary>
	void Awake()
	{
		_blackBoard = transform.FindChild("Sprite (BlackBg)").gameObject;
		_popupObject = transform.FindChild("Sprite (Popup)").gameObject;
		_priceLabel = _popupObject.transform.FindChild("Button (Buy)/Label (Price)").GetComponent<UILabel>();
        _gemLabel = _popupObject.transform.FindChild("MyGem_Balance/Label_Quantity").GetComponent<UILabel>();
        _buybutton = transform.FindChild("Sprite (Popup)/Button (Buy)").GetComponent<UIButton>();
        _saleBuyButton = transform.FindChild("Sprite (Popup)/Button (Buy_Sale)").GetComponent<UIButton>();
        _saleObject = transform.FindChild("Sprite_SaleBadge").gameObject;
		

        UIEventListener.Get(transform.FindChild("Sprite (Popup)/Button (Buy)").gameObject).onClick += ProcessItemBuy;
        // Both the regular and the sale buy button go to the same handler, which relies on _Price
        // already holding the discounted value.
        UIEventListener.Get(_saleBuyButton.gameObject).onClick += ProcessItemBuy;
		UIEventListener.Get(transform.FindChild("Sprite (Popup)/Button (Closed)").gameObject).onClick += ProcessClose;
	}
	
	public void Open(bool chance = false)
	{
        _isChance = chance;
		
		_blackBoard.SetActive(true);
		// Resets positions because a successful purchase tweens the popup 800 units up; without
		// this a reopened panel would stay off screen.
		transform.localPosition = Vector3.one;
		TweenAlpha.Begin(_blackBoard, 0.2f, 0.62f);
		_popupObject.transform.localPosition = Vector3.one;

        _gemLabel.text = "x" + UserInformationManager.GetSharedInstance().GetWallet().GetGem().ToString();
		int count = GamePlayManager.Instance.GetMoveFiveCount();
		
		// Price grows by 2 per earlier purchase: with a count of 3 it is 10 + 6 = 16.
		_Price = _defalutPirce + (count * 2);
        if (_isChance)
        {
            // Chance mode takes 20% off and the cast truncates, so 16 becomes 12 (from 12.8).
            _Price = (int)(_Price * 0.8f);
            _buybutton.gameObject.SetActive(false);
            _saleBuyButton.gameObject.SetActive(true);
            _saleObject.SetActive(true);
        }
        else
        {
            _buybutton.gameObject.SetActive(true);
            _saleBuyButton.gameObject.SetActive(false);
            _saleObject.SetActive(false);
        }
        _priceLabel.text = _Price.ToString();

		EffectManager.GetSharedInstance().EffectCameraOnOff(false);

		AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/resuseSE/Pmg_e_movepop", 1.0f);
	}

	private void ProcessItemBuy(GameObject obj)
	{
		// Compares against the live balance, not the label set in Open; a short balance opens the
		// gem shop instead of the confirmation dialog.
		if(_Price <= UserInformationManager.GetSharedInstance().GetWallet().GetGem())
		{
            YesNoPopUpController.Instance(transform.parent, StageTextScirptController.Instance.GetTextIndex(5), 
			                              StageTextScirptController.Instance.GetTextIndex(136), YesNoBuy);
		}
		else
		{
            GlobalGoodShopController.Instance(transform.parent, GlobalGoodShopController.GlobalGoodShopType.Gem, 0);
        }
	}
	
	private void YesNoBuy(bool isto)
	{
		// A declined confirmation sends nothing and leaves the pop-up open.
		if(true == isto)
		{
			SendWebServerUseItem();
		}
	}
	
	private void SendWebServerUseItem()
	{
        if (!WebServerManagerInstance.Instance().AsyncProcess(
			delegate()
			{
                ProtocolProgressManager.GetSharedInstance(transform.parent).Begin(0f);

                WebProtocol.ToServer.UseMoveFiveItem req = new WebProtocol.ToServer.UseMoveFiveItem();
                // A normal purchase sends the count it will have after this buy; chance mode sends
                // 0.
                if (!_isChance)
                    req.requestCount = GamePlayManager.Instance.GetMoveFiveCount() + 1;
                else
                    req.requestCount = 0;
				return req;
			},
			delegate(WebProtocol.Response aResponse)
			{
                ProtocolProgressManager.GetSharedInstance(transform.parent).End();

                WebProtocol.ToClient.UseMoveFiveItem res = aResponse as WebProtocol.ToClient.UseMoveFiveItem;
				// Code 0 is success; any other code goes to the error manager, which may retry,
				// and the unknown error pop-up appears only if it does not handle the code.
				if(0 == res.code)
				{
                    GamePlayManager.Instance._useGameItem = true;
                    // Only normal purchases raise the count, so a chance-mode buy does not raise
                    // the next price.
                    if (!_isChance)
                        GamePlayManager.Instance.PlusMoveFiveAddCount();

					AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/resuseSE/Pmg_e_itempurchase", 1.0f);

                    StagePopUpController.Instance.Open(Common.GamePopUpType.FiveMove, new Common.NVoidEventHandler(TweenEnd), 
						Common.ItemType.MAX);
					
					TweenManager.GetSharedInstance().PositionEase(_popupObject, TweenManager.EaseType.EaseOutBounce2,
						new Vector3(0.0f, 800.0f, 0.0f), 0.3f, true, null, null);
				}
				else if(!WebProtocolErrorManager.ManagingWebWebProtocolError(transform.parent, res.code, RetrySendWebServerUseItem))
				{
					PopUpController.InstanceUnknownError(transform.parent);
				}
			}
		))
        {
            // Reached when the request could not be started; the progress indicator is closed and
            // a network error pop-up offers the same retry.
            ProtocolProgressManager.GetSharedInstance(transform.parent).End();
            PopUpController.Instance(transform.parent, TextManager.Instance.GetText("ERR_POP_TITLE_NETWORK_ERROR"),
                StageTextScirptController.Instance.GetTextIndex(66), false, RetrySendWebServerUseItem, false);
        }
	}
	
	/// <summary>
	/// Ignores the dialog's flag and always resends the request.
	/// </summary>
	private void RetrySendWebServerUseItem(bool isBool)
	{
		SendWebServerUseItem();
	}
	
	/// <summary>
	/// Runs as the stage pop-up's callback after a successful buy, undoing what Open changed:
	/// background alpha, visibility and the effect camera.
	/// </summary>
	private void TweenEnd()
	{
		_blackBoard.GetComponent<UISprite>().alpha = 0;
		
		gameObject.SetActive(false);

		EffectManager.GetSharedInstance().EffectCameraOnOff(true);

        if (_isChance && NpcMove5WarnningMessage.GetSharedInstance() != null) {
            NpcMove5WarnningMessage.Instance.Close();
        }
    }
	
	private void ProcessClose(GameObject obj)
	{
		AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/resuseSE/Pmg_e_btn", 1.0f);

		_blackBoard.GetComponent<UISprite>().alpha = 0;
		
		gameObject.SetActive(false);
		
		EffectManager.GetSharedInstance().EffectCameraOnOff(true);

        // Without chance mode, closing shows the stage fail result; in chance mode the NPC warning
        // is cancelled rather than closed as after a purchase.
        if(!_isChance)
		    StageUIManager.GetSharedInstance().StageFailResultPopUp();

        if (_isChance && NpcMove5WarnningMessage.GetSharedInstance() != null)
            NpcMove5WarnningMessage.Instance.Cancel();
	}
	
	private GameObject _blackBoard = null;
	private GameObject _popupObject = null;
	private UILabel _priceLabel = null;
    private UILabel _gemLabel = null;
	private UIButton _buybutton = null;
    private UIButton _saleBuyButton = null;
    private GameObject _saleObject = null;
	
    private bool _isChance = false;

	/// <summary>
	/// Base price before the per-purchase increase added in Open.
	/// </summary>
	private int _defalutPirce = 10;
	private int _Price = 10;
}
