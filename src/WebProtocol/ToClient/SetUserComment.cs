/*
 * Response type whose handler ignores the reply body.
 */
using SimpleJSON;

namespace WebProtocol.ToClient
{
    public class SetUserComment : Response
    {
        public SetUserComment()
        {
        }

        public override void ReceiveResponse(string response)
        {
        }
    }
}
