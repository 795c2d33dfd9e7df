/*
 * Decodes a socket message of a single byte and stores it in userflag.
 */
namespace SocketProtocol.ToClient
{
    public class TurnOff : Response
    {
        public byte userflag;

        public TurnOff()
        {
        }

        public override void ReceiveResponse(byte[] response)
        {
            int index = 0;
            userflag = Util.GetByteFromBuffer(response, ref index);
        }
    }
}
