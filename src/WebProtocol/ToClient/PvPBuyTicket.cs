/*
 * Applies the reply's wallet node to the shared user information with no presence check first.
 */
using SimpleJSON;

namespace WebProtocol.ToClient
{
    public class PvPBuyTicket : Response
    {

        public PvPBuyTicket()
        {
        }

        public override void ReceiveResponse(string response)
        {
            JSONNode jsonObject = JSON.Parse(response);

            UserInformationManager.GetSharedInstance().SetWallet(jsonObject["wallet"]);
        }
    }
}
