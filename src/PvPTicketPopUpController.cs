/*
 * Shows a popup when the player lacks PvP tickets and offers to buy one with gems: a regular
 * ticket needs a positive gem balance, a gold ticket at least three gems. Instance adds the prefab
 * and attaches this component. SetConfirmEvent must then be called before Start runs, because
 * Start reads isGold to switch the ticket sprite and cost label before sliding the popup in.
 * Confirm sends a PvPBuyTicket request; on success the currency display is refreshed and a notice
 * appears whose callback runs the caller's handler and closes the popup. If the player lacks gems,
 * the popup either shows a notice or offers the gem shop.
 */
using UnityEngine;

public class PvPTicketPopUpController : SceneBehaviour
{
	private const string		_rootPrefabPath = "Prefabs/0_UI/PVP/Popup_PVP_TICKET_NOT_ENOUGH";
	
	private GameObject			_blackBG;
	private UIButton			_Gobutton;
	private GameObject			_closeButton;
	
	/// <summary>
	/// The caller's handler, run from ConfirmTicket once the successful purchase notice is
	/// acknowledged.
	/// </summary>
	private Common.NVoidEventHandler _hdr;

	/// <summary>
	/// False means a regular ticket. SetConfirmEvent sets it; Start, GoButton and both purchase
	/// delegates read it.
	/// </summary>
	private bool				isGold = false;

	private UISprite			_ticketSprite;

	private static PvPTicketPopUpController	_instance = null;
	
	public static PvPTicketPopUpController Instance( Transform t )
	{
		if ( t == null )
		{
			return null;
		}		
		
		_instance = SceneBehaviour.AddStaticChild( t, _rootPrefabPath ).AddComponent<PvPTicketPopUpController>();
		
		return _instance;
	}
	
	public static PvPTicketPopUpController GetInstance()
	{
		return _instance;
	}
	
	private void Awake()
	{
		// Starts 1000 units up; Start eases the popup to zero and ClosedButton eases it back to
		// this offset.
		transform.localPosition = new Vector3 (0, 1000, 0);

		_blackBG				  = transform.FindChild("Sprite (Bg_Black)").gameObject;
		_Gobutton				  = transform.FindChild( "Sprite (Popup)/Button_Confirm").GetComponent<UIButton>();
		_closeButton			  = transform.FindChild( "Sprite (Popup)/Button_Close").gameObject;
		
		UIEventListener.Get( _Gobutton.gameObject ).onClick += GoButton;
		UIEventListener.Get( _closeButton ).onClick += ClosedButton;
		
		_ticketSprite			= transform.FindChild ("Sprite/Sprite").GetComponent<UISprite> ();
	}
	
	// Use this for initialization
	private void Start () 
	{
		// Only the gold variant changes the widgets; the regular variant keeps the prefab's sprite
		// and label.
		if (isGold) {
			_ticketSprite.spriteName = "img_pvp_gacha_getitem_goldticket";
			_Gobutton.transform.FindChild("CountLabel").GetComponent<UILabel>().text = "x3";
		}

		TweenManager.GetSharedInstance().PositionEase( gameObject, TweenManager.EaseType.EaseOutBack, Vector3.zero, 0.3f, true );
		TweenAlpha.Begin(_blackBG.gameObject, 0.3f, 1f);
		UISoundManager.GetShardInstance ().PlayEffect (UISoundManager.SoundType.Popup);
	}

	public void SetConfirmEvent(Common.NVoidEventHandler hdr, bool gold = false)
	{
		_hdr = hdr;
		isGold = gold;
	}


