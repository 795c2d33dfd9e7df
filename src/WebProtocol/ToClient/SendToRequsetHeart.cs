/*
 * Response type whose handler ignores the reply body.
 */
using SimpleJSON;

namespace WebProtocol.ToClient
{
    public class SendToRequsetHeart : Response
    {
        public SendToRequsetHeart()
        {

        }

        public override void ReceiveResponse(string response)
        {
        }
    }
}
