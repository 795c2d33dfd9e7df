/*
 * Response classes for login, room exit and a user search that fills a two-player room snapshot.
 * Each one is created by Response.SwitchResponse. Each parses the payload, with the header already
 * removed, through Util readers that share one advancing index.
 */
using UnityEngine;

namespace SocketProtocol
{
	namespace ToClient
	{
		public class Login : Response
		{				
			public int			_successCode	;
			
			public Login() { }
			
			public override void ReceiveResponse(byte[] response)
			{		
				Debug.Log("Login");
				int index = 0;
				// Only the first payload byte is read, and it is widened into the int field.
				byte successCode		= Util.GetByteFromBuffer(response, ref index);

				_successCode			= successCode;

				Debug.Log("SuccessCode " + successCode.ToString());
			}
		}

		public class RoomOut : Response
		{
			public RoomOut() { }
			
			/// <summary>
			/// The payload is not read.
			/// </summary>
			public override void ReceiveResponse(byte[] response)
			{		
				Debug.Log("RoomOut");
				int index = 0;
			}
		}
		
		public class UserSearch : Response
		{
			/// <summary>
			/// Every per-player array holds two entries, filled by the loop index; _cardMap holds
			/// 49 cells.
			/// </summary>
			public ulong[]	userindex			= new ulong[2];
			public Common.Phase[]	turnflag	= new Common.Phase[2];
			public ulong[]	usercostume			= new ulong[2];
			public Common.CardType[]	_cardMap	= new Common.CardType[49];
			public int[]	userMaxhp			= new int[2];
			public byte[]	useridlength		= new byte[2];
			public string[]	userid				= new string[2];
			public int[]	userGrade			= new int[2];
			public int[]	userRank			= new int[2];
			public short[]	kakaourllength		= new short[2];
			public string[]	kakaourl			= new string[2];
			public byte[]	commentlength		= new byte[2];
			public string[]	comment				= new string[2];
			public int[]	wincount			= new int[2];
			public int[]	hplevel				= new int[2];
			public int[]	skilllevel			= new int[2];
			public UserSearch() { }
			
			public override void ReceiveResponse(byte[] response)
			{		
				Debug.Log("GetRoomInfo");
				int index = 0;
				// Each player's record is read in full before the next one starts. Every string is
				// preceded by its length: one byte for the id and the comment, a short for the
				// url.
				for(int i = 0 ; i < 2 ; i++)
				{
					userindex[i]				= Util.GetULongFromBuffer(response, ref index);
					byte turnflg				= Util.GetByteFromBuffer(response, ref index);	
					// A turn byte of 0 maps to Player1; any other value, such as 1 or 255, maps to
					// Player2.
					switch(turnflg)
					{
					case 0:
						turnflag[i] = Common.Phase.Player1;
						break;
					default:
						turnflag[i] = Common.Phase.Player2;
						break;

					}
					usercostume[i]				= Util.GetULongFromBuffer(response, ref index);
					userMaxhp[i]				= Util.GetIntFromBuffer(response, ref index);
					useridlength[i]				= Util.GetByteFromBuffer(response, ref index);
					userid[i]					= Util.GetStringFromBuffer(response, ref index, useridlength[i]);
					userGrade[i]				= Util.GetIntFromBuffer(response, ref index);
					userRank[i]					= Util.GetIntFromBuffer(response, ref index);
					kakaourllength[i]			= Util.GetShortFromBuffer(response, ref index);
					kakaourl[i]					= Util.GetStringFromBuffer(response, ref index, kakaourllength[i]);
					commentlength[i]			= Util.GetByteFromBuffer(response, ref index);
					comment[i]					= Util.GetStringFromBuffer(response, ref index, commentlength[i]);
					wincount[i]					= Util.GetIntFromBuffer(response, ref index);
					hplevel[i]					= Util.GetIntFromBuffer(response, ref index);
					skilllevel[i]				= Util.GetIntFromBuffer(response, ref index);
				}

				// After both players come 49 single-byte cell types, cast directly to CardType, so
				// an unknown value becomes an undefined enum value.
				for(int i = 0 ; i < 49 ; i++)
				{
					byte cardtype		= Util.GetByteFromBuffer(response, ref index);
					_cardMap[i]			= (Common.CardType)cardtype;
				}
			}
		}
	}
}
