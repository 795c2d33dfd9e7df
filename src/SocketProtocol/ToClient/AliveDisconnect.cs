/*
 * Response type for a socket message whose payload is ignored; ReceiveResponse reads nothing from
 * the buffer.
 */
namespace SocketProtocol.ToClient
{
    public class AliveDisconnect : Response
    {
        public AliveDisconnect()
        {
        }

        public override void ReceiveResponse(byte[] response)
        {
        }
    }
}
