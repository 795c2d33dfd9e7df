/*
 * Response type whose handler takes nothing from the reply.
 */
using SimpleJSON;

namespace WebProtocol.ToClient
{
    public class SelectCostume : Response
    {
        public SelectCostume()
        {

        }

        public override void ReceiveResponse(string response)
        {
        }
    }
}
