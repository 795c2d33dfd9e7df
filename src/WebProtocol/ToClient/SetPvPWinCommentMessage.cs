/*
 * Response type whose handler reads nothing from the server reply.
 */
using SimpleJSON;

namespace WebProtocol.ToClient
{
    public class SetPvPWinCommentMessage : Response
    {
        public SetPvPWinCommentMessage()
        {
        }

        public override void ReceiveResponse(string response)
        {
        }
    }
}
