using UnityEngine;
using UnityEngine.Advertisements;
using System;
using System.Runtime;
using SimpleJSON;

/// <summary>
/// Bridge to the Android plugin class; every call goes through the static Java class that Awake
/// loads.
/// </summary>
public class DrarolioPluginController : MonoBehaviour 
{
	private static AndroidJavaClass javaclass; //자바 클래스 변수
	
	private const string GCMSenderID = "YOUR_GCM_SENDER_ID";
	private const string InappPublicKey = "YOUR_GOOGLE_PLAY_LICENSE_PUBLIC_KEY";

	void Awake()
	{
		// Kept across scene loads so the object stays alive while the plugin result methods below
		// are still expected.
		DontDestroyOnLoad(this.gameObject);

		//static으로 선언된 자바변수 = new 자바클래스(패키지명을 포함한 클래스 명)
		javaclass = new AndroidJavaClass("com.drarolio.plugin.DraroLioPluginActivity");
		
		if(javaclass == null)
			print("PlugIn Null");//로그 출력(화면상에 출력되기때문에 꼭 넣어줄것)
		else
			print("PlugIn NotNull");//로그 출력(화면상에 출력되기때문에 꼭 넣어줄것)
	}
	
	/// <summary>
	/// Static, but it relies on javaclass set in Awake; calling it before any instance has woken
	/// throws a NullReferenceException.
	/// </summary>
	public static void Initialize()
	{
		javaclass.CallStatic("Initalize"); //자바static 메소드 CallStatic("넘길 메소드 명칭", 넘길값) 호출
	}
	
	public void InitalizeSucess(string text)
	{
		SetInAppPublicKey ();
	}
	
	public void SetDebug(bool debug)
	{
		// The Java side receives the flag as an int, 1 or 0, not a bool.
		javaclass.CallStatic("SetDebug", debug?1:0); // 디버그 셋팅
	}
	
	public void SetInAppPublicKey()
	{
		javaclass.CallStatic("SetInaapPublicKey", InappPublicKey); // 퍼블릭키 넘겨줌
	}
	
	public void GetPushRegId()
	{
		javaclass.CallStatic("PushRegister", GCMSenderID); // 푸쉬 등록 요청
	}
	
	public void PushRegIDSucess(string text)
	{
		Debug.Log("PushRegIdSucess");
	}

	/// <summary>
	/// 구글 인앱 구매 요청
	/// </summary>
	/// <param name="itemName">구매할 아이템 이름(구글플레이에 등록된 아이템 이름과 동일해야한다.</param>
	/// <param name="voidevent">인앱구매시 동작할 콜백 함수</param>
	public void PurchaseItem(string itemName, PuchaseventsDelegate voidevent)
	{
		// Only one callback is held, so a second purchase request before the first result replaces
		// it, and the earlier caller gets no answer.
		puchaseSucessComplete = voidevent;
		javaclass.CallStatic("PucharceInappItem", itemName); // 인앱 결제
	}

	public delegate void PuchaseventsDelegate(bool issucess, string result);

	
	private PuchaseventsDelegate puchaseSucessComplete;
	
	public void PurchaseItemError(string result)
	{
		Debug.Log("PurchaseItemError :" + result);
		
		if (puchaseSucessComplete != null) {
			puchaseSucessComplete(false, result);
		}
	}
	
	public void PurchaseItemSucess(string result)
	{
		Debug.Log("PurchaseItemSucess :" + result);
		
		// The callback is not cleared after use, so a later result also reaches the last callback
		// that was set.
		if (puchaseSucessComplete != null) {
			puchaseSucessComplete(true, result);
		}
	}

    // custom notification
    public void StartLocalPush(DateTime time, string title, string message)
    {
		// The first element is milliseconds since the Unix epoch in UTC; one minute past the epoch
		// gives "60000".
		DateTime baseDt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    	JSONArray arrayJson = new JSONArray();
    	// ToUniversalTime treats a time of unspecified kind as local, so pass local or UTC times,
    	// not already-shifted ones.
    	arrayJson.Add((time.ToUniversalTime() - baseDt).TotalMilliseconds.ToString());
    	arrayJson.Add (title);
		arrayJson.Add (message);

		// The plugin receives a JSON array of three strings in this order: time, title, message.
		javaclass.CallStatic("StarLocalPush", arrayJson.ToString()); // 로컬 푸쉬 시작
    }

    public void StopLocalPush()
    {
		javaclass.CallStatic("StopLocalPush"); // 로컬 푸쉬 중지
    }

}
