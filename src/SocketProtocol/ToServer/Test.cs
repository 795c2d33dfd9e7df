/*
 * Test request with header 3/1. Its body is the byte 3, then the message length as one byte, then
 * the message as UTF-8.
 */
namespace SocketProtocol
{
	namespace ToServer
	{
		public class Test : Request
		{
			public string _testMessage = string.Empty;
			
			public Test() {}
			
			public override byte[] GetHeader()
			{
				byte[] header = new byte[2];

				header[0] = 3; 	// Mainheader
				header[1] = 1; 	// Subheader
				
				return header;
			}
			
			public override byte[] GetBody()
			{
				// Sized by character count, so "hi" gives 4 bytes: 3, 2, 'h', 'i'.
				byte[] body = new byte [2 + _testMessage.Length];
				int index = 0;
				body[index++] = 3;
				body[index++] = (byte)_testMessage.Length;
				
				Util.SetBuffer(ref body, _testMessage, ref index);
				
				return body;
			}
			
			public override SocketProtocol.Response GetResponseInstance()
			{
				return new SocketProtocol.ToClient.Test();
			}
		}
	}
}
