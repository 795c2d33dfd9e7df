/*
 * Shows a notice with a buy button that slides in from the left screen edge. Instance creates it
 * lazily under the stage UI, while GetSharedInstance only returns an existing one and may return
 * null. Tapping the button disables it and asks the stage UI to open the five-move purchase popup.
 * Cancel re-enables the button, and Close slides the notice out and destroys it.
 */
using UnityEngine;
using System.Collections;

public class NpcMove5WarnningMessage : MonoBehaviour
{
	private static NpcMove5WarnningMessage _instance;

	private UIButton _buyItem;

	public static NpcMove5WarnningMessage Instance
	{
		get
		{
			if(_instance == null)
			{
				GameObject go = Instantiate(Resources.Load("Prefabs/0_UI/Game/NOtice5Move_UI")) as GameObject;
				
				go.transform.parent = StageUIManager.GetSharedInstance().transform;
				go.transform.localScale = Vector3.one;
				go.transform.localPosition = Vector3.zero;
				
				_instance = go.AddComponent<NpcMove5WarnningMessage>();
			}
			
			return _instance;
		}
	}

	public static NpcMove5WarnningMessage GetSharedInstance()
	{
		return _instance;
	}


	void Awake()
	{
		_buyItem = transform.FindChild("Button_Item").GetComponent<UIButton>();

		UIEventListener.Get(_buyItem.gameObject).onClick += ProcecessBuyItem;
	}

	public void Init()
	{
	}
	

	private void ProcecessBuyItem(GameObject obj)
	{
		_buyItem.isEnabled = false;
		
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button); 

		StageUIManager.GetSharedInstance().BuyMoveFivePopupOpen(true);
	}

	public void Open()
	{
		// Width in layout units when the height counts as 1136, computed in integers. For
		// 1920×1080 it is 2181120 / 1080 = 2019, so the notice slides from x -939.5 to -769.5.
		float _screenWidth = Screen.width * 1136 / Screen.height; 

		transform.localPosition = new Vector3(-(_screenWidth * 0.5f) + 70.0f, 336.0f, 0.0f); 
		
		TweenManager.GetSharedInstance().PositionEase(gameObject, TweenManager.EaseType.Linear, new Vector3(-(_screenWidth * 0.5f) + 240.0f, 336.0f, 0.0f), 0.3f, true, TextPopUP);
	}
	
	private void TextPopUP(object obj)
	{
		AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_move5", 1.0f); 


	}
	
	public void Cancel()
	{
		_buyItem.isEnabled = true;
	}
	
	public void Close()
	{
		StartCoroutine(delayPopUP()); 
		
		_buyItem.isEnabled = false;
	}
	
	private IEnumerator delayPopUP() 
	{
		float _screenWidth = Screen.width * 1136 / Screen.height; 

		// Slides 200 units past the left edge over 0.2 s; the 1 s wait outlasts the tween before
		// the object is destroyed.
		TweenManager.GetSharedInstance().PositionEase(gameObject, TweenManager.EaseType.Linear, new Vector3(-(_screenWidth * 0.5f) - 200.0f, 336.0f, 0.0f), 0.2f, true);
		
		yield return new WaitForSeconds(1.0f);
		
		Destroy(gameObject);
	}


	void Update()
	{
	}
}
