/*
 * Refreshes the shared wallet from the reply when a wallet node is present.
 */
using SimpleJSON;

namespace WebProtocol.ToClient
{
    public class GetWallet : Response
    {

        public bool isBlock;

        public GetWallet()
        {
        }

        public override void ReceiveResponse(string response)
        {
            JSONNode data = JSON.Parse(response);

            if (data["wallet"] != null)
            {
                UserInformationManager.GetSharedInstance().SetWallet(data["wallet"]);
            }

        }
    }
}
