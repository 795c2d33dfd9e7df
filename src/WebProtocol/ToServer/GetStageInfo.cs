/*
 * Stage info request with no fields of its own. It sends the base table with one empty entry and
 * expects a ToClient GetStageInfo reply.
 */
namespace WebProtocol.ToServer
{
    public class GetStageInfo : Request
    {
        private const string _url = "authorized/get_stage_info.php";

        public GetStageInfo()
        {
        }
        
        public override string GetURL()
        {
            return GetStageInfo._url;
        }

        
        public override object GetResponseInstance()
        {
            return new WebProtocol.ToClient.GetStageInfo();
        }
    }
}
