/*
 * Response type whose handler takes nothing from the reply.
 */
using SimpleJSON;

namespace WebProtocol.ToClient
{
    public class SendHeartToFriend : Response
    {
        public SendHeartToFriend()
        {

        }

        public override void ReceiveResponse(string response)
        {
        }
    }
}
