/*
 * Applies a gacha reply. The wallet and daily mission are updated only if present, and the granted
 * item's type and count are recorded for the caller.
 */
using SimpleJSON;


namespace WebProtocol.ToClient
{
    public class GetCardGacha : Response
    {
        public JSONNode data;
        public UserItemType type;
        public int count;

        public GetCardGacha()
        {
        }

        public override void ReceiveResponse(string response)
        {
            data = JSON.Parse(response);
            
            if(data["wallet"] != null)
            {
                UserInformationManager.GetSharedInstance().SetWallet(data["wallet"]);
            }

            if(data["daily_mission"] != null)
            {
                UserInformationManager.GetSharedInstance().SetDailyMission(data["daily_mission"]);
            }
            
            // The integer is cast straight to UserItemType. Both item fields are read whether or
            // not the optional keys above existed.
            type = (UserItemType)data["item_type"].AsInt;
            count = data["item_count"].AsInt;

        }
    }



}
