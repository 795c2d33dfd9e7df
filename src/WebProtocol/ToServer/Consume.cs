/*
 * Request builders for purchase, exchange and spending endpoints. Each Request subclass gives a
 * relative URL through GetURL and the form fields through GetRequestData as a Hashtable.
 * GetResponseInstance returns a fresh ToClient handler that parses the reply, and Exchange2 reuses
 * ToClient.Exchange for this. Callers set the public fields before the request data is built.
 * Exchange returns null instead of a table when its fields are out of range.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;

namespace WebProtocol.ToServer
{
    public class PurchaseGem : Request
    {
        private const string _url = "consume/purchase3.php";
        /// <summary>
        /// There is no default here, so product_name is sent as null if the caller never sets it.
        /// </summary>
        public string _productName;
        public string receipt = string.Empty;
        public string signed_data = string.Empty;
        public string signature = string.Empty;

        public PurchaseGem() { }

        public override string GetURL() { return _url; }
        public override Hashtable GetRequestData()
        {
            Hashtable requestData = new Hashtable();
            requestData.Add("product_name", _productName);
            // signed_data must hold JSON text. It is parsed and converted into nested Hashtables,
            // so the payload is sent as a structure rather than as one string.
            requestData.Add("signed_data", JsonToHashtable(JSONNode.Parse(signed_data)));
            requestData.Add("signature", signature);
            requestData.Add("os", 2);

            return requestData;
        }
        public override object GetResponseInstance() { return new ToClient.PurchaseGem(); }

        /// <summary>
        /// Converts a parsed JSON object recursively. A child with no children becomes its AsString
        /// text, and a child with children becomes a nested Hashtable. For example,
        /// {"id":"x","price":{"amount":100}} becomes {id:"x", price:{amount:"100"}}, so numbers
        /// arrive as strings. An empty object or array child also has Count 0 and is turned into a
        /// string.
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

    public class Purchase2 : Request
    {
        private const string _url = "consume/purchase2.php";

        public string order_id = string.Empty;

        public Purchase2() { }

        public override string GetURL() { return _url; }
        public override Hashtable GetRequestData()
        {
            Hashtable requestData = new Hashtable();
            requestData.Add("order_id", order_id);

            return requestData;
        }
        public override object GetResponseInstance() { return new ToClient.Purchase2(); }
    }
    public class PurchaseGift : Request
    {
        private const string _url = "consume/purchase_gift.php";

        public string order_id = string.Empty;
        public string gift_idx = string.Empty;
        /// <summary>
        /// target_idx is a long and is added as a number, while order_id and gift_idx are strings.
        /// </summary>
        public long target_idx;

        public PurchaseGift() { }

        public override string GetURL() { return _url; }
        public override Hashtable GetRequestData()
        {
            Hashtable requestData = new Hashtable();
            requestData.Add("order_id", order_id);
            requestData.Add("gift_idx", gift_idx);
            requestData.Add("target_idx", target_idx);

            return requestData;
        }
        public override object GetResponseInstance() { return new ToClient.PurchaseGift(); }
    }

    public class Exchange : Request
    {
        private const string _url = "consume/exchange.php";

        public MoneyType _productType;
        public int _productIdx;

        public Exchange() { }

        public override string GetURL() { return _url; }
        public override Hashtable GetRequestData()
        {
            Hashtable requestData = new Hashtable();

            // Only Gold and Star pass this check. For example, Star with index 4 builds
            // product_type "star" and product_idx 4. Any other type, or an index left at its
            // default 0, gives null.
            if (_productType != MoneyType.Gold && _productType != MoneyType.Star)
            {
                return null;
            }
            else if (_productIdx == 0)
            {
                return null;
            }

            // The enum name is sent in lowercase, so MoneyType.Gold becomes "gold".
            requestData.Add("product_type", _productType.ToString().ToLower());
            requestData.Add("product_idx", _productIdx);

            return requestData;
        }
        public override object GetResponseInstance() { return new ToClient.Exchange(); }
    }

    public class Exchange2 : Request
    {
        private const string _url = "consume/exchange2.php";

        /// <summary>
        /// No default here, so product_name is null unless the caller sets it.
        /// </summary>
        public string product_name;

        public Exchange2() { }

        public override string GetURL() { return _url; }
        public override Hashtable GetRequestData()
        {
            Hashtable requestData = new Hashtable();
            requestData.Add("product_name", product_name);

            return requestData;
        }
        public override object GetResponseInstance() { return new ToClient.Exchange(); }
    }

    public class BuyItem : Request
    {
        private const string _url = "consume/buy_item.php";

        public int _itemIndex;
        /// <summary>
        /// Item index and type are both sent as integers with no range check.
        /// </summary>
        public int _itemType;

        public BuyItem() { }

        public override string GetURL() { return _url; }
        public override Hashtable GetRequestData()
        {
            Hashtable requestData = new Hashtable();
            requestData.Add("item_idx", _itemIndex);
            requestData.Add("item_type", _itemType);

            return requestData;
        }
        public override object GetResponseInstance() { return new ToClient.BuyItem(); }
    }
    public class BuyCostume : Request
    {
        private const string _url = "consume/buy_costume.php";

        public int _costumeIndex;

        public BuyCostume() { }

        public override string GetURL() { return _url; }
        public override Hashtable GetRequestData()
        {
            Hashtable requestData = new Hashtable();
            requestData.Add("costume_idx", _costumeIndex);

            return requestData;
        }
        public override object GetResponseInstance() { return new ToClient.BuyCostume(); }
    }
    public class UseItem : Request
    {
        private const string _url = "consume/use_item.php";

        public int _itemIndex;
        public int _aiplay;      //  0이면 적용 안시킴

        public UseItem() { }

        public override string GetURL() { return _url; }
        public override Hashtable GetRequestData()
        {
            Hashtable requestData = new Hashtable();
            requestData.Add("item_idx", _itemIndex);
            // Any nonzero value, negative ones included, is sent under the key "pvp" rather than
            // "aiplay".
            if (_aiplay != 0)
            {
                requestData.Add("pvp", _aiplay);
            }

            return requestData;
        }
        public override object GetResponseInstance() { return new ToClient.UseItem(); }
    }

    public class BuyTicket : Request
    {
        private const string _url = "consume/buy_ticket.php";

        public int _ticketType;

        public BuyTicket() { }

        public override string GetURL() { return _url; }
        public override Hashtable GetRequestData()
        {
            Hashtable requestData = new Hashtable();

            // ticket_type is sent whatever value it holds, including the default 0.
            requestData.Add("ticket_type", _ticketType);

            return requestData;
        }
        public override object GetResponseInstance() { return new ToClient.BuyTicket(); }
    }
    public class PuchasePackage : Request
    {
        private const string _url = "consume/purchase_package.php";
        public string package_idx = string.Empty;
        public string receipt = string.Empty;
        public string signed_data = string.Empty;
        public string signature = string.Empty;

        public PuchasePackage() { }

        public override string GetURL() { return _url; }
        public override Hashtable GetRequestData()
        {
            Hashtable requestData = new Hashtable();
            requestData.Add("package_idx", package_idx);
            // This builds the same signed payload as PurchaseGem, keyed by package_idx instead of
            // product_name.
            requestData.Add("signed_data", JsonToHashtable(JSONNode.Parse(signed_data)));
            requestData.Add("signature", signature);
            requestData.Add("os", 2);

            return requestData;
        }
        public override object GetResponseInstance() { return new ToClient.PuchasePackage(); }

        /// <summary>
        /// This is the same recursive conversion as PurchaseGem.JsonToHashtable: leaves become
        /// strings and objects become nested tables.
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
}
