/*
 * Response type whose handler reads nothing from the server reply.
 */
using SimpleJSON;

namespace WebProtocol.ToClient
{
    public class UnregisterSendToServer : Response
    {
        public UnregisterSendToServer()
        {
        }

        public override void ReceiveResponse(string response)
        {
        }
    }
}
