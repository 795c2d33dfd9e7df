/*
 * Builds a stage event from JSON: step1 picks the event kind, step3 the goal count, and step4 and
 * step5 the reward item and amount. An optional saved progress is clamped to the goal.
 */
using UnityEngine;
using SimpleJSON;

public class StageEventInfo
{
    int eventIndex;
    StageEventBuffType type;

    //진행 횟수 혹은 목표
    int needTryCount;

    UserItemType rewardType;
    int rewardCount;

    bool isComplete;

    int progress;

    public StageEventInfo(JSONNode data , int setProgress = 0)
    {
        eventIndex = data["info_event_idx"].AsInt;

        int step1 = data["step1"].AsInt;

        // Only step1 values 1 to 5 are mapped, and any other value leaves type at its default.
        if( step1 == 1 )
        {
            type = StageEventBuffType.Clear;
        }
        else if( step1 == 2)
        {
            type = StageEventBuffType.Retry;
        }
        else if (step1 == 3)
        {
            type = StageEventBuffType.LongTimeStay;
        }
        else if (step1 == 4)
        {
            type = StageEventBuffType.Wish;
        }
        else if( step1 == 5 )
        {
            type = StageEventBuffType.InfinityHeart;
        }

        needTryCount = data["step3"].AsInt;

        rewardType = (UserItemType)data["step4"].AsInt;
        rewardCount = data["step5"].AsInt;

        progress = setProgress;

        // Progress at or above the goal is capped to it and marks the event complete, so goal 5
        // with progress 7 stores 5 and true. Progress of 0 or less skips the check, so a goal of 0
        // with no progress stays incomplete.
        if( progress > 0)
        {
            if( progress >= needTryCount)
            {
                progress = needTryCount;
                this.isComplete = true;
            }
        }
    }

    public int GetEventIndex()
    {
        return eventIndex;
    }

    public StageEventBuffType GetEventType()
    {
        return type;
    }

    public int GetGoal()
    {
        return this.needTryCount;
    }

    public UserItemType GetRewardType()
    {
        return rewardType;
    }

    public int GetRewardCount()
    {
        return rewardCount;
    }

    public bool GetIsComplete()
    {
        return isComplete;
    }

    public int GetProgress()
    {
        return progress;
    }

}
