/*
 * Outgoing lobby requests. Each class writes a fixed two-byte header and serializes its public
 * fields into a body sized to match, using Util.SetBuffer. It also names the response class that
 * the reply should be decoded into. Fields are written in order through one running index, so the
 * body size and the write order must change together.
 */
namespace SocketProtocol
{
	namespace ToServer
	{
		public class Login : Request
		{
			public ulong 	unserindex;
			public byte 	length;
			public string 	auth;
			public byte		ticketType;
			public int		Rank;
			
			public Login() { }
			
			public override byte[] GetHeader()
			{
				byte[] header = new byte[2];

				header[0] = 1;	// MainHeader
				header[1] = 0; 	// SibHeader

				return header;
			}
			
			public override byte[] GetBody()
			{
				// The 9 covers the 8-byte ulong and the 1-byte length, then come the auth bytes, 1
				// for ticketType and 4 for Rank; a 10-character auth gives 9+10+1+4 = 24.
				byte[] body = new byte [9 + auth.Length + 1 + sizeof(int)];
				int index = 0;
				Util.SetBuffer(ref body, unserindex	,ref index);
				// length is sent as it was set; nothing here derives it from auth.
				Util.SetBuffer(ref body, length 	,ref index);
				Util.SetBuffer(ref body, auth		,ref index);
				Util.SetBuffer(ref body, ticketType	,ref index);
				Util.SetBuffer(ref body, Rank		,ref index);
				
				return body;
			}
			
			public override SocketProtocol.Response GetResponseInstance()
			{	
				return new SocketProtocol.ToClient.Login();
			}
		}
		 
		public class CreateFriendRoom : Request
		{	
			public ulong 				_userIndex		;

			public CreateFriendRoom() { }
			
			public override byte[] GetHeader()
			{
				byte[] header = new byte[2];
				
				header[0] = 1;	// MainHeader
				header[1] = 2; 	// SibHeader
				
				return header;
			}

			public override byte[] GetBody()
			{
				// The body is only the 8-byte user index.
				byte[] body = new byte [sizeof(ulong)];
				int index = 0;
				Util.SetBuffer(ref body, _userIndex					,ref index);

				return body;
			}
			
			public override SocketProtocol.Response GetResponseInstance()
			{	
				return new SocketProtocol.ToClient.CreateFriendRoom();
			}
		}
		
		public class JoinFriendRoom : Request
		{	
			public ulong 				_userIndex			;
			public ulong				_targetUserIndex	;
			public int					_roomIndex			;
			
			public JoinFriendRoom() { }
			
			public override byte[] GetHeader()
			{
				byte[] header = new byte[2];
				
				header[0] = 1;	// MainHeader
				header[1] = 3; 	// SibHeader
				
				return header;
			}
			
			public override byte[] GetBody()
			{
				// 8 + 8 + 4 = 20 bytes: both user indexes, then the room index.
				byte[] body = new byte [sizeof(ulong)*2 + sizeof(int)];
				int index = 0;
				Util.SetBuffer(ref body, _userIndex					,ref index);
				Util.SetBuffer(ref body, _targetUserIndex			,ref index);
				Util.SetBuffer(ref body, _roomIndex					,ref index);
				
				return body;
			}
			
			
			public override SocketProtocol.Response GetResponseInstance()
			{	
				return new SocketProtocol.ToClient.JoinFriendRoom();
			}
		}
		 
		/// <summary>
		/// Sends only the header; the base GetBody supplies an empty body.
		/// </summary>
		public class JoinAiPlay : Request
		{	
			public JoinAiPlay() { }
			
			public override byte[] GetHeader()
			{
				byte[] header = new byte[2];
				
				header[0] = 1;	// MainHeader
				header[1] = 4; 	// SibHeader
				
				return header;
			}
			
			public override SocketProtocol.Response GetResponseInstance()
			{	
				return new SocketProtocol.ToClient.JoinAiPlay();
			}
		}
	}
}
