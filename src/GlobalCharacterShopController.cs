/*
 * Shows the costume shop as a full-screen popup. Unlike the other global controllers, Instance
 * spawns a new prefab on every non-null call and overwrites the static reference. Awake builds a
 * two-column grid with one item per costume flagged for display. Start drops the panel in from
 * above, fades in the dark background and registers the Android back handler. Closing reverses
 * this, removes the handler, and after the tween re-enables the main menu's UI manager and
 * destroys the popup.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlobalCharacterShopController : SceneBehaviour
{
	private const string		_prefabPath = "Prefabs/00_UI_New/UI_Character_Shop";
	private const string		_itemPrefabPath = "Prefabs/01_UI_Item/Item_Character";

	private Common.NVoidEventHandler callbackHdr;
	private List<GlobalCharacterShopItem> _costumeShopList = new List<GlobalCharacterShopItem>();

	private GameObject			_tweenObject;
	private UIScrollView		_scrollView;
	private UISprite			_backgroundSprite;
	private UIButton			_closeButton;

	public bool 				_isTutorial;

	private static GlobalCharacterShopController _instance = null;

	public static GlobalCharacterShopController Instance(Transform t)
	{
		if (t == null)
			return null;

		_instance = SceneBehaviour.AddStaticChild(t, _prefabPath).AddComponent<GlobalCharacterShopController>();

		return _instance;
	}

	public static GlobalCharacterShopController GetInstance()
	{
		return _instance;
	}

	void Awake()
	{
		_tweenObject			= transform.FindChild("TweenObject").gameObject;
		// The panel starts 1000 units above its final position so the opening tween in Start can
		// slide it to zero.
		_tweenObject.transform.localPosition = new Vector3(0, 1000, 0);

		_scrollView				= transform.FindChild("TweenObject/Scroll View").GetComponent<UIScrollView>();

		List<CostumeInfo> displayCostumeList = UserInformationManager.GetSharedInstance().GetCostumesInfo().FindAll
		(
			delegate(CostumeInfo istype)
			{
				bool flag = true;
				return istype.IsDisplay == flag;
			}
		);

		for (int i = 0; i < displayCostumeList.Count; ++i)
		{
			GameObject tmpItem = Instantiate(Resources.Load(_itemPrefabPath)) as GameObject;
			tmpItem.AddComponent<GlobalCharacterShopItem>().SetCostumeIndex(displayCostumeList[i].GetCostumeIndex());
			_costumeShopList.Add(tmpItem.GetComponent<GlobalCharacterShopItem>());

			tmpItem.name = "Costume_" + i;

			tmpItem.transform.parent = _scrollView.transform;
			tmpItem.transform.localScale = Vector3.one;

			// Even indices go in the left column and odd in the right, and each row is 386 lower.
			// Example: i=0 is (-142, 208), i=1 is (142, 208), i=2 is (-142, -178).
			int widthPos = (i % 2 == 0) ? -142 : 142;
			int heightPos = 208 - (i / 2) * 386;

			tmpItem.transform.localPosition = new Vector3(widthPos, heightPos, 0);
		}

		_backgroundSprite		= transform.FindChild("Sprite_Black").GetComponent<UISprite>();

		_closeButton			= transform.FindChild("TweenObject/Popup/Button_Close").GetComponent<UIButton>();
		UIEventListener.Get(_closeButton.gameObject).onClick += ProcessCloseButton;
	}

	void Start()
	{
		TweenManager.GetSharedInstance().PositionEase(_tweenObject, TweenManager.EaseType.EaseOutBack, Vector3.zero, 0.3f, true, null, null);
		TweenAlpha.Begin(_backgroundSprite.gameObject, 0.3f, 1.0f);

		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Popup);

		AndroidBackButtonManager.GetSharedInstance().SetBackButtonEvent(BackButtonEvent);
	}

	void Init()
	{


	}

	/// <summary>
	/// Clears the tutorial flag and turns scrolling back on.
	/// </summary>
	public void TutorialEnd()
	{
		_isTutorial = false;
		_scrollView.enabled = true;
	}

	/// <summary>
	/// The close button is disabled at once so repeated taps cannot start more closing tweens. The
	/// back-button handler also arrives here, with a null sender.
	/// </summary>
	public void ProcessCloseButton(GameObject sender)
	{
		_closeButton.isEnabled = false;

		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
		TweenManager.GetSharedInstance().PositionEase(_tweenObject, TweenManager.EaseType.EaseInBack, new Vector3(0, 1000, 0), 0.3f, true, EndCloseTween, null);
		TweenAlpha.Begin(_backgroundSprite.gameObject, 0.3f, 0.0f);
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Popup);

		AndroidBackButtonManager.GetSharedInstance().RemoveBackButtonEvent(BackButtonEvent);
	}

	/// <summary>
	/// Asks every shop item to refresh itself, in creation order.
	/// </summary>
	public void CostumeListRefresh()
	{
		for (int i = 0; i < _costumeShopList.Count; ++i)
			_costumeShopList[i].Refresh();
	}

	/// <summary>
	/// Runs when the closing slide ends. The main menu's UI manager is enabled again before the
	/// popup is destroyed.
	/// </summary>
	void EndCloseTween(System.Object sender)
	{
		if (GlobalMainMenuManager.GetInstance() != null)
		{
			GlobalMainMenuManager.GetInstance().SetEnableTkUIManager(true);
		}

		Destroy(gameObject);
	}

	void BackButtonEvent()
	{
		ProcessCloseButton(null);
	}
}
