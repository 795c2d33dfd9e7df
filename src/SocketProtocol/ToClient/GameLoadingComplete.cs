/*
 * Empty parser for the game-loading acknowledgement, whose body carries no fields to read.
 */
using UnityEngine;

namespace SocketProtocol.ToClient
{
    public class GameLoadingComplete : Response
    {
        public GameLoadingComplete():
        base()
        {

        }

        public override void ReceiveResponse(byte[] response)
        {

        }
    }
}
