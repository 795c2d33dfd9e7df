/*
 * Builds a friends info request from _gameFriendsList, nesting the friend ids in an inner table
 * stored under the friends key.
 */
using System.Collections.Generic;
using System.Collections;

namespace WebProtocol.ToServer
{
    public class GetGameFriendsInfo : Request
    {
        private const string _url = "authorized/get_friends_info.php";
        public List<Friend> _gameFriendsList = new List<Friend>();

        public GetGameFriendsInfo()
        {
        }

        public override Hashtable GetRequestData()
        {
            Hashtable requestData = new Hashtable();
            
            Hashtable frindsData = new Hashtable();
            for (int i = 0; i < this._gameFriendsList.Count; ++i)
            {
                // Friends with an empty id are skipped but keep their list position as the key, so
                // keys can have gaps. Ids at 0 and 2 with an empty one at 1 give the keys "0" and
                // "2".
                if (this._gameFriendsList[i].friendUserID.Length > 0 )
                    frindsData.Add(i.ToString(), this._gameFriendsList[i].friendUserID);
            }

            requestData.Add("friends", frindsData);
            
            return requestData;
        }

        public override string GetURL()
        {
            return GetGameFriendsInfo._url;
        }
        
        public override object GetResponseInstance()
        {
            return new WebProtocol.ToClient.GetGameFriendsInfo();
        }
    }
}
