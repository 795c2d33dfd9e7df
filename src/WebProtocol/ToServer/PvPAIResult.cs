/*
 * Request reporting a PvP match against the AI. Five integer fields are copied into the request
 * table under server key names, and the reply goes to ToClient.PvPAIResult.
 */
using System.Collections;

namespace WebProtocol.ToServer
{
    public class PvPAIResult : Request
    {
        private const string _url = "pvp/end_pvp_play.php";

        public int winlose;
        public int userSkillCount;
        public int aiSkillCount;
        public int turnCount;
        public int maxdamage;

        public PvPAIResult()
        {
            
        }

        public override string GetURL()
        {
            return _url;
        }

        public override Hashtable GetRequestData()
        {
            var data = new Hashtable();
            // winlose travels as outcome and turnCount as total_turn. Values are sent as given,
            // with no range checks.
            data.Add("outcome", winlose);
            data.Add("user_skill_count", userSkillCount);
            data.Add("ai_skill_count", aiSkillCount);
            data.Add("total_turn", turnCount);
            data.Add("max_damage", maxdamage);

            return data;
        }

        public override object GetResponseInstance()
        {
            return new ToClient.PvPAIResult();
        }
    }
}
