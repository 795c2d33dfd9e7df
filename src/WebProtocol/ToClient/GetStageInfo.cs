/*
 * Hands the stage_info node of the reply unchanged to UserInformationManager; no other field is
 * read.
 */
using SimpleJSON;

namespace WebProtocol.ToClient
{
    public class GetStageInfo : Response
    {
        public GetStageInfo()
        {
        }

        public override void ReceiveResponse(string response)
        {
            JSONNode parsedResponse = JSON.Parse(response);

            UserInformationManager.GetSharedInstance().SetStageInfo(parsedResponse["stage_info"]);
        }
    }
}
