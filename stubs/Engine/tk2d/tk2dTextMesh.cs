// Stand-in for 2D Toolkit's tk2dTextMesh: a text that keeps its text and color.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	string _text = "";

	public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);

	public string text
	{
		get { return _text; }
		set { _text = value ?? ""; }
	}
}
