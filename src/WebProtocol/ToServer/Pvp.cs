/*
 * Request classes for PvP and related calls: PvP info, gateway info, the win comment, global and
 * friend ranks, card gacha, ticket sending, other-user info and picture visibility. Each class
 * gives a relative URL, some with a leading slash and some without. Each copies caller-set fields
 * into a Hashtable where it has any. Each returns a matching ToClient handler. GetPvPFriendRank
 * builds its friends table from UserInformationManager's game friend list.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;
using System.Collections.Generic;

namespace WebProtocol.ToServer
{
    public class GetPvPInfo : Request
    {
        private const string _url = "pvp/get_pvp_info.php";
        public GetPvPInfo() { }

        public override string GetURL() { return _url; }
        public override object GetResponseInstance()
        {
            return new ToClient.GetPvPInfo();
        }
    }

    public class GetGatewayInfo : Request
    {
        private const string _url = "/main/get_gateway.php";

        public GetGatewayInfo() { }

        public override string GetURL() { return _url; }
        public override object GetResponseInstance()
        {
            return new ToClient.GetGatewayInfo();
        }
    }

    public class SetPvPWinCommentMessage : Request
    {
        private const string _url = "pvp/change_pvp_comment.php";
        /// <summary>
        /// _comment has no default, so comment is sent as null unless the caller sets it.
        /// </summary>
        public string _comment;

        public SetPvPWinCommentMessage(){}

        public override string GetURL() { return _url; }
        public override Hashtable GetRequestData()
        {
            Hashtable requestData = new Hashtable();
            requestData.Add("comment", _comment);
            return requestData;
        }
        public override object GetResponseInstance() { return new ToClient.SetPvPWinCommentMessage(); }
    }

    public class GetPvPRank : Request
    {
        private const string _url = "/pvp/get_rank.php";

        public GetPvPRank() { }

        public override string GetURL() { return _url; }
        public override object GetResponseInstance() { return new ToClient.GetPvPRank(); }
    }

    public class GetPvPFriendRank : Request
    {
        private const string _url = "/pvp/get_pvp_friends_rank.php";

        public GetPvPFriendRank() { }

        public override string GetURL() { return _url; }
        /// <summary>
        /// The table is keyed by list position and skips friends with an empty user_idx. For
        /// example, "7", "" and "9" give {0:"7", 2:"9"}. Unlike GetStageRank, the friends key is
        /// sent even when the table is empty.
        /// </summary>
        public override Hashtable GetRequestData()
        {
            Hashtable requestData = new Hashtable();
            List<Friend> friendInfo = UserInformationManager.GetSharedInstance().GetGameFriendsList();
            Hashtable friend = new Hashtable();
            for (int i = 0; i < friendInfo.Count; i++)
            {
                Friend _friend = friendInfo[i];
                if (string.IsNullOrEmpty(_friend.user_idx))
                    continue;
                friend.Add(i, _friend.user_idx);
            }
            requestData.Add("friends", friend);
            return requestData;
        }

        public override object GetResponseInstance() { return new ToClient.GetPvPFriendRank(); }
    }

    public class GetCardGacha : Request
    {
        private const string _url = "/pvp/pvp_gacha.php";

        public GetCardGacha() { }

        public override string GetURL() { return _url; }
        public override object GetResponseInstance()
        {
            return new ToClient.GetCardGacha();
        }
    }

    public class SendToRequestTicket : Request
    {
        private const string _url = "pvp/send_ticket.php";

        public string target_idx = string.Empty;

        public SendToRequestTicket() { }

        public override string GetURL() { return _url; }
        public override Hashtable GetRequestData()
        {
            Hashtable requestData = new Hashtable();
            // The single target is sent as a plain string, not wrapped in a table.
            requestData.Add("target_idx", target_idx);

            return requestData;
        }
        public override object GetResponseInstance() { return new ToClient.SendToRequestTicket(); }
    }

    public class GetOtherUserinfo : Request
    {
        private const string _url = "/main/get_other_user_info.php";

        public string target_idx = string.Empty;

        public GetOtherUserinfo() { }

        public override string GetURL() { return _url; }
        public override Hashtable GetRequestData()
        {
            Hashtable requestData = new Hashtable();
            // The field is named target_idx but is sent under the key target_user_idx.
            requestData.Add("target_user_idx", target_idx);

            return requestData;
        }
        public override object GetResponseInstance() { return new ToClient.GetOtherUserinfo(); }
    }

    public class SetShowPic : Request
    {
        private const string _url = "/pvp/set_show_pic.php";

        public bool isshow;

        public SetShowPic() { }
        public override string GetURL() { return _url; }
        public override Hashtable GetRequestData()
        {
            Hashtable requestData = new Hashtable();
            // The bool is sent as an integer: true becomes 1 and false becomes 0.
            requestData.Add("show", (isshow == false ? 0 : 1));
            return requestData;
        }
        public override object GetResponseInstance() { return new ToClient.SetShowPic(); }
    }
}
