/*
 * Request classes for main-screen calls: mail, costume selection, stage rank, PvP region,
 * comments, hearts, AFK, boast and invite messages, episode help, unregistering, the heart toggle,
 * the block check and the wallet. Each class names an endpoint and copies caller-set public fields
 * into a Hashtable. Each also returns a matching ToClient handler. GetMail, UnregisterSendToServer
 * and GetWallet have no GetRequestData override. Lists of friends are sent as tables keyed by
 * integer position. GetMail's handler hands the "mail" subtree to UserInformationManager.SetMail.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

namespace WebProtocol.ToServer
{
    public class GetMail : Request
    {
        private const string _url = "main/get_mail.php";

        public GetMail(){}

        public override string GetURL() { return _url; }
        public override object GetResponseInstance() { return new ToClient.GetMail(); }
    }
    public class SelectCostume : Request
    {
        private const string _url = "main/select_costume.php";

        public int _costume_idx;

        public SelectCostume() { }

        public override string GetURL() { return _url; }
        public override Hashtable GetRequestData()
        {
            Hashtable requestData = new Hashtable();
            requestData.Add("costume_idx", _costume_idx);

            return requestData;
        }
        public override object GetResponseInstance() { return new ToClient.SelectCostume(); }
    }
    public class AcceptMail : Request
    {
        private const string _url = "main/accept_mail.php";

        /// <summary>
        /// _postIndex has no default, so post_idx is sent as null unless the caller sets it.
        /// </summary>
        public string _postIndex;

        public AcceptMail(){}

        public override string GetURL() { return _url; }
        public override Hashtable GetRequestData()
        {
            Hashtable requestData = new Hashtable();
            requestData.Add("post_idx", _postIndex);

            return requestData;
        }
        public override object GetResponseInstance() { return new ToClient.AcceptMail(); }
    }

    public class GetStageRank : Request
    {
        private const string _url = "main/get_stage_rank.php";
        public int _stageIndex;

        public GetStageRank() { }

        public override string GetURL()
        {
            return _url;
        }

        /// <summary>
        /// The friends table is keyed by position in the stored list, so skipped friends leave
        /// gaps. For example, friends with user_idx "10", "" and "12" give {0:"10", 2:"12"}. With
        /// no friends at all, the key is omitted. If every friend lacks user_idx, an empty table is
        /// still sent.
        /// </summary>
        public override Hashtable GetRequestData()
        {
            Hashtable requestData = new Hashtable();
            requestData.Add("stage_idx", _stageIndex);
            Hashtable friends = new Hashtable();
            if (UserInformationManager.GetSharedInstance().GetGameFriendsList().Count > 0)
            {
                // The shared list is fetched again on each access, so it is read live rather than
                // from a snapshot.
                for (int i = 0; i < UserInformationManager.GetSharedInstance().GetGameFriendsList().Count; i++)
                {
                    if (string.IsNullOrEmpty(UserInformationManager.GetSharedInstance().GetGameFriendsList()[i].user_idx))
                        continue;
                    friends.Add(i, UserInformationManager.GetSharedInstance().GetGameFriendsList()[i].user_idx);
                }
                requestData.Add("friends", friends);
            }

            return requestData;
        }
        public override object GetResponseInstance() { return new ToClient.GetStageRank(); }
    }

    public class SetPVPRegion : Request
    {
        private const string _url = "main/select_local.php";

        public int regionIndex;

        public SetPVPRegion() { }

        public override string GetURL() { return _url; }
        public override Hashtable GetRequestData()
        {
            Hashtable requestData = new Hashtable();
            // regionIndex is sent as local_idx, the key that the friends reply uses for each
            // friend's region.
            requestData.Add("local_idx", regionIndex);
            return requestData;
        }
        public override object GetResponseInstance() { return new ToClient.SetPVPRegion(); }
    }

    public class SetUserComment : Request
    {
        private const string _url = "main/change_comment.php";

        public string comment = string.Empty;

        public SetUserComment() { }

        public override string GetURL() { return _url; }
        public override Hashtable GetRequestData()
        {
            Hashtable requestData = new Hashtable();
            requestData.Add("comment", comment);

            return requestData;
        }
        public override object GetResponseInstance() { return new ToClient.SetUserComment(); }
    }

    public class SendHeartToFriend : Request
    {
        private const string _url = "main/send_heart.php";

        public string target_idx = string.Empty;

        public SendHeartToFriend() { }

        public override string GetURL() { return _url; }

        public override Hashtable GetRequestData()
        {
            Hashtable requestData = new Hashtable();
            requestData.Add("target_idx", target_idx);

            return requestData;
        }

        public override object GetResponseInstance() { return new ToClient.SendHeartToFriend(); }
    }

    public class SendAfkFriend : Request
    {
        private const string _url = "main/send_afk.php";

        /// <summary>
        /// friends is sent as a single string; nothing here splits or checks it.
        /// </summary>
        public string friends = string.Empty;

        public SendAfkFriend() { }

        public override string GetURL() { return _url; }

        public override Hashtable GetRequestData()
        {
            Hashtable requestData = new Hashtable();
            requestData.Add("friends", friends);

            return requestData;
        }

        public override object GetResponseInstance() { return new ToClient.SendAfkFriend(); }
    }
    public class SendBoastToFriend : Request
    {
        private const string _url = "main/boast.php";

        public string target_idx = string.Empty;

        public SendBoastToFriend() { }

        public override string GetURL() { return _url; }

        public override Hashtable GetRequestData()
        {
            Hashtable requestData = new Hashtable();
            // The target is sent under the key "friends", not "target_idx", unlike
            // SendHeartToFriend.
            requestData.Add("friends", target_idx);

            return requestData;
        }

        public override object GetResponseInstance() { return new ToClient.SendBoastToFriend(); }
    }
    public class SendToRequsetHeart : Request
    {
        private const string _url = "main/request_heart.php";

        public string target_idx = string.Empty;

        public SendToRequsetHeart() { }

        public override string GetURL() { return _url; }
        public override Hashtable GetRequestData()
        {
            Hashtable requestData = new Hashtable();
            requestData.Add("target_idx", target_idx);

            return requestData;
        }
        public override object GetResponseInstance() { return new ToClient.SendToRequsetHeart(); }
    }

    public class SendOpenEpisode : Request
    {
        private const string _url = "main/send_gateway_help.php";

        public List<string> _helpFriendsList = new List<string>();
        public int type;
        public SendOpenEpisode() { }

        public override string GetURL() { return _url; }
        public override Hashtable GetRequestData()
        {
            Hashtable requestData = new Hashtable();
            requestData.Add("type", this.type);

            Hashtable helpFriends = new Hashtable();
            
            // type is always sent, but targets only when the list is non-empty. For example,
            // ["a","b"] becomes {0:"a", 1:"b"} in list order.
            if (_helpFriendsList.Count > 0)
            {
                for (int i = 0; i < _helpFriendsList.Count; i++)
                {
                    helpFriends.Add(i, _helpFriendsList[i]);
                }
                requestData.Add("targets", helpFriends);
            }

            return requestData;
        }

        public override object GetResponseInstance() { return new ToClient.SendOpenEpisode(); }
    }

    public class UnregisterSendToServer : Request
    {
        private const string _url = "main/user_drop.php";

        public UnregisterSendToServer() { }

        public override string GetURL() { return _url; }
        public override object GetResponseInstance() { return new ToClient.UnregisterSendToServer(); }
    }

    public class InviteFriends : Request
    {
        private const string _url = "main/send_invite.php";

        public string firendsKakaoId = string.Empty;
        public InviteFriends() { }

        public override string GetURL() { return _url; }
        public override Hashtable GetRequestData()
        {
            Hashtable requestData = new Hashtable();
            // The single string field goes out under the key "friends".
            requestData.Add("friends", firendsKakaoId);

            return requestData;
        }
        public override object GetResponseInstance() { return new ToClient.InviteFriends(); }
    }

    public class ReceiveHeartSwitch : Request
    {
        private const string _url = "main/toggle_receive_heart.php";
        public ReceiveHeartSwitch() { }

        public override string GetURL() { return _url; }
        public override Hashtable GetRequestData()
        {
            // The table stays empty, so the request carries no value saying which way to switch.
            Hashtable requestData = new Hashtable();
            return requestData;
        }
        public override object GetResponseInstance() { return new ToClient.ReceiveHeartSwitch(); }
    }

    public class CheckBlockedMessage : Request
    {
        private const string _url = "main/check_block_social.php";
        public string friendsID = string.Empty;
        public CheckBlockedMessage() { }

        public override string GetURL() { return _url; }
        public override Hashtable GetRequestData()
        {
            Hashtable requestData = new Hashtable();

            // The one ID is wrapped in a table keyed 0, the same shape as the multi-friend tables,
            // for example {0:"id"}.
            Hashtable target = new Hashtable();
            target.Add(0, friendsID);

            requestData.Add("friends", target);
            return requestData;
        }
        public override object GetResponseInstance() { return new ToClient.CheckBlockedMessage(); }
    }

    public class GetWallet : Request
    {
        private const string _url = "main/get_wallet.php";
        public GetWallet() { }

        public override string GetURL() { return _url; }
        public override object GetResponseInstance() { return new ToClient.GetWallet(); }
    }
}

namespace WebProtocol.ToClient
{
    public class GetMail : Response
    {
        public GetMail(){}

        public override void ReceiveResponse(string response)
        {
            JSONNode pData = JSON.Parse((string)response);

            // The whole mail subtree is passed on without being checked here.
            UserInformationManager.GetSharedInstance().SetMail(pData["mail"]);

            return;
        }
    }
}
