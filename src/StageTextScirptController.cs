using UnityEngine;
using System;


/// <summary>
/// The numbered script texts: index n is TextManager's "TEXT_LIST_n" in the loaded language.
/// </summary>
public class StageTextScirptController
{
	#region singleton
	private static StageTextScirptController _instance;

	public static StageTextScirptController Instance
	{
		get
		{
			if (_instance == null)
				_instance = new StageTextScirptController();
			return _instance;
		}
	}
	#endregion


	/// <summary>
	/// Loads the text table, if it is not loaded yet, before the first text is asked for.
	/// </summary>
	public void Init()
	{
		TextManager textManager = TextManager.Instance;
	}

	public string GetTextIndex(int index)
	{
		return TextManager.Instance.GetText("TEXT_LIST", index);
	}

	/// <summary>
	/// A named script text: "TEXT_LIST_" and the value's name.
	/// </summary>
	public string GetTextIndex(RequestText index)
	{
		return TextManager.Instance.GetText("TEXT_LIST", index.ToString());
	}
}
