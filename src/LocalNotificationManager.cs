/*
 * Schedules and cancels Android local notifications for game events through PlugInManager. Each
 * register method splits a fire time into its parts and builds a month-day-year string plus a
 * slash-separated year/month/day/hour/minute string. It reads a title and a message from
 * TextManager and passes them on, tagged with the event's enum value as a decimal string.
 * RemoveLocalNotification hands the plugin that same tag string, so an event is cancelled by
 * naming its enum member. The fire times are used as given; nothing here checks that they lie in
 * the future.
 */
using UnityEngine;
using System;

public class LocalNotificationManager : MonoBehaviour
{
	/// <summary>
	/// Each value is sent as a decimal string and serves as the notification tag; every event has
	/// one fixed value, so registering the same event again reuses its tag.
	/// </summary>
	public enum LocalNotificationID
	{
		HeartRecharge = 100000,
		GateOpened = 200000,
		MissYou_3D = 300000,
		MissYou_7D = 400000,
		RoulleteRecharge = 500000,
		PvpSeasonOff = 600000,
		PvpSeasonOpen = 700000,
	}
	
	private static LocalNotificationManager _sharedInstance;

	/// <summary>
	/// Instance 얻어오기
	/// </summary>
	/// <returns></returns>
	public static LocalNotificationManager GetSharedInstance () {
		// Created lazily on the first call, on a new GameObject that survives scene loads; later
		// calls return it.
		if (_sharedInstance == null) {
			_sharedInstance = new GameObject("LocalNotificationManager").AddComponent<LocalNotificationManager>();
			DontDestroyOnLoad(_sharedInstance.gameObject);
		}
        
		return _sharedInstance;
	}

	void Awake()
	{
	}

    public void RegisterForLocalNotification()
    {
    }

	/// <summary>
	/// 하트 충전 Notification 셋팅  
	/// </summary>
	/// <param name="fireDate"></param>
	public void RegistHeartRechargeNotification(DateTime fireDate)
	{
		int year = fireDate.Year;
		int month = fireDate.Month;
		int day = fireDate.Day;
		int hour = fireDate.Hour;
		int minute = fireDate.Minute;
		
		// Month and day are padded to two digits and the year is cut to its last two digits: month
		// 3 and day 7 give "03-07-" followed by those two digits.
		string date = string.Format ("{0:D2}", month) + "-" + string.Format ("{0:D2}", day) + "-" + year.ToString().Substring(2);
		int tag = (int)LocalNotificationID.HeartRecharge;
		string title = TextManager.Instance.GetText("TITLE");
		string message = TextManager.Instance.GetText("PUSH_TEXT_FULL_HEART");

		// The last argument is not padded, so hour 9 and minute 5 end in "/9/5"; this event's tag
		// is "100000".
		PlugInManager._sharedInstance.RegistAndroidLocalNotification(tag.ToString(), date, title, message, year + "/" + month + "/" + day + "/" + hour + "/" + minute);
	}

	/// <summary>
	/// 관문 열림 Notification 셋팅
	/// </summary>
	/// <param name="fireDate"></param>
	public void RegistGateOpenedNotification(DateTime fireDate)
	{
		int year = fireDate.Year;
		int month = fireDate.Month;
		int day = fireDate.Day;
		int hour = fireDate.Hour;
		int minute = fireDate.Minute;
		
		// Builds the same date and time strings as the heart refill method; only the tag and the
		// message key differ.
		string date = string.Format ("{0:D2}", month) + "-" + string.Format ("{0:D2}", day) + "-" + year.ToString().Substring(2);
		int tag = (int)LocalNotificationID.GateOpened;
		string title = TextManager.Instance.GetText("TITLE");
		string message = TextManager.Instance.GetText("PUSH_TEXT_OPEN_GATE");

		PlugInManager._sharedInstance.RegistAndroidLocalNotification(tag.ToString(), date, title, message, year + "/" + month + "/" + day + "/" + hour + "/" + minute);
	}

