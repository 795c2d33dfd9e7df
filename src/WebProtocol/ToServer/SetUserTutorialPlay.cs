/*
 * Reports the tutorial step to the server: tutorialstep is sent as an integer under the tutorial
 * key, and the reply is parsed by a ToClient SetUserTutorialPlay.
 */
using System.Collections;
using UnityEngine;

namespace WebProtocol.ToServer
{
    public class SetUserTutorialPlay : Request
    {
        private const string _url = "authorized/set_tutorial.php";
		/// <summary>
		/// Set this before GetRequestData is called; otherwise the default 0 is sent.
		/// </summary>
		public int tutorialstep;
        public SetUserTutorialPlay()
        {
        }

        public override Hashtable GetRequestData()
        {

            Hashtable requestData = new Hashtable(); 
            requestData.Add("tutorial", tutorialstep);
            return requestData;
        }
        
        public override string GetURL()
        {
            return SetUserTutorialPlay._url;
        }
        
        public override object GetResponseInstance()
        {
            return new WebProtocol.ToClient.SetUserTutorialPlay();
        }
    }
}
