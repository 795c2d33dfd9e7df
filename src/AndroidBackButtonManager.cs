using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The phone's back key: screens and popups push a callback when they open and remove it when
/// they close; the key runs only the callback on top.
/// </summary>
public class AndroidBackButtonManager : MonoBehaviour
{
	#region Instance
	private static AndroidBackButtonManager _sharedInstance = null;

	public static AndroidBackButtonManager GetSharedInstance()
	{
		if (_sharedInstance == null)
		{
			_sharedInstance = new GameObject("AndroidBackButtonManager").AddComponent<AndroidBackButtonManager>();
			DontDestroyOnLoad(_sharedInstance.gameObject);
		}

		return _sharedInstance;
	}
	#endregion

	public delegate void VoidCallback();

	// Off while an ad or a roulette spin runs.
	public bool _isEnabled = true;

	private List<VoidCallback> _backButtonEvents = new List<VoidCallback>();

	#region Method
	public void SetBackButtonEvent(VoidCallback callback)
	{
		_backButtonEvents.Add(callback);
	}

	public void RemoveBackButtonEvent(VoidCallback callback)
	{
		int index = _backButtonEvents.LastIndexOf(callback);
		if (index >= 0)
			_backButtonEvents.RemoveAt(index);
	}

	public void ClearBackButtonEvent()
	{
		_backButtonEvents.Clear();
	}
	#endregion

	void Update()
	{
		if (_isEnabled && _backButtonEvents.Count > 0 && Input.GetKeyDown(KeyCode.Escape))
		{
			VoidCallback top = _backButtonEvents[_backButtonEvents.Count - 1];
			if (top != null)
				top();
		}
	}
}
