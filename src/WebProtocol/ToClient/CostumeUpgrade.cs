/*
 * Keeps the parsed costume-upgrade reply in data. It always hands the costume node to the user
 * information, and updates the wallet and PvP info only when those keys appear.
 */
using SimpleJSON;

namespace WebProtocol.ToClient
{
    public class CostumeUpgrade : Response
    {
        public JSONNode data;
        public CostumeUpgrade()
        {
        }

        public override void ReceiveResponse(string response)
        {
            data = JSON.Parse(response);
            
            // Runs before the optional checks and without a presence test, so the costume node is
            // always applied.
            UserInformationManager.GetSharedInstance().SetMyCostums(data["costume"]);

            if (data["wallet"] != null)
            {
                UserInformationManager.GetSharedInstance().SetWallet(data["wallet"]);
            }

            if(data["pvp_info"] != null)
            {
                UserInformationManager.GetSharedInstance().SetPvPInformation(data["pvp_info"]);
            }
        }
    }
}
