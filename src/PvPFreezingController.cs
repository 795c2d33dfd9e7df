/*
 * Network-wait popup for PvP. Instance lazily loads the prefab under the UI camera and adds this
 * component, and Start then drops the popup in and fades the backdrop. Once the drop-in finishes,
 * Update counts a 60-second gauge and label down from 55, because _currentTime begins at 5. Close
 * slides the popup back and destroys the whole object when that tween ends. GetSharedInstance
 * returns the existing instance without creating one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PvPFreezingController : MonoBehaviour
{
	GameObject _blackBoard;
	GameObject _tweenObject;
	UISlider	_timeslider;
	UILabel		_timeLabel;

	bool		_isStart;

	float		_currentTime = 5f;
	float		_tipMaxTime = 3f;
	int			_maxTime = 60;

	UILabel		_pvpTipLabel;
	
	List<string> textList = new List<string>();
	
	float _tiptimer;
	
	int _tipcurrentIndex;

	static PvPFreezingController _instance = null;
	public static PvPFreezingController Instance
	{
		get
		{
			if(_instance == null)
			{
				GameObject Prefab_temp = Instantiate(Resources.Load("Prefabs/02_UI_PVP/UI_PVP_Popup_Network")) as GameObject;
				Prefab_temp.transform.parent = UICamera.mainCamera.transform;
				Prefab_temp.transform.localScale = Vector3.one;
				Prefab_temp.transform.localPosition = Vector3.zero;
				_instance = Prefab_temp.AddComponent<PvPFreezingController>();
			}
			return _instance;
		}
	}

	public static PvPFreezingController GetSharedInstance()
	{
		return _instance;
	}

	void Awake()
	{
		_blackBoard		= transform.FindChild("Sprite_Black").gameObject;
		_tweenObject	= transform.FindChild("PopUpObject").gameObject;
		// Parks the popup far above the screen so Start can ease it down to y = -140.
		_tweenObject.transform.localPosition = new Vector3(0f, 1500f, 0f);
		_timeslider		=  transform.FindChild("PopUpObject/Sprite_Popup/Sprite_Gauge").GetComponent<UISlider>();
		_timeLabel		= transform.FindChild("PopUpObject/Sprite_Popup/Label_Time").GetComponent<UILabel>();
	}

	void Start()
	{
		TweenManager.GetSharedInstance().PositionEase(_tweenObject, TweenManager.EaseType.EaseOutBounce2, new Vector3(0f, -140f, 0f), 0.3f, true, openend);
		
		TweenAlpha.Begin(_blackBoard, 0.3f, 0.95f);
	}

	void openend(System.Object obj)
	{
		// Tween callback: the countdown starts only after the drop-in has ended.
		_isStart = true;
	}

	public void Open()
	{

	}

	public void Close()
	{
		TweenManager.GetSharedInstance().PositionEase(_tweenObject, TweenManager.EaseType.EaseOutBounce2, Vector3.zero, 0.1f, true, closeend);
		
		TweenAlpha.Begin(_blackBoard, 0.1f, 0f);
	}
	
	void closeend(System.Object obj)
	{
		Destroy(gameObject);
	}

	void Update()
	{
		if(_isStart)
		{
			_currentTime += Time.deltaTime;
			// The label shows whole seconds left, so at _currentTime 5.7 it reads 54. The slider
			// runs from 55/60 ≈ 0.92 down toward 0.
			_timeLabel.text = (int)(60f - _currentTime) + "초";
			_timeslider.value = (60f-_currentTime) / 60f;
			
			// At 60 s the countdown stops and resets to 5 but does not restart. The popup is not
			// closed here.
			if((int)_currentTime >= _maxTime)
			{
				_isStart = false;
				_currentTime = 5f;
			}
		}
	}
}
