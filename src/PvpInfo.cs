/*
 * Gathers a player's PvP season state. Grade and star come from InitData, counters and reward
 * flags are properties, and there are season start and end times, a coin buff, the ticket type and
 * ranking data for the first rank and the previous season. Season times are set together and read
 * back either as display strings or as time left against the current UTC clock. Result-screen
 * alarm texts and previous-season rankers are collected through Add methods into lists that are
 * returned as the live instances.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PvPInfo {

    int _grade;
    int _gradeStar;
    float _percent;
    int _winCount;
    int _rank;
    int _continueWin;
    int _maxcontinueWin;

    bool _attendReward;
    bool _playReward;
    bool _itemReward;

    int _attend_count;
    int _playCount;
    int _useitemCount;

    //시즌 시작 시간,끝나는 시간
    DateTime _seasonStartTime;
    DateTime _seasonEndTime;

    bool _isSeasonEnd;

    bool _isCoinBuff;
    int _CoinbuffPercent;

    //이전 시즌
    int _seasonIndex;
    int _maxDamage;

    PvPTicketType _pvpTicketType;

    //첫번째 순위 저장
    public PvPRankItem firstRankItem = new PvPRankItem();

    //이전 시즌 나의순위 저장
    PvPRankItem prevSeasonMyRankItem = new PvPRankItem();

    //이전 시즌 랭커 순위 저장
    List<PvPRankItem> prevSeasonRankerList = new List<PvPRankItem>();


    //결과창 카드 연출 텍스트 리스트
    List<string> _alarmList = new List<string>();

    public int MaxDamage
    {
        get
        {
            return _maxDamage;
        }

        set
        {
            _maxDamage = value;
        }
    }

    public int SeasonIndex
    {
        get
        {
            return _seasonIndex;
        }

        set
        {
            this._seasonIndex = value;
        }
    }

    public bool AttendReward
    {

        get { return _attendReward; }
        set { _attendReward = value; }
    }

    public bool PlayReward
    {

        get { return _playReward; }
        set { _playReward = value; }
    }

    public bool ItemReward
    {

        get { return _itemReward; }
        set { _itemReward = value; }
    }

    public void InitData(int grade, int gradestar)
    {
        _grade = grade;
        _gradeStar = gradestar;
    }

    public float Percent
    {

        get {  return this._percent;  }
        set {  this._percent = value;}
    }

    public int WinCount
    {
        get { return this._winCount; }
        set { this._winCount = value; }
    }

    public int Ranking
    {
        get { return this._rank; }
        set { this._rank = value; }
    }

    public int ContinueWin
    {
        get { return this._continueWin; }
        set { this._continueWin = value; }
    }

    public int MaxContinueWin
    {
        get { return this._maxcontinueWin; }
        set { this._maxcontinueWin = value; }
    }

    public int AttendCount
    {
        get {   return _attend_count;   }
        set {   _attend_count = value;  }
    }

    public int PlayCount
    {
        get {   return _playCount;  }
        set {   this._playCount = value;    }
    }

    public int USEItemCount
    {
        get {   return _useitemCount;    }
        set {   _useitemCount = value;   }
    }

    public bool IsSeasonEnd
    {
        get
        {
            return this._isSeasonEnd;
        }

        set
        {
            this._isSeasonEnd = value;
        }
    }

    public bool IsCoinBuff
    {
        get
        {
            return this._isCoinBuff;
        }

        set
        {
            this._isCoinBuff = value;
        }
    }

    public int CoinBuffPercent
    {
        get
        {
            return _CoinbuffPercent;
        }

        set
        {
            _CoinbuffPercent = value;
        }
    }

    public int GetGrade()
    {
        return this._grade;
    }

    public int GetGradeStar()
    {
        return this._gradeStar;
    }


    /// <summary>
    /// Sets both ends at once, and the string, day and span getters all read these two values.
    /// </summary>
    public void SetSeasonTime(DateTime start, DateTime end)
    {
        _seasonStartTime = start;
        _seasonEndTime = end;
    }

    public string GetSeasonStartTimeToString()
    {
        // Joins year, month and day with ". " and no zero padding, so month three prints as 3
        // rather than 03.
        return (_seasonStartTime.Year + ". " + _seasonStartTime.Month + ". " + _seasonStartTime.Day);
    }

    public string GetSeasonEndTimeToString()
    {
        return (_seasonEndTime.Year + ". " + _seasonEndTime.Month + ". " + _seasonEndTime.Day);
    }

    public DateTime GetSeasonEnd()
    {
        return _seasonEndTime;
    }

    /// <summary>
    /// The subtraction ignores DateTime.Kind, so the end time must already be in UTC. Days
    /// truncates toward zero, so 36 hours left gives 1, and any time past the end gives 0 or a
    /// negative count.
    /// </summary>
    public int GetSeasonLeftDay()
    {
        TimeSpan timeSpan = _seasonEndTime - DateTime.UtcNow;

        return timeSpan.Days;
    }

    public TimeSpan GetLeftTimeSpan()
    {
        // Returns the full remaining span, which goes negative once the season end has passed, for
        // callers that need hours and minutes as well.
        TimeSpan timeSpan = _seasonEndTime - DateTime.UtcNow;

        return timeSpan;
    }


    //결과창 카드 연출 텍스트 추가
    public void AddAlarmText(string add)
    {
        _alarmList.Add(add);
    }

    /// <summary>
    /// Returns the list itself, so callers see later additions and any change they make affects
    /// this object.
    /// </summary>
    public List<string> GetAlarmTextList()
    {
        return _alarmList;
    }

    public PvPRankItem PrevSeasonMYRankITem
    {
        get { return prevSeasonMyRankItem; }
        set { prevSeasonMyRankItem = value; }
    }

    public void AddPrevSeasonRanker(PvPRankItem item)
    {
        prevSeasonRankerList.Add(item);
    }

    public List<PvPRankItem> GetPrevSeasonRankerList()
    {
        return prevSeasonRankerList;
    }

    public PvPTicketType PVPTicketType
    {
        get
        {
            return _pvpTicketType;
        }

        set
        {
            _pvpTicketType = value;
        }
    }


}
