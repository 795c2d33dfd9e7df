// Stand-in for NGUI's UIWidget: keeps color, alpha, depth, size and texture as set.
using System;
using UnityEngine;

public class UIWidget : UIRect
{
	public int depth { get; set; }
	public Texture mainTexture { get; set; }
	public Material material { get; private set; }
	public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
	public int width { get; set; } = 100;
	public int height { get; set; } = 100;

	public override float alpha
	{
		get { return color.a; }
		set { Color c = color; c.a = Math.Max(0f, Math.Min(1f, value)); color = c; }
	}

	public void SetDimensions(int w, int h)
	{
		width = w;
		height = h;
	}

	// Sizing a widget to its art needs the art; placeholders keep their size.
	public void MakePixelPerfect()
	{
	}
}
