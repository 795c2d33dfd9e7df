// Stand-in for NGUI's UILabel: a text widget that keeps its text and effect settings.
using UnityEngine;

public class UILabel : UIWidget
{
	string _text = "";

	public string text
	{
		get { return _text; }
		set { _text = value ?? ""; }
	}

	public Color effectColor { get; set; }
	public Vector2 effectDistance { get; set; }
	public Color gradientTop { get; set; }
	public Color gradientBottom { get; set; }
}
