/*
 * Reads the server field from the version reply and, when it is present, casts the integer to the
 * enum and sets it as the ServerConfig service type.
 */
using SimpleJSON;

namespace WebProtocol.ToClient
{
    public class CheckVersion : Response
    {
        public CheckVersion()
        {
        }
		
        public override void ReceiveResponse(string response)
        {
            JSONNode parsedResponse = JSON.Parse(response);

            // Without a server field, the service type stays as it was.
            if (parsedResponse["server"] == null)
            {
                return;
            }

            int serverEnum =  parsedResponse["server"].AsInt;

            ServerConfig.Instance().SetServiceType((ServerConfig.ServiceType)serverEnum);
        }
    }
}
