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

	// The object's tween of type T (added if missing), restarted over duration; the caller sets
	// from and to before the first frame samples them.
	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T tween = go.GetComponent<T>();
		if (tween == null)
		{
			tween = go.AddComponent<T>();
		}
		tween.duration = duration;
		tween._factor = 0f;
		tween.enabled = true;
		return tween;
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
