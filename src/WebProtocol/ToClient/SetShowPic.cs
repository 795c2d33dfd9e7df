/*
 * Keeps the parsed reply in data. It sets isshowtoggle from show_pic.
 */
using SimpleJSON;

namespace WebProtocol.ToClient
{
    public class SetShowPic : Response
    {
        public JSONNode data;

        public bool isshowtoggle;
        
        public SetShowPic()
        {
        }

        public override void ReceiveResponse(string response)
        {
            data = JSON.Parse(response);

            // Any nonzero value, such as 2, counts as true; only 0 gives false.
            isshowtoggle = (data["show_pic"].AsInt == 0) ? false : true;
        }
    }
}
