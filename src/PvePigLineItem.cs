using UnityEngine;

/// <summary>
/// Item state that clears a line chosen by GetMaxLineLevelPosition, after a 1 second wait.
/// </summary>
public class PvePigLineItem  : FSMState<PVEObjectAIController>
{

    private static PvePigLineItem instance;
    private bool isitem = false; // 아이템을 사용했는지 확인하는 플래그
    private float deltatime = 0f; // 아이템 효과 연출 시간 확인용 deltatime 
    private float delayTime = 0f;
    private float maxtime = 1.0f;

    private PvePigLineItem()
    {

    }

    static PvePigLineItem()
    {
        instance = new PvePigLineItem();
    }

    public static PvePigLineItem Instance
    {
        get
        {
            return instance;
        }
    }

    public override void Enter(PVEObjectAIController m)
    {
        deltatime = 0f;
        delayTime = 0f;
        isitem = false;

    }

    public override void Execute(PVEObjectAIController m)
    {
        if (isitem == false)
        {
            delayTime += Time.deltaTime;
            if (delayTime > 1.0f)
            {
                // 돼지머리 블록 아이템을 사용하여 자신이 가진 카드 줄을 깰 라인을 선정하여 깬다. 
                GameItemManager.Instance.PveAIOneLineItem(m.GetMaxLineLevelPosition());

                // Prevents the item firing again on later frames; this state does not change state
                // itself after use.
                isitem = true;
            }
        }
    }

    public override void Exit(PVEObjectAIController m)
    {
       
    }
}
