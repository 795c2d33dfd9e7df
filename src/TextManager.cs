using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;


/// <summary>
/// The text table of the chosen language: Resources/Text/&lt;SystemLanguage name&gt;, a JSON
/// object of key to text. A key missing from that table is read from the English table, and a
/// key missing from both returns the key itself. The chosen language is kept in PlayerPrefs.
/// </summary>
public class TextManager
{
	private const string _languagePrefsKey = "TextLanguage";
	private const string _textPathFormat = "Text/{0}";
	private const SystemLanguage _defaultLanguage = SystemLanguage.English;

	private JSONNode _table;
	private JSONNode _defaultTable;


	#region singleton
	private static TextManager _instance;

	public static TextManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new TextManager();
				_instance.Load(language);
			}
			return _instance;
		}
	}
	#endregion


	#region language
	/// <summary>
	/// The saved choice; English until one is saved.
	/// </summary>
	public static SystemLanguage language
	{
		get
		{
			SystemLanguage lang;
			if (Enum.TryParse<SystemLanguage>(PlayerPrefs.GetString(_languagePrefsKey), out lang))
				return lang;
			return _defaultLanguage;
		}
	}

	/// <summary>
	/// Saves the choice. Returns false when it is already the language. The texts change on ReLoad.
	/// </summary>
	public static bool SetLanguage(SystemLanguage lang)
	{
		if (lang == language)
			return false;

		PlayerPrefs.SetString(_languagePrefsKey, lang.ToString());
		PlayerPrefs.Save();
		return true;
	}

	/// <summary>
	/// Loads the table of the saved language.
	/// </summary>
	public static void ReLoad()
	{
		if (_instance == null)
			_instance = new TextManager();
		_instance.Load(language);
	}

	private void Load(SystemLanguage lang)
	{
		_table = LoadTable(lang);
		_defaultTable = lang == _defaultLanguage ? _table : LoadTable(_defaultLanguage);
	}

	private static JSONNode LoadTable(SystemLanguage lang)
	{
		TextAsset asset = Resources.Load(string.Format(_textPathFormat, lang.ToString())) as TextAsset;
		if (asset == null)
			return null;
		return JSON.Parse(asset.ToString());
	}
	#endregion


	#region text
	public string GetText(string key)
	{
		string text = Find(_table, key);
		if (text == null)
			text = Find(_defaultTable, key);
		return text ?? key;
	}

	public string GetText(string key, int index)
	{
		return GetText(key + "_" + index);
	}

	public string GetText(string key, string sub)
	{
		return GetText(key + "_" + sub);
	}

	public string GetTextFormat(string key, params object[] args)
	{
		return string.Format(GetText(key), args);
	}

	/// <summary>
	/// Step index of the tutorial set (a stage number, or "PVP", "PVP_15").
	/// </summary>
	public string GetTutorialText(string key, int sequence)
	{
		return GetText("TUTORIAL_" + key, sequence);
	}

	public void GetLoadingTipList(ref List<string> list)
	{
		GetList("LOADING_TIP", ref list);
	}

	public void GetPvpTipList(ref List<string> list)
	{
		GetList("PVP_TIP", ref list);
	}

	/// <summary>
	/// The texts key_1, key_2, ... up to the first number that neither table holds.
	/// </summary>
	private void GetList(string key, ref List<string> list)
	{
		if (list == null)
			list = new List<string>();
		list.Clear();

		for (int i = 1; ; i++)
		{
			string itemKey = key + "_" + i;
			if (Find(_table, itemKey) == null && Find(_defaultTable, itemKey) == null)
				break;
			list.Add(GetText(itemKey));
		}
	}

	private static string Find(JSONNode table, string key)
	{
		if (table == null)
			return null;

		JSONNode node = table[key];
		if (node == null || string.IsNullOrEmpty(node.AsString))
			return null;
		return node.AsString;
	}
	#endregion
}
