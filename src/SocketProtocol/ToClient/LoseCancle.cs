/*
 * Decodes a socket message holding one integer, read with Util.GetIntFromBuffer from the start of
 * the buffer into isSuccess.
 */
namespace SocketProtocol.ToClient
{
    public class LoseCancle : Response
    {
        public int isSuccess;

        public LoseCancle()
        {
        }

        public override void ReceiveResponse(byte[] response)
        {
            int index = 0;
            isSuccess = Util.GetIntFromBuffer(response, ref index);

        }
    }
}