	/// <summary>
	/// Miss You Notification 셋팅
	/// </summary>
	public void RegistMissyouNotification()
	{
		// 2일 뒤 19시
		DateTime after3d = DateTime.Today.AddDays (2).AddHours (19);
		{
			int year = after3d.Year;
			int month = after3d.Month;
			int day = after3d.Day;
			int hour = after3d.Hour;
			int minute = after3d.Minute;

			string date = string.Format ("{0:D2}", month) + "-" + string.Format ("{0:D2}", day) + "-" + year.ToString().Substring(2);
			string title = TextManager.Instance.GetText("TITLE");
			string message = TextManager.Instance.GetText("PUSH_TEXT_LOST_3_DAY");

			// Both reminders are registered on every call, each under its own fixed tag.
			PlugInManager._sharedInstance.RegistAndroidLocalNotification((((int)LocalNotificationID.MissYou_3D)).ToString(), date, title, message, year + "/" + month + "/" + day + "/" + hour + "/" + minute);
		}
		// 5일 뒤 19시
		DateTime after7d = DateTime.Today.AddDays (5).AddHours (19);
		{
			int year = after7d.Year;
			int month = after7d.Month;
			int day = after7d.Day;
			int hour = after7d.Hour;
			int minute = after7d.Minute;

			string date = string.Format ("{0:D2}", month) + "-" + string.Format ("{0:D2}", day) + "-" + year.ToString().Substring(2);
			string title = TextManager.Instance.GetText("TITLE");
			string message = TextManager.Instance.GetText("PUSH_TEXT_LOST_7_DAY");

			PlugInManager._sharedInstance.RegistAndroidLocalNotification((((int)LocalNotificationID.MissYou_7D)).ToString(), date, title, message, year + "/" + month + "/" + day + "/" + hour + "/" + minute);
		}
	}

	/// <summary>
	/// 룰렛 충전 Notification 셋팅
	/// </summary>
	/// <param name="fireDate"></param>
	public void RegistRoulleteRechargeNotification(DateTime fireDate)
	{
		int year = fireDate.Year;
		int month = fireDate.Month;
		int day = fireDate.Day;
		int hour = fireDate.Hour;
		int minute = fireDate.Minute;
		
		string date = string.Format ("{0:D2}", month) + "-" + string.Format ("{0:D2}", day) + "-" + year.ToString().Substring(2);
		int tag = (int)LocalNotificationID.RoulleteRecharge;
		string title = TextManager.Instance.GetText("TITLE");
		string message = TextManager.Instance.GetText("PUSH_TEXT_ROULETTE_CHARGE");

		// Sent under the tag "500000".
		PlugInManager._sharedInstance.RegistAndroidLocalNotification(tag.ToString(), date, title, message, year + "/" + month + "/" + day + "/" + hour + "/" + minute);
	}

	/// <summary>
	/// 시즌 종료 Notification 셋팅
	/// </summary>
	/// <param name="fireDate"></param>
	public void RegistSeasonOffNotification(DateTime fireDate)
	{
		int year = fireDate.Year;
		int month = fireDate.Month;
		int day = fireDate.Day;
		int hour = fireDate.Hour;
		int minute = fireDate.Minute;
		
		string date = string.Format ("{0:D2}", month) + "-" + string.Format ("{0:D2}", day) + "-" + year.ToString().Substring(2);
		// The season-end reminder goes out under the tag "600000".
		int tag = (int)LocalNotificationID.PvpSeasonOff;
		string title = TextManager.Instance.GetText("TITLE");
		string message = TextManager.Instance.GetText("PUSH_TEXT_SEASON_ALMOST_EXIT");
		
		PlugInManager._sharedInstance.RegistAndroidLocalNotification(tag.ToString(), date, title, message, year + "/" + month + "/" + day + "/" + hour + "/" + minute);
	}

	/// <summary>
	/// 시즌 시작 Notification 셋팅
	/// </summary>
	/// <param name="fireDate"></param>
	public void RegistSeasonStartNotification(DateTime fireDate)
	{
		int year = fireDate.Year;
		int month = fireDate.Month;
		int day = fireDate.Day;
		int hour = fireDate.Hour;
		int minute = fireDate.Minute;
		
		string date = string.Format ("{0:D2}", month) + "-" + string.Format ("{0:D2}", day) + "-" + year.ToString().Substring(2);
		// The season-start reminder goes out under the tag "700000".
		int tag = (int)LocalNotificationID.PvpSeasonOpen;
		string title = TextManager.Instance.GetText("TITLE");
		string message = TextManager.Instance.GetText("PUSH_TEXT_SEASON_START");
		
		PlugInManager._sharedInstance.RegistAndroidLocalNotification(tag.ToString(), date, title, message, year + "/" + month + "/" + day + "/" + hour + "/" + minute);
	}

	/// <summary>
	/// Local Notification을 취소한다
	/// </summary>
	/// <param name="notificationId"></param>
	public void RemoveLocalNotification(LocalNotificationID notificationId)
	{
		// Converts the enum to the same decimal string used at registration; for example,
		// PvpSeasonOpen becomes "700000".
		int notiID = (int)notificationId;
		PlugInManager._sharedInstance.RemoveAndroidLocalNotification (notiID.ToString());
	}
}
