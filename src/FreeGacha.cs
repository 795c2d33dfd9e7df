/*
 * Holds whether the daily free draw is available and when it refreshes. Callers set both through
 * plain setters with no checks, and nothing links the two values.
 */
using UnityEngine;
using System;

public class FreeGacha {

    DateTime _Refreshtime;
    bool _isFreeGacha;

    public FreeGacha() { }

    //일일 무료가 가능한지
    public void SetIsFreeGacha(bool freegacha)
    {
        _isFreeGacha = freegacha;
    }
    public bool GetIsFreeGacha()
    {
        return _isFreeGacha;
    }

    //일일 무료 뽑기 리프레쉬 남은 시간.
    public void SetRefreshFreeTime(System.DateTime date)
    {
        _Refreshtime = date;
    }

    public DateTime GetRefreshFreeTime()
    {
        return _Refreshtime;
    }


}
