/*
 * Request for leveling up a costume. It sends costumeindex as costume_idx and upgradeType under
 * the key "option", with no range check on either. ToClient.CostumeUpgrade handles the reply.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;

namespace WebProtocol.ToServer
{
    public class CostumeUpgrade : Request
    {
        private const string _url = "/consume/levelup_costume.php";

        public int costumeindex;

        public int upgradeType;

        public CostumeUpgrade() { }

        public override string GetURL() { return _url; }
        public override Hashtable GetRequestData()
        {
            Hashtable requestData = new Hashtable();
            requestData.Add("costume_idx", costumeindex);
            requestData.Add("option", upgradeType);

            return requestData;
        }
        public override object GetResponseInstance() { return new ToClient.CostumeUpgrade(); }

    }
}
