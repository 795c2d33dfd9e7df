/*
 * User info request with no fields of its own. The base table with one empty entry is sent, and
 * the reply goes to a ToClient GetUserInfo.
 */
namespace WebProtocol.ToServer
{
    public class GetUserInfo : Request
    {
        private const string _url = "authorized/get_user_info.php";

        public GetUserInfo()
        {
        }
        
        public override string GetURL()
        {
            return GetUserInfo._url;
        }

        
        public override object GetResponseInstance()
        {
            return new WebProtocol.ToClient.GetUserInfo();
        }
    }
}
