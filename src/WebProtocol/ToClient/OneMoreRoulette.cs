/*
 * Passes the reply's roulette node to SetRouletteReward with 1, the same default StagePlayEnd uses
 * when no roulette_buff arrives.
 */
using SimpleJSON;

namespace WebProtocol.ToClient
{
    public class OneMoreRoulette : Response
    {
        public OneMoreRoulette()
        {

        }

        public override void ReceiveResponse(string response)
        {
            JSONNode jsonObject = JSON.Parse(response);

            UserInformationManager.GetSharedInstance().SetRouletteReward(jsonObject["roulette"], 1);
        }
    }
}
