/*
 * Records the outcome of one stage play, and each constructor fixes the initial state. The score
 * constructor picks NewClear or Clear from the stored clear infos, the mission-list constructor
 * gives Fail, and the index-only one gives Retry. SetResult then applies percentage buffs to score
 * and coin, and UpdateState can replace the state afterwards.
 */
using UnityEngine;
using System.Collections.Generic;

public class StagePlayResult  {

    public enum ResultState
    {
        Fail,
        Clear,
        Retry,
        NewClear,
        UpdateClear,
    }


    ResultState _state;
    int _stageIndex;

    int _scoreEvent;
    int _score;
    int _clearRate;
    int _clearPercent;

    int _coinEvent;
    int _coin;

    List<int> _missionCurrent = new List<int>();

    public StagePlayResult(int stageIndex, int score, int clearRate, int clearPercent)
    {
        _stageIndex = stageIndex;
        _score = score;
        _clearRate = clearRate;
        _clearPercent = clearPercent;
        Debug.Log("Set Score : "+_score);
        // _state 결정
        if (UserInformationManager.GetSharedInstance().GetStageClearInfos().ContainsKey(_stageIndex - 1))
        {
            if( !UserInformationManager.GetSharedInstance().GetStageClearInfos()[(_stageIndex - 1)].IsClearStage() )
            {
                _state = ResultState.NewClear;
            }
            else
            {
                _state = ResultState.Clear;
            }
        }
        else
        {
            _state = ResultState.NewClear;
        }
    }

    public StagePlayResult(int stageIndex, List<int> missionCurrent)
    {
        _stageIndex = stageIndex;
        _state = ResultState.Fail;
        // Keeps a reference to the caller's list, while the Retry constructor leaves the empty
        // list created at the field.
        this._missionCurrent = missionCurrent;
    }

    public StagePlayResult(int stageIndex)
    {
        _stageIndex = stageIndex;
        _state = ResultState.Retry;
    }

    public void SetResult(int score,int scoreBuff, int coin, int coinBuff)
    {
        _score = score;
        _coin = coin;
        _scoreEvent = scoreBuff;
        _coinEvent = coinBuff;

        // Buffs are percentages, and the bonus is truncated toward zero. Score 1234 with buff 10
        // gives 123.4, so 123, and a final 1357. This overwrites any score set by the constructor.
        float buffAdd = _score * scoreBuff * 0.01f;
        _score = _score + (int)buffAdd;
        float coinAdd = _coin * coinBuff * 0.01f;
        _coin = _coin + (int)coinAdd;
        Debug.Log("Set 2Score : " + _score);
    }
    
    public void UpdateState( ResultState state)
    {
        _state = state;
    }

    public int GetStageIndex()
    {
        return _stageIndex;
    }

    public ResultState GetResultState()
    {
        return _state;
    }

    public int GetScore()
    {
        return _score;
    }

    public int GetClearRate()
    {
        return _clearRate;
    }

    public int GetClearPercent()
    {
        return _clearPercent;
    }

    public int GetCoin()
    {
        return _coin;
    }

    public List<int> GetMissionCurrent()
    {
        return this._missionCurrent;
    }

    public int GetScoreBuff()
    {
        return _scoreEvent;
    }

    public int GetCoinBuff()
    {
        return _coinEvent;
    }
}
