/*
 * Response type whose handler ignores the reply body.
 */
using SimpleJSON;

namespace WebProtocol.ToClient
{
    public class SendOpenEpisode : Response
    {
        public SendOpenEpisode()
        {

        }

        public override void ReceiveResponse(string response)
        {
        }
    }
}
