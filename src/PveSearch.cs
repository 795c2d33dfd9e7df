/*
 * AI search state for PvE that picks a target cell on the board for the controller. It stores the
 * target in m.goalposition, m.goalpos3 and m.goalMoveType, then starts a tween that moves the
 * selector object horizontally to the target column, with TeewnXendYStart called when it arrives.
 * In tutorial stages the AI is first sent to a fixed cell, once per controller. Otherwise the
 * choice comes from FindMatchingList; on the non-Normal levels with several candidates, it also
 * weighs each candidate's match type, level total and card type. isFind keeps a second target from
 * being chosen while the state stays active.
 */
using UnityEngine;
using System.Collections.Generic;

public class PveSearch : FSMState<PVEObjectAIController> {

    private static PveSearch instance;
    /// <summary>
    /// Set once a target has been chosen; Enter clears it, so each entry into the state picks one
    /// target. The single static instance is shared by every controller that uses this state.
    /// </summary>
    private bool isFind;

    private PveSearch()
    {

    }

    static PveSearch()
    {
        instance = new PveSearch();
    }

    public static PveSearch Instance
    {
        get
        {
            return instance;
        }
    }

    public override void Enter(PVEObjectAIController m)
    {
        isFind = false;
    }

    public override void Execute(PVEObjectAIController m)
    {
        if (GamePlayManager.Instance._IsTutorialStage)
        {
            // m._isTutorial stays true after this, so the fixed tutorial move is made only once
            // per controller and later searches take the matching path.
            if (isFind == false && m._isTutorial == false)
            {
                m._isTutorial = true;
                // Fixed tutorial target cell, with CardAIMoveType.Top as its move type.
                m.goalposition.SetIndex(6,5);
                m.goalpos3 = GameCardManager.Instance.IndexToPosition(new Vector2( m.goalposition.x , m.goalposition.y));
                m.goalMoveType = CardAIMoveType.Top;

                // When the player side is also AI, the start delay is random between 1.5 and 3.0
                // s; otherwise it is a fixed 1.0 s. The tween target keeps firstpos3.y, so only x
                // changes before TeewnXendYStart continues the move.
                if(GamePlayManager.Instance._isPlayerAI)
                {
                    TweenManager.GetSharedInstance().PositionEaseDelay( m._selectObject, TweenManager.EaseType.Linear ,
                        EffectManager.GetSharedInstance().GetEffectFromTk2DPosition( new Vector3(m.goalpos3.x, m.firstpos3.y)) , 0.5f ,  Random.Range(1.5f,3.0f)  ,
                        false ,  new EventHandler(m.TeewnXendYStart) );
                }
                else
                {
                    TweenManager.GetSharedInstance().PositionEaseDelay( m._selectObject, TweenManager.EaseType.Linear ,
                        EffectManager.GetSharedInstance().GetEffectFromTk2DPosition( new Vector3(m.goalpos3.x, m.firstpos3.y)) , 0.5f ,  1.0f ,
                        false ,  new EventHandler(m.TeewnXendYStart) );
                }
                isFind = true;
                // Returning here keeps the same frame from also running the matching search below.
                return;
            }
        }

        // An empty list leaves isFind false, so the search runs again on the next Execute.
        List<CardPosition> mylist = m.FindMatchingList();
        //3개 이상의 카드 매칭 선택지가 있는지 찾아봄
        if (mylist.Count != 0 && isFind == false)
        {
            isFind = true;
            // Normal takes a random candidate. Random.Range with int bounds excludes the maximum,
            // so the index drawn is between 0 and Count - 1.
            if(m._AIlevel == PVEAILevel.Normal)
            {
                m.goalposition = mylist[ Random.Range(0 , mylist.Count)];
                m.goalpos3 = GameCardManager.Instance.IndexToPosition(new Vector2( m.goalposition.x , m.goalposition.y));
                if(GamePlayManager.Instance._isPlayerAI)
                {
                    TweenManager.GetSharedInstance().PositionEaseDelay( m._selectObject, TweenManager.EaseType.Linear ,
                        EffectManager.GetSharedInstance().GetEffectFromTk2DPosition( new Vector3(m.goalpos3.x, m.firstpos3.y)) , 0.5f ,  Random.Range(1.5f,3.0f)  ,
                        false ,  new EventHandler(m.TeewnXendYStart) );
                }
                else
                {
                    TweenManager.GetSharedInstance().PositionEaseDelay( m._selectObject, TweenManager.EaseType.Linear ,
                        EffectManager.GetSharedInstance().GetEffectFromTk2DPosition( new Vector3(m.goalpos3.x, m.firstpos3.y)) , 0.5f ,  1.0f ,
                        false ,  new EventHandler(m.TeewnXendYStart) );
                }
                // At the Normal level goalMoveType is set after the tween starts, and the match
                // type is read only for the log line.
                m.goalMoveType = m.GoalMoveType();
                Dictionary<string, int> dic = m.CheckGoalMatchType(m.goalMoveType);
                PvEMatchType type = (PvEMatchType)dic["matchtype"];
                Debug.Log("AI Target: "+type.ToString());
            }
            else
            {
                // 5매칭이나 4매칭 좌표를 우선시 해서 설정한다 
                if(mylist.Count == 1)
                {
                    //유일한 매칭 좌표로 설정한다
                    m.goalposition = mylist[0];
                    m.goalpos3 = GameCardManager.Instance.IndexToPosition(new Vector2( m.goalposition.x , m.goalposition.y));

                    if(GamePlayManager.Instance._isPlayerAI)
                    {
                        TweenManager.GetSharedInstance().PositionEaseDelay( m._selectObject, TweenManager.EaseType.Linear ,
                            EffectManager.GetSharedInstance().GetEffectFromTk2DPosition( new Vector3(m.goalpos3.x, m.firstpos3.y)) , 0.5f ,  Random.Range(1.5f,3.0f)  ,
                            false ,  new EventHandler(m.TeewnXendYStart) );
                    }
                    else
                    {
                        TweenManager.GetSharedInstance().PositionEaseDelay( m._selectObject, TweenManager.EaseType.Linear ,
                            EffectManager.GetSharedInstance().GetEffectFromTk2DPosition( new Vector3(m.goalpos3.x, m.firstpos3.y)) , 0.5f ,  1.0f ,
                            false ,  new EventHandler(m.TeewnXendYStart) );
                    }
                    m.goalMoveType = m.GoalMoveType();
                    Dictionary<string, int> dic = m.CheckGoalMatchType(m.goalMoveType);
                    PvEMatchType type = (PvEMatchType)dic["matchtype"];
                }
                else
                {
                    
                    // Each index stays -1 until some candidate sets it; -1 means no candidate of
                    // that kind was found.
                    int bestIdx0 = -1;
                    int bestIdx4 = -1;
                    int bestIdx5 = -1;
                    // Card type used by the Genius and God preferences; candidates whose cell
                    // holds this type are tracked in maxCardIndex.
                    Common.CardType maxcardtype = GamePlayManager.Instance.GetPvPSuncheMaxCard();
                    int maxCardIndex = -1;
                    int maxlevel = -1;
                    int idx = -1;

                    for(int i=0;i<mylist.Count;i++)
                    {
                        // Each candidate is written into m.goalposition before GoalMoveType and
                        // CheckGoalMatchType run, since neither takes a position argument. After
                        // the loop, goalposition holds the last candidate until a preference below
                        // replaces it.
                        m.goalposition = mylist[i];
                        m.goalpos3 = GameCardManager.Instance.IndexToPosition(new Vector2( m.goalposition.x , m.goalposition.y));

                        // The card type is read from the board array at the same x, y index that
                        // is converted into goalpos3.
                        if (GamePlayManager.Instance.GetGameCardManager()._cardArray[m.goalposition.x, m.goalposition.y].GetCardType() == maxcardtype)
                        {
                            maxCardIndex = i;
                        }

                        m.goalMoveType = m.GoalMoveType();
                        Dictionary<string, int> dic = m.CheckGoalMatchType(m.goalMoveType);
                        PvEMatchType type = (PvEMatchType)dic["matchtype"];

                        // Later candidates overwrite earlier ones, so each best index holds the
                        // last candidate of that kind in list order. Cross is ranked together with
                        // Match4, and other match types set no index.
                        switch (type)
                        {
                            case PvEMatchType.Match3:
                                bestIdx0 = i;
                                break;
                            case PvEMatchType.Match4:
                                bestIdx4 = i;
                                break;
                            case PvEMatchType.Cross:
                                bestIdx4 = i;
                                break;
                            case PvEMatchType.Match5:
                                bestIdx5 = i;
                                break;
                        }

						// The strict greater-than keeps the first candidate with the highest
						// totallevel: totals 2, 5, 5 give idx = 1.
						if(dic["totallevel"] > maxlevel)
						{
							maxlevel = dic["totallevel"];
							idx = i;
						}
                    }

                    // Poor prefers the weakest match: Match3 first, then Match4 or Cross, then
                    // Match5.
                    if(m._AIlevel == PVEAILevel.Poor )
                    {
						if( bestIdx0 != -1 )
                        {
                            m.goalposition = mylist[bestIdx0];
                        }
                        else if( bestIdx4 != -1 )
                        {
                            m.goalposition = mylist[bestIdx4];
                        }
                        else if( bestIdx5 != -1 )
                        {
                            m.goalposition = mylist[bestIdx5];
                        }
                        // goalMoveType and goalpos3 are recomputed in each level branch because
                        // the loop left them set for its last candidate, not for the chosen one.
                        m.goalMoveType = m.GoalMoveType();
                        m.goalpos3 = GameCardManager.Instance.IndexToPosition(new Vector2( m.goalposition.x , m.goalposition.y));
                        if(GamePlayManager.Instance._isPlayerAI)
                        {
                            TweenManager.GetSharedInstance().PositionEaseDelay( m._selectObject, TweenManager.EaseType.Linear ,
                                EffectManager.GetSharedInstance().GetEffectFromTk2DPosition( new Vector3(m.goalpos3.x, m.firstpos3.y)) , 0.5f ,  Random.Range(1.5f,3.0f)  ,
                                false ,  new EventHandler(m.TeewnXendYStart) );
                        }
                        else
                        {
                            TweenManager.GetSharedInstance().PositionEaseDelay( m._selectObject, TweenManager.EaseType.Linear ,
                                EffectManager.GetSharedInstance().GetEffectFromTk2DPosition( new Vector3(m.goalpos3.x, m.firstpos3.y)) , 0.5f ,  1.0f ,
                                false ,  new EventHandler(m.TeewnXendYStart) );
                        }
                    }
                    else if(m._AIlevel == PVEAILevel.Smart )
                    {
                        // Smart prefers the strongest match: Match5 first, then Match4 or Cross,
                        // then Match3.
                        if( bestIdx5 != -1 )
                        {
                            m.goalposition = mylist[bestIdx5];
                        }
                        else if( bestIdx4 != -1 )
                        {
                            m.goalposition = mylist[bestIdx4];
                        }
                        else if( bestIdx0 != -1 )
                        {
                            m.goalposition = mylist[bestIdx0];
                        }
                        m.goalMoveType = m.GoalMoveType();
                        m.goalpos3 = GameCardManager.Instance.IndexToPosition(new Vector2( m.goalposition.x , m.goalposition.y));
                        if(GamePlayManager.Instance._isPlayerAI)
                        {
                            TweenManager.GetSharedInstance().PositionEaseDelay( m._selectObject, TweenManager.EaseType.Linear ,
                                EffectManager.GetSharedInstance().GetEffectFromTk2DPosition( new Vector3(m.goalpos3.x, m.firstpos3.y)) , 0.5f ,  Random.Range(1.5f,3.0f)  ,
                                false ,  new EventHandler(m.TeewnXendYStart) );
                        }
                        else
                        {
                            TweenManager.GetSharedInstance().PositionEaseDelay( m._selectObject, TweenManager.EaseType.Linear ,
                                EffectManager.GetSharedInstance().GetEffectFromTk2DPosition( new Vector3(m.goalpos3.x, m.firstpos3.y)) , 0.5f ,  1.0f ,
                                false ,  new EventHandler(m.TeewnXendYStart) );
                        }
                    }
                    else if(m._AIlevel == PVEAILevel.Genius )
                    {
                        // Genius ranks a candidate holding maxcardtype between Match5 and Match4
                        // or Cross.
                        if( bestIdx5 != -1 )
                        {
                            m.goalposition = mylist[bestIdx5];
                        }
                        else if( maxCardIndex != -1 )
                        {
                            m.goalposition = mylist[maxCardIndex];
                        }
                        else if( bestIdx4 != -1 )
                        {
                            m.goalposition = mylist[bestIdx4];
                        }
                        else if( bestIdx0 != -1 )
                        {
                            m.goalposition = mylist[bestIdx0];
                        }
                        m.goalMoveType = m.GoalMoveType();
                        m.goalpos3 = GameCardManager.Instance.IndexToPosition(new Vector2( m.goalposition.x , m.goalposition.y));
                        if(GamePlayManager.Instance._isPlayerAI)
                        {
                            TweenManager.GetSharedInstance().PositionEaseDelay( m._selectObject, TweenManager.EaseType.Linear ,
                                EffectManager.GetSharedInstance().GetEffectFromTk2DPosition( new Vector3(m.goalpos3.x, m.firstpos3.y)) , 0.5f ,  Random.Range(1.5f,3.0f)  ,
                                false ,  new EventHandler(m.TeewnXendYStart) );
                        }
                        else
                        {
                            TweenManager.GetSharedInstance().PositionEaseDelay( m._selectObject, TweenManager.EaseType.Linear ,
                                EffectManager.GetSharedInstance().GetEffectFromTk2DPosition( new Vector3(m.goalpos3.x, m.firstpos3.y)) , 0.5f ,  1.0f ,
                                false ,  new EventHandler(m.TeewnXendYStart) );
                        }
                    }
                    else if(m._AIlevel == PVEAILevel.God )
                    {
                        // God takes Match5 first, then idx (the candidate with the highest
                        // totallevel), before the Match4, maxcardtype and Match3 fallbacks.
                        if( bestIdx5 != -1 )
                        {
                            m.goalposition = mylist[bestIdx5];
                        }
                        else if( idx != -1 )
                        {
                            m.goalposition = mylist[idx];
                        }
                        else if( bestIdx4 != -1 )
                        {
                            m.goalposition = mylist[bestIdx4];
                        }
                        else if( maxCardIndex != -1 )
                        {
                            m.goalposition = mylist[maxCardIndex];
                        }
                        else if( bestIdx0 != -1 )
                        {
                            m.goalposition = mylist[bestIdx0];
                        }
                        m.goalMoveType = m.GoalMoveType();
                        m.goalpos3 = GameCardManager.Instance.IndexToPosition(new Vector2( m.goalposition.x , m.goalposition.y));
                        if(GamePlayManager.Instance._isPlayerAI)
                        {
                            TweenManager.GetSharedInstance().PositionEaseDelay( m._selectObject, TweenManager.EaseType.Linear ,
                                EffectManager.GetSharedInstance().GetEffectFromTk2DPosition( new Vector3(m.goalpos3.x, m.firstpos3.y)) , 0.5f ,  Random.Range(1.5f,3.0f)  ,
                                false ,  new EventHandler(m.TeewnXendYStart) );
                        }
                        else
                        {
                            TweenManager.GetSharedInstance().PositionEaseDelay( m._selectObject, TweenManager.EaseType.Linear ,
                                EffectManager.GetSharedInstance().GetEffectFromTk2DPosition( new Vector3(m.goalpos3.x, m.firstpos3.y)) , 0.5f ,  1.0f ,
                                false ,  new EventHandler(m.TeewnXendYStart) );
                        }
                    }
                }
            }
        }
    }

    public override void Exit(PVEObjectAIController m)
    {
        
    }
}
