/*
 * Request that asks for stage data. It supplies a relative endpoint and sends one stage_idx
 * parameter, and GetResponseInstance pairs it with ToClient.LoadingStage to parse the reply.
 */
using System.Collections;

namespace WebProtocol.ToServer
{
    public class LoadingStage : Request
    {
        private const string _url = "maptool/get.php";

        /// <summary>
        /// Defaults to 1 when the caller sets nothing.
        /// </summary>
        public int _stageNumber = 1;

        public LoadingStage()
        {
            
        }

        public override string GetURL()
        {
            return _url;
        }

        public override Hashtable GetRequestData()
        {
            var data = new Hashtable();
            data.Add("stage_idx", _stageNumber);

            return data;
        }

        /// <summary>
        /// A new handler is created for each call, so no parsed state carries over between
        /// requests.
        /// </summary>
        public override object GetResponseInstance()
        {
            return new ToClient.LoadingStage();
        }
    }
}
