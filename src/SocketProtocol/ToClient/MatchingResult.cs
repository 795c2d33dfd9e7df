/*
 * Parses three server replies about room setup and opponent matching. Each reads the byte array
 * front to back with one local index passed by ref, so every Util read continues where the last
 * one stopped. The friend-room create and join replies begin with a success byte. The AI match
 * reply carries a fixed block for each of two players, and each string field in it is preceded by
 * its own length value.
 */
using UnityEngine;

namespace SocketProtocol.ToClient
{
    public class CreateFriendRoom : Response
    {
        public bool _isSuccess;
        /// <summary>
        /// Stays -1 unless the success byte is 1, because the room index follows only then.
        /// </summary>
        public int _room_idx = -1;

        public CreateFriendRoom() :
        base()
        {

        }

        public override void ReceiveResponse(byte[] response)
        {
            int bufferindex = 0;
            // Only the value 1 counts as success; 0 or any other byte gives false.
            _isSuccess = (Util.GetByteFromBuffer(response, ref bufferindex) == 1) ? true : false;

            if (_isSuccess)
            {
                _room_idx = Util.GetIntFromBuffer(response, ref bufferindex);
            }
        }
    }

    public class JoinFriendRoom : Response
    {
        public bool _isSuccess;

        public JoinFriendRoom() :
        base()
        {

        }

        public override void ReceiveResponse(byte[] response)
        {
            int bufferindex = 0;
            _isSuccess = (Util.GetByteFromBuffer(response, ref bufferindex) == 1) ? true : false;
        }
    }

    public class JoinAiPlay : Response
    {
        /// <summary>
        /// Every array holds one slot per player, indexed 0 and 1 in the order the server sends the
        /// player blocks.
        /// </summary>
        public ulong[]   userindex = new ulong[2];
        public Common.Phase[]   turnflag = new Common.Phase[2];
        public ulong[]   usercostume = new ulong[2];
        public int[]     userMaxhp = new int[2];
        public byte[]    useridlength = new byte[2];
        public string[]  userid = new string[2];
        public int[]     userGrade = new int[2];
        public int[]     rank = new int[2];
        public short[] kakaourllength = new short[2];
        public string[] kakaourl = new string[2];

        public byte[] commentlength = new byte[2];
        public string[] comment = new string[2];
        public int[] wincount = new int[2];

        public int[] hplevel = new int[2]; 
        public int[] skilllevel = new int[2];

        public JoinAiPlay()
            : base()
        {
        }

        public override void ReceiveResponse(byte[] response)
        {
            Debug.Log("Ai match info");
            int bufferindex = 0;
            // Each pass reads a whole player block, and the field order here is the wire order, so
            // reordering any read shifts every later value. The id and comment lengths are one
            // byte each, while the URL length is a short.
            for (int i = 0; i < 2; ++i)
            {
                userindex[i] = Util.GetULongFromBuffer(response, ref bufferindex);
                byte turnbit = Util.GetByteFromBuffer(response, ref bufferindex);
                // 0 maps to Player1 and any other byte maps to Player2.
                turnflag[i] = (turnbit == 0) ? Common.Phase.Player1 : Common.Phase.Player2;
                usercostume[i] = Util.GetULongFromBuffer(response, ref bufferindex);
                userMaxhp[i] = Util.GetIntFromBuffer(response, ref bufferindex);
                useridlength[i] = Util.GetByteFromBuffer(response, ref bufferindex);
                userid[i] = Util.GetStringFromBuffer(response, ref bufferindex, useridlength[i]);

                userGrade[i] = Util.GetIntFromBuffer(response, ref bufferindex);
                rank[i] = Util.GetIntFromBuffer(response, ref bufferindex);
                kakaourllength[i] = Util.GetShortFromBuffer(response, ref bufferindex);
                kakaourl[i] = Util.GetStringFromBuffer(response, ref bufferindex, kakaourllength[i]);

                commentlength[i] = Util.GetByteFromBuffer(response, ref bufferindex);
                comment[i] = Util.GetStringFromBuffer(response, ref bufferindex, commentlength[i]);
                wincount[i] = Util.GetIntFromBuffer(response, ref bufferindex);
                hplevel[i] = Util.GetIntFromBuffer(response, ref bufferindex);
                skilllevel[i] = Util.GetIntFromBuffer(response, ref bufferindex);
            }
        }
    }
}