	private void GoButton( GameObject go )
	{
		// The gem balance decides the branch: with 2 gems a regular ticket goes to BuyTicket, but
		// a gold ticket falls through to the shop or notice branches.
		if (isGold == false && UserInformationManager.GetSharedInstance ().GetWallet ().GetGem () > 0)
		// 크리스탈
		{
			// Disabled so a second click cannot send a duplicate purchase; after success the popup
			// closes rather than enabling it again.
			_Gobutton.isEnabled = false;
			BuyTicket();
		}
		else if(isGold && UserInformationManager.GetSharedInstance ().GetWallet ().GetGem () >= 3)
		{
			_Gobutton.isEnabled = false;
			BuyTicket();
		}
		else if (UserInformationManager.GetSharedInstance ().GetIsGuestShopOff ()) {
			PopUpController.Instance( transform.parent, TextManager.Instance.GetText ("PVPNOTICE_TITLE"), StageTextScirptController.Instance.GetTextIndex( 144 ), false, null ); 
		}
		else
		{
			PopUpController.Instance( transform.parent, TextManager.Instance.GetText ("PVPNOTICE_TITLE"), StageTextScirptController.Instance.GetTextIndex( 26 ), true, OpenShopCrystal ); 
		}
		
	}

	private void OpenShopCrystal( bool isBuy )
	{
		// Declining the shop offer leaves this popup open.
		if( !isBuy ) return;
		
		// Closes this popup first, then opens the gem shop under the same parent.
		ClosedButton(null);

		GlobalGoodShopController.Instance(transform.parent, GlobalGoodShopController.GlobalGoodShopType.Gem, 0);
	}
	
	private void ClosedButton( GameObject obj )
	{
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
		TweenManager.GetSharedInstance().PositionEase( gameObject, TweenManager.EaseType.EaseInBack, new Vector3(0f, 1000f, 0), 0.3f, true, EndCloseTween);
		TweenAlpha.Begin(_blackBG.gameObject, 0.3f, 0f);
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Popup);
	}
	
	private void EndCloseTween( object sender )
	{
		Destroy (gameObject);
	}

	// Update is called once per frame
	private void Update () 
	{
		
	}

	private void BuyTicket()
	{
		WebServerManagerInstance web = WebServerManagerInstance.Instance ();
		WebServerManagerInstance.RequstDelegate del = delegate() {
			WebProtocol.ToServer.PvPBuyTicket send = new WebProtocol.ToServer.PvPBuyTicket();

			// The gold flag is set only for gold purchases; a regular purchase leaves it at its
			// default.
			if(isGold == true)
			{
				send.gold = true;
			}
			return send;
		};
		
		WebServerManagerInstance.ResponseDelegate response = delegate(WebProtocol.Response res) {
			WebProtocol.ToClient.PvPBuyTicket receive = res as WebProtocol.ToClient.PvPBuyTicket;
			if (receive.code == 0) {
				if(GlobalTopGoodController.GetInstance() != null)
				{
					GlobalTopGoodController.GetInstance().UpdateMoney();
				}
				// Gold and regular purchases show different success text, but both continue to
				// ConfirmTicket.
				if(isGold == true)
				{
					PopUpController.Instance( transform.parent, TextManager.Instance.GetText ("PVPNOTICE_TITLE"),
					                         StageTextScirptController.Instance.GetTextIndex( 226 ), false, ConfirmTicket );
				}
				else
				{
					PopUpController.Instance( transform.parent, TextManager.Instance.GetText ("PVPNOTICE_TITLE"),
					                         StageTextScirptController.Instance.GetTextIndex( 183 ), false, ConfirmTicket );
				}
			} else if 
				(WebProtocolErrorManager.ManagingWebWebProtocolError( transform.parent, receive.code, Error )) 
			{
				
			} else {
				// Codes the error manager does not handle show the generic error popup.
				PopUpController.InstanceUnknownError (transform.parent);
			}
		};
		
		// If the request cannot be started, the progress indicator is ended and a network error
		// popup is shown with no retry callback.
		if( web.AsyncProcess( del, response ) == false )
		{
			ProtocolProgressManager.GetSharedInstance( transform.parent ).End();	
			PopUpController.Instance( transform.parent, TextManager.Instance.GetText ("ERR_POP_TITLE_NETWORK_ERROR"), 
			                         TextManager.Instance.GetTextFormat ("ERR_POP_TEXT_NETWORK_ERROR", new object[1] {203} ), false );
		} 
	}
	
	private void ConfirmTicket( bool ison )
	{
		// The handler is optional; the popup closes whether or not one was set.
		if (_hdr != null)
			_hdr ();

		ClosedButton (null);
	}
	
	private void Error( bool ison )
	{
		
	}
}
