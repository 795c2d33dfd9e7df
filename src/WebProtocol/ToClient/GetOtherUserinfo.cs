/*
 * Keeps the whole parsed reply in data for the caller to read.
 */
using SimpleJSON;

namespace WebProtocol.ToClient
{
    public class GetOtherUserinfo : Response
    {
        public JSONNode data;
        public GetOtherUserinfo()
        {
        }

        public override void ReceiveResponse(string response)
        {
            data = JSON.Parse(response);
        }
    }
}
