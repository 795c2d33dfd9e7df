/*
 * Keeps the parsed mission-reward reply in data and refreshes the shared wallet only when the
 * reply contains one.
 */
using SimpleJSON;

namespace WebProtocol.ToClient
{
    public class DailyMissionReward : Response
    {
        public JSONNode data;
        public DailyMissionReward()
        {
        }

        public override void ReceiveResponse(string response)
        {
            data = JSON.Parse(response);

            if(data["wallet"] != null)
            {
                UserInformationManager.GetSharedInstance().SetWallet(data["wallet"]);
            }
        }
    }
}
