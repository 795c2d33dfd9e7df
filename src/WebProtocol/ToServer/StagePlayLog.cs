/*
 * Request logging a stage clear. It sends eight values, all converted to strings, and its reply
 * goes to ToClient.StagePlayLog.
 */
using System.Collections;

namespace WebProtocol.ToServer
{
    public class StagePlayLog : Request
    {
        private const string _url = "stage/stage_clear_log.php";

        public int _stageNumber = 1;
        public int _remainPlayCount;
        public bool _isClear;
        public int _gwangCount;
        public int _godoriCount;
        public int _chodanCount;
        public int _cheondanCount;
        public int _hongdanCount;

        public StagePlayLog()
        {
            
        }

        public override string GetURL()
        {
            return _url;
        }

        public override Hashtable GetRequestData()
        {
            var data = new Hashtable();


            // Unlike StagePlayEnd, every value is converted to text first, and clear_rate,
            // clear_score and play_count are not sent.
            data.Add("stage_idx", _stageNumber.ToString());
            data.Add("remain_play_count", _remainPlayCount.ToString());
            // The clear flag becomes the string "1" or "0".
            data.Add("clear", ((_isClear) ? 1 : 0).ToString());
            data.Add("gwang", _gwangCount.ToString());
            data.Add("godori", _godoriCount.ToString());
            data.Add("chodan", _chodanCount.ToString());
            data.Add("cheondan", _cheondanCount.ToString());
            data.Add("hongdan", _hongdanCount.ToString());

            return data;
        }

        public override object GetResponseInstance()
        {
            return new ToClient.StagePlayLog();
        }
    }
}
