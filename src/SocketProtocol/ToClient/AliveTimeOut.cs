/*
 * Decodes a socket message that carries one byte, read from the start of the buffer into userflag.
 */
namespace SocketProtocol.ToClient
{
    public class AliveTimeOut : Response
    {
        public byte userflag;

        public AliveTimeOut()
        {
        }

        public override void ReceiveResponse(byte[] response)
        {
            int index = 0;
            userflag = Util.GetByteFromBuffer(response, ref index);
        }
    }
}
