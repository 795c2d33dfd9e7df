/*
 * Request that ends a stage. It sends eleven result values as integers, and ToClient.StagePlayEnd
 * turns the reply into result state and rewards.
 */
using System.Collections;

namespace WebProtocol.ToServer
{
    public class StagePlayEnd : Request
    {
        private const string _url = "stage/end_stage.php";

        /// <summary>
        /// Defaults to 1 if the caller leaves it unset.
        /// </summary>
        public int _stageNumber = 1;
        public int _clearRate;
        public int _clearScore;
        public int _remainPlayCount;
        public bool _isClear;
        public int _gwangCount;
        public int _godoriCount;
        public int _chodanCount;
        public int _cheondanCount;
        public int _hongdanCount;
        public int _playCount;

        public StagePlayEnd()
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
            data.Add("clear_rate", _clearRate);
            data.Add("clear_score", _clearScore);
            data.Add("play_count", _playCount);
            data.Add("remain_play_count", _remainPlayCount);
            // The boolean becomes 1 or 0, since the request carries it as a number.
            data.Add("clear", (_isClear) ? 1 : 0);
            // The five card-combination counts are sent under their own keys, unchanged.
            data.Add("gwang", _gwangCount);
            data.Add("godori", _godoriCount);
            data.Add("chodan", _chodanCount);
            data.Add("cheondan", _cheondanCount);
            data.Add("hongdan", _hongdanCount);

            return data;
        }

        public override object GetResponseInstance()
        {
            return new ToClient.StagePlayEnd();
        }
    }
}
