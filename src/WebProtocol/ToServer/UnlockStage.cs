/*
 * Request with only an endpoint and ToClient.UnlockStage as its handler, which refreshes stage
 * clear data.
 */
namespace WebProtocol.ToServer
{
    public class UnlockStage : Request
    {
        private const string _url = "tmp/unlock.php";
        public UnlockStage()
        {
        }

        public override string GetURL()
        {
            return _url;
        }

        public override object GetResponseInstance()
        {
            return new ToClient.UnlockStage();
        }
    }
}
