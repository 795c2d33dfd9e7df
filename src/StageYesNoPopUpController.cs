/*
 * Shows a two-button yes/no popup over a dimmed background, with title and body text picked by
 * popup type, and routes each button to a handler supplied by the caller. Open is ignored while
 * isOpen is set. Close slides the panel back up, fades the background and restores the effect
 * camera, and TweenEnd hides the object when the slide ends.
 */
using UnityEngine;


public class StageYesNoPopUpController : MonoBehaviour {
	private static StageYesNoPopUpController _instance;

	private Common.NVoidEventHandler hdr;
	private Common.NVoidEventHandler _cancelhdr;

	private GameObject _blackBoard;
	private GameObject _popupObject;

	private UILabel _textboxlabel;
	private UILabel _textTitelLabel;

	/// <summary>
	/// Blocks a second Open while the popup is up; Close, ConfirmButton and TweenEnd clear it.
	/// </summary>
	private bool isOpen;

	public static StageYesNoPopUpController Instance {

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
		_textTitelLabel = _popupObject.transform.FindChild("Label_Title").GetComponent<UILabel>();

		UIEventListener.Get(_popupObject.transform.FindChild("Button_Confirm").gameObject).onClick += ConfirmButton;
		UIEventListener.Get(_popupObject.transform.FindChild("Button_Close").gameObject).onClick += CancelButton;
	}
	
	public void Open(Common.GameDefaultPopUpType type,Common.NVoidEventHandler hdrs,Common.NVoidEventHandler cancelhdr = null) {
		if(isOpen) {
			return;
		}

		_popupObject.transform.localPosition = new Vector3(0,800);
		gameObject.SetActive(true);
		TweenAlpha.Begin(_blackBoard,0.2f,0.64f);
		TweenManager.GetSharedInstance().PositionEase(_popupObject,TweenManager.EaseType.EaseOutBounce2,Vector3.one,0.3f);
		hdr = hdrs;
		_cancelhdr = cancelhdr;
		// Retry uses its own title and body. The other listed types share the notice title from
		// TextManager, and any type not listed leaves the previous labels unchanged.
		if(type == Common.GameDefaultPopUpType.Retry) {
			_textTitelLabel.text = StageTextScirptController.Instance.GetTextIndex(5);
			_textboxlabel.text = StageTextScirptController.Instance.GetTextIndex(6);
		}else if(type == Common.GameDefaultPopUpType.AppQuit) {

			_textTitelLabel.text = TextManager.Instance.GetText("PVPNOTICE_TITLE");
			_textboxlabel.text = StageTextScirptController.Instance.GetTextIndex(12);
		}else if(type == Common.GameDefaultPopUpType.GameOut) {

			_textTitelLabel.text = TextManager.Instance.GetText("PVPNOTICE_TITLE");
			_textboxlabel.text = StageTextScirptController.Instance.GetTextIndex(13);
		}else if(type == Common.GameDefaultPopUpType.GameRetry) {
			_textTitelLabel.text = TextManager.Instance.GetText("PVPNOTICE_TITLE");
			_textboxlabel.text = StageTextScirptController.Instance.GetTextIndex(14);
		}else if(type == Common.GameDefaultPopUpType.PVPLose) {
			
			_textTitelLabel.text = TextManager.Instance.GetText("PVPNOTICE_TITLE");
			_textboxlabel.text = StageTextScirptController.Instance.GetTextIndex(148);
		}

		isOpen = true;

		EffectManager.GetSharedInstance().EffectCameraOnOff(false);
	}

	public void Close() {
		TweenAlpha.Begin(_blackBoard,0.2f,0f);
		TweenManager.GetSharedInstance().PositionEase(_popupObject,TweenManager.EaseType.EaseOutBounce2,new Vector3(0,800),0.3f,true,TweenEnd);
		// isOpen is cleared at once, not when the slide ends, so Open can be called again while
		// the panel is still moving up.
		isOpen = false;
		EffectManager.GetSharedInstance().EffectCameraOnOff(true);
		AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/resuseSE/Pmg_e_btn",1f);
	}

	void TweenEnd(System.Object obj) {
		gameObject.SetActive(false);
		isOpen = false;

	}

	/// <summary>
	/// Confirm does not slide the panel away; it clears isOpen and runs the handler, and the panel
	/// stays until Close is called.
	/// </summary>
	void ConfirmButton(GameObject obj) {
		isOpen = false;
		AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/resuseSE/Pmg_e_btn",1f);

		if(hdr != null) {
			hdr();
		}
	}

	/// <summary>
	/// The cancel handler runs before Close starts the slide, and Close is reached even when no
	/// cancel handler was given.
	/// </summary>
	void CancelButton(GameObject obj) {
		if(_cancelhdr != null) {
			_cancelhdr();
		}
		Close();
	}

}
