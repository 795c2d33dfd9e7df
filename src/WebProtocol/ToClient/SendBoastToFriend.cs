/*
 * Response type whose handler reads nothing from the reply.
 */
using SimpleJSON;

namespace WebProtocol.ToClient
{
    public class SendBoastToFriend : Response
    {
        public SendBoastToFriend()
        {

        }

        public override void ReceiveResponse(string response)
        {
        }

    }
}
