/*
 * Defines stage data. StageMission holds one mission's kind, card type and required count, and
 * StageInfo holds a stage number, a PvE flag and the stage's mission list.
 */
using UnityEngine;
using System.Collections.Generic;

public class StageMission
{
    public enum MissionType
    {
        Collect = 0,
    }

    MissionType _type;
    Common.CardType _puzzle;
    int _count;

    public StageMission(int type, int puzzle, int count)
    {
        _type = (MissionType)type;
        _puzzle = (Common.CardType)puzzle;
        _count = count;
    }

    public MissionType GetMissionType()
    {
        return _type;
    }

    public Common.CardType GetPuzzleType()
    {
        return _puzzle;
    }

    public int GetCount()
    {
        return _count;
    }
}

public class StageInfo
{
    int _stageNumber;
    bool _isPve;

    List<StageMission> _missions;

    int _eventType;
    int _eventMultiple = 1;

    public StageInfo(int stageNumber, int isPve, List<StageMission> missions)
    {
        _stageNumber = stageNumber;
        // Only 1 means PvE, and 0, 2 or any other value gives false.
        _isPve = isPve == 1 ? true : false;

        // Stores the caller's list itself, so later changes to that list show through
        // GetMisssions.
        _missions = missions;
    }

    public int GetStageNumber()
    {
        return _stageNumber;
    }

    public bool GetIsPve()
    {
        return _isPve;
    }

    public List<StageMission> GetMisssions()
    {
        return _missions;
    }
}
