/*
 * Decodes one incoming packet into a typed response object. SwitchResponse reads a two-byte
 * header, or three bytes when the first is 100. It picks a subclass from the main and sub bytes
 * and passes it the remaining payload through ReceiveResponse. Only after that does it store the
 * header bytes on the object. For item-use packets the result is then replaced by a more specific
 * subclass, chosen from the decoded item index.
 */
using System;
using SocketProtocol.ToClient;
using UnityEngine;

namespace SocketProtocol
{
	public class Response
	{
		/// <summary>
		/// Only SwitchResponse writes these, after the payload is parsed, so a response built
		/// directly keeps all three at zero; _thirdHeader is set only for main header 100.
		/// </summary>
		private byte _mainHeader	;
		private byte _subHeader		;
		private byte _thirdHeader	;
		
		public Response()
		{
		}
		
		public byte GetMainHeader()
		{
			return _mainHeader;
		}
		
		public byte GetSubHeader()
		{
			return _subHeader;
		}

		public byte GetThirdHeader()
		{
			return _thirdHeader;
		}

		/// <summary>
		/// Subclasses override this to decode the payload, which arrives with the header bytes
		/// already removed.
		/// </summary>
		virtual public void ReceiveResponse(byte[] response)
		{
		}
		
		/// <summary>
		/// Returns null for null or too-short input, and for any main/sub pair that has no case
		/// below.
		/// </summary>
		static public Response SwitchResponse(byte[] responseData)
		{
			if(responseData == null || responseData.Length < 2)
				return null;

			// Main header 100 carries a third header byte, so those packets need at least three
			// bytes.
			if(responseData[0] == 100 && responseData.Length < 3)
				return null;

			byte mainHeader = responseData[0];
			byte subHeader = responseData[1];

			byte thirdHeader = 0;

			byte[] headerExceptionResponseData ;

			// Example: bytes {100, 5, 7, 9} give main 100, sub 5, third 7 and payload {9}; bytes
			// {2, 0, 1} give main 2, sub 0 and payload {1}.
			if(mainHeader == 100)
			{
				thirdHeader = responseData[2];

				Debug.Log("Main " + mainHeader + " sub " +subHeader);
				
				headerExceptionResponseData = new byte[responseData.Length - 3];
				Array.Copy(responseData, 3, headerExceptionResponseData, 0, responseData.Length - 3);
			}
			else
			{
				Debug.Log("Main " + mainHeader + " sub " +subHeader);
				headerExceptionResponseData = new byte[responseData.Length - 2];
				Array.Copy(responseData, 2, headerExceptionResponseData, 0, responseData.Length - 2);
			}

			Response result = null;
			
			// An unlisted sub header leaves result null; main header 100 ignores the sub header.
			switch(mainHeader)
			{
			// C2C
			case 1:
				switch(subHeader)
				{
				// Room
				case 1:
					result = new RoomOut();
					break;
					
				case 2:
					result = new CreateFriendRoom();
					break;
					
				case 3:
					result = new JoinFriendRoom();
					break;
					
				case 4:
					result = new JoinAiPlay();
					break;

				case 6:
					result = new Emoticon();
					break;
				
				case 7:
					result = new AliveTimeOut();
					break;

				case 8:
					result = new AliveDisconnect();
					break;
				}
				break;

			// Login
			case 2:
				switch(subHeader)
				{
				// Game Join
				case 0:
					result = new Login();
					break;

				// User Search
				case 1:
					result = new UserSearch();
					break;
				}
				break;
				
				// Play
			case 3:
				switch(subHeader)
				{
				case 0:
					result = new GameLoadingComplete();
					break;
				case 1:
					result = new MoveCardSet();
					break;
				case 2:
					result = new UseItemComplete();
					break;
				case 4:
					result = new ClientPrcComplete();
					break;
				case 6:
					result = new TurnOff();
					break;
				}
				break;
				
			case 6:
				switch(subHeader)
				{
				case 0:
					result = new LoseCancle();
					break;
				}
				break;

			// Error
			case 100:
				result = new SocketErrorPacket();
				break;
			}

			if(result != null)
			{
				// The payload is parsed before the header fields are set, so ReceiveResponse still
				// sees them as zero.
				result.ReceiveResponse(headerExceptionResponseData);
				result._mainHeader = mainHeader;
				result._subHeader = subHeader;

				if(mainHeader == 100)
				{
					result._thirdHeader = thirdHeader;
				}

				// The payload is decoded once as UseItemComplete to read itemindex, then parsed
				// again into the item-specific subclass; any other item index keeps the
				// UseItemComplete.
				if(mainHeader == 3 && subHeader == 2)
				{
					UseItemComplete useitem = result as UseItemComplete;
					if(useitem.itemindex == (ulong)Common.ItemIndex.HP40)
					{
						result = new UseItemHPRecoverComplete();
						result.ReceiveResponse(headerExceptionResponseData);
						result._mainHeader = mainHeader;
						result._subHeader = subHeader;
					}
					else if(useitem.itemindex == (ulong)Common.ItemIndex.Card)
					{
						result = new UseItemOnCardRemoveComplete();
						result.ReceiveResponse(headerExceptionResponseData);
						result._mainHeader = mainHeader;
						result._subHeader = subHeader;
					}
					else if(useitem.itemindex == (ulong)Common.ItemIndex.Single)
					{
						result = new UseItemOneLineRemoveComplete();
						result.ReceiveResponse(headerExceptionResponseData);
						result._mainHeader = mainHeader;
						result._subHeader = subHeader;
					}

				}
			}

			return result;
		}
	}
}
