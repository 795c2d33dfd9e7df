/*
 * Plain data for one friend that mixes messenger profile fields with game fields such as the PvP
 * record, stage progress, and heart, ticket and key flags with their times. All fields are public
 * and carry no logic, and GatewayRequest sets isRequestKey when a key request names this friend.
 */
using System;

public class Friend
{
    //카카오톡친구
    public string friendUserID;
    public string friendNickName;
    public string friendProfileImageUrl;

    public string friendFriendNickName;
    public bool friendMessageBlocked;
    public bool friendSupportedDevice;
    public string friendHashedTalkUserID;

    //초대보냈나
    public bool isSendInvite;
    public DateTime sendInviteTime;

    public long memberNo;
    public string NickName;
    public string profileImgUrl;
    public string user_idx;
    public string extern_id;
    public string local_idx;
    public PVPRecord pvpData;

    public bool isReceiveBlockHeart;//내가 보낸 생명보냈나

    public int rate_sum;
    public string comment;
    public int costume_idx;

    public int max_stage;

    public bool isSendHeart;
    public DateTime sendHeartTime;

    public bool isRequestHeart;
    public DateTime requestHeartTime;

    public bool isSendTicket;
    public DateTime sendTicketTime;

    public bool isRequestKey;

    public bool isAfk;

    public bool isSendAfk;
    public DateTime sendAFKTime;

    /// <summary>
    /// Nested PvP summary, and pvpData stays null until a caller assigns one.
    /// </summary>
    public class PVPRecord
    {
        public int score;
        public int rewardWin;
        public int continouswin;
    }

}
