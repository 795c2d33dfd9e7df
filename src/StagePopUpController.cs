/*
 * Shows a one-button notice over a dimmed background for stage events such as a wall, a one-block
 * case or a locked item, and resumes play when it is dismissed. Open fills the title and body from
 * the popup type and slides the panel down from above. Either button runs BuyConfirm, which
 * applies the type's effect, slides the panel away and calls the stored handler. TweenEnd hides
 * the object once the slide ends.
 */
using UnityEngine;

public class StagePopUpController : MonoBehaviour {

	private static StagePopUpController _instance;

	private Common.NVoidEventHandler hdr;

	private GameObject _blackBoard;
	private GameObject _popupObject;

	private Common.GamePopUpType gamepopuptype;

	private UILabel _textboxlabel;
	private UILabel _textboxTitleLabel;

	private bool isOpen;

	public static StagePopUpController Instance {

		get {
			return _instance;
		}

	}
	 
	void Awake() {
		_instance = this;

		_blackBoard = transform.FindChild("Sprite (Bg_Black)").gameObject;
		_blackBoard.GetComponent<UISprite>().alpha = 0f;

		_popupObject = transform.FindChild("Sprite (Popup)").gameObject;

		_textboxlabel = _popupObject.transform.FindChild("Label").GetComponent<UILabel>();
		_textboxTitleLabel = _popupObject.transform.FindChild("Label_Title").GetComponent<UILabel>();

		// Both buttons share one handler, so closing and confirming have the same effect.
		UIEventListener.Get(_popupObject.transform.FindChild("Button_Confirm").gameObject).onClick += BuyConfirm;
		UIEventListener.Get(_popupObject.transform.FindChild("Button_Close").gameObject).onClick += BuyConfirm;

	}
	
	public void Open(Common.GamePopUpType type,Common.NVoidEventHandler hdrs, Common.ItemType itemsType = Common.ItemType.MAX) {

		gameObject.SetActive(true);
		hdr = hdrs;
		gamepopuptype = type;
		isOpen = true;

		_popupObject.transform.localPosition = new Vector3(0,800,0);
		TweenAlpha.Begin(_blackBoard,0.2f,0.64f);


		_textboxTitleLabel.text = StageTextScirptController.Instance.GetTextIndex(9);

		if(gamepopuptype == Common.GamePopUpType.Wall) {
			_textboxlabel.text = StageTextScirptController.Instance.GetTextIndex(7);
		}else if(gamepopuptype == Common.GamePopUpType.OneBlock) {
			_textboxlabel.text = StageTextScirptController.Instance.GetTextIndex(8);
		}else if(gamepopuptype == Common.GamePopUpType.ItemLock) {
			int _stage = GamePlayManager.Instance._stage;
			string tstrtext = string.Empty;
			// For a locked item, the body is a short prefix chosen by item type followed by text
			// 88. Item types other than the three listed get an empty prefix.
			if(itemsType == Common.ItemType.ONEBLOCK) {
				tstrtext = "13";
			}else if(itemsType == Common.ItemType.ONELINE) {
				tstrtext = "18";
			}else if(itemsType == Common.ItemType.CARD1PLUS) {
				tstrtext = "27";
			}
			_textboxlabel.text = tstrtext + StageTextScirptController.Instance.GetTextIndex(88);
		}

		TweenManager.GetSharedInstance().PositionEase(_popupObject,TweenManager.EaseType.EaseOutBounce2,Vector3.one,0.3f);
	}

	/// <summary>
	/// Update runs only while this object is active, so the effect camera is held off while the
	/// popup shows. TweenEnd deactivates the object before switching the camera back on.
	/// </summary>
	void Update() {
		if(isOpen) {
			EffectManager.GetSharedInstance().EffectCameraOnOff(false);
		}
	}

	void BuyConfirm(GameObject obj) {
		if(gamepopuptype == Common.GamePopUpType.Wall) {
			// The wall case grants five extra moves. In PvE it also hands the turn back to the
			// player, with all cards enabled and no card move pending.
			GamePlayManager.Instance.PlusMoveCount(5);
			GamePlayManager.Instance.SetGameState(Common.GameState.GamePlay);
			if(GamePlayManager.Instance.GetGameType() == Common.GameType.PVE) {
				GamePlayManager.Instance.ChangeTurn(Common.Phase.MyTurn);
				GamePlayManager.Instance.GetGameCardManager().SetEnableAllCards(true);
				GamePlayManager.Instance.GetGameCardManager().SetCardMoveState(Common.GameCardMoveState.NONE);
			}

			isOpen = true;
		}else{
			isOpen = true;
			StageUIManager.GetSharedInstance().GameItemSetting(false);
			GamePlayManager.Instance.SetGameState(Common.GameState.GamePlay);
		}

		TweenAlpha.Begin(_blackBoard,0.2f,0f);
		TweenManager.GetSharedInstance().PositionEase(_popupObject,TweenManager.EaseType.EaseOutBounce2,new Vector3(0,800,0),0.3f,true,TweenEnd);

		// The handler runs as the close slide starts, not when it ends.
		if(hdr != null) {
			hdr();
		}
	}

	void TweenEnd(System.Object obj) {
		gameObject.SetActive(false);
		EffectManager.GetSharedInstance().EffectCameraOnOff(true);
		isOpen = true;
	}
}
