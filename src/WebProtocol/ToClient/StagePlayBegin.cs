/*
 * Response type whose handler takes nothing from the reply.
 */
namespace WebProtocol.ToClient
{
    public class StagePlayBegin : Response
    {
        public StagePlayBegin()
        {
            
        }

        public override void ReceiveResponse(string response)
        {
            
        }
    }
}
