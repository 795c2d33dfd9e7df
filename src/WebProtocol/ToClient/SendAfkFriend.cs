/*
 * Refreshes the shared wallet from the reply, but only when a wallet node is present.
 */
using SimpleJSON;

namespace WebProtocol.ToClient
{
    public class SendAfkFriend : Response
    {
        public SendAfkFriend()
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
