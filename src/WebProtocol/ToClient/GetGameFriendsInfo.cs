/*
 * Merges a server reply about game friends into the friend list that UserInformationManager
 * already holds. Each entry in "friends" is matched to a local Friend by its extern_id. Matched
 * Friend objects are updated in place and collected into a new list, and that list replaces the
 * stored one. Local friends that the server omits, or whose entry lacks user_idx, drop out of the
 * stored list. Each "invite" entry then sets invite state on the matching friend in the except
 * list.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;
using System;

namespace WebProtocol.ToClient
{
    public class GetGameFriendsInfo : Response
    {
        public GetGameFriendsInfo() { }
        public override void ReceiveResponse(string response)
        {
            JSONNode pData = JSON.Parse((string)response);

            List<Friend> _userInfo = UserInformationManager.GetSharedInstance().GetGameFriendsList();
            List<Friend> newUserInfo = new List<Friend>();

            for (int i = 0; i < pData["friends"].Count; i++)
            {
                // Find returns the first local Friend whose friendUserID equals extern_id. A reply
                // entry with no local counterpart is skipped and never added.
                Friend frindInfo = _userInfo.Find(friendInfo => friendInfo.friendUserID == pData["friends"][i]["extern_id"].AsString);
                if (frindInfo == null)
                {
                    continue;
                }
                // A matched friend without user_idx is skipped before any other field is touched,
                // so it is left out of the new list.
                if (pData["friends"][i]["user_idx"] != null)
                {
                    frindInfo.user_idx = pData["friends"][i]["user_idx"].AsString;
                }
                else
                {
                    continue;
                }
                // When max_stage, local_idx or rate_sum is absent, the old value on the Friend
                // object is kept rather than reset.
                if (pData["friends"][i]["max_stage"] != null)
                {
                    frindInfo.max_stage = pData["friends"][i]["max_stage"].AsInt;
                }
                if (pData["friends"][i]["local_idx"] != null)
                {
                    frindInfo.local_idx = pData["friends"][i]["local_idx"].AsString;
                }
                if (pData["friends"][i]["pvp"] != null)
                {
                    // pvpData is created only the first time PvP data arrives; on later replies
                    // the existing record is overwritten field by field.
                    if (frindInfo.pvpData == null)
                    {
                        frindInfo.pvpData = new Friend.PVPRecord();
                    }
                    frindInfo.pvpData.score = pData["friends"][i]["pvp"]["score"].AsInt;
                    frindInfo.pvpData.rewardWin = pData["friends"][i]["pvp"]["rewardwin"].AsInt;
                    frindInfo.pvpData.continouswin = pData["friends"][i]["pvp"]["continuouswin"].AsInt;
                }
                // When "general" is missing, the code uses these defaults: an empty comment,
                // costume 0 and isReceiveBlockHeart true. When "general" is present, receive_heart
                // 1 maps to true and any other value maps to false.
                if (pData["friends"][i]["general"] != null)
                {
                    if (pData["friends"][i]["general"]["comment"] != null)
                    {
                        frindInfo.comment = pData["friends"][i]["general"]["comment"].AsString;
                    }
                    else
                    {
                        frindInfo.comment = string.Empty;
                    }
                    frindInfo.costume_idx = pData["friends"][i]["general"]["selected_costume"].AsInt;
                    frindInfo.isReceiveBlockHeart = pData["friends"][i]["general"]["receive_heart"].AsInt == 1 ? true : false;
                }
                else
                {
                    frindInfo.comment = string.Empty;
                    frindInfo.costume_idx = 0;
                    frindInfo.isReceiveBlockHeart = true;
                }
                // A heart_time, ticket_time or request_heart_time value marks the action as
                // already done and is parsed with DateTime.Parse. Parse throws on a string it
                // cannot read, which ends the method before the list is stored.
                if (pData["friends"][i]["heart_time"] != null)
                {
                    frindInfo.isSendHeart = true;
                    frindInfo.sendHeartTime = DateTime.Parse(pData["friends"][i]["heart_time"].AsString);
                }
                else
                {
                    frindInfo.isSendHeart = false;
                }

                if (pData["friends"][i]["ticket_time"] != null)
                {
                    frindInfo.isSendTicket = true;
                    frindInfo.sendTicketTime = DateTime.Parse(pData["friends"][i]["ticket_time"].AsString);
                }
                else
                {
                    frindInfo.isSendTicket = false;
                }

                if (pData["friends"][i]["rate_sum"] != null)
                {
                    frindInfo.rate_sum = pData["friends"][i]["rate_sum"].AsInt;
                }
                if (pData["friends"][i]["request_heart_time"] != null)
                {
                    frindInfo.isRequestHeart = true;
                    frindInfo.requestHeartTime = DateTime.Parse(pData["friends"][i]["request_heart_time"].AsString);
                }
                else
                {
                    frindInfo.isRequestHeart = false;
                }
                // isAfk only changes when "afk" is present, so a stale true from an earlier reply
                // still gates the afk_time check below.
                if (pData["friends"][i]["afk"] != null)
                {
                    frindInfo.isAfk = pData["friends"][i]["afk"].AsInt == 1 ? true : false;
                }
                if (pData["friends"][i]["afk_time"] != null && frindInfo.isAfk)
                {
                    // The string "0" means no AFK message was sent. For example, afk=1 with
                    // afk_time "0" sets isSendAfk to false and leaves sendAFKTime unchanged.
                    if (pData["friends"][i]["afk_time"].AsString == "0")
                    {
                        frindInfo.isSendAfk = false;
                    }
                    else
                    {
                        frindInfo.isSendAfk = true;
                        frindInfo.sendAFKTime = DateTime.Parse(pData["friends"][i]["afk_time"].AsString);
                        Debug.Log(frindInfo.friendNickName + " : friend.sendAFKTime " + frindInfo.sendAFKTime);
                    }
                }
                newUserInfo.Add(frindInfo);
            }
            // The stored list now holds only the matched friends with a user_idx, in the order of
            // the server reply.
            UserInformationManager.GetSharedInstance().SetGameFriendsList(newUserInfo);
            List<Friend> exceptFriendsList = new List<Friend>();
            exceptFriendsList = UserInformationManager.GetSharedInstance().GetExceptFriendsList();
            for (int i = 0; i < pData["invite"].Count; i++)
            {
                // Invites are matched by target_idx against friendUserID. Invites with no matching
                // except-list friend are ignored.
                Friend exceptFriend = exceptFriendsList.Find(friendInfo => friendInfo.friendUserID == pData["invite"][i]["target_idx"].AsString);
                if (exceptFriend != null)
                {
                    if (pData["invite"][i]["reg_date"] != null)
                    {
                        exceptFriend.isSendInvite = true;
                        exceptFriend.sendInviteTime = DateTime.Parse(pData["invite"][i]["reg_date"].AsString);
                    }
                    else
                    {
                        exceptFriend.isSendInvite = false;
                    }
                }
            }
            // An empty except list is not written back, so the stored list is left untouched.
            if (exceptFriendsList.Count > 0)
            {
                UserInformationManager.GetSharedInstance().SetExceptFriendsList(exceptFriendsList);
            }
            return;
        }
    }
}
