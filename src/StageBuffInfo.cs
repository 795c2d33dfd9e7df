/*
 * Reads a stage buff's kind and multiplier from JSON step fields.
 */
using UnityEngine;
using SimpleJSON;

public class StageBuffInfo
{
    StageEventBuffType type;

    int multiple;

    public StageBuffInfo(JSONNode data)
    {
        int step3 = data["step3"].AsInt;
        int step4 = data["step4"].AsInt;

        // step3 1 with step4 1 means Coin, step3 1 with step4 2 means Score, and step3 2 means
        // Roulette whatever step4 is. Any other pair leaves type at its default value.
        if( step3 == 1 && step4 == 1 )
        {
            type = StageEventBuffType.Coin;
        }
        else if( step3 == 1 && step4 == 2 )
        {
            type = StageEventBuffType.Score;
        }
        else if( step3 == 2 )
        {
            type = StageEventBuffType.Roulette;
        }

        multiple = data["step5"].AsInt;
    }

    public int GetMultiple()
    {
        return multiple;
    }

    public StageEventBuffType GetBuffType()
    {
        return type;
    }
}
