/*
 * Response type whose handler ignores the reply.
 */
namespace WebProtocol.ToClient
{
    public class RecordStageTest : Response
    {
        public RecordStageTest()
        {
        }

        public override void ReceiveResponse(string response)
        {
        }
    }
}
