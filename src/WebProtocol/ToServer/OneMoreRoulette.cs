/*
 * Request for an extra roulette spin. It sends the clear rate as clear_rate, and its reply is
 * handled by ToClient.OneMoreRoulette.
 */
using System.Collections;

namespace WebProtocol.ToServer
{
    public class OneMoreRoulette : Request
    {
        private const string _url = "consume/more_roulette.php";

        /// <summary>
        /// Sent as 0 unless the caller sets it before GetRequestData runs.
        /// </summary>
        public int _clearRate;

        public OneMoreRoulette()
        {
            
        }

        public override string GetURL()
        {
            return _url;
        }

        public override Hashtable GetRequestData()
        {
            var data = new Hashtable();

            data.Add("clear_rate", _clearRate);

            return data;
        }

        public override object GetResponseInstance()
        {
            return new ToClient.OneMoreRoulette();
        }
    }
}
