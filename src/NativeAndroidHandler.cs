/*
 * Forwards local-notification scheduling and tracking events to Java methods on the current
 * Android activity through a persistent singleton. On start it stops the local service. When the
 * app pauses with a running heart timer it starts the heart push and sets islocalpush; otherwise
 * it schedules the free-gacha push. Resuming stops the service only if islocalpush is set.
 * Quitting starts the same pushes without touching the flag.
 */
using UnityEngine;
using System;

public class NativeAndroidHandler : MonoBehaviour {

	static NativeAndroidHandler _instance = null;

	public static NativeAndroidHandler Instance
	{
		get {
			if( _instance == null ) {
				// Reuses a component already in the scene; otherwise it creates one on an object
				// that survives scene loads.
				_instance = FindObjectOfType(typeof(NativeAndroidHandler)) as NativeAndroidHandler;
				if (!_instance) {
					GameObject go = new GameObject();
					go.name = "NativeAndroidHandler";
					_instance = go.AddComponent(typeof(NativeAndroidHandler)) as NativeAndroidHandler;
					DontDestroyOnLoad(go);
				}
			}
			return _instance; 
		}
	}

	public void Init() {

	}
	private void Start() {
		LocalPushStop();
	}
	/// <summary>
	/// Fetches the current activity on every call and passes arguments only when obj is non-null.
	/// </summary>
	void CallJava( string functionname , object[] obj = null ) 
	{
		AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject obj_activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		if( obj == null )
		{
			obj_activity.Call( functionname );
		}
		else
		{
			obj_activity.Call( functionname , obj );
		}
	}
	public void LocalPushStart()
	{
		if( DefineManager.Instance().GetDefine(DefineType.ALERT).ToString() == "off" ) {
			return;
		}

		float timer = UserInformationManager.GetSharedInstance().GetWallet().GetHeartTimer();
		CallJava("StartLocalService",new object[]{timer , UserInformationManager.GetSharedInstance().GetWallet().GetHeart()});
	}

	public void LocalFreePushStart()
	{
		if( DefineManager.Instance().GetDefine(DefineType.FREEPUSHGACHA).ToString() == "off" ) {
			return;
		}

		if( !UserInformationManager.GetSharedInstance().GetFreeGacha().GetIsFreeGacha() ) {
			DateTime refreshFreetime = UserInformationManager.GetSharedInstance().GetFreeGacha().GetRefreshFreeTime();
			// The delay is in milliseconds until the refresh time, e.g. a refresh 90 s ahead gives
			// 90000, and a refresh time already past gives a negative delay.
			TimeSpan sub = (refreshFreetime - DateTime.Now );
			print("FreeGachaPush Time:" + sub.TotalSeconds );
			CallJava("StartFreeGacha",new object[]{ (long)(sub.TotalSeconds * 1000.0)});
		}
	}
	public void LocalPushStop()
	{
		CallJava("StopLocalService",null);
	}
	// Party-Trackイベント情報送信
	public void PartyTrackEvent(int eventId)
	{
		CallJava("PartyTrackEvent", new object[]{eventId});
	}
	
	public void PartyTrackPaymentEvent(string name, float price, string currency , int count)
	{
		CallJava("PartyTrackPayMent", new object[]{name, price, currency , count});
	}

	void OnApplicationQuit()
	{
		float timer = UserInformationManager.GetSharedInstance().GetWallet().GetHeartTimer();
		if( timer != 0f && !islocalpush ) {
			LocalPushStart();
		}
		if( !islocalpush ) {
			LocalFreePushStart();
		}
	}
	
	private bool islocalpush = false;
	void OnApplicationPause(bool pause)
	{
		if( pause ) {
			float timer = UserInformationManager.GetSharedInstance().GetWallet().GetHeartTimer();
			// Only the heart push sets the flag, so resuming stops the service after a heart push
			// but not after a free-gacha push alone.
			if( timer != 0f && !islocalpush ) {
				islocalpush = true;
				LocalPushStart();
			}
			if( !islocalpush ) {
				LocalFreePushStart();
			}
		} else {
			if( islocalpush ) {
				islocalpush = false;
				LocalPushStop();
			}
		}
	}
}
