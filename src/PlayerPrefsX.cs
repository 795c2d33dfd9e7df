using System;
using UnityEngine;

/// <summary>
/// Int arrays kept in PlayerPrefs as one string of comma-separated values.
/// </summary>
public static class PlayerPrefsX
{
	public static bool SetIntArray(string key, int[] values)
	{
		string[] texts = new string[values.Length];
		for (int i = 0; i < values.Length; i++)
		{
			texts[i] = values[i].ToString();
		}
		PlayerPrefs.SetString(key, string.Join(",", texts));
		return true;
	}

	/// <summary>
	/// A missing key gives defaultSize entries of defaultValue.
	/// </summary>
	public static int[] GetIntArray(string key, int defaultValue, int defaultSize)
	{
		if (!PlayerPrefs.HasKey(key))
		{
			int[] defaults = new int[defaultSize];
			for (int i = 0; i < defaultSize; i++)
			{
				defaults[i] = defaultValue;
			}
			return defaults;
		}

		string text = PlayerPrefs.GetString(key);
		if (string.IsNullOrEmpty(text))
		{
			return new int[0];
		}

		string[] texts = text.Split(',');
		int[] values = new int[texts.Length];
		for (int i = 0; i < texts.Length; i++)
		{
			values[i] = int.Parse(texts[i]);
		}
		return values;
	}
}
