/*
 * Quit-confirmation popup. Open dims the screen, freezes time and turns off the effect camera.
 * Closed and No both go to ProcessCancel, which reverses each of these. Yes plays a click and
 * quits the application.
 */
using UnityEngine;

public class QuitPopUpController : MonoBehaviour {
	
	GameObject _blackBoard;
	
	void Awake()
	{
		_blackBoard = transform.FindChild("Sprite (BlackBg)").gameObject;
		
		UIEventListener.Get(transform.FindChild("Sprite (Popup)/Button (Closed)").gameObject).onClick	+= ProcessCancel;
		UIEventListener.Get(transform.FindChild("Sprite (Popup)/Button (No)").gameObject).onClick	+= ProcessCancel;
		UIEventListener.Get(transform.FindChild("Sprite (Popup)/Button (Yes)").gameObject).onClick	+= ProcessOK;
		
	}
	
	public void Open()
	{
		_blackBoard.SetActive(true);
		TweenAlpha.Begin(_blackBoard, 0.2f, 0.62f);
		
		Time.timeScale = 0f;
		
		gameObject.SetActive(true);
		
		EffectManager.GetSharedInstance().EffectCameraOnOff(false);
	}
	
	void ProcessCancel(GameObject obj)
	{
		AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/resuseSE/Pmg_e_btn", 1.0f);
		Time.timeScale = 1f;
		// Resetting alpha to 0 makes the next Open fade in from transparent.
		_blackBoard.GetComponent<UISprite>().alpha = 0f;
		_blackBoard.SetActive(false);
		gameObject.SetActive(false);
		EffectManager.GetSharedInstance().EffectCameraOnOff(true);
	}
	
	void ProcessOK(GameObject obj)
	{
		AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/resuseSE/Pmg_e_btn", 1.0f);
		Application.Quit();
	}
}
