/*
 * Request that consumes the extra-move item. It sends requestCount as repeat_count, and
 * ToClient.UseMoveFiveItem applies the returned wallet.
 */
using System.Collections;

namespace WebProtocol.ToServer
{
    public class UseMoveFiveItem : Request
    {
        private const string _url = "consume/use_extra_move.php";

        /// <summary>
        /// Sent as 0 unless the caller assigns it first.
        /// </summary>
        public int requestCount;

        public UseMoveFiveItem()
        {
            
        }

        public override string GetURL()
        {
            return _url;
        }

        public override Hashtable GetRequestData()
        {
            var data = new Hashtable();

            data.Add("repeat_count", requestCount);

            return data;
        }

        public override object GetResponseInstance()
        {
            return new ToClient.UseMoveFiveItem();
        }
    }
}
