// Stand-in for NGUI's UIProgressBar: keeps its value (0..1) and foreground widget.
using System;
using UnityEngine;

public class UIProgressBar : UIWidgetContainer
{
	float _value = 1f;

	public UIWidget foregroundWidget { get; set; }

	public float value
	{
		get { return _value; }
		set { _value = Math.Max(0f, Math.Min(1f, value)); }
	}
}
