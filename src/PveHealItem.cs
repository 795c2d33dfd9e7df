/*
 * AI state that heals the enemy side. After more than 1 s in the state it plays a sound, adds 35
 * HP for the enemy turn and shows the heal effect. After more than maxtime (1 s) longer it returns
 * to PveSearch. The single static instance holds the timers for every controller that enters this
 * state, so Enter must reset them.
 */
using UnityEngine;

public class PveHealItem : FSMState<PVEObjectAIController>
{
    private static PveHealItem instance;
    private bool isitem = false; // 아이템을 사용했는지 확인하는 플래그
    private float deltatime = 0f; // 아이템 효과 연출 시간 확인용 deltatime 
    private float delayTime = 0f;
    private float maxtime = 1.0f;


    private PveHealItem()
    {
    }

    static PveHealItem()
    {
        instance = new PveHealItem();
    }

    public static PveHealItem Instance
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
            // At 60 frames per second the heal fires on about the 61st frame, once delayTime
            // passes 1.0.
            delayTime += Time.deltaTime;
            if(delayTime > 1.0f)
            {
                AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_rib", 1f);
                // 체력 포션 아이템을 사용하여 체력을 회복시킨다. 또한 회복되는 연출도 표현해 준다
                GamePlayManager.Instance.PlusHPScore(Common.Phase.EnemyTurn , 35);
                StageUIManager.GetSharedInstance().PveCharacterHealEffect();
                isitem = true;
            }
        }
        else
        {
            deltatime += Time.deltaTime;
            if (deltatime > maxtime ) // 충분히 기다린 후 다시 PveSearch 상태로 돌아간다 
            {
                m.ChangeState(PveSearch.Instance);
            }
        }
    }

    public override void Exit(PVEObjectAIController m)
    {
       
    }
}
