/*
 * Stores the reply's stage ranks in the shared user information, then reads back the list for the
 * reply's stage_idx into _rank.
 */
using System.Collections.Generic;
using SimpleJSON;

namespace WebProtocol.ToClient
{
    public class GetStageRank : Response
    {
        public List<StageRank> _rank;
        public int _stageIndex;
        public GetStageRank()
        {
        }

        public override void ReceiveResponse(string response)
        {
            JSONNode data = JSON.Parse(response);

            UserInformationManager.GetSharedInstance().SetStageRanks(data);

            _stageIndex = data["stage_idx"].AsInt;
            // This lookup depends on SetStageRanks having run first. It indexes the stored
            // collection by the stage index from the reply.
            _rank = UserInformationManager.GetSharedInstance().GetStageRank()[_stageIndex];
        }
    }
}
