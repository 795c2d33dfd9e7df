// Stand-in for NGUI's UIWidget: keeps color, alpha, depth, size and texture as set.
using System;
using UnityEngine;

public class UIWidget : UIRect
{
	Color _color = new Color(1f, 1f, 1f, 1f);
	int _width = 100;
	int _height = 100;

	public int depth { get; set; }
	public virtual Texture mainTexture { get; set; }
	public Material material { get; private set; }

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	public override float alpha
	{
		get { return _color.a; }
		set { Color c = _color; c.a = Math.Max(0f, Math.Min(1f, value)); _color = c; }
	}

	public int width
	{
		get { return _width; }
		set { _width = value; }
	}

	public int height
	{
		get { return _height; }
		set { _height = value; }
	}

	public void SetDimensions(int w, int h)
	{
		_width = w;
		_height = h;
	}

	// Sizing a widget to its art needs the art; placeholders keep their size.
	public void MakePixelPerfect()
	{
	}
}
