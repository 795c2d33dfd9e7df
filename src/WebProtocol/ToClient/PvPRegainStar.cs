/*
 * Writes the reply's wallet node into the shared user information unconditionally, unlike the
 * handlers that test for the key.
 */
using SimpleJSON;

namespace WebProtocol.ToClient
{
    public class PvPRegainStar : Response
    {
        public PvPRegainStar()
        {

        }

        public override void ReceiveResponse(string response)
        {
            JSONNode jsonObject = JSON.Parse(response);

            UserInformationManager.GetSharedInstance().SetWallet(jsonObject["wallet"]);
        }
    }
}
