/*
 * Parses one key request from JSON, and constructing it also marks the matching game friend's
 * isRequestKey flag.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;

public class GatewayRequest
{
    int gateIndex;
    string ID;

    DateTime regDate;

    public GatewayRequest(JSONNode data)
    {
        gateIndex = data["extra"].AsInt;
        ID = data["target_idx"].AsString;
        regDate = System.DateTime.Parse(data["reg_date"].AsString);

        List<Friend> friendList = UserInformationManager.GetSharedInstance().GetGameFriendsList();
        // Find returns null when no friend has this ID, and in that case no flag is set.
        Friend f = friendList.Find(friendInfo => friendInfo.friendUserID == ID);


        if( f != null)
        {
            f.isRequestKey = true;
        }

        Debug.Log("GatewayRequest : " + gateIndex + " ID " + ID + " regDate " + regDate);
    }

    public int GetGateIndex()
    {
        return gateIndex;
    }

    public string GetID()
    {
        return ID;
    }

    public DateTime GetRegDate()
    {
        return regDate;
    }
}
