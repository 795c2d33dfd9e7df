/*
 * Passes the reply's stage_clear node to SetStageClearInfos, in the same way UnlockStage does.
 */
using SimpleJSON;

namespace WebProtocol.ToClient
{
    public class UnlockStage2 : Response
    {
        public UnlockStage2()
        {
        }

        public override void ReceiveResponse(string response)
        {
            var jsonObject = JSON.Parse(response);

            UserInformationManager.GetSharedInstance().SetStageClearInfos(jsonObject["stage_clear"]);
        }
    }
}
