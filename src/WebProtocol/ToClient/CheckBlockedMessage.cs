/*
 * Reads the friends array from a block-check reply. An empty array sets isDropUser. Otherwise
 * isBlock is true only when the first entry's receive_heart equals 1.
 */
using SimpleJSON;

namespace WebProtocol.ToClient
{
    public class CheckBlockedMessage : Response
    {
        public bool isBlock;
        public bool isDropUser;

        public CheckBlockedMessage()
        {
        }

        public override void ReceiveResponse(string response)
        {
            JSONNode data = JSON.Parse(response);

            if (data["friends"].Count == 0)
            {
                isDropUser = true;
            }
            else if (data["friends"].Count > 0)
            {
                // Only index 0 is examined, even if several friends are returned.
                isBlock = (data["friends"][0]["receive_heart"].AsInt == 1) ? true : false;
            }
            

        }
    }
}
