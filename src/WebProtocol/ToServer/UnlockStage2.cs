/*
 * Request with only an endpoint and ToClient.UnlockStage2 as its handler, which refreshes stage
 * clear data.
 */
namespace WebProtocol.ToServer
{
    public class UnlockStage2 : Request
    {
        private const string _url = "tmp/unlock2.php";

        public UnlockStage2()
        {
        }

        public override string GetURL()
        {
            return _url;
        }

        public override object GetResponseInstance()
        {
            return new ToClient.UnlockStage2();
        }
    }
}
