/*
 * Restore request that sends _externID under extern_id. Unlike the login request, it adds the id
 * without checking it for null or empty.
 */
using System.Collections;

namespace WebProtocol.ToServer
{
    public class UserRestore : Request
    {
        private const string _url = "authorized/user_restore.php";

        public string _externID;

        public UserRestore()
        {
        }

        public override Hashtable GetRequestData()
        {
            Hashtable requestData = new Hashtable();
            requestData.Add("extern_id", this._externID);

            return requestData;
        }

        public override string GetURL()
        {
            return UserRestore._url;
        }

        public override object GetResponseInstance()
        {
            return new WebProtocol.ToClient.UserRestore();
        }
    }
}
