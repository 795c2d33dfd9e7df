// Stand-in for NGUI's TweenWidth: changes a widget's width.
using System;

public class TweenWidth : UITweener
{
	public int from;
	public int to;

	public static TweenWidth Begin(UIWidget widget, float duration, int width)
	{
		TweenWidth tween = Begin<TweenWidth>(widget.gameObject, duration);
		tween.from = widget.width;
		tween.to = width;
		return tween;
	}

	protected override void Sample(float factor)
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null)
		{
			widget.width = (int)Math.Round(from + (to - from) * factor);
		}
	}
}
