/*
 * Stores the reply's gateway node in the shared user information when present. Otherwise nothing
 * changes.
 */
using SimpleJSON;

namespace WebProtocol.ToClient
{
    public class GetGatewayInfo : Response
    {
        public GetGatewayInfo()
        {
        }

        public override void ReceiveResponse(string response)
        {
            JSONNode data = JSON.Parse(response);

            if (data["gateway"] != null)
            {
                UserInformationManager.GetSharedInstance().SetGateWayInfomation(data["gateway"]);
            }

        }
    }
}
