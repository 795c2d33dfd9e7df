// Stand-in for NGUI's UIPanel: keeps its alpha, depth and clip height.
using System;
using UnityEngine;

public class UIPanel : UIRect
{
	float _alpha = 1f;
	float _height = Screen.height;

	public int depth { get; set; }

	public override float alpha
	{
		get { return _alpha; }
		set { _alpha = Math.Max(0f, Math.Min(1f, value)); }
	}

	public float height
	{
		get { return _height; }
	}

	public void SetRect(float x, float y, float width, float height)
	{
		_height = height;
	}
}
