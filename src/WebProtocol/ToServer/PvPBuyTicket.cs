/*
 * Request to buy tickets. It includes gold and count only when they are set, and its reply updates
 * the wallet through ToClient.PvPBuyTicket.
 */
using System.Collections;

namespace WebProtocol.ToServer
{
    public class PvPBuyTicket : Request
    {
        private const string _url = "consume/buy_ticket.php";

        public bool gold;
        public int count;

        public PvPBuyTicket()
        {
            
        }

        public override string GetURL()
        {
            return _url;
        }

        public override Hashtable GetRequestData()
        {
            var data = new Hashtable();

            // The gold key is sent only for true, and always with value 1. For example, gold true
            // and count 0 yields a table holding just gold = 1.
            if (gold)
            {
                data.Add("gold", 1);
            }

            // A zero count is omitted entirely rather than sent as 0.
            if (count != 0)
            {
                data.Add("count", count);
            }


            return data;
        }

        public override object GetResponseInstance()
        {

            return new ToClient.PvPBuyTicket();
        }
    }
}
