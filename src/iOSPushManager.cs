/*
 * Provides a singleton component on a new object kept across scene loads, created the first time
 * GetSharedInstance is called.
 */
using UnityEngine;

public class iOSPushManager : MonoBehaviour {

	static iOSPushManager _instance = null;
	
	public static iOSPushManager GetSharedInstance()
	{
		if( _instance == null )
		{
			GameObject go = new GameObject();
			go.name = "iOSPushManager";
			go.AddComponent<iOSPushManager>();
			_instance = go.GetComponent<iOSPushManager>();
			DontDestroyOnLoad( go );
		}
		return _instance;
	}

	void Awake()
	{
	
	}

	void OnApplicationPause( bool pause )
	{
	
	}
}
