/*
 * Resolves what happens after cards finish dropping, for the three game types. ProcessItemDropEnd
 * is the entry point. In Stage mode it clears the Go chain and calls CheckStageGameResult, which
 * either ends the stage or starts the StageTurnEnd coroutine to advance fire cups and timer cards.
 * Ending the stage runs the clear effect, which calls back into StageClear and then
 * WinAnimationStart, possibly through DaeBakTimeLastPang. In PVP and PVE it stores the acting side
 * in _prevTurn, sets the turn to Wait and starts PvPCardDropProcessEnd. That coroutine turns
 * matched cards, skill cards and the Go chain into AttackScore, plays the attack and damage
 * sequence, then hands the turn over or shows the result. The instance fields AttackScore,
 * _GoCount, _prevTurn, _IsFireCupBlock, _isPlayClearSound and _IsDaeBakLastPang carry state
 * between these steps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class GameCardManager : MonoBehaviour
{
    /// <summary>
    /// Needs _prevTurn set to the acting side before it starts, since every attacker and defender
    /// choice below is made from it. The delay argument is only waited on when no skill list was
    /// produced. A skill attack overwrites it with 0.7 seconds.
    /// </summary>
    public IEnumerator PvPCardDropProcessEnd(float delay = 0.1f)
    {
        // An empty list means no skill attack this turn. The whole scoring block is then skipped,
        // and AttackScore keeps whatever value it already holds.
        List<PvPSkillItem> sunList = GamePlayManager.Instance.IsPlayerSkill(_prevTurn);
        bool tempAttack = false;
        bool isSkillCard = false;
        int damages = 0;
        if (sunList.Count != 0)
        {
            CostumeInfo costumeinfo = null;

            int playerCardCount = 0;
            int enemyCardCount = 0;
            int skilldamage = 0;
            // Each entry adds its own count to the attacker total and its enemy count to the
            // amount that is subtracted. costumeinfo is reassigned on every pass, so after the
            // loop it holds the last lookup.
            for (int i = 0; i < sunList.Count; i++)
            {
				playerCardCount += sunList[i].count;
				print("PlayCard : " + playerCardCount);
                        
                enemyCardCount += sunList[i].enemycount;
                print("Enemy : "+ enemyCardCount);
                // Costume and skill lookups happen only in PVE and PVP. In any other game type
                // only the card counts are summed, and isSkillCard stays false.
                if (GamePlayManager.Instance.GetGameType() == Common.GameType.PVE || GamePlayManager.Instance.GetGameType() == Common.GameType.PVP)
                {
                    if (_prevTurn == Common.Phase.MyTurn)
                    {
                        // For the local player's turn, the costume used is the one whose index
                        // equals the currently selected costume. Its skill 1 type decides which
                        // card type counts as a skill card.
                        costumeinfo = UserInformationManager.GetSharedInstance().GetCostumesInfo().Find((CostumeInfo istype) =>
                        {
                            return istype.GetCostumeIndex() == UserInformationManager.GetSharedInstance().GetSelectCostume();
                        });

                        if (((int)sunList[i].type) == costumeinfo.GetSkill1Type())
                        {
                            isSkillCard = true;
                            // The selected costume's Skill1Level is added once per matching entry.
                            // Two matching entries therefore add it twice.
                            skilldamage += UserInformationManager.GetSharedInstance().GetCostumesDictionary()[UserInformationManager.GetSharedInstance().GetSelectCostume()].Skill1Level;
                        }
                    }
                    else if (GamePlayManager.Instance._isPlayerAI && GamePlayManager.Instance.GetGameType() == Common.GameType.PVE ||
                        GamePlayManager.Instance.GetGameType() == Common.GameType.PVP)
                    {
                        // Reached when the enemy acted and either the game is PVP, or it is PVE
                        // with an AI opponent. Because && binds tighter than ||, PVE without an AI
                        // skips this branch. The opponent is taken as the first user info whose
                        // index, as a string, differs from the local user index.
                        PvPUserInfo userinfo = PvPPlayManager.Instance.userinfo.info.Find((PvPUserInfo istype2) => { return istype2._idx.ToString() != UserInformationManager.GetSharedInstance().GetUserIndex(); });
                        costumeinfo = UserInformationManager.GetSharedInstance().GetCostumesInfo().Find((CostumeInfo istype) => { return istype.GetCostumeIndex() == (int)userinfo._costume; });
                        // The opponent's skill card type comes from the costume matching
                        // userinfo._costume. The bonus per match is the opponent's _skilllevel
                        // rather than the local costume's level.
                        Common.CardType skillcard = (Common.CardType)costumeinfo.GetSkill1Type();

                        if (sunList[i].type == skillcard)
                        {
                            skilldamage += userinfo._skilllevel;
                            isSkillCard = true;
                        }
                    }
                }
            }
            // Worked example: two entries with counts 3 and 2, enemy counts totalling 1, and
            // _GoCount 2. Without a skill card the result is 5 + 2 - 1 = 6. With a skill card, a
            // skill 1 damage of 4 and a summed level bonus of 2, it is 5 + 4 + 2 + 2 - 1 = 12.
            damages = playerCardCount;
            if (isSkillCard)
            {
                if(costumeinfo != null)
                {
                    // The skill damage read here comes from the costume found on the last loop
                    // pass.
                    damages += costumeinfo.GetSkill1Damage() + skilldamage;
                    damages += _GoCount;
                    damages -= enemyCardCount;
                }
                
            }
            else
            {
                damages += _GoCount;
                damages -= enemyCardCount;
            }



            Debug.Log("Skill Damage :" + damages + " Attack Score " + AttackScore + "GoCount : " + _GoCount);
            // AttackScore accumulates here. It is only set back to zero in the branches further
            // down that keep the game going.
            AttackScore += damages;
            AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_crossmatch");
            yield return new WaitForSeconds(1.0f);
            // The UI camera stays disabled and the skill background stays on for the whole
            // cutscene. Both are restored after the damage animations below.
            UICamera.mainCamera.enabled = false;
            EffectManager.GetSharedInstance().PvPSkillBackgroundOnOff(true);
            GamePlayManager.Instance.SuncheCardScoreReset(sunList);
            StageUIManager.GetSharedInstance().PvPCharacterSpriteDeathSwitch(true);
            StageUIManager.GetSharedInstance().PvPCharacterSkillReady(_prevTurn);
            yield return new WaitForSeconds(0.2f);
            EffectManager.GetSharedInstance().PvPAttackCardReady(_prevTurn, sunList);
            // Both sides play the same attack animation. The branches differ only in which skill
            // counter is incremented.
            if (_prevTurn == Common.Phase.MyTurn)
            {
                StageUIManager.GetSharedInstance().PvPCharacterAnimation(_prevTurn, Common.AnimationState.Attack);
                GamePlayManager.Instance._userSkillCount++;
            }
            else
            {
                StageUIManager.GetSharedInstance().PvPCharacterAnimation(_prevTurn, Common.AnimationState.Attack);
                GamePlayManager.Instance._aiSkillCount++;
            }

            // tempAttack records that a skill attack happened. From here on it picks the effect
            // path and the hit sound, and decides whether the character sprites are restored at
            // the end.
            tempAttack = true;
            delay = 0.7f;
        }
        // After a skill attack this waits 0.7 seconds. Otherwise it waits the caller's delay: 0.5
        // from ProcessItemDropEnd, or the default 0.1.
        yield return new WaitForSeconds(delay);
        if (GamePlayManager.Instance.PvpMyurn == _prevTurn)
        {
            // The highest damage is only offered when the acting side equals the side
            // GamePlayManager reports through PvpMyurn.
            GamePlayManager.Instance.PvPSetHighDamage(AttackScore);
        }
        if (!tempAttack)
        {
            // Without a skill attack, AI and PVP games show the attacker as SAD when AttackScore
            // is 0. PVE against a non-AI opponent always shows the attack animation.
            if (GamePlayManager.Instance._isPlayerAI || GamePlayManager.Instance.GetGameType() == Common.GameType.PVP)
            {
                if (AttackScore != 0)
                {
                    StageUIManager.GetSharedInstance().PvPCharacterAnimation(_prevTurn, Common.AnimationState.Attack);
                }
                else
                {
                    StageUIManager.GetSharedInstance().PvPCharacterAnimation(_prevTurn, Common.AnimationState.SAD);
                }
            }
            else
            {
                StageUIManager.GetSharedInstance().PvPCharacterAnimation(_prevTurn, Common.AnimationState.Attack);
            }
            
            yield return new WaitForSeconds(0.7f);
        }
        else
        {

            // The skill path flies the cards, waits 0.2 seconds, then shows the damage number and
            // the hit effect. The non-skill path instead shows a negative score label further
            // down.
            EffectManager.GetSharedInstance().PvPAttackCardGo(_prevTurn, sunList);
            yield return new WaitForSeconds(0.2f);
            EffectManager.GetSharedInstance().PveSkillDamage(AttackScore);
            EffectManager.GetSharedInstance().CharacterDamageEffectPlay(_prevTurn, tempAttack);
        }
        StageUIManager.GetSharedInstance().ShowSuncheCard(Common.Phase.MyTurn);
        StageUIManager.GetSharedInstance().ShowSuncheCard(Common.Phase.EnemyTurn);

        StageUIManager.GetSharedInstance().ResetDamageLabel();
        // Damage is applied for the acting side after either path, using the accumulated
        // AttackScore.
        GamePlayManager.Instance.DamageScore(_prevTurn, AttackScore);
        if (!tempAttack)
        {
            EffectManager.GetSharedInstance().ScoreDamageLabelEffect(_prevTurn, -AttackScore);
            if (AttackScore != 0)
            {
                // The hit effect for a plain attack only plays when some damage was dealt.
                EffectManager.GetSharedInstance().CharacterDamageEffectPlay(_prevTurn, tempAttack);
            }
        }
        

        // The defender is always the side opposite _prevTurn. tempAttack is only true when a skill
        // list existed, and isSkillCard can only be set in that case. So the three sound branches
        // cover every reachable combination. Zero damage shows LIKE and plays no hit sound.
        if (GamePlayManager.Instance._isPlayerAI || GamePlayManager.Instance.GetGameType() == Common.GameType.PVP)
        {
            if (AttackScore != 0)
            {
                StageUIManager.GetSharedInstance().PvPCharacterAnimation(_prevTurn == Common.Phase.MyTurn ? Common.Phase.EnemyTurn : Common.Phase.MyTurn, Common.AnimationState.Damage);
                if (tempAttack == false && isSkillCard == false)
                {
                    AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_dmg_1");
                }
                else if (tempAttack == true && isSkillCard == false)
                {
                    AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_dmg_2");
                }
                else if (tempAttack == true && isSkillCard == true)
                {
                    AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_dmg_3");
                }
            }
            else
            {
                StageUIManager.GetSharedInstance().PvPCharacterAnimation(_prevTurn == Common.Phase.MyTurn ? Common.Phase.EnemyTurn : Common.Phase.MyTurn, Common.AnimationState.LIKE);
            }
        }
        else
        {
            // In PVE against a non-AI opponent, the defender plays the Damage animation even when
            // AttackScore is 0. An enemy-turn hit always uses the attackdmg sound. A skill-card
            // hit uses dmg_2 here, whereas dmg_3 is used in the branch above.
            StageUIManager.GetSharedInstance().PvPCharacterAnimation(_prevTurn == Common.Phase.MyTurn ? Common.Phase.EnemyTurn : Common.Phase.MyTurn, Common.AnimationState.Damage);
            if (_prevTurn == Common.Phase.EnemyTurn)
            {
                AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/resuseSE/Pmg_e_attackdmg");
            }
            else if (tempAttack == false && isSkillCard == false)
            {
                AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_dmg_1");
            }
            else if (tempAttack == true && isSkillCard == false)
            {
                AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_dmg_2");
            }
            else if (tempAttack == true && isSkillCard == true)
            {
                AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_dmg_2");
            }
        }
        yield return new WaitForSeconds(0.7f);
        UICamera.mainCamera.enabled = true;
        EffectManager.GetSharedInstance().PvPSkillBackgroundOnOff(false);
        // The death switch and skill-ready pose are only turned on in the skill path, so they are
        // only undone when tempAttack is set.
        if (tempAttack)
        {
            StageUIManager.GetSharedInstance().PvPCharacterSpriteDeathSwitch(false);
            StageUIManager.GetSharedInstance().PvPCharacterSkillEnd();
        }
        StageUIManager.GetSharedInstance().PvPCharacterAnimation(Common.Phase.MyTurn, Common.AnimationState.Idle);
        StageUIManager.GetSharedInstance().PvPCharacterAnimation(Common.Phase.EnemyTurn, Common.AnimationState.Idle);
        // In PVE the game goes on only while WinGame reports None and isClear is still false. Any
        // other outcome goes to the end-of-game branch.
        if (GamePlayManager.Instance.GetGameType() == Common.GameType.PVE)
        {
            Common.PVPWinState isWinlose = GamePlayManager.Instance.WinGame();
            if (isWinlose == Common.PVPWinState.None && isClear == false)
            {
                yield return new WaitForSeconds(0.5f);
                // Before the chain is zeroed, the best Go chain is recorded so the next turn
                // starts from zero. For example, _GoCount 5 with _maxGo 3 raises _maxGo to 5.
                AttackScore = 0;
                if (_GoCount > GamePlayManager.Instance._maxGo)
                {
                    GamePlayManager.Instance._maxGo = _GoCount;
                }
                _GoCount = 0;
                // A tutorial waiting for the PVEAttackEnd timing takes over here. In that case the
                // turn is not changed and cards are not re-enabled in this method.
                if (GamePlayManager.Instance._IsTutorialStage && GameTutorialManager.Instance.GetIsTutorialNextTimingType(true, TutorialTimingType.PVEAttackEnd))
                {
                    GameTutorialManager.Instance.TutorialNext();
                }
                else
                {
                    SetCardMoveState(Common.GameCardMoveState.NONE);
                    // If the state is still GamePlay, the turn passes to the other side. In any
                    // other state the same side keeps the turn and the state is put back to
                    // GamePlay.
                    if (GamePlayManager.Instance.GetGameState() == Common.GameState.GamePlay)
                    {
                        GamePlayManager.Instance.ChangeTurn(_prevTurn == Common.Phase.MyTurn ? Common.Phase.EnemyTurn : Common.Phase.MyTurn);
                    }
                    else
                    {
                        GamePlayManager.Instance.ChangeTurn(_prevTurn);
                        GamePlayManager.Instance.SetGameState(Common.GameState.GamePlay);
                    }
                    SetEnableAllCards(true);
                    if (GamePlayManager.Instance._IsTutorialStage)
                    {
                        GameTutorialManager.Instance.TutorialNext();
                    }
                }
            }
            else
            {
                // The state becomes GameEnd before any result is shown. For a non-AI opponent only
                // Win and Lose show a popup. Any other result, such as None when isClear is set,
                // shows nothing here.
                GamePlayManager.Instance.SetGameState(Common.GameState.GameEnd);
                if (!GamePlayManager.Instance._isPlayerAI)
                {
                    if (isWinlose == Common.PVPWinState.Win)
                    {
                        StageUIManager.GetSharedInstance().PvPCharacterAnimation(Common.Phase.MyTurn, Common.AnimationState.AttackReady);
                        yield return new WaitForSeconds(1.0f);
                        StageUIManager.GetSharedInstance().PvPCharacterAnimation(Common.Phase.MyTurn, Common.AnimationState.Attack);
                        // WinGame is queried again to choose the boss death animation. The 1
                        // second pause above is an attack wind-up before this.
                        Common.PVPWinState state = GamePlayManager.Instance.WinGame();
                        StageUIManager.GetSharedInstance().PvEBossDeadPlay(state == Common.PVPWinState.Win ? true : false);
                        AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_dmg_1");
                        yield return new WaitForSeconds(1.0f);
                        // The stage music is paused while the win jingle plays and the result is
                        // saved. It resumes 1.8 seconds after the last popup opens.
                        UISoundManager.GetShardInstance().PauseBackgroundMusic(UISoundManager.BGMType.PVEScene);
                        AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_bosswin");
                        StageUIManager.GetSharedInstance().PvPCharacterAnimation(Common.Phase.MyTurn, Common.AnimationState.Idle);
                        GamePlayManager.Instance.GameResultSave(true);
                        StageUIManager.GetSharedInstance().StageLastPopUp(true);
                        yield return new WaitForSeconds(1.8f);
                        UISoundManager.GetShardInstance().PlayBackgroundMusic(UISoundManager.BGMType.PVEScene);
                    }
                    else if (isWinlose == Common.PVPWinState.Lose)
                    {
                        UISoundManager.GetShardInstance().PauseBackgroundMusic(UISoundManager.BGMType.PVEScene);
                        AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_bossfail");
                        GamePlayManager.Instance.GameResultSave(false);
                        StageUIManager.GetSharedInstance().StageLastPopUp(false);
                        yield return new WaitForSeconds(1.8f);
                        UISoundManager.GetShardInstance().PlayBackgroundMusic(UISoundManager.BGMType.PVEScene);
                    }
                }
                else
                {
                    // An AI opponent uses the PvP-style ending. The Timers audio is paused and the
                    // result text coroutine finishes first. Then the result panel opens, and the
                    // jingle follows 1.8 seconds later.
                    Common.PVPWinState state = GamePlayManager.Instance.WinGame();
                    AudioManager.GetSharedInstance().PauseAudioSource("Timers");
                    StageUIManager.GetSharedInstance().PvEBossDeadPlay(state == Common.PVPWinState.Win ? true : false);
                    AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_dmg_1");
                    yield return new WaitForSeconds(2.0f);
                    yield return StartCoroutine(PvPResultTextShow(state == Common.PVPWinState.Win ? true : false));
                    UISoundManager.GetShardInstance().PauseBackgroundMusic(UISoundManager.BGMType.PVPScene);
                    if (state == Common.PVPWinState.Win)
                    {
                        PvPResultPanelController.Instance.Open(true);
                    }
                    else
                    {
                        PvPResultPanelController.Instance.Open(false);
                    }
                    yield return new WaitForSeconds(1.8f);
                    if (state == Common.PVPWinState.Win)
                    {
                        AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_bosswin");
                    }
                    else
                    {
                        AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_bossfail");
                    }
                    yield return new WaitForSeconds(1.5f);
                    UISoundManager.GetShardInstance().PlayBackgroundMusic(UISoundManager.BGMType.PVPScene);
                }
            }
        }
        else if (GamePlayManager.Instance.GetGameType() == Common.GameType.PVP)
        {
            // HP is synchronised before _isGameEnd is read, so that the end check runs after the
            // sync.
            GamePlayManager.Instance.PvPHPSync();
            if (!PvPPlayManager.Instance._CardSet._isGameEnd)
            {
                SetCardMoveState(Common.GameCardMoveState.NONE);
                yield return new WaitForSeconds(0.5f);
                AttackScore = 0;
                if (_GoCount > GamePlayManager.Instance._maxGo)
                {
                    GamePlayManager.Instance._maxGo = _GoCount;
                }
                _GoCount = 0;
                // Unlike the PVE branch, no ChangeTurn is made here. PvPGameCardManager's
                // PvPClientPrcessComplete is passed as the handler to PvPPlayManager instead.
                PvPPlayManager.Instance.SendClientPrcComplete(new Common.NVoidEventHandler(PvPGameCardManager.Instance.PvPClientPrcessComplete));
            }
            else
            {
                AudioManager.GetSharedInstance().PauseAudioSource("Timers");
                Common.PVPWinState state = GamePlayManager.Instance.WinGame();
                AudioManager.GetSharedInstance().PauseAudioSource("Timers");
                // This follows the same order as the AI ending in PVE: boss death, 2 seconds,
                // result text, then the result panel and jingle.
                StageUIManager.GetSharedInstance().PvEBossDeadPlay(state == Common.PVPWinState.Win ? true : false);
                AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_dmg_1");
                yield return new WaitForSeconds(2.0f);
                yield return StartCoroutine(PvPResultTextShow(state == Common.PVPWinState.Win ? true : false));
                if (state == Common.PVPWinState.Win)
                {
                    UISoundManager.GetShardInstance().PauseBackgroundMusic(UISoundManager.BGMType.PVPScene);
                    PvPResultPanelController.Instance.Open(true);

                    yield return new WaitForSeconds(1.8f);
                    AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_bosswin");

                    yield return new WaitForSeconds(1.5f);
                    UISoundManager.GetShardInstance().PlayBackgroundMusic(UISoundManager.BGMType.PVPScene);
                    // yield break ends the coroutine here, so nothing after the outer branch runs
                    // once the result has been shown.
                    yield break;
                }
                else
                {
                    UISoundManager.GetShardInstance().PauseBackgroundMusic(UISoundManager.BGMType.PVPScene);
                    PvPResultPanelController.Instance.Open(false);
                    yield return new WaitForSeconds(1.8f);
                    AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_bossfail");
                    yield return new WaitForSeconds(1.5f);
                    UISoundManager.GetShardInstance().PlayBackgroundMusic(UISoundManager.BGMType.PVPScene);
                    yield break;
                }
            }

        }
    }

    /// <summary>
    /// Public entry for ending a PVE game against an AI that leaves the room. It starts the flow
    /// below as a coroutine and returns immediately.
    /// </summary>
    public void PvEAIEnemyRoomOut(bool win)
    {
        StartCoroutine(EnemyRoomOutFlow(win));
    }
    IEnumerator EnemyRoomOutFlow(bool win)
    {
        // The result panel only opens after the result text coroutine has finished.
        yield return StartCoroutine(PvPResultTextShow(win));
        PvPResultPanelController.Instance.Open(win);
    }
    /// <summary>
    /// Repeats the turn hand-off from the PVE branch of PvPCardDropProcessEnd: switch sides if
    /// still in GamePlay, otherwise keep the side and restore GamePlay. It does not reset
    /// AttackScore or _GoCount.
    /// </summary>
    public void PvPTutorialTurnMove()
    {
        SetCardMoveState(Common.GameCardMoveState.NONE);
        if (GamePlayManager.Instance.GetGameState() == Common.GameState.GamePlay)
        {
            GamePlayManager.Instance.ChangeTurn(_prevTurn == Common.Phase.MyTurn ? Common.Phase.EnemyTurn : Common.Phase.MyTurn);
        }
        else
        {
            GamePlayManager.Instance.ChangeTurn(_prevTurn);
            GamePlayManager.Instance.SetGameState(Common.GameState.GamePlay);
        }
        SetEnableAllCards(true);
    }
    /// <summary>
    /// With moves left, a completed mission or isClear ends the stage through the clear effect,
    /// whose callback is StageClear. Otherwise fire cups are checked first and timer cards second.
    /// In the GameItem state these restore GamePlay and call GamePlayManager's StageTurnEnd
    /// directly. In any other state, unless the board is shuffling, they disable cards and run the
    /// local StageTurnEnd coroutine. With no moves left, the state becomes GameEnd and the clear
    /// effect or the fail panel follows.
    /// </summary>
    void CheckStageGameResult()
    {
        if (GamePlayManager.Instance.GetMoveCount() > 0)
        {
            if (GamePlayManager.Instance.IsMissionComplete() || isClear)
            {
                StageUIManager.GetSharedInstance().SetPauseButtonEnable(false);
                GamePlayManager.Instance.SetGameState(Common.GameState.GameEnd);
                EffectManager.GetSharedInstance().PlayClearEffect(StageUIManager.GetSharedInstance().transform, StageClear);
            }
            else
            {
                // While the board is shuffling, the fire cup branch does nothing outside the
                // GameItem state.
                if (_IsFireCupBlock)
                {
                    if (GamePlayManager.Instance.GetGameState() == Common.GameState.GameItem)
                    {
                        GamePlayManager.Instance.SetGameState(Common.GameState.GamePlay);
                        GamePlayManager.Instance.StageTurnEnd();
                    }
                    else if (!_IsShuffleBoard)
                    {
                        SetEnableAllCards(false);
                        StartCoroutine(StageTurnEnd());
                    }
                }
                else
                {
                    if (CheckIsTimerCard())
                    {
                        if (GamePlayManager.Instance.GetGameState() == Common.GameState.GameItem)
                        {
                            GamePlayManager.Instance.SetGameState(Common.GameState.GamePlay);
                            GamePlayManager.Instance.StageTurnEnd();
                        }
                        else
                        {
                            if (!_IsShuffleBoard)
                            {
                                SetEnableAllCards(false);
                                StartCoroutine(StageTurnEnd());
                            }
                        }
                    }
                    else
                    {
                        // With neither fire cups nor timer cards, the turn ends at once unless the
                        // board is shuffling. During a shuffle the state is left unchanged.
                        if (!_IsShuffleBoard)
                        {
                            GamePlayManager.Instance.SetGameState(Common.GameState.GamePlay);
                            GamePlayManager.Instance.StageTurnEnd();
                        }
                    }
                }
            }
        }
        else
        {
            // GameEnd is set even during a shuffle, but the clear effect or result panel is then
            // not shown from here.
            GamePlayManager.Instance.SetGameState(Common.GameState.GameEnd);
            if (!_IsShuffleBoard)
            {
                if (GamePlayManager.Instance.IsMissionComplete())
                {
                    StageUIManager.GetSharedInstance().SetPauseButtonEnable(false);
                    EffectManager.GetSharedInstance().PlayClearEffect(StageUIManager.GetSharedInstance().transform, StageClear);
                }
                else
                {

                    StageUIManager.GetSharedInstance().ResultPanelShow(false, true);
                }
            }
        }
    }

    /// <summary>
    /// This is the callback given to PlayClearEffect. _isPlayClearSound makes the looping clear
    /// music start only once until WinAnimationStart clears the flag when it shows the final popup.
    /// The win animation is started on every call.
    /// </summary>
    void StageClear()
    {
        if (_isPlayClearSound == false)
        {
            UISoundManager.GetShardInstance().SetLoopBackgroundMusic(true, UISoundManager.BGMType.StageClear);
            UISoundManager.GetShardInstance().PlayBackgroundMusic(UISoundManager.BGMType.StageClear);
            _isPlayClearSound = true;
        }
        StartCoroutine(WinAnimationStart());
    }

    /// <summary>
    /// With moves left, the first rabbit animation plays. With bonus time it moves to the DaeBak
    /// effect, whose callback is DaeBakTimeStart. Without bonus time it finishes, saves and shows
    /// the popup. With no moves left, the first call only sets _IsDaeBakLastPang and pops the
    /// selected cards. A later call with the flag already set plays the ending rabbit, saves the
    /// win and shows the popup.
    /// </summary>
    IEnumerator WinAnimationStart()
    {
        if (GamePlayManager.Instance._moveCount == 0)
        {
            // DaeBak Time End rabbit animaiton 
            if (_IsDaeBakLastPang == false)
            {
                _IsDaeBakLastPang = true;
                StartCoroutine(DaeBakTimeLastPang());
            }
            else
            {
                // If the win rabbit is already on screen, its start animation is skipped and only
                // the ending and last animations play.
                if (StageUIManager.GetSharedInstance().IsWinRabbitAppear())
                {
                    StageUIManager.GetSharedInstance().StageWinEndRabbitAnimtaion();
                    yield return new WaitForSeconds(3.3f);
                    StageUIManager.GetSharedInstance().StageWinLastRabbitAnimtaion();
                }
                else
                {
                    StageUIManager.GetSharedInstance().StageWinStartRabbitAnimtaion();
                    yield return new WaitForSeconds(1.0f);
                    StageUIManager.GetSharedInstance().StageWinEndRabbitAnimtaion();
                    yield return new WaitForSeconds(3.3f);
                    StageUIManager.GetSharedInstance().StageWinLastRabbitAnimtaion();
                }
                // Bonus-time effects are stopped before the win is saved and the popup opens.
                // _isPlayClearSound is reset so a later clear can start its music again.
                EffectManager.GetSharedInstance().PlayBonusTimeEffect(false);
                StageUIManager.GetSharedInstance().BonusTimeEffectIsPlayStop(false);
                GamePlayManager.Instance.GameResultSave(true);
                _isPlayClearSound = false;
                StageUIManager.GetSharedInstance().StageLastPopUp(true);
            }
        }
        else
        {
            StageUIManager.GetSharedInstance().StageWinStartRabbitAnimtaion();
            yield return new WaitForSeconds(1.0f);
            // DaeBak Time Start rabbit animaiton
            if (_isBonusTime)
            {
                // The win is not saved on this path. The DaeBak effect calls DaeBakTimeStart when
                // it finishes.
                StageUIManager.GetSharedInstance().StageWinMidRabbitAnimtaion();
                EffectManager.GetSharedInstance().PlayDaeBakTimeEffect(StageUIManager.GetSharedInstance().transform, DaeBakTimeStart);
            }
            else
            {
                StageUIManager.GetSharedInstance().StageWinEndRabbitAnimtaion();
                yield return new WaitForSeconds(3.3f);
                StageUIManager.GetSharedInstance().StageWinLastRabbitAnimtaion();
                GamePlayManager.Instance.GameResultSave(true);
                _isPlayClearSound = false;
                StageUIManager.GetSharedInstance().StageLastPopUp(true);
            }
        }
    }
    /// <summary>
    /// Called when a drop finishes. It records the Go chain, then branches on game type. In both
    /// battle modes the turn is set to Wait before the end-of-turn coroutine starts; that coroutine
    /// adds the Go chain to the damage and then clears it.
    /// </summary>
    void ProcessItemDropEnd()
    {
        SetCardMoveState(Common.GameCardMoveState.NONE);
        // The maximum is taken before branching, so Stage mode still records the chain even though
        // it zeroes _GoCount at once. For example, a chain of 4 with _maxGo 2 raises _maxGo to 4.
        if (_GoCount > GamePlayManager.Instance._maxGo)
        {
            GamePlayManager.Instance._maxGo = _GoCount;
        }
        if (GamePlayManager.Instance.GetGameType() == Common.GameType.Stage)
        {
            _GoCount = 0;
            SetEnableAllCards(true);
            CheckStageGameResult();
        }
        else if (GamePlayManager.Instance.GetGameType() == Common.GameType.PVP)
        {
            // The acting side is captured before the turn becomes Wait. PvPCardDropProcessEnd
            // works from _prevTurn rather than from the current turn.
            _prevTurn = GamePlayManager.Instance.GetPvPTurn();
            GamePlayManager.Instance.ChangeTurn(Common.Phase.Wait);
            StageUIManager.GetSharedInstance().PvPCharacterLightOn();
            StartCoroutine(PvPCardDropProcessEnd(0.5f));
        }
        else if (GamePlayManager.Instance.GetGameType() == Common.GameType.PVE)
        {
            // The PVE branch matches the PVP one step for step, including the 0.5 second delay
            // given to the coroutine.
            _prevTurn = GamePlayManager.Instance.GetPvPTurn();
            GamePlayManager.Instance.ChangeTurn(Common.Phase.Wait);
            StageUIManager.GetSharedInstance().PvPCharacterLightOn();
            StartCoroutine(PvPCardDropProcessEnd(0.5f));
        }
    }

    /// <summary>
    /// Each live card marked for DaeBak is counted toward the mission with its type and level,
    /// unmarked, tweened and given a sound and a match effect. Cards are spaced 0.05 seconds apart,
    /// so six cards take 0.3 seconds. The drop coroutine is started afterwards and is not awaited.
    /// </summary>
    IEnumerator DaeBakTimeLastPang(float delay = 0.5f)
    {
        yield return new WaitForSeconds(delay);

        List<CardController> tempList = GetDaeBakLastPangList();
        print(" daebak List : " + tempList.Count);
        for (int i = 0; i < tempList.Count; i++)
        {
            GamePlayManager.Instance.MissionPlus(tempList[i].GetCardType(), tempList[i].GetCardLevel());
            tempList[i].SetIsDaeBakSelect(false);
            tempList[i].StageTweenMatchingCard();
            AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_bonusget");
            EffectManager.GetSharedInstance().PlayMatchingEffect(tempList[i].transform, Vector3.zero, tempList[i].GetCardType());

            yield return new WaitForSeconds(0.05f);
        }
        yield return new WaitForSeconds(0.5f);
        StartCoroutine(ProcessDropCard(0.2f));
    }
    /// <summary>
    /// Scans column by column, skipping empty cells. The returned order runs down each column
    /// before moving to the next one.
    /// </summary>
    List<CardController> GetDaeBakLastPangList()
    {
        List<CardController> temp = new List<CardController>();
        for (int i = 0; i < _width; i++)
        {
            for (int j = 0; j < _height; j++)
            {
                if (_cardArray[i, j] == null) continue;
                if (_cardArray[i, j].GetIsLive() == true && _cardArray[i, j].GetIsDaeBakSelect() == true)
                {
                    temp.Add(_cardArray[i, j]);
                }
            }
        }
        return temp;
    }

    /// <summary>
    /// This is the callback from the DaeBak effect. A tutorial waiting for the BonusTime timing
    /// plays its step instead of starting the bonus flip.
    /// </summary>
    void DaeBakTimeStart()
    {
        StageUIManager.GetSharedInstance().BonusTimeEffectIsPlayStop(true);
        if (GamePlayManager.Instance._IsTutorialStage && GameTutorialManager.Instance.IsTimingTutorial(TutorialTimingType.BonusTime))
        {
            GameTutorialManager.Instance.TutorialPlay();
        }    
        else
        {
            StartCoroutine(DaeBakProcessBonusFlip());
        }        
    }

    /// <summary>
    /// Ends the game and opens the stage fail popup.
    /// </summary>
    void CardPuzzleShortage()
    {
        GamePlayManager.Instance.SetGameState(Common.GameState.GameEnd);
        StageUIManager.GetSharedInstance().StageFailResultPopUp();
    }

    /// <summary>
    /// Fire cups take priority over timer cards; only one of the two branches runs per call. Each
    /// branch re-enables cards and then calls GamePlayManager's StageTurnEnd. If neither applies,
    /// the coroutine only yields once.
    /// </summary>
    IEnumerator StageTurnEnd()
    {
        List<CardController> Firecardlist = GetStateCardTypeList(Common.CardState.FIRE);
        if (_IsFireCupBlock)
        {
            List<CardController> cardlist = GetCardTypeList(Common.CardType.FireCup);
            bool isfire = false;
            for (int i = 0; i < cardlist.Count; i++)
            {
                // Each cup whose FireBall returns true sets one target on fire and sends a
                // fireball effect toward it. The tutorial always uses the cell at column 0, row 2.
                // Otherwise one card comes from RandomCard(1).
                bool fire = cardlist[i].FireBall();
                if (fire)
                {
                    isfire = true;
                    if (GamePlayManager.Instance._IsTutorialStage)
                    {
						_cardArray[0, 2].SetFireCard(true);
						FireBallMoveEffectController controller = EffectManager.GetSharedInstance().FireBallMoveStarEffectPlay(cardlist[i].gameObject.transform.position, _cardArray[0, 2].transform.position);
                        controller.SetCardController(_cardArray[0, 2]);
                    }
                    else
                    {
                        List<CardController> randomList = RandomCard(1);
                        for (int j = 0; j < randomList.Count; j++)
                        {
                            randomList[j].SetFireCard(true);
                            FireBallMoveEffectController controller = EffectManager.GetSharedInstance().FireBallMoveStarEffectPlay(cardlist[i].gameObject.transform.position, randomList[j].transform.position);
                            controller.SetCardController(randomList[j]);
                        }
                    }
                }
            }
            // The fire shot sound plays once, however many cups fired.
            if (isfire)
            {
                AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_fireshot");
            }
            // When no fire cups remain, _IsFireCupBlock is cleared so CheckStageGameResult stops
            // choosing the fire cup branch. After a shot there is a 1 second pause before cards
            // are re-enabled.
            if (cardlist.Count == 0)
            {
                _IsFireCupBlock = false;
                SetEnableAllCards(true);
            }
            else
            {
                if (isfire)
                {
                    yield return new WaitForSeconds(1.0f);
                    SetEnableAllCards(true);
                }
                else
                {
                    SetEnableAllCards(true);
                }
            }
            GamePlayManager.Instance.StageTurnEnd();
        }
        else if (CheckIsTimerCard())
        {
            bool gameend = false;
            List<CardController> tempCardList = new List<CardController>();
            int timerCount = 0;
            // Scans row by row. The windup sound plays only for the first four ticking cards. A
            // ticking card has a count that is not 0 and is not a new timer card. For example, six
            // ticking cards play it four times and leave timerCount at 6.
            for (int j = 0; j < _height; j++)
            {
                for (int i = 0; i < _width; i++)
                {
                    if (_cardArray[i, j] == null) continue;
                    if (!_cardArray[i, j].GetIsLive()) continue;
                    if (_cardArray[i, j].GetIsTimerCard())
                    {
                        if (_cardArray[i, j].GetTimerCount() != 0 && !_cardArray[i, j].GetIsNewTimerCard())
                        {
                            if (timerCount < 4)
                            {
                                AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_windup");
                            }
                            timerCount++;
                        }
                        // CardTimerMinus is called on every live timer card, whether or not it was
                        // counted above. A card that reads 0 afterwards and is not yet marked as
                        // ended is queued to explode.
                        _cardArray[i, j].CardTimerMinus();
                        if (_cardArray[i, j].GetTimerCount() == 0 && _cardArray[i, j].GetIsTimerCardEnd() == false)
                        {
                            gameend = true;
                            tempCardList.Add(_cardArray[i, j]);
                        }
                    }
                }
            }
            // The explosions run only after the scan, followed by a 0.5 second pause before cards
            // are re-enabled and the state returns to GamePlay.
            if (gameend)
            {
                for (int i = 0; i < tempCardList.Count; i++)
                {
                    tempCardList[i].TimerCardBomb();
                }
                yield return new WaitForSeconds(0.5f);
            }
            SetEnableAllCards(true);
            GamePlayManager.Instance.SetGameState(Common.GameState.GamePlay);
            GamePlayManager.Instance.StageTurnEnd();
        }
        yield return null;
    }
}
