/*
 * Response type whose handler ignores the reply.
 */
namespace WebProtocol.ToClient
{
    public class StagePlayLog : Response
    {
        public StagePlayLog()
        {
            
        }

        public override void ReceiveResponse(string response)
        {
        }
    }
}
