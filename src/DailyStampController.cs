/*
 * Shows the attendance stamp board as a popup that slides in, marks earlier attended days, plays a
 * stamp effect on today's slot and slides out on close. Instance attaches the controller to a
 * prefab child, and Awake finds the 25 day stamps and hides them. Start runs the slide-in, then
 * InitDailyStamp, then the stamp coroutine. The close button stays disabled from InitDailyStamp
 * until the effect has played. Closing destroys the whole object after the slide-out tween.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DailyStampController : SceneBehaviour
{
	private const string _prefabPath = "Prefabs/0_UI/Main/DailyStamp_UI";

	private List<UISprite> _dailyList;

	private GameObject _stampObject;

	private UIButton _closeButton;

	private UISprite _backgroundSprite;

	/// <summary>
	/// Both reward arrays hold 25 entries, as many as the DAY slots. By index, entry 0 is COIN 100
	/// and entry 9 is COIN 1000.
	/// </summary>
	private UserItemType [] _rewardTypeArray = {UserItemType.COIN,UserItemType.COIN,UserItemType.MOVE3,UserItemType.COIN,UserItemType.GEM,
		UserItemType.COIN,UserItemType.HAND,UserItemType.COIN,UserItemType.COIN,UserItemType.COIN,UserItemType.GEM,UserItemType.GEM,
		UserItemType.GEM,UserItemType.GEM,UserItemType.GEM,UserItemType.GEM,UserItemType.GEM,UserItemType.PIG,UserItemType.GEM,
		UserItemType.ALLSTACK,UserItemType.GEM,UserItemType.BAT,UserItemType.GEM,UserItemType.WIND,UserItemType.GEM};

	private int [] _rewardCountArray = {100,200,1,300,1,300,1,300,300,1000,1,3,1,1,3,1,1,1,1,1,5,1,1,1,10};

	public static DailyStampController Instance(Transform t)
	{
		if (t == null)
			return null;
		
		return AddStaticChild (t, _prefabPath).AddComponent<DailyStampController> ();
	}
	
	private void Awake()
	{
		// Starts 1000 units above the centre so the Start tween can slide it down to the origin;
		// closing tweens back to the same point.
		transform.localPosition = new Vector3(0f,1000f,0f);

		_closeButton = transform.FindChild("Button_Close").GetComponent<UIButton>();

		_backgroundSprite = transform.FindChild("Sprite_Black").GetComponent<UISprite>();

		_dailyList = new List<UISprite>();

		// i runs from 1 to 25, so _dailyList[0] is DAY1's stamp and _dailyList[24] is DAY25's.
		for(int i=1;i<26;i++)
		{
			string path = "DAY"+i+"/Sprite_Stamp";
			_dailyList.Add(transform.FindChild(path).GetComponent<UISprite>());
			transform.FindChild(path).gameObject.SetActive(false);
		}

		_stampObject = transform.FindChild("fx_Stamp").gameObject;
		UIEventListener.Get (_closeButton.gameObject).onClick += ProcessCloseButton;
	}
	
	private void Start()
	{
		TweenManager.GetSharedInstance().PositionEase(gameObject, TweenManager.EaseType.EaseOutBack, Vector3.zero,
		                                              0.3f, true, null);
		UISoundManager.GetShardInstance ().PlayEffect (UISoundManager.SoundType.Popup);
		InitDailyStamp ();

		StartCoroutine(StampAnimation());
	}

	private void InitDailyStamp()
	{
		_closeButton.isEnabled = false;

		// With attend count N, stamps days 1 to N-1 and places the effect on the DAY N slot. For
		// example, N=3 stamps DAY1 and DAY2 and aims at DAY3. N must be between 1 and 25 or the
		// list index falls out of range.
		for(int i=0;i<UserInformationManager.GetSharedInstance().GetAttendCount()-1;i++)
		{
			_dailyList[i].gameObject.SetActive(true);
		}

		_stampObject.transform.localPosition = _dailyList [UserInformationManager.GetSharedInstance ().GetAttendCount () - 1].transform.parent.localPosition;
	}

	private IEnumerator StampAnimation()
	{
		yield return new WaitForSeconds(0.5f);

		_stampObject.SetActive(true);

		_stampObject.transform.GetComponent <Animation>().Play("fx_stamp");

		// Close becomes usable 1.5 s after Start: the 0.5 s delay plus 1 s for the stamp effect.
		yield return new WaitForSeconds(1f);

		_closeButton.isEnabled = true;
	}

	/// <summary>
	/// 종료버튼 처리
	/// </summary>
	private void ProcessCloseButton(GameObject sender)
	{
		Debug.Log (sender.name);

		// Disabled first so repeated taps cannot start a second close tween.
		_closeButton.isEnabled = false;
		UISoundManager.GetShardInstance ().PlayEffect (UISoundManager.SoundType.Button);
		
		TweenManager.GetSharedInstance().PositionEase(gameObject, TweenManager.EaseType.EaseInBack, new Vector3(0f,1000f,0f), 0.3f,	
		                                              true, EndCloseTween);
		
		TweenAlpha.Begin(_backgroundSprite.gameObject, 0.3f, 0f);

		UISoundManager.GetShardInstance ().PlayEffect (UISoundManager.SoundType.Popup);
	}

	/// <summary>
	/// Runs as the slide-out tween's completion callback, so the popup is destroyed only after it
	/// has left the screen.
	/// </summary>
	private void EndCloseTween(object sender)
	{
		Destroy(gameObject);
	}
}
