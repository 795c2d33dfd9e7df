/*
 * Decodes a two-byte socket message: the first byte goes into userflag and the second into type,
 * in that order.
 */
namespace SocketProtocol.ToClient
{
    public class Emoticon : Response
    {
        public byte type;
        public byte userflag;

        public Emoticon()
        {
        }

        public override void ReceiveResponse(byte[] response)
        {
            int index = 0;
            userflag = Util.GetByteFromBuffer(response, ref index);
            type = Util.GetByteFromBuffer(response, ref index);
        }
    }
}
