/*
 * Request that overrides only the endpoint and the response type. Its request data is whatever the
 * base Request provides.
 */
namespace WebProtocol.ToServer
{
    public class PromotionOnReward : Request
    {
        private const string _url = "promotion/promotion_on_reward.php";

        public PromotionOnReward()
        {
            
        }

        public override string GetURL()
        {
            return _url;
        }

        public override object GetResponseInstance()
        {
            return new ToClient.PromotionOnReward();
        }
    }
}
