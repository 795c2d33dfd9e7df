// Stand-in for NGUI's UITweener: runs a tween over frames in real time (also while paused), then calls its finish handlers once.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method
	{
		Linear,
		EaseIn,
	}

	public Method method = Method.Linear;
	public float duration = 1f;

	readonly List<EventDelegate.Callback> _onFinished = new List<EventDelegate.Callback>();
	float _factor;

	public void SetOnFinished(EventDelegate.Callback del)
	{
		_onFinished.Clear();
		AddOnFinished(del);
	}

	public void AddOnFinished(EventDelegate.Callback del)
	{
		if (del != null)
		{
			_onFinished.Add(del);
		}
	}

	protected void Restart()
	{
		_factor = 0f;
		enabled = true;
	}

	protected abstract void Sample(float factor);

	void Update()
	{
		_factor = duration > 0f ? _factor + Driver.FrameStep / duration : 1f;
		float f = Math.Min(1f, _factor);
		Sample(method == Method.EaseIn ? f * f : f);
		if (_factor < 1f)
		{
			return;
		}
		enabled = false;
		List<EventDelegate.Callback> finished = new List<EventDelegate.Callback>(_onFinished);
		_onFinished.Clear();
		foreach (EventDelegate.Callback callback in finished)
		{
			callback();
		}
	}
}
