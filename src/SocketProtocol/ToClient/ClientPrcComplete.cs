/*
 * Decodes a socket message whose first byte is ready. A second byte follows only when ready is 0
 * and is read into userindex; otherwise userindex keeps its previous value.
 */
using UnityEngine;
using SocketProtocol.ToClient;

namespace SocketProtocol.ToClient
{
    public class ClientPrcComplete : Response
    {
        public byte ready;
        public byte userindex;

        public ClientPrcComplete ()
        {

        }

        public override void ReceiveResponse(byte[] response)
        {
            int index = 0;
            ready = Util.GetByteFromBuffer(response, ref index);

            if(ready == 0){
                userindex = Util.GetByteFromBuffer(response, ref index);

            }
        }
    }

}
