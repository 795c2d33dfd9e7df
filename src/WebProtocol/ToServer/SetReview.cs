/*
 * Sends the review flag as a boolean under the review key to the review endpoint. The reply is
 * parsed by a ToClient SetReview, and the flag should be set before GetRequestData is called.
 */
using System.Collections;

namespace WebProtocol.ToServer
{
    public class SetReview : Request
    {
        private const string _url = "authorized/set_review.php";

        public bool isReview;
       
        public SetReview()
        {
        }
        
        public override string GetURL()
        {
            return SetReview._url;
        }

        public override Hashtable GetRequestData()
        {
            Hashtable requestData = new Hashtable();
            requestData.Add("review", this.isReview);

            return requestData;
        }

        public override object GetResponseInstance()
        {
            return new WebProtocol.ToClient.SetReview();
        }
    }
}
