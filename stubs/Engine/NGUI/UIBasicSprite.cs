// Stand-in for NGUI's UIBasicSprite: the fill amount of sprites and textures.
using System;
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
	float _fillAmount = 1f;

	public float fillAmount
	{
		get { return _fillAmount; }
		set { _fillAmount = Math.Max(0f, Math.Min(1f, value)); }
	}
}
