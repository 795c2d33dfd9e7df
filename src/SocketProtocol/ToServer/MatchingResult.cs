/*
 * Builds the client-to-server messages used during a match. Each request returns a two-byte
 * header, a HeaderType value followed by a subtype, and a body whose size is fixed by the fields
 * it packs in order with Util.SetBuffer through a shared ref index. The move and loading requests
 * also name the ToClient class that parses their reply. The three item requests share the USEITEM
 * subtype and differ only in body length and layout.
 */
using UnityEngine;

namespace SocketProtocol.ToServer
{
    public class MoveCardSet : Request
    {
        public int PickCard;
        public int TargetCard;
        

        public MoveCardSet() :
        base()
        {
        }

        public override byte[] GetHeader()
        {
            return new byte[2] { (byte)SocketProtocol.HeaderType.GAME, (byte)SocketProtocol.GameHeaderType.MOVE };
        }

        public override byte[] GetBody()
        {
            // Sized for two 4-byte ints, written pick first and then target; adding a field would
            // need a larger buffer.
            byte[] buf = new byte[8];
            int bufIndex = 0;
            Util.SetBuffer(ref buf, PickCard, ref bufIndex);
            Util.SetBuffer(ref buf, TargetCard, ref bufIndex);
            return buf;
        }

        /// <summary>
        /// Gives the caller a fresh ToClient.MoveCardSet for the reply; a new instance each time
        /// matters because that parser's collections are never cleared.
        /// </summary>
        public override Response GetResponseInstance()
        {
            return new SocketProtocol.ToClient.MoveCardSet();
        }
    }

    public class GameLoadingComplete : Request
    {
        public GameLoadingComplete():
        base()
        {

        }

        public override byte[] GetHeader()
        {
            return new byte[2] { (byte)SocketProtocol.HeaderType.GAME, (byte)SocketProtocol.GameHeaderType.GAMELOADINGCOMPLETE};
        }

        public override byte[] GetBody()
        {
            // The loading notice has no payload, so the header alone carries its meaning.
            byte[] buf = new byte[0];
            return buf;
        }

        public override Response GetResponseInstance()
        {
            return new SocketProtocol.ToClient.GameLoadingComplete();
        }
    }

    public class PvPHPRecoverUseItem : Request
    {
        /// <summary>
        /// Item identifier; this value makes up the whole request body.
        /// </summary>
        public ulong itemindex;
  
        public PvPHPRecoverUseItem() :
        base()
        {

        }

        public override byte[] GetHeader()
        {
            return new byte[2] { (byte)SocketProtocol.HeaderType.GAME, (byte)SocketProtocol.GameHeaderType.USEITEM };
        }

        public override byte[] GetBody()
        {
            // 8 bytes for the ulong item index and nothing else.
            byte[] buf = new byte[8];
            int index = 0;
            Util.SetBuffer(ref buf, itemindex, ref index);
            return buf;
        }
    }

    public class PvPOnCardRemoveUseItem : Request
    {
        public ulong itemindex;
        /// <summary>
        /// Written after itemindex as an int.
        /// </summary>
        public int targetindex;

        public PvPOnCardRemoveUseItem() :
            base()
        {

        }

        public override byte[] GetHeader()
        {
            return new byte[2] { (byte)SocketProtocol.HeaderType.GAME, (byte)SocketProtocol.GameHeaderType.USEITEM };
        }

        public override byte[] GetBody()
        {
            // 8 bytes for the item index plus 4 for the target int.
            byte[] buf = new byte[12];
            int index = 0;
            Util.SetBuffer(ref buf, itemindex, ref index);
            Util.SetBuffer(ref buf, targetindex, ref index);
            return buf;
        }
    }

    public class PvPCardLineRemoveUseItem : Request
    {
        public ulong   itemindex;
        public int              targetindex;
        public byte             widthheight;

        public PvPCardLineRemoveUseItem() :
            base()
        {

        }

        public override byte[] GetHeader()
        {
            return new byte[2] { (byte)SocketProtocol.HeaderType.GAME, (byte)SocketProtocol.GameHeaderType.USEITEM };
        }

        public override byte[] GetBody()
        {
            // 8 + 1 + 4 bytes. widthheight is written before targetindex, which matches the order
            // in which ToClient.UseItemOneLineRemoveComplete reads the item index, widthheight and
            // then the picked position.
            byte[] buf = new byte[13];
            int index = 0;
            Util.SetBuffer(ref buf, itemindex, ref index);
            Util.SetBuffer(ref buf, widthheight, ref index);
            Util.SetBuffer(ref buf, targetindex, ref index);
            return buf;
        }
    }

    public class ClientPrcComplete : Request
    {
        public ClientPrcComplete() :
        base()
        {

        }

        public override byte[] GetHeader()
        {
            // Empty-bodied acknowledgement under the GAME header with the RESULT subtype.
            return new byte[2] { (byte)SocketProtocol.HeaderType.GAME, (byte)SocketProtocol.GameHeaderType.RESULT };
        }

        public override byte[] GetBody()
        {
            byte[] buf = new byte[0];
            return buf;
        }
    }

    public class Emoticon : Request
    {
        public byte type;

        public Emoticon() : base()
        {
        }

        public override byte[] GetHeader()
        {
            return new byte[2] { (byte)SocketProtocol.HeaderType.REQUEST, (byte)SocketProtocol.RequestHeaderType.EMOTICON };
        }

        public override byte[] GetBody()
        {
            // One byte holds the emoticon type.
            byte[] buf = new byte[1];
            int index = 0;
            Util.SetBuffer(ref buf, type, ref index);
            return buf;
        }
    }

    public class LoseCancle : Request
    {
        public LoseCancle() : base()
        {
        }

        public override byte[] GetHeader()
        {
            // Sent under ENDPROC with the ENDDISCONNECT subtype and no body.
            return new byte[2] { (byte)SocketProtocol.HeaderType.ENDPROC, (byte)SocketProtocol.EndHeaderType.ENDDISCONNECT};
        }

        public override byte[] GetBody()
        {
            byte[] buf = new byte[0];
            return buf;
        }
    }

    public class BufferTest : Request
    {
        public BufferTest() : base()
        {
        }

        public override byte[] GetHeader()
        {
            // Header-only message under ERRORTEST with the BUFFER_OVERFLOW subtype; the body is
            // empty.
            return new byte[2] { (byte)SocketProtocol.HeaderType.ERRORTEST, (byte)SocketProtocol.ErrorHeaderType.BUFFER_OVERFLOW };
        }

        public override byte[] GetBody()
        {
            byte[] buf = new byte[0];
            return buf;
        }
    }

}
