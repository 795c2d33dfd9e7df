/*
 * Parses the promotion reply and stores its reward value as an integer in reward.
 */
using SimpleJSON;

namespace WebProtocol.ToClient
{
    public class PromotionOnReward : Response
    {

        public int reward;

        public PromotionOnReward()
        {
        }

        public override void ReceiveResponse(string response)
        {
            JSONNode jsonObject = JSON.Parse(response);

            reward = jsonObject["reward"].AsInt;
        }
    }
}
