/*
 * Checks a test socket payload that should hold ten runs of the bytes 0 through 199 in order. It
 * reads one byte at a time from a shared index and logs the read position when a byte does not
 * match.
 */
using System;
using UnityEngine;

namespace SocketProtocol.ToClient
{
	public class BufferTest : Response
	{

		public BufferTest ()
		{
		}
		
		public override void ReceiveResponse(byte[] response)
		{
			int index = 0;
            Debug.Log("Buffer Test");
			for (int i = 0; i < 10; i ++)
            {
                for (int j = 0; j < 200; j ++)
                {
					byte result = Util.GetByteFromBuffer (response,ref index); 
                    // A mismatch stops only the current run of 200. The outer loop then goes on
                    // with the next run from the current read position.
                    if (result != (byte)j )
                    {
                        Debug.Log ("**********************************BufferTest wrong Packet! " + index);
                        break;
                    }
                
                }
            }
            Debug.Log("///////////////////////////////Buffer Test Complete!!");
		}
	}
}
