/*
 * Stores one stage's number, clear rate, score and whether it has been cleared. StagePlayResult
 * reads IsClearStage to choose between a new clear and a repeat clear.
 */
using UnityEngine;

public class StageClearInfo
{
    int _stageNumber;
    int _clearRate;
    int _clearScore;
    bool _isClear;

    public StageClearInfo(int stageNumber,int clearRate, int clearScore, bool isclear)
    {
        _stageNumber = stageNumber;
        _clearRate = clearRate;
        _clearScore = clearScore;
        _isClear = isclear;
    }

    /// <summary>
    /// Sets the same four fields as the constructor, so an existing record can be reused for new
    /// values.
    /// </summary>
    public void InitData(int stageNumber, int clearRate, int clearScore, bool isclear)
    {
        _stageNumber = stageNumber;
        _clearRate = clearRate;
        _clearScore = clearScore;
        _isClear = isclear;
    }

    public int GetStageNumber()
    {
        return _stageNumber;
    }

    public int GetClearRate()
    {
        return _clearRate;
    }

    public int GetClearScore()
    {
        return _clearScore;
    }

    public bool IsClearStage()
    {
        return _isClear;
    }
}
