/*
 * Tracks which achievements are unlocked, stores that state and a few counters as JSON in
 * PlayerPrefs, and reports each unlock to the platform one at a time. AchievementData holds arrays
 * indexed by AchievementKey ordinal, plus counters that are capped on every increment. AchieveMgr
 * loads or creates that data in Activate. The Check methods bump a counter, save, and call
 * UnlockAchievement for each threshold reached. Only one report is pending at a time: isLock and
 * curKey are shared by both send paths, and requests that arrive while locked wait in waitList
 * until a callback replays them. Activate must run first, since data, activeMgr and waitList are
 * null until then.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

[Serializable]
public class AchievementData
{
    /// <summary>
    /// Upper bound for every counter, applied after each increment. Example: buyRubyCount 999,990
    /// plus 20 gives 1,000,010, which is stored as 1,000,000.
    /// </summary>
    private const int MAX_COUNT = 1000000;    

    /// <summary>
    /// complete marks a local unlock, and send marks whether the platform accepted that unlock's
    /// report.
    /// </summary>
    public bool[] complete;
    public bool[] send;
    public double[] progress;

    /// <summary>
    /// SerializeField makes JsonUtility include these private counters in the saved JSON.
    /// </summary>
    [SerializeField] private int buyRubyCount = 0;
    [SerializeField] private int pvpWinCount = 0;
    [SerializeField] private int pvpLoseCount = 0;
    [SerializeField] private int viewADCount = 0;
    [SerializeField] private int pvpCount = 0;

    public AchievementData()
    {
        buyRubyCount = pvpWinCount = pvpLoseCount = viewADCount = pvpCount = 0;
        // Array length follows the enum's member count, so a key cast to int is a direct index.
        int keyCount = Enum.GetNames(typeof(AchievementKey)).Length;
        complete = new bool[keyCount];
        progress = new double[keyCount];
        send = new bool[keyCount];
        for (int i = 0; i < keyCount; i++)
        {
            complete[i] = send[i] = false;
            progress[i] = 0;
        }
    }

    public int BuyRubyCount
    {
        get { return buyRubyCount; }
    }

    public int PVPWinCount
    {
        get { return pvpWinCount; }
    }

    public int PVPLoseCount
    {
        get { return pvpLoseCount; }
    }

    public int PVPCount
    {
        get { return pvpCount; }
    }

    public int ViewADCount
    {
        get { return viewADCount; }
    }

    public void AddRubyCount(int addRuby)
    {
        buyRubyCount += addRuby;
        if (buyRubyCount > MAX_COUNT)
            buyRubyCount = MAX_COUNT;
    }

    public void AddPVPResult(bool isWin)
    {
        if (isWin)
        {
            ++pvpWinCount;
            if (pvpWinCount > MAX_COUNT)
                pvpWinCount = MAX_COUNT;
        }
        else
        {
            ++pvpLoseCount;
            if (pvpLoseCount > MAX_COUNT)
                pvpLoseCount = MAX_COUNT;
        }
        // pvpCount grows on every result, win or loss.
        ++pvpCount;
        if (pvpCount > MAX_COUNT)
            pvpCount = MAX_COUNT;
    }

    public void AddADCount()
    {
        ++viewADCount;
        if (viewADCount > MAX_COUNT)
            viewADCount = MAX_COUNT;
    }
}

/// <summary>
/// Achievement manager. Manages an achievements.
/// 활성화가 중복되지 않도록 조심해야합니다.
/// </summary>
public class AchieveMgr : Singleton<AchieveMgr>
{
    /// <summary>
    /// PlayerPrefs key under which the whole AchievementData is stored as one JSON string.
    /// </summary>
    public const string SAVE_KEY = "ACHIEVE_KEY";
    private bool isLoaded = false;
    /// <summary>
    /// True while a platform report is pending; unlocks requested meanwhile are queued instead of
    /// sent.
    /// </summary>
    private bool isLock = false;
    /// <summary>
    /// Index of the key whose report is pending; the callbacks write their result to this slot.
    /// </summary>
    private int curKey = -1;
    private AndroidAchieveMgr activeMgr;
    private AchievementData data;
    private List<AchievementKey> unSendingList;
    private Queue<AchievementKey> waitList;   

    public bool Authenticated
    {
        get { return Social.Active.localUser.authenticated; }
    }

    public void Activate()
    {
        // A repeated call returns here, without reactivating the platform or reloading saved data.
        if (isLoaded)
            return;
        activeMgr = AndroidAchieveMgr.Instance;
        activeMgr.Activate();

        string json = PlayerPrefs.GetString(SAVE_KEY, null);
        // With no saved record, fresh data is written at once so the next launch finds one.
        if (string.IsNullOrEmpty(json))
        {
            data = new AchievementData();
            Save();
        }
        else
        {
            data = JsonUtility.FromJson<AchievementData>(json);
        }
        isLock = false;
        isLoaded = true;
        waitList = new Queue<AchievementKey>();
    }

    /// <summary>
    /// Collects every key completed locally but not yet accepted, then sends them one by one
    /// through the callback chain while holding the lock.
    /// </summary>
    public void UpdateUnSendAchievement()
    {
        unSendingList = new List<AchievementKey>();
        isLock = true;
        for (int i = 0; i < data.complete.Length; i++)
        {
            if (data.complete[i] && !data.send[i])
            {
                unSendingList.Add((AchievementKey)i);
            }
        }
        if (unSendingList.Count > 0)
            SendUnSedingAchievement();
        else
        {
            isLock = false;
        }
    }

    private void SendUnSedingAchievement()
    {
        AchievementKey key = unSendingList[0];
        curKey = (int)key;
        // Removing the head lets the callback tell from the remaining count whether another send
        // follows.
        unSendingList.RemoveAt(0);
        activeMgr.UnlockAchievement(curKey, SendUnSedingAchievementCallback);
    }

    private void SendUnSedingAchievementCallback(bool isSuccess)
    {
        data.send[curKey] = isSuccess;
        // A failure ends the chain, leaving the remaining keys for a later UpdateUnSendAchievement
        // call; either way one queued unlock is then resumed.
        if (!isSuccess || unSendingList.Count == 0)
        {
            isLock = false;
            if (waitList.Count > 0)
                UnlockAchievement(waitList.Dequeue());
        }
        else
        {
            SendUnSedingAchievement();
        }
    }

    public void Authenticate(Action<bool> _callback)
    {
        activeMgr.Authenticate(_callback);
    }

    private void Save()
    {
        PlayerPrefs.SetString(SAVE_KEY, JsonUtility.ToJson(data));
    }

    public void UnlockAchievement(AchievementKey key)
    {
        //열쇠 전달 중이면 대기에 넣고 나중에 시도함
        if (isLock && !data.complete[(int)key])
        {
            waitList.Enqueue(key);
            return;
        }
        // Completed keys stop here whether or not the platform accepted them; resending is done
        // only by UpdateUnSendAchievement.
        if (data.complete[(int)key])
            return;
        curKey = (int)key;

        isLock = true;
        // Completion is saved before the report goes out, so a local unlock survives a failed
        // report while send stays false.
        data.complete[curKey] = true;
        data.progress[curKey] = 100.0f;
        Save();
        activeMgr.UnlockAchievement(curKey, AchievementCallback);
    }

    /// <summary>
    /// Records acceptance, saves, then replays one queued key; that call locks again, so the queue
    /// drains through successive callbacks.
    /// </summary>
    private void AchievementCallback(bool isSuccess)
    {
        data.send[curKey] = isSuccess;
        isLock = false;
        Save();
        if(waitList.Count > 0)
        {
            UnlockAchievement(waitList.Dequeue());
        }
    }

    public void ShowAchievements()
    {        
        // When not signed in, the user signs in first and the callback retries; a failed sign-in
        // shows nothing.
        if (Authenticated)
        {            
            activeMgr.ShowAchievements();
        }
        else
        {
            Authenticate(ShowAchievementsLoginCallback);
        }
    }

    private void ShowAchievementsLoginCallback(bool isSuccess)
    {
        if (isSuccess)            
            ShowAchievements();            
    }

    #region Check

    /// <summary>
    /// 스테이지 클리어 했을 때 마다 확인
    /// </summary>
    /// <param name="stageNumber"></param>
    public void CheckStageClear(int stageNumber)
    {
        // Only these exact stage numbers unlock anything. Example: 60 unlocks FindMouse, and 61
        // does nothing.
        switch (stageNumber)
        {
            case 15: UnlockAchievement(AchievementKey.FindSoldier); break;
            case 30: UnlockAchievement(AchievementKey.FindAlice); break;
            case 60: UnlockAchievement(AchievementKey.FindMouse); break;
            case 90: UnlockAchievement(AchievementKey.FindCat); break;
            case 120: UnlockAchievement(AchievementKey.FindHeartQueen); break;
            case 150: UnlockAchievement(AchievementKey.FindHatter); break;
            case 180: UnlockAchievement(AchievementKey.FindLarvaGrandpa); break;
            case 210: UnlockAchievement(AchievementKey.FindSnowWhite); break;
            case 240: UnlockAchievement(AchievementKey.FindFlamingo); break;
            case 270: UnlockAchievement(AchievementKey.FindMushroom); break;
            case 300: UnlockAchievement(AchievementKey.FindCinderella); break;
        }
    }

    /// <summary>
    /// 인앱결제 성공할 시
    /// </summary>
    /// <param name="addRuby"></param>
    public void CheckVIP(int addRuby)
    {
        // Parallel arrays: reaching rubyCount[i] requests keys[i]. Example: a total of 120
        // requests VIP and VVIP, and VIP returns early if already complete.
        int[] rubyCount = { 10, 100, 500 };
        AchievementKey[] keys = { AchievementKey.VIP, AchievementKey.VVIP, AchievementKey.VVVIP };
        data.AddRubyCount(addRuby);
        // The counter is saved before any unlock, so it persists even when the unlock is queued.
        Save();
        
        for (int i = 0; i < rubyCount.Length; i++)
        {
            if (data.BuyRubyCount >= rubyCount[i])
            {
                UnlockAchievement(keys[i]);
            }
        }
    }

    /// <summary>
    /// PVP 결과가 나왔을 때
    /// </summary>
    /// <param name="isWin"></param>
    public void AddPVPResult(bool isWin)
    {
        data.AddPVPResult(isWin);
        Save();
        Debug.LogWarning("PVP Update");
        Debug.LogWarning(isWin);

        // Fifty losses request PVPWinner.
        if (data.PVPLoseCount >= 50)
            UnlockAchievement(AchievementKey.PVPWinner);

        // Example: the first win meets threshold 1 and requests PVPStarter; the hundredth win also
        // requests PVPMaster.
        int[] winCount = { 1, 100 };
        AchievementKey[] winKeys = { AchievementKey.PVPStarter, AchievementKey.PVPMaster };
        for (int i = 0; i < winCount.Length; i++)
        {
            if (data.PVPWinCount >= winCount[i])
            {
                UnlockAchievement(winKeys[i]);
            }
        }
        if (data.PVPCount >= 100)
        {
            UnlockAchievement(AchievementKey.PVPMania);
        }
    }

    public void AddADView()
    {
        // Example: the first view requests RouletteBeginner; from the hundredth view on,
        // RouletteMania is also requested.
        int[] viewCount = { 1, 100 };
        AchievementKey[] keys = { AchievementKey.RouletteBeginner, AchievementKey.RouletteMania };
        data.AddADCount();
        Save();

        for (int i = 0; i < viewCount.Length; i++)
        {
            if (data.ViewADCount >= viewCount[i])
            {
                UnlockAchievement(keys[i]);
            }
        }
    }
    #endregion
}
