/*
 * Connects AchieveMgr to Google Play Games through Unity's Social API. Activate installs
 * PlayGamesPlatform as the active social platform. Achievement calls then map an integer key to an
 * ID string in the constants table and pass the caller's callback through.
 */
using System;
using UnityEngine;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;

/// <summary>
/// Android achieve manager. Manages an android achievements.
/// </summary>
public class AndroidAchieveMgr : Singleton<AndroidAchieveMgr>
{
    /// <summary>
    /// Indexed by AchievementKey ordinal; a key beyond these 24 entries throws
    /// IndexOutOfRangeException.
    /// </summary>
    readonly private string[] constants = {
        "ACHIEVEMENT_ID_01","ACHIEVEMENT_ID_02","ACHIEVEMENT_ID_03",
        "ACHIEVEMENT_ID_04","ACHIEVEMENT_ID_05","ACHIEVEMENT_ID_06","ACHIEVEMENT_ID_07",
        "ACHIEVEMENT_ID_08","ACHIEVEMENT_ID_09","ACHIEVEMENT_ID_10","ACHIEVEMENT_ID_11",
        "ACHIEVEMENT_ID_12","ACHIEVEMENT_ID_13","ACHIEVEMENT_ID_14","ACHIEVEMENT_ID_15",
        "ACHIEVEMENT_ID_16","ACHIEVEMENT_ID_17","ACHIEVEMENT_ID_18","ACHIEVEMENT_ID_19", 
        "ACHIEVEMENT_ID_20","ACHIEVEMENT_ID_21","ACHIEVEMENT_ID_22","ACHIEVEMENT_ID_23", "ACHIEVEMENT_ID_24"
    };

    AchievementData data;

    bool Authenticated
    {
        get { return Social.Active.localUser.authenticated; }
    }

    public void Activate()
    {
        PlayGamesPlatform.Activate();
    }

    public void Authenticate(Action<bool> _callback)
    {
        Social.localUser.Authenticate(_callback);
    }    

    public void ReportLeaderboard(string _leaderId, long _score, Action<bool> _callback)
    {
        // When not signed in, nothing is reported and the callback is never invoked.
        if (Authenticated)
        {
            Social.ReportScore(_score, _leaderId, _callback);
        }
    }

    /// <summary>
    /// 달성되었을 경우 true, 실패할 경우 false
    /// </summary>
    /// <param name="key"></param>
    public void UnlockAchievement(int key, Action<bool> _callback)
    {
        // A progress of 100 marks the achievement as unlocked in the Social API.
        Social.ReportProgress(constants[key], 100.0f, _callback);
    }

    public void ReportProgress(int key, float progressRatio, Action<bool> _callback)
    {
        // progressRatio is passed unchanged and read as a percentage.
        Social.ReportProgress(constants[key], progressRatio, _callback);
    }

    public void ShowAchievements()
    {
        // Does nothing when not signed in; AchieveMgr.ShowAchievements signs in first.
        if (Authenticated)
            PlayGamesPlatform.Instance.ShowAchievementsUI();
    }
}
