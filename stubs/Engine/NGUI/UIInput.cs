// Stand-in for NGUI's UIInput: a text field keeping its value and selection.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	string _value = "";

	public bool isSelected { get; set; }

	public string value
	{
		get { return _value; }
		set { _value = value ?? ""; }
	}
}
