/*
 * Request that claims a daily mission reward. The index field is sent as mission_idx, and a new
 * ToClient.DailyMissionReward handles the reply.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;

namespace WebProtocol.ToServer
{
    public class DailyMissionReward : Request
    {
        private const string _url = "/main/get_daily_mission_reward.php";
        /// <summary>
        /// index defaults to 0 and is sent as is if the caller never sets it.
        /// </summary>
        public int index;
        public DailyMissionReward() { }

        public override string GetURL() { return _url; }
        public override Hashtable GetRequestData()
        {
            Hashtable requestData = new Hashtable();
            requestData.Add("mission_idx", index);

            return requestData;
        }
        public override object GetResponseInstance() { return new ToClient.DailyMissionReward(); }

    }
}
