/*
 * Response type whose handler takes nothing from the reply.
 */
using SimpleJSON;

namespace WebProtocol.ToClient
{
    public class SetPVPRegion : Response
    {
        public SetPVPRegion()
        {
        }

        public override void ReceiveResponse(string response)
        {
        }
    }
}
