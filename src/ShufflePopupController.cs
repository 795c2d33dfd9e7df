/*
 * Shuffle notice popup. Open fades the backdrop in, pops the panel from zero to full scale with a
 * bounce and turns off the effect camera. Close reverses the fade and the scale and turns the
 * camera back on. Its tween callback, CloseEnd, deactivates the object once the shrink ends.
 */
using UnityEngine;

public class ShufflePopUpController : MonoBehaviour
{
	
	GameObject _blackboard;
	GameObject _popupObject;
	void Awake()
	{
		_popupObject = transform.FindChild("PopUpObject").gameObject;
		_blackboard = transform.FindChild("Sprite_Black").gameObject;
	}
	
	public void Open()
	{
		TweenAlpha.Begin(_blackboard, 0.2f, 0.62f);
		// Starting from zero scale makes every Open grow from nothing, even if a previous Close
		// did not finish.
		_popupObject.transform.localScale = Vector3.zero;
		TweenManager.GetSharedInstance().ScaleEase(_popupObject, TweenManager.EaseType.EaseOutBounce, Vector3.one, 0.3f);
		EffectManager.GetSharedInstance().EffectCameraOnOff(false);
	}
	
	public void Close()
	{
		TweenAlpha.Begin(_blackboard, 0.2f, 0f);
		TweenManager.GetSharedInstance().ScaleEase(_popupObject, TweenManager.EaseType.EaseOutCirc, Vector3.zero, 0.3f, CloseEnd);
		EffectManager.GetSharedInstance().EffectCameraOnOff(true);
	}
	
	void CloseEnd(System.Object obj)
	{
		gameObject.SetActive(false);
	}
}
