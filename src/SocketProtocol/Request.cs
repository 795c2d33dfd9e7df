/*
 * Base outgoing packet whose defaults give a null header, an empty body and no response object.
 */
namespace SocketProtocol
{
	public class Request
    {
		virtual public byte[] GetHeader()
		{
			return null;
		}

        virtual public byte[] GetBody()
        {
			return new byte[0];
        }
		
		virtual public Response GetResponseInstance()
		{
			return null;
		}
    }
}
