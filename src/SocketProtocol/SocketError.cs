/*
 * Error packets that each decode one error-code byte from the start of the payload, with an
 * identical layout in every class. Of these, SwitchResponse creates only SocketErrorPacket, for
 * main header 100.
 */
using UnityEngine;

namespace SocketProtocol
{
	namespace ToClient
	{
		public class SocketErrorPacket : Response
		{
			public byte errorCode;
			
			public SocketErrorPacket() { }
			
			public override void ReceiveResponse(byte[] response)
			{
				int index = 0;
				
				// With an empty payload this read throws IndexOutOfRangeException, because the
				// byte is indexed directly.
				errorCode = Util.GetByteFromBuffer(response, ref index);				
			}
		}
		
		public class MatchAIError : Response
		{
			public byte errorCode;
			
			public MatchAIError() { }
			
			public override void ReceiveResponse(byte[] response)
			{
				int index = 0;
				
				errorCode = Util.GetByteFromBuffer(response, ref index);				
			}
		}
		
		public class SwapPuzzleError : Response
		{
			public byte errorCode;
			
			public SwapPuzzleError() { }
			
			public override void ReceiveResponse(byte[] response)
			{
				int index = 0;
				
				errorCode = Util.GetByteFromBuffer(response, ref index);	
			}
		}

		public class UseItemError : Response
		{
			public byte errorCode;
			
			public UseItemError() { }
			
			public override void ReceiveResponse(byte[] response)
			{
				int index = 0;
				
				errorCode = Util.GetByteFromBuffer(response, ref index);				
			}
		}

		public class LoseCancleError : Response
		{
			public byte errorCode;
			
			public LoseCancleError() { }
			
			public override void ReceiveResponse(byte[] response)
			{
				int index = 0;
				
				errorCode = Util.GetByteFromBuffer(response, ref index);				
			}
		}
	}
}
