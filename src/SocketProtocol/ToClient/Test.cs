/*
 * Decodes a test reply: it skips one leading byte, then reads a one-byte length and that many
 * UTF-8 bytes into _recevieMessage.
 */
using UnityEngine;


namespace SocketProtocol
{
	namespace ToClient
	{
		public class Test : Response
		{
			public string _recevieMessage = string.Empty;
			
			public Test() {}
			
			public override void ReceiveResponse(byte[] response)
			{
				int index = 0;

				Util.GetByteFromBuffer(response, ref index);

				int bodyLength	= Util.GetByteFromBuffer(response, ref index);	// body length
				_recevieMessage	= Util.GetStringFromBuffer(response, ref index, bodyLength);	// body
			}
		}
	}
}
