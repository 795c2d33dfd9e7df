/*
 * Loads the save-data key once from the JSON resource StageData/KeyData and serves it through a
 * lazily created singleton; the constructor runs on first Instance access, and Init does nothing.
 */
using UnityEngine;
using SimpleJSON;

public class KeyDataManager {

	private static KeyDataManager _instance;
	private string _savedatakey;
	
	KeyDataManager()
	{
		TextAsset ta = (TextAsset)Resources.Load("StageData/KeyData");
		JSONNode jsondata = JSON.Parse(ta.text);
		SaveDataKey = (string)jsondata["SaveDataKey"];
	}
	
	public static KeyDataManager Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = new KeyDataManager();
			}
			
			return _instance;
		}
	}
	
	public string SaveDataKey
	{
		get
		{
			return _savedatakey;
		}
		set
		{
			_savedatakey = value;
		}
	}
	
	public void Init()
	{	
	}
}
