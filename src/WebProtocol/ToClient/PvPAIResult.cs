/*
 * Response type whose handler ignores the reply body.
 */
namespace WebProtocol.ToClient
{
    public class PvPAIResult : Response
    {
        public PvPAIResult()
        {
        }

        public override void ReceiveResponse(string response)
        {
        }
    }
}
