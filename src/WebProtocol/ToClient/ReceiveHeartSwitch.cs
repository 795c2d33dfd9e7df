/*
 * Response type whose handler reads nothing from the reply.
 */
using SimpleJSON;

namespace WebProtocol.ToClient
{
    public class ReceiveHeartSwitch : Response
    {
        public ReceiveHeartSwitch()
        {
        }

        public override void ReceiveResponse(string response)
        {
        }
    }
}
