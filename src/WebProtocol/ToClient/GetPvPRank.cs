/*
 * Keeps the parsed PvP ranking reply in data for the caller to read.
 */
using SimpleJSON;

namespace WebProtocol.ToClient
{
    public class GetPvPRank : Response
    {
        public JSONNode data;

        public GetPvPRank()
        {
        }

        public override void ReceiveResponse(string response)
        {
            data = JSON.Parse(response);
        }
    }
}
