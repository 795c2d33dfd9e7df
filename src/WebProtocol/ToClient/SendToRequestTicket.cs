/*
 * Response type whose handler reads nothing from the server reply.
 */
using SimpleJSON;

namespace WebProtocol.ToClient
{
    public class SendToRequestTicket : Response
    {
        public SendToRequestTicket()
        {

        }

        public override void ReceiveResponse(string response)
        {
        }
    }
}
