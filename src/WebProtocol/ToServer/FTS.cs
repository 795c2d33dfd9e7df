/*
 * Requests and replies for account publishing and the ad-roulette calls. PublishingAccount
 * converts four JSON subtrees (wallet, items, costumes and stage data) into nested Hashtables,
 * adds the selected costume, and builds nothing unless all four are set. GetAdsRoulette and
 * AcceptAdsRoulette add no fields of their own. Their handlers read an optional "cool" value from
 * the reply, and the fetch handler stores roulette rewards when no cool value comes back.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;

namespace WebProtocol.ToServer
{
    public class PublishingAccount : Request
    {
        private const string _url = "fts/account_publishing.php";

        public JSONNode _wallet;
        public JSONNode _item;
        public JSONNode _costume;
        public JSONNode _stageData;
        public int _costumeSelect;

        public PublishingAccount() { }

        public override Hashtable GetRequestData()
        {
            // If any subtree is missing, the method returns null rather than a partial table.
            if (_wallet == null
                || _item == null
                || _costume == null
                || _stageData == null)
            {
                return null;
            }

            Hashtable requestData = new Hashtable();
            requestData.Add("wallet", JsonToHashtable(_wallet));
            requestData.Add("item", JsonToHashtable(_item));
            requestData.Add("costume", JsonToHashtable(_costume));
            requestData.Add("stageData", JsonToHashtable(_stageData));
            // The costume selection is the only plain value; the other four entries are nested
            // tables.
            requestData.Add("costumeSelect", _costumeSelect);

            return requestData;
        }

        public override string GetURL() { return _url; }
        public override object GetResponseInstance() { return new ToClient.PublishingAccount(); }

        /// <summary>
        /// This is the same conversion as in the purchase requests: leaf values become strings and
        /// objects become nested Hashtables.
        /// </summary>
        private Hashtable JsonToHashtable(JSONNode json)
        {
            Hashtable value = new Hashtable();

            foreach (string _key in json.Keys)
            {
                if (json[_key].Count == 0)
                {
                    value.Add(_key, json[_key].AsString);
                }
                else
                {
                    value.Add(_key, JsonToHashtable(json[_key]));
                }
            }

            return value;
        }
    }

    public class GetAdsRoulette : Request
    {
        private const string _url = "fts/get_ads_roulette.php";

        public GetAdsRoulette() { }

        public override string GetURL() { return _url; }
        public override object GetResponseInstance()
        {
            return new ToClient.GetAdsRoulette();
        }
    }
    public class AcceptAdsRoulette : Request
    {
        private const string _url = "fts/accept_ads_roulette.php";

        public AcceptAdsRoulette() { }
        public override string GetURL() { return _url; }
        public override object GetResponseInstance()
        {
            return new ToClient.AcceptAdsRoulette();
        }
    }
}

namespace WebProtocol.ToClient
{
    /// <summary>
    /// There is no ReceiveResponse override, so the reply is handled by whatever Response provides.
    /// </summary>
    public class PublishingAccount : Response
    {
        public PublishingAccount(){}
    }

    public class GetAdsRoulette : Response
    {
        /// <summary>
        /// cool stays -1 when the reply has no "cool" key; in that case the roulette data is stored
        /// instead.
        /// </summary>
        public int cool = -1;
        
        public GetAdsRoulette(){}
        public override void ReceiveResponse(string response)
        {
            JSONNode pData = JSON.Parse((string)response);

            if (pData["cool"] != null)
            {
                cool = pData["cool"].AsInt;
            }
            else
            {
                // The roulette subtree is passed together with a fixed second argument of 1.
                UserInformationManager.GetSharedInstance().SetRouletteReward(pData["roulette"], 1);
            }
        }
    }
    public class AcceptAdsRoulette : Response
    {
        /// <summary>
        /// cool defaults to 0 here, unlike -1 in GetAdsRoulette, so a reply without "cool" leaves
        /// it at 0.
        /// </summary>
        public int cool = 0;

        public AcceptAdsRoulette() { }

        public override void ReceiveResponse(string response)
        {
            JSONNode pData = JSON.Parse((string)response);

            if (pData["cool"] != null)
            {
                cool = pData["cool"].AsInt;
            }
        }
    }
}
