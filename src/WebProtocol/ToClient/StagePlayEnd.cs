/*
 * Turns a stage-end reply into a result state, buff values and roulette reward. It records these
 * in the shared stage play result and user information, and exposes the three flags as fields.
 */
using SimpleJSON;

namespace WebProtocol.ToClient
{
    public class StagePlayEnd : Response
    {
        public int _stageIndex;
        public bool _clear;
        public bool _newClear;
        public bool _updateRate;
        
        public StagePlayEnd()
        {
            
        }

        public override void ReceiveResponse(string response)
        {
            var result = JSON.Parse(response);

            var stageIndex = result["stage_idx"].AsInt;

            // 클리어 여부
            _clear = (result["clear"].AsInt == 1) ? true : false;
            _newClear = (result["new_clear"].AsInt == 1) ? true : false;
            _updateRate = (result["update_rate"].AsInt == 1) ? true : false;

            var score = result["score"].AsInt;
            var coin = result["coin"].AsInt;
            // Later checks overwrite earlier ones, giving the precedence NewClear, then
            // UpdateClear, then Clear, then Fail. For example, clear 1, update_rate 1 and
            // new_clear 0 yield UpdateClear.
            StagePlayResult.ResultState resultState = StagePlayResult.ResultState.Fail;
            if (_clear)
                resultState = StagePlayResult.ResultState.Clear;

            if (_updateRate)
                resultState = StagePlayResult.ResultState.UpdateClear;

            if(_newClear)
                resultState = StagePlayResult.ResultState.NewClear;

            // These defaults apply when a buff key is absent. Score and coin buffs fall back to 0,
            // and the roulette value falls back to 1.
            int coinBuff = 0;
            int scoreBuff = 0;
            int rouletteBuff = 1;

            if (result["coin_buff"] != null)
            {
                coinBuff = result["coin_buff"].AsInt;
            }

            if (result["score_buff"] != null)
            {
                scoreBuff = result["score_buff"].AsInt;
            }

            if (result["roulette_buff"] != null)
            {
                rouletteBuff = result["roulette_buff"].AsInt;
            }

            // The state is set first, then the roulette reward, then score and coin with their
            // buffs.
            UserInformationManager.GetSharedInstance().GetStagePlayResult().UpdateState(resultState);
            UserInformationManager.GetSharedInstance().SetRouletteReward(result["roulette"], rouletteBuff);
            UserInformationManager.GetSharedInstance().GetStagePlayResult().SetResult(score, scoreBuff, coin, coinBuff);
        }
    }
}
