/*
 * Writes the reply's wallet node into the shared user information without first checking that it
 * exists.
 */
using SimpleJSON;

namespace WebProtocol.ToClient
{
    public class UseMoveFiveItem : Response
    {
        public UseMoveFiveItem()
        {
        }

        public override void ReceiveResponse(string response)
        {
            JSONNode jsonObject = JSON.Parse(response);

            UserInformationManager.GetSharedInstance().SetWallet(jsonObject["wallet"]);
        }
    }
}
