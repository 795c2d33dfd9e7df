/*
 * Keeps a guest player's heart count across app pauses. On pause it saves the local time at which
 * hearts would be full. On resume it rebuilds the count and the heart timer from how much of that
 * time is left. OnApplicationPause drives both steps, only in guest mode and in the listed scenes.
 * The saved time sits in PlayerPrefs between the two calls, and each step also calls
 * UserSaveDataManager.SaveHeart.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

// 2016-12-01 임시하트 관리 매니저
public class GuestHeartManager : MonoBehaviour {

    private static GuestHeartManager _instance;

    /// <summary>
    /// Creates the manager on the first call, on a new GameObject kept across scene loads; later
    /// calls return that same component.
    /// </summary>
    public static GuestHeartManager GetSharedInstance() {
        if(_instance == null) {
            GameObject obj = new GameObject();
            obj.name = "GuestHeartManager";
            _instance = obj.AddComponent<GuestHeartManager>();
            DontDestroyOnLoad(obj);
        }
            
		return _instance;
    }

	void Awake()
    {
        
    }

	void Start ()
    {
        
	}

    void Update()
    {
        
    }

    /// <summary>
    /// Returns true only when the loaded scene's name exactly matches one of these names; in any
    /// other scene, pausing and resuming do nothing here.
    /// </summary>
    private bool IsAvailableScene() {
        string[] sceneNames = {"NewMapScene", "0. Loading", "4.battle", "5.ingametutorialload","StageScene"};

        List<string> SceneList = new List<string>(sceneNames);
        return SceneList.Exists((string isScene) => { return isScene == Application.loadedLevelName; });
    }

    // 현재 상태 저장
    public void SaveHeart() {

        if (!UserInformationManager.GetSharedInstance().GetIsGuestMode())
        {
            // 게스트모드가 아닌 경우 패스
            return;
        }

        DateTime nextLifeReload = DateTime.Now;

        int heartCount = UserInformationManager.GetSharedInstance().GetWallet().GetHeart();
        if (heartCount != 5)
        {
            // Each missing heart takes 30 minutes: with 2 hearts, (5 - 2) * 30 * 60 = 5400
            // seconds, so hearts are full 90 minutes from now. With five hearts the saved time is
            // now.
            int lifeReloadTime = (5 - heartCount) * 30 * 60;
            nextLifeReload = nextLifeReload.AddSeconds(lifeReloadTime);
        }

        Debug.Log("===== save ( " + heartCount + " ) - " + string.Format("{0:yyyy-MM-dd HH:mm:ss}", nextLifeReload)); // 2016-09-13 13:02:03

        // Stored as local time text to the second; LoadHeart reads it back with DateTime.Parse.
        PlayerPrefs.SetString("TMP_HEART_FULLTIMER", string.Format("{0:yyyy-MM-dd HH:mm:ss}", nextLifeReload));

        // 2017-04-17 디비에 저장.
        UserSaveDataManager.Instance.SaveHeart();
    }
    
    // 재개
    public void LoadHeart() {

        if (!UserInformationManager.GetSharedInstance().GetIsGuestMode()) {
            // 게스트모드가 아닌 경우 패스
            return;
        }

        if (!PlayerPrefs.HasKey("TMP_HEART_FULLTIMER"))
        {
            return; // 임시 하트 타이머 정보 없는 경우 리턴
        }

        int heartCount = UserInformationManager.GetSharedInstance().GetWallet().GetHeart();
        
        Debug.Log("====== load ( " + heartCount + " ) - " + PlayerPrefs.GetString("TMP_HEART_FULLTIMER"));

        DateTime fullTime = DateTime.Parse(PlayerPrefs.GetString("TMP_HEART_FULLTIMER"));
        DateTime nowTime = DateTime.Now;
        
        // Once the stored full time has passed, the current hearts are removed and five are added,
        // so the count ends at exactly five, and the timer is cleared.
        if (nowTime >= fullTime)
        {
            UserInformationManager.GetSharedInstance().GetWallet().AddHeart(-heartCount);
            UserInformationManager.GetSharedInstance().GetWallet().AddHeart(5);
            UserInformationManager.GetSharedInstance().GetWallet().SetHeartTimer(0);

            Debug.Log("Add heart : full ");
        }
        else {

            TimeSpan diffSpend = fullTime - nowTime;

            // Counts the 30-minute refills still pending, rounding a partial half hour up: 1 h 10
            // min 20 s left gives 1 * 2 + 10 / 30 = 2, plus 1 for the 10 leftover minutes, so 3
            // hearts are missing.
            int spenHeartTimes = diffSpend.Hours * 2 + (diffSpend.Minutes / 30);
            if (diffSpend.Minutes % 30 > 0) {
                spenHeartTimes = spenHeartTimes + 1;
            }

            // The wallet is rewritten only when the pending count disagrees with the stored
            // hearts; in the example that gives 5 - 3 = 2 hearts and a timer of 10 * 60 + 20 = 620
            // seconds.
            if (spenHeartTimes != 5 - heartCount)
            {
                UserInformationManager.GetSharedInstance().GetWallet().AddHeart(-heartCount);
                UserInformationManager.GetSharedInstance().GetWallet().AddHeart(5 - spenHeartTimes);
                UserInformationManager.GetSharedInstance().GetWallet().SetHeartTimer(((diffSpend.Minutes % 30) * 60) + diffSpend.Seconds);
            }

            Debug.Log("Diff heart : " + spenHeartTimes);
        }

        UserSaveDataManager.Instance.SaveHeart();

        heartCount = UserInformationManager.GetSharedInstance().GetWallet().GetHeart();

        Debug.Log("====== load ( " + heartCount + " ) - " + PlayerPrefs.GetString("TMP_HEART_FULLTIMER"));

        // Deleting the key makes a second resume without a new save return early at the HasKey
        // check.
        PlayerPrefs.DeleteKey("TMP_HEART_FULLTIMER");
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (!UserInformationManager.GetSharedInstance().GetIsGuestMode() || !IsAvailableScene()) {
            //  게스트모드가 아니라면 백그라운드, 포그라운드 상태 무시.
            return;
        }
        
        if (pauseStatus)
            SaveHeart();
        else
            LoadHeart();
    }
}
