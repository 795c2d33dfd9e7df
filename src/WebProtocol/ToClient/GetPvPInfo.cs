/*
 * Hands the entire parsed reply to SetPvPInfo, then refreshes the wallet only if the reply
 * includes one.
 */
using SimpleJSON;

namespace WebProtocol.ToClient
{
    public class GetPvPInfo : Response
    {
        public GetPvPInfo()
        {
        }

        public override void ReceiveResponse(string response)
        {
            JSONNode data = JSON.Parse(response);

            UserInformationManager.GetSharedInstance().SetPvPInfo(data);

            if (data["wallet"] != null)
            {
                UserInformationManager.GetSharedInstance().SetWallet(data["wallet"]);
            }
        }
    }
}
