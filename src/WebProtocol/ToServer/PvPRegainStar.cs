/*
 * Request that sets only its endpoint and ToClient.PvPRegainStar as the reply handler, with no
 * request data of its own.
 */
namespace WebProtocol.ToServer
{
    public class PvPRegainStar : Request
    {
        private const string _url = "pvp/regain_star.php";

        public PvPRegainStar()
        {
            
        }

        public override string GetURL()
        {
            return _url;
        }

        public override object GetResponseInstance()
        {

            return new ToClient.PvPRegainStar();
        }
    }
}
