/*
 * Shows a purchase popup as a singleton. Instance(t) builds it from a prefab under t on first use,
 * Awake places the panel at local y 1800 over a fully transparent backdrop, and Start eases the
 * panel to the origin while fading the backdrop in. Tapping the close button or the panel itself
 * runs the same close path, which fires the destroy callback, reverses both tweens and destroys
 * the object once the slide ends.
 */
using UnityEngine;

/// <summary>
/// Month first buy popup contoller.
/// 월 최초 1회 구매 시 나타나는 할인 팝업
/// </summary>

public class MonthFirstBuyPopupContoller : SceneBehaviour {
	private static MonthFirstBuyPopupContoller _instance = null;
	/// <summary>
	/// With no parent this only returns the current instance, which is null before the first
	/// creation. With a parent, the prefab is added only if no instance exists yet, so later calls
	/// ignore t.
	/// </summary>
	public static MonthFirstBuyPopupContoller Instance(Transform t = null){
		if(t == null){
			return _instance;
		}

		if(_instance == null){
			GameObject go = AddStaticChild(t, _rootPrefabPath);
			_instance = go.AddComponent<MonthFirstBuyPopupContoller>();
		}
		
		return _instance;
	}

	public static MonthFirstBuyPopupContoller GetInstance(){
		return _instance;
	}

	private const string _rootPrefabPath = "Prefabs/0_UI/Main/Bm_FirstBuy_Month";
	
	public delegate void CallDestroy();
	private MonthFirstBuyPopupContoller.CallDestroy _destroyCallback;

	private GameObject _blackBoardObject;
	private GameObject _tweenObject;
	private UISprite _closeBUtton;
	
	public void SetDestroyCallback(MonthFirstBuyPopupContoller.CallDestroy callback)
	{
		_destroyCallback = callback;
	}
	
	
	void Awake()
	{
		transform.SetLocalPosition(Vector3.zero);
		this._blackBoardObject = transform.FindChild("bg").gameObject;
		this._tweenObject = transform.FindChild("Sprite_FirstBuy_Month").gameObject;
		this._tweenObject.transform.SetLocalPositionY(1800f);
		
		this._closeBUtton = _tweenObject.transform.FindChild("Button").GetComponent<UISprite>();
		
		
		this._blackBoardObject.GetComponent<UISprite>().alpha = 0f;
		
		UIEventListener.Get(this._closeBUtton.gameObject).onClick += CloseButton;
		UIEventListener.Get(this._tweenObject).onClick += GotoShop;
		
	}
	
	
	void Start()
	{
		TweenManager.GetSharedInstance().PositionEase(this._tweenObject, TweenManager.EaseType.EaseOutBack, Vector3.zero, 0.3f, true, null);
		TweenAlpha.Begin(this._blackBoardObject.gameObject, 0.3f, 1f);
		
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Popup);
	}
	
	
	
	
	/// <summary>
	/// The callback runs before the tweens start, so the owner is told while the popup is still on
	/// screen. PopupEnd destroys the popup after the 0.3 second slide back to y 1800.
	/// </summary>
	private void CloseButton(GameObject go)
	{
		if(this._destroyCallback != null)
		{
			this._destroyCallback();
		}
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
		TweenManager.GetSharedInstance().PositionEase(this._tweenObject, TweenManager.EaseType.EaseOutBack, new Vector3(0f, 1800f, 0f), 0.3f, true, PopupEnd);
		TweenAlpha.Begin(this._blackBoardObject.gameObject, 0.3f, 0f);
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Popup);
	}
	


	private void GotoShop(GameObject go)
	{
		this.CloseButton(null);
	}
	
	
	
	private void PopupEnd(object boj)
	{
		Destroy(this.gameObject);
	}
}
