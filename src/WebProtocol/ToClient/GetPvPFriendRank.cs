/*
 * Keeps the parsed friend ranking reply in data; no shared state is touched.
 */
using SimpleJSON;

namespace WebProtocol.ToClient
{
    public class GetPvPFriendRank : Response
    {
        public JSONNode data;

        public GetPvPFriendRank()
        {
        }

        public override void ReceiveResponse(string response)
        {
            data = JSON.Parse(response);
        }
    }
}
