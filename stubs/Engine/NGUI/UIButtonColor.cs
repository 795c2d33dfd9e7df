// Stand-in for NGUI's UIButtonColor: the button's default color.
using UnityEngine;

public class UIButtonColor : UIWidgetContainer
{
	public Color defaultColor { get; set; }
}
