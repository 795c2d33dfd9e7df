/*
 * AI state that uses the block-removal item. Once more than 1 s has passed since Enter, it removes
 * the block at the controller's highest card-level position and sets isitem, so the item fires
 * only once per entry. The timers live on the one static instance, so Enter resets them.
 */
using UnityEngine;

public class PveTigerHandItem : FSMState<PVEObjectAIController>
{

    private static PveTigerHandItem instance;
    private bool isitem = false; // 아이템을 사용했는지 확인하는 플래그
    private float deltatime = 0f; // 아이템 효과 연출 시간 확인용 deltatime 
    private float delayTime = 0f;
    private float maxtime = 1.0f;

    private PveTigerHandItem()
    {

    }

    static PveTigerHandItem()
    {
        instance = new PveTigerHandItem();
    }

    public static PveTigerHandItem Instance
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
                // 호랑이 손 아이템을 사용한다. 
                GameItemManager.Instance.PveAIOneBlockRemoveItem( m.GetMaxCardLevelPosition() );
                isitem = true;
            }
        }
    }

    public override void Exit(PVEObjectAIController m)
    {
        
    }
}
