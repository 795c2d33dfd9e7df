/*
 * Applies an accept-mail reply. It pushes any wallet node to the shared user information and turns
 * the server's error code into one of two flags.
 */
using SimpleJSON;

namespace WebProtocol.ToClient
{
    public class AcceptMail : Response
    {
        public bool _isOldKeyMail;
        public bool _isAlreadyUsekeyMail;

        public AcceptMail()
        {
        }

        public override void ReceiveResponse(string response)
        {
            JSONNode data = JSON.Parse(response);
            
            if (data["wallet"] != null)
            {
                UserInformationManager.GetSharedInstance().SetWallet(data["wallet"]);
            }
            
            if (data["error"] != null)
            {
                // Only error code 1 sets _isOldKeyMail. Any other present code, such as 2, sets
                // _isAlreadyUsekeyMail instead.
                if (data["error"].AsInt == 1)
                {
                    _isOldKeyMail = true;
                }
                else
                {
                    _isAlreadyUsekeyMail = true;
                }
            }
        }
    }
}
