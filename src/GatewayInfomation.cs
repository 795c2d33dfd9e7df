/*
 * Builds one gateway's state from a JSON node. The three lock values go into a help list, and the
 * gateway counts as open only when all three are nonzero. The next stage index is 15 times the
 * gateway index, so gateway 2 gives 30. Later calls can overwrite lock slots or the whole list,
 * but the open flag is not recomputed from them.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using SimpleJSON;

public class GatewayInfomation {
    

    bool _isGateWayOpen;
    int _gateIndex;
    int _stageNextIndex;
    List<int> _helpList;
    DateTime _regDate;

    public GatewayInfomation( JSONNode data )
    {
        _gateIndex = data["gateway_idx"].AsInt;
        
        _helpList = new List<int>();
        _helpList.Add(data["lock1"].AsInt);
        _helpList.Add(data["lock2"].AsInt);
        _helpList.Add(data["lock3"].AsInt);

        if (data["lock1"].AsInt == 0
            || data["lock2"].AsInt == 0
            || data["lock3"].AsInt == 0)
        {
            _isGateWayOpen = false;
        }
        else
        {
            _isGateWayOpen = true;
        }
        

        // DateTime.Parse throws a FormatException if reg_date is not a parseable date.
        _regDate = System.DateTime.Parse(data["reg_date"].AsString);
        _stageNextIndex = 15 * _gateIndex;
    }

    public bool GetIsFullKey()
    {
        int cnt = 0;
        for(int i = 0;i< _helpList.Count;i++)
        {
            if( _helpList[i] != 0 )
            {
                cnt++;
            }
        }

        // Returns true when at least three slots are nonzero. A list replaced through SetHelpList
        // may hold more or fewer than three entries.
        if( cnt >= 3)
        {
            return true;
        }

        return false;
    }

    public int GetGateIndex()
    {
        return _gateIndex;
    }

    public int GetIsGateStageIndex()
    {
        return _stageNextIndex;
    }

    public void SetIsGateWayOpen(bool isOpen)
    {
        _isGateWayOpen = isOpen;
    }

    public bool GetIsGateWayOpen()
    {
        return _isGateWayOpen;
    }


    public void SetHelpList(int index,int value)
    {
        // An index at or past the end is ignored rather than added.
        if( _helpList.Count > index )
        {
            _helpList[index] = value;
        }
    }

    public void SetHelpList(List<int> helpList)
    {
        _helpList = helpList;
    }

    public List<int> GetHelpList()
    {
        return _helpList;
    }
  
    public DateTime GetRegDate()
    {
        return _regDate;
    }
    
}
