/*
 * Static helpers that write and read primitive values at a running byte offset. Each call advances
 * the index by the bytes it used, so consecutive calls lay fields end to end. Multi-byte numbers
 * go through BitConverter and use the machine's byte order. Strings are raw UTF-8 with no length
 * prefix, so callers write and read the length separately.
 */
using System;
using System.Text;
using System.Collections.Generic;


namespace SocketProtocol
{
    public class Util
	{
		#region Set Buffer

		/// <summary>
		/// The buffer must already be large enough, since these writers never grow it or reassign
		/// the ref.
		/// </summary>
		public static void SetBuffer(ref byte[] buffer, byte data ,ref int index)
		{
			buffer[index] = data;
			index += sizeof(byte);
		}

		public static void SetBuffer(ref byte[] buffer, short data ,ref int index)
		{
			BitConverter.GetBytes(data).CopyTo(buffer, index);
			index += sizeof(short);
		}

		public static void SetBuffer(ref byte[] buffer, int data ,ref int index)
		{
			BitConverter.GetBytes(data).CopyTo(buffer, index);
			index += sizeof(int);
		}

		public static void SetBuffer(ref byte[] buffer, float data ,ref int index)
		{
			BitConverter.GetBytes(data).CopyTo(buffer , index);
			index += sizeof(float);
		}

		public static void SetBuffer(ref byte[] buffer, ulong data ,ref int index)
		{
			BitConverter.GetBytes(data).CopyTo(buffer , index);
			index += sizeof(ulong);
		}


		/// <summary>
		/// A char is truncated to its low byte, so only values up to 255 round-trip.
		/// </summary>
		public static void SetBuffer(ref byte[] buffer, char data ,ref int index)
		{
			buffer[index] = (byte)data;
			index += sizeof(byte);
		}

		public static void SetBuffer(ref byte[] buffer, string data ,ref int index)
		{
			// index advances by the encoded byte count, which is larger than the character count
			// for non-ASCII text.
			byte[] dataBuffer = System.Text.Encoding.UTF8.GetBytes(data);

			dataBuffer.CopyTo(buffer, index);
			index += dataBuffer.Length;
		}
		#endregion
		
		#region Get Buffer
		
		/// <summary>
		/// The readers throw when fewer bytes remain than the value needs.
		/// </summary>
		public static byte GetByteFromBuffer(byte[] buffer, ref int index)
		{
			byte result = buffer[index];
			index += sizeof(byte);
			return result;
		}
		
		public static short GetShortFromBuffer(byte[] buffer, ref int index)
		{
			short result = BitConverter.ToInt16(buffer, index);
			index += sizeof(short);
			
			return result;
		}
		
		public static int GetIntFromBuffer(byte[] buffer, ref int index)
		{
			int result;
			result = BitConverter.ToInt32(buffer, index);
			index += sizeof(int);
			return result;
		}
		
		public static float GetFloatFromBuffer(byte[] buffer, ref int index)
		{
			float result = BitConverter.ToSingle(buffer, index);
			
			index += sizeof(float);
			return result;
		}
		
		public static ulong GetULongFromBuffer(byte[] buffer, ref int index)
		{
			ulong result =BitConverter.ToUInt64(buffer, index);
			index += sizeof(ulong);
			return result;
		}
		
		public static char GetCharFromBuffer(byte[] buffer, ref int index)
		{
			char result = (char)buffer[index];
			index += sizeof(byte);
			return result;
		}
			
		/// <summary>
		/// length is in bytes: index 5 with length 3 decodes bytes 5 to 7 and leaves index at 8.
		/// </summary>
		public static string GetStringFromBuffer(byte[] buffer, ref int index, int length)
		{			
			string result;
			result = System.Text.Encoding.UTF8.GetString(buffer, index, length);
			index += length;			

			return result;
		}
		#endregion
	}
}
