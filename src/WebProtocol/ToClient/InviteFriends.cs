/*
 * Response type whose handler takes nothing from the reply body.
 */
using SimpleJSON;

namespace WebProtocol.ToClient
{
    public class InviteFriends : Response
    {
        public InviteFriends()
        {

        }

        public override void ReceiveResponse(string response)
        {
        }
    }
}
