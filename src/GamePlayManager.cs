/*
 * Runs one match of the puzzle game as a scene-wide singleton, in one of three modes: stage
 * puzzles with mission goals, PVE against a boss or an AI-driven versus opponent, or networked
 * PVP. Awake picks the mode from the current stage define and stage data, sets both sides' HP, and
 * attaches the card and item managers. Update then runs the per-turn timer, and ChangeTurn hands
 * control between the sides. During play, other components call in to change HP, mission counts,
 * moves and per-type card totals, which feed skills and scoring. At the end, WinGame and the
 * result popups decide the outcome, and GameResultSave or WebServerPlayLog record the score and
 * star rate.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;
using Common;
using System.Linq;
using WebProtocol.ToServer;
using WebProtocol.ToClient;
public class GamePlayManager : MonoBehaviour {
    /// <summary>
    /// Set only in Awake, so Instance is null until this component wakes and afterwards refers to
    /// the most recently woken manager.
    /// </summary>
    static GamePlayManager _instance = null;
    /// <summary>
    /// Gets the instance.
    /// </summary>
    /// <value>The instance.</value>
    public static GamePlayManager Instance
    {
        get
        {
            return _instance;
        }
    }

	/// <summary>
	/// Holds the PlayerPrefs key "PlayerCount" plus the stage number, built once in Awake for stage
	/// modes; both play-log request builders read the same key later, so nothing else may append to
	/// it.
	/// </summary>
	StringBuilder sb = new StringBuilder();

    public int _stage;

    public StageData _stageData;
	int _turnCount;
	int _minusTurnCount;

    public GameType _gameType;

    public GameState _gameState;

    public Player MyGameInfor;
    public Player EnemyGameInfor;

    /// <summary>
    /// Whose turn it currently is; Update only times MyTurn and EnemyTurn, and the card-total
    /// methods pick which Player to change from it.
    /// </summary>
    public Phase PvpTurn;
    /// <summary>
    /// Which seat this client holds in PVP. PvPHPSync reads it to map player1 and player2 onto
    /// MyGameInfor and EnemyGameInfor.
    /// </summary>
    public Phase PvpMyurn;

    public int _PVPMaxHP = 150;

    /// <summary>
    /// Parallel to _stageData.achieveList (entry i counts progress on goal i), and allocated only
    /// in STAGE mode.
    /// </summary>
    public int[] _missionCount;

    /// <summary>
    /// Set only for PVE stages, where it is the starting move count and the denominator of
    /// GetStarRate and GetMissionRate.
    /// </summary>
    public int _MaxMove;

    public int _moveCount;

    public int _playCount;

    /// <summary>
    /// In seconds; it caps both the time accumulated on the local player's turns against an AI
    /// opponent and the time spent away from the app in that mode.
    /// </summary>
    public float _MaxPvPLiveTime = 120;

    /// <summary>
    /// Three flags, all false at start in both versus branches of Awake.
    /// </summary>
    public bool[] IsPvPUseItem;

    /// <summary>
    /// While true, ChangeTurn to MyTurn leaves the item button disabled; it is cleared only when
    /// the turn passes to EnemyTurn.
    /// </summary>
    public bool IsPvPTurnUseItem;

    /// <summary>
    /// Score gained per card type, added to by CardScorePlus and summed by GetTotalScore.
    /// </summary>
    public Dictionary<CardType, int> _clearCardDictionary = new Dictionary<CardType, int>();


	/// <summary>
	/// Reads the stage define and branches: stage 0 is versus play, and any other stage is STAGE or
	/// PVE depending on _stageData.IsPVE. Every branch ends with a card manager attached and both
	/// Player objects set where the mode uses them.
	/// </summary>
	void Awake()
	{
		print("GamePlayManager Awake");
		AndroidBackButtonManager.GetSharedInstance().ClearBackButtonEvent();
		_instance = this;

        StageTextScirptController.Instance.Init();
                
        _stage = (int)DefineManager.Instance().GetDefine(DefineType.CURRENT_STAGE);

		_stageData = StageDataManager.Instance._stageData;

		// The PVE object and its AI controller are created in every mode so _pveAIController is
		// never null; modes without an AI only deactivate the object.
		GameObject PVEObject = Instantiate(Resources.Load("Prefabs/UI/PVE/PVEObject")) as GameObject;

		_pveAIController = PVEObject.AddComponent<PVEObjectAIController>();

        if (_stage == 0)
        {
            PvpTurn = Phase.Wait;

            MyGameInfor = new Player();
            EnemyGameInfor = new Player();

            _SkillMaxCount = 15;

            // Versus info present means an AI opponent shaped like PVP: the mode is PVE,
            // _isPlayerAI is set, and the seat data comes from PvPPlayManager.
            if (UserInformationManager.GetSharedInstance().GetVersusInfo() != null)
            {

                IsPvPUseItem = new bool[3] { false, false, false };

				_gameType = GameType.PVE;
				PVEObject.SetActive(true);

                for (int i = 0; i < PvPPlayManager.Instance.userinfo.info.Count; i++)
                {
                    PvPUserInfo userinfo = PvPPlayManager.Instance.userinfo.info[i];

                    // Seat turn 0 is the local player; any other seat is the AI, whose grade also
                    // picks its level.
                    if (userinfo.turn == 0)
                    {
                        MyGameInfor._maxhp = userinfo._maxHP;
                        MyGameInfor._hp = userinfo._maxHP;
                    }
                    else
                    {
                        EnemyGameInfor._maxhp = userinfo._maxHP;
                        EnemyGameInfor._hp = userinfo._maxHP;

                        // Lower grade numbers give a stronger AI: grade 3 gives God, grade 8 gives
                        // Genius, and grade 11 or higher gives Smart.
                        if (userinfo._grade < 6)
                        {
                            _pveAIController._AIlevel = PVEAILevel.God;
                        }
                        else if (userinfo._grade < 11)
                        {
                            _pveAIController._AIlevel = PVEAILevel.Genius;
                        }
                        else
                        {
                            _pveAIController._AIlevel = PVEAILevel.Smart;
                        }
                    }
                }

                _gameCardManager = gameObject.AddComponent<GameCardManager>();

                _isPlayerAI = true;
            }
            else
            {
                IsPvPUseItem = new bool[3] { false, false, false };

				_gameType = GameType.PVP;

                for (int i = 0; i < PvPPlayManager.Instance.userinfo.info.Count; i++)
                {
                    PvPUserInfo userinfo = PvPPlayManager.Instance.userinfo.info[i];

                    // Seats are matched to the local user by comparing the seat index as a string
                    // with the stored user index; every seat that does not match is written into
                    // EnemyGameInfor.
                    if (userinfo._idx.ToString() == UserInformationManager.GetSharedInstance().GetUserIndex())
                    {
                        MyGameInfor._maxhp = userinfo._maxHP;
                        MyGameInfor._hp = userinfo._maxHP;
                    }
                    else
                    {
                        EnemyGameInfor._maxhp = userinfo._maxHP;
                        EnemyGameInfor._hp = userinfo._maxHP;
                    }
                }
				PVEObject.SetActive(false);
                // Real PVP uses PvPGameCardManager, which PvPRoomOutGameEnd and PvPAliveTimeEnd
                // cast back to.
                _gameCardManager = gameObject.AddComponent<PvPGameCardManager>();
            }
        }
        else
        {          

			sb.Append("PlayerCount");
			sb.Append(_stage.ToString());

			// Counts how many times this stage has been entered; the play-log packets later send
			// this stored value as _remainPlayCount.
			PlayerPrefs.SetInt(sb.ToString() , PlayerPrefs.GetInt(sb.ToString() , 0) + 1);

            if (!_stageData.IsPVE)
            {
				_gameType = GameType.STAGE;

                _missionCount = new int[_stageData.achieveList.Count];

                _moveCount = _stageData.MoveCount;

                // Denominator for the STAGE percentage in GetStarRate and GetMissionRate.
                _totalPuzzleCount = _stageData.MissionTotalPuzzleCount;

				PVEObject.SetActive(false);
            }
            else
            {
				_gameType = GameType.PVE;
                PvpTurn = Phase.Wait;
                // Both start at the stage's move count, so the remaining-move percentage starts at
                // 100.
                _MaxMove = _stageData.MoveCount;
                _moveCount = _stageData.MoveCount;
                MyGameInfor = new Player();

                var costumeInfo = UserInformationManager.GetSharedInstance().GetCostumesInfo().Find(
                    delegate(CostumeInfo istype)
                    {
                        return istype.GetCostumeIndex() == UserInformationManager.GetSharedInstance().GetSelectCostume();
                    });

                var costume = UserInformationManager.GetSharedInstance().GetCostumesDictionary()[UserInformationManager.GetSharedInstance().GetSelectCostume()];

                // Local HP is the selected costume's base HP plus its level bonus; for example, a
                // base of 100 with HPLevel 5 gives 105.
                MyGameInfor._maxhp = costumeInfo.GetHP() + costume.HPLevel;
                MyGameInfor._hp = MyGameInfor._maxhp;
                EnemyGameInfor = new Player();

                EnemyGameInfor._maxhp = _stageData.bossinfo.hp;
                EnemyGameInfor._hp = _stageData.bossinfo.hp;

                // Boss HP and AI level both come from the stage data rather than from a server
                // seat.
                _pveAIController._AIlevel = _stageData.bossinfo.level;

				PVEObject.SetActive(true);

            }

            // Both stage modes use the base GameCardManager; only real PVP attaches the PvP
            // variant.
            _gameCardManager = gameObject.AddComponent<GameCardManager>();
        }

        // Init returns whether this stage runs a tutorial, and StageTurnEnd later checks that
        // result.
        _IsTutorialStage = GameTutorialManager.Instance.Init(_stage);

		print("Tutorial Start :" + _IsTutorialStage);


        gameObject.AddComponent<GameItemManager>();

		// Found by object name; every popup raised by the play-log methods is parented here.
		_uiRoot = GameObject.Find("UI Root").transform;
	}

	void Start()
	{
		// The AI-opponent flavour of PVE plays the PVP music, because only PVE without _isPlayerAI
		// gets the PVE track.
		if(GetGameType() == GameType.STAGE)
		{
			UISoundManager.GetShardInstance().PlayBackgroundMusic(UISoundManager.BGMType.StageScene);
		}
		else if(GetGameType() == GameType.PVE && _isPlayerAI == false)
		{
			UISoundManager.GetShardInstance().PlayBackgroundMusic(UISoundManager.BGMType.PVEScene);
		}
		else
		{
			UISoundManager.GetShardInstance().PlayBackgroundMusic(UISoundManager.BGMType.PVPScene);
		}
	}

	private void ProcessAppQuit(int returnCode, string returnMessage)
	{
		// Quits only on return code 0; any other code leaves the app running.
		if (returnCode == 0)
		{
			Application.Quit();
		}
	}

    /// <summary>
    /// PvP 턴 시간저장
    /// </summary>
    public float _pvpTurnTime;
    /// <summary>
    /// Seconds allowed per turn; Update compares the accumulated _pvpTurnTime against it.
    /// </summary>
    public float _pvpMaxTurnTime = 25;

    /// <summary>
    /// Makes the countdown UI start only once per turn; ChangeTurn clears it on each MyTurn or
    /// EnemyTurn.
    /// </summary>
    public bool _isTimerOnoff = false;

	public int _MoveFiveAddCount = 0;

	/// <summary>
	/// Set by WebServerPlayLog when it is called and again on a successful response, and read
	/// through GetIsGameEndServerComplete.
	/// </summary>
	public bool _isGameEndSerComplete = false;

	/// <summary>
	/// Advances the turn timer in PVP and PVE only, while playing or using an item, and only when
	/// no card is moving, so animations do not eat into a turn.
	/// </summary>
	void Update()
	{
		if (GetGameType() == GameType.PVP || GetGameType() == GameType.PVE)
		{

            if (GetGameState() == GameState.GamePlay || GetGameState() == GameState.GameItem)
            {
                if (GetGameCardManager().GetGameCardMoveState() == GameCardMoveState.None)
                {
                    if (PvpTurn == Phase.MyTurn || PvpTurn == Phase.EnemyTurn)
                    {
                        // The ring receives the remaining seconds, which go below zero if the turn
                        // runs past the limit without a turn change.
                        _pvpTurnTime += Time.deltaTime;
                        StageUIManager.GetSharedInstance().PvPTimeRing(_pvpMaxTurnTime - _pvpTurnTime);

                        if (GetGameType() == GameType.PVE && _isPlayerAI == true)
                        {

                            if (PvpTurn == Phase.MyTurn)
                            {
                                // Accumulates only on the local player's turns and is never reset
                                // in this class, so it measures total game time against the AI
                                // rather than time per turn.
                                _pvpAILiveTime += Time.deltaTime;

                                if (_pvpAILiveTime >= _MaxPvPLiveTime)
                                {
                                    PVEAILiveTimeEnd();
                                    return;
                                }

                                // Three timed-out turns (the default of _pveMAXAITurnOutCount)
                                // also end the game, even if the live-time limit has not been
                                // reached.
                                if (_pveAITurnOutCount >= _pveMAXAITurnOutCount)
                                {
                                    PVEAILiveTimeEnd();
                                    return;
                                }

                                // On timeout the local turn is handed to the AI; ChangeTurn resets
                                // _pvpTurnTime to 0, so this branch fires once per turn.
                                if (_pvpTurnTime >= _pvpMaxTurnTime)
                                {
                                    /// 타임오버
                                    _pveAITurnOutCount++;
                                    GameItemManager.Instance.CancelItem();
                                    StageUIManager.GetSharedInstance().PvPTimerStartStop(false);
                                    Instance.ChangeTurn(Phase.EnemyTurn);
                                    EffectManager.GetSharedInstance().PvPTimerBomb();
                                }
                            }
                        }
                        else if(GetGameType() == GameType.PVP)
                        {
                            if (_pvpTurnTime >= _pvpMaxTurnTime)
                            {
                                // PVP only plays the timeout effect here, once per turn through
                                // _isBombPlay; this method does not change the turn in PVP.
                                if (_isBombPlay == false)
                                {
                                    _isBombPlay = true;
                                    /// 타임오버
                                    EffectManager.GetSharedInstance().PvPTimerBomb();
                                }
                            }
                        }

                        
                        
                        // With fewer than 7 seconds left (after 18 of the default 25), the
                        // countdown UI starts and _isBombPlay is re-armed for this turn's timeout.
                        if (_pvpMaxTurnTime - _pvpTurnTime < 7)
                        {
                            if ((GetGameType() == GameType.PVE && _isPlayerAI == true) || GetGameType() == GameType.PVP)
                            {
                                if (_isTimerOnoff == false)
                                {
                                    _isBombPlay = false;
                                    _isTimerOnoff = true;
                                    StageUIManager.GetSharedInstance().PvPTimerStartStop(true);
                                }
                            }
                        }
                    }
                }
            }
		}
	}

	public void PlusMoveFiveAddCount()
	{
		_MoveFiveAddCount ++;
	}

	public int GetMoveFiveCount()
	{
		return _MoveFiveAddCount;
	}

    /// <returns>The game type.</returns>
    public GameType GetGameType()
    {
        return _gameType;
    }

    int _cheatType = -1;

    /// <summary>
    /// Sets the turn, recolours the UI, and resets the per-turn timer state; _TotalTurnCount counts
    /// every change to MyTurn or EnemyTurn but not to Wait.
    /// </summary>
    public void ChangeTurn(Phase turn)
    {
        PvpTurn = turn;
        StageUIManager.GetSharedInstance().ChangeTurnColor(PvpTurn);
        if (PvpTurn == Phase.Wait)
        {
            StageUIManager.GetSharedInstance().PvPTimerStartStop(false);
        }
        else if (PvpTurn == Phase.MyTurn)
        {
            _pvpTurnTime = 0;
            _isTimerOnoff = false;

            // An item used during the local turn keeps the button disabled until the turn has
            // passed through EnemyTurn, which clears the flag.
            if (IsPvPTurnUseItem == false)
            {
                StageUIManager.GetSharedInstance().PvPItemSetEnable(true);
            }

            _TotalTurnCount ++;
        }
        else if (PvpTurn == Phase.EnemyTurn)
        {
            _pvpTurnTime = 0;
            IsPvPTurnUseItem = false;
            _isTimerOnoff = false;
            if(GetGameType() == GameType.PVE)
            {
				// Each AI turn re-initialises the AI controller before it plays.
				_pveAIController.InitAI();
            }
            StageUIManager.GetSharedInstance().PvPItemSetEnable(false);

            _TotalTurnCount ++;
        }

        // The turn arrow appears only in GamePlay, so changes made during item use or after the
        // game ends skip it.
        if (GetGameState() == GameState.GamePlay)
        {
            StageUIManager.GetSharedInstance().PvPTurnArrowShow(PvpTurn);
        }
    }

    public void SetPvPTurnTime(float time)
    {
        _pvpTurnTime = time;
    }

    public Phase GetPvPTurn()
    {
        return PvpTurn;
    }

	public bool IsPvPEmoticonSend = false;

    /// <summary>
    /// Spends one move and counts one play; _playCount is sent as _playCount in the end-of-stage
    /// packets.
    /// </summary>
    public void MovePlus()
    {
        _moveCount--;
        _playCount++;

        if (GetGameType() == GameType.STAGE)
        {
            StageUIManager.GetSharedInstance().SetMoveLabelCount(_moveCount);
			// With fewer than 5 moves left during play, and once the 5-move chance has been
			// bought, any open 5-move warning is closed.
			if(Instance.GetMoveCount() < 5 && Instance.GetGameState() == GameState.GamePlay && GetGameCardManager()._isBuy5MoveChance == true)
			{
				if(NpcMove5WarnningMessage.GetSharedInstance() != null)
				{
					NpcMove5WarnningMessage.Instance.Close();
				}
			}
        }
        else if (GetGameType() == GameType.PVE)
        {
            // In PVE the label is not updated once the count has gone below zero.
            if (_moveCount < 0)
            {
                return;
            }
            StageUIManager.GetSharedInstance().SetMoveLabelCount(_moveCount);
        }
    }

    /// <summary>
    /// Adds moves in any mode and refreshes the label; it does not raise _MaxMove, so a PVE
    /// percentage can exceed 100 afterwards.
    /// </summary>
    public void PlusMoveCount(int count)
    {
        _moveCount += count;
        StageUIManager.GetSharedInstance().SetMoveLabelCount(_moveCount);
    }

    public int GetMoveCount()
    {
        return _moveCount;
    }

    /// <summary>
    /// True only if every goal has reached its AimCount; an empty goal list gives true.
    /// </summary>
    public bool IsMissionComplete()
    {
        bool isMissionComplete = true;

        for (int i = 0; i < _stageData.achieveList.Count; i++)
        {
            StageAchieve achieveData = _stageData.achieveList[i];

            if (_missionCount[i] < achieveData.AimCount)
            {
                isMissionComplete = false;
            }
        }

        return isMissionComplete;
    }

	public int _maxGo = 0;

	public int _highMyDamage = 0;

    public void MissionPlus(Common.CardType type, int count)
    {

        // Card type values 30 through 34 all count toward the FLowerSpade goal.
        if ((int)type >= 30 && (int)type <= 34)
        {
            type = Common.CardType.FLowerSpade;
        }

        // Only the first goal with a matching type is credited; a type with no goal changes
        // neither counter.
        int index = _stageData.achieveList.FindIndex(
            delegate(StageAchieve istype)
            {
                return istype.CardType == type;
            });

        if (index != -1)
        {
            _missionCount[index] += count;
            _currentMissionCount += count;
        }
    }

    /// <summary>
    /// Base points are 100 for types 0–4, 1500 for Brick, 2000 for FireCup and 800 for BirdEgg,
    /// multiplied by 2, 3, 4 and 2 when the type is a STAGE goal. For example, 2 Bricks give 9000
    /// as a goal and 3000 otherwise; any other type scores 0 but still gets a dictionary entry.
    /// </summary>
    public void CardScorePlus(Common.CardType type, int count)
    {
        int score = 0;

        if (GetGameType() == GameType.STAGE && _stageData.achieveList.Find(
           delegate(StageAchieve istype)
           {
               return istype.CardType == type;
           }) != null)
        {
            if ((int)type >= 0 && (int)type <= 4)
            {
                score += count * 100 * 2;
            }
            else if (type == Common.CardType.Brick)
            {
                score += count * 1500 * 3;
            }
            else if (type == Common.CardType.FireCup)
            {
                score += count * 2000 * 4;
            }
            else if (type == Common.CardType.BirdEgg)
            {
                score += count * 800 * 2;
            }
        }
        else
        {
            if ((int)type >= 0 && (int)type <= 4)
            {
                score += count * 100;
            }
            else if (type == Common.CardType.Brick)
            {
                score += count * 1500;
            }
            else if (type == Common.CardType.FireCup)
            {
                score += count * 2000;
            }
            else if (type == Common.CardType.BirdEgg)
            {
                score += count * 800;
            }
        }


        // The first score for a type creates its entry, and later scores add to it.
        if (!_clearCardDictionary.ContainsKey(type))
        {
            _clearCardDictionary.Add(type, score);
        }
        else
        {
            _clearCardDictionary[type] += score;
        }
    }

    public int GetMissionCount(int index)
    {
        return _missionCount[index];
    }

    /// <summary>
    /// The phase names the side dealing the damage: EnemyTurn lowers local HP and MyTurn lowers
    /// enemy HP. HP stops at 0, and the label shows the HP that remains.
    /// </summary>
    public void DamageScore(Phase pvp, int count)
    {
        if (pvp == Phase.EnemyTurn)
        {
            MyGameInfor._hp -= count;
            if (MyGameInfor._hp < 0)
            {
                MyGameInfor._hp = 0;
            }

            StageUIManager.GetSharedInstance().ShowScoreLabel(Phase.MyTurn, MyGameInfor._hp);
        }
        else if (pvp == Phase.MyTurn)
        {
            EnemyGameInfor._hp -= count;
            if (EnemyGameInfor._hp < 0)
            {
                EnemyGameInfor._hp = 0;
            }
            StageUIManager.GetSharedInstance().ShowScoreLabel(Phase.EnemyTurn, EnemyGameInfor._hp);
        }
    }

    /// <summary>
    /// Here the phase names the side being healed, the reverse of DamageScore; HP is capped at
    /// _maxhp.
    /// </summary>
    public void PlusHPScore(Phase pvp, int count)
    {
        if (pvp == Phase.MyTurn)
        {
            MyGameInfor._hp += count;
            if (MyGameInfor._hp >= MyGameInfor._maxhp)
            {
                MyGameInfor._hp = MyGameInfor._maxhp;
            }

            StageUIManager.GetSharedInstance().ShowScoreLabel(Phase.MyTurn, MyGameInfor._hp);

            // The heal effect plays only for the local side.
            StageUIManager.GetSharedInstance().PveCharacterHealEffect();
        }
        else if (pvp == Phase.EnemyTurn)
        {
            EnemyGameInfor._hp += count;
            if (EnemyGameInfor._hp >= EnemyGameInfor._maxhp)
            {
                EnemyGameInfor._hp = EnemyGameInfor._maxhp;
            }

            StageUIManager.GetSharedInstance().ShowScoreLabel(Phase.EnemyTurn, EnemyGameInfor._hp);
        }
    }

    public void SetGameState(GameState state)
    {
        _gameState = state;
    }

    public GameState GetGameState()
    {
        return _gameState;
    }

    public int _totalPuzzleCount;
    public int _currentMissionCount;

    private bool _IsGameLoadingComplete;




    private PVEObjectAIController _pveAIController;

	public int _pveAITurnOutCount = 0;
	public int _pveMAXAITurnOutCount = 3;

	public float _pvpAILiveTime = 0;

    /// <summary>
    /// Threshold a card total must reach before IsPlayerSkill lists it as a skill.
    /// </summary>
    int _SkillMaxCount = 15;

    /// <summary>
    /// Checks types 1–4 against type 0's total only. compareCount follows the largest total found,
    /// so it returns the largest of types 1–4 that beats type 0, or Blank if none does.
    /// </summary>
    public CardType GetPvPSuncheMaxCard()
    {
        // Example: totals 5, 3, 7, 6, 8 for types 0–4 start the bar at 5; type 2 raises it to 7
        // and type 4 to 8, so type 4 is returned. Type 0 itself can never be returned. In Wait,
        // Blank is returned.
        int compareCount = 0;

        CardType max = CardType.Blank;

        if (PvpTurn == Phase.MyTurn)
        {
            for (int i = 0; i < 5; i++)
            {
                if (i == 0)
                {
                    compareCount = MyGameInfor._CardTotalDictionary[(CardType)i];
                    continue;
                }

                if (MyGameInfor._CardTotalDictionary[(CardType)i] > compareCount)
                {
                    max = (CardType)i;
                    compareCount = MyGameInfor._CardTotalDictionary[(CardType)i];
                }
            }
        }
        else if (PvpTurn == Phase.EnemyTurn)
        {
            for (int i = 0; i < 5; i++)
            {
                if (i == 0)
                {
                    compareCount = EnemyGameInfor._CardTotalDictionary[(CardType)i];
                    continue;
                }

                if (EnemyGameInfor._CardTotalDictionary[(CardType)i] > compareCount)
                {
                    max = (CardType)i;
                    compareCount = EnemyGameInfor._CardTotalDictionary[(CardType)i];
                }
            }
        }

        return max;
    }

    /// <summary>
    /// Adds to both the running total that feeds skills and the per-turn damage tally for the side
    /// whose turn it is; in Wait neither side changes, but the UI still refreshes.
    /// </summary>
    public void AddPvPDamageCount(CardType cardtype, int count)
    {
        if (PvpTurn == Phase.MyTurn)
        {
            MyGameInfor._CardTotalDictionary[cardtype] += count;

            MyGameInfor._TurnDamageDic[cardtype] += count;
        }
        else if (PvpTurn == Phase.EnemyTurn)
        {
            EnemyGameInfor._CardTotalDictionary[cardtype] += count;

            EnemyGameInfor._TurnDamageDic[cardtype] += count;
        }

        StageUIManager.GetSharedInstance().ShowSuncheCard(Phase.MyTurn);
        StageUIManager.GetSharedInstance().ShowSuncheCard(Phase.EnemyTurn);
        StageUIManager.GetSharedInstance().DamageCard(Phase.MyTurn);
        StageUIManager.GetSharedInstance().DamageCard(Phase.EnemyTurn);
    }

    /// <summary>
    /// Zeroes only the running total; the per-turn damage tally for that type is kept.
    /// </summary>
    public void ResetSuncheCard(Phase pvpturn, CardType cardtype)
    {
        if (pvpturn == Phase.MyTurn)
        {
            MyGameInfor._CardTotalDictionary[cardtype] = 0;
        }
        else if (pvpturn == Phase.EnemyTurn)
        {
            EnemyGameInfor._CardTotalDictionary[cardtype] = 0;
        }

        StageUIManager.GetSharedInstance().ShowSuncheCard(Phase.MyTurn);
        StageUIManager.GetSharedInstance().ShowSuncheCard(Phase.EnemyTurn);
    }

    /// <param name="pvpturn"> 피스설정 합쳐지면서 많이 설정되면 보너스 값설정</param>
    public void PvPSetSuncheBonus(Phase pvpturn, CardType cardtype, int count)
    {
        //기존 턴이 데미지중일때 
        if (pvpturn == GetPvPTurn())
        {
            if (pvpturn == Phase.MyTurn)
            {
                // The tally grows by the jump from the old total before it is overwritten; for
                // example, an old total of 4 and a count of 9 add 5.
                MyGameInfor._TurnDamageDic[cardtype] += (count - MyGameInfor._CardTotalDictionary[cardtype]);
            }
            else if (pvpturn == Phase.EnemyTurn)
            {
                EnemyGameInfor._TurnDamageDic[cardtype] += (count - EnemyGameInfor._CardTotalDictionary[cardtype]);
            }  
        }
        
        // The total is set whether or not it is that side's turn; only the tally above depends on
        // the current turn.
        if (pvpturn == Phase.MyTurn)
        {
            MyGameInfor._CardTotalDictionary[cardtype] = count;
        }
        else if (pvpturn == Phase.EnemyTurn)
        {
            EnemyGameInfor._CardTotalDictionary[cardtype] = count;
        }  

        StageUIManager.GetSharedInstance().ShowSuncheCard(Phase.MyTurn);
        StageUIManager.GetSharedInstance().ShowSuncheCard(Phase.EnemyTurn);
        StageUIManager.GetSharedInstance().DamageCard(Phase.MyTurn);
        StageUIManager.GetSharedInstance().DamageCard(Phase.EnemyTurn);
    }

    /// <summary>
    /// Returns the target's HP after the damage, without clamping: MyTurn targets the enemy, and
    /// any other phase, Wait included, targets the local side.
    /// </summary>
    public int GetPvPDamage(Phase pvp, int damage)
    {
        if (pvp == Phase.MyTurn)
        {
            return EnemyGameInfor._hp - damage;
        }
        else
        {
            return MyGameInfor._hp - damage;
        }
    }

    public int GetSkillCount()
    {
        return _SkillMaxCount;
    }

    /// <summary>
    /// Lists each card type whose total for the given side is at least _SkillMaxCount, paired with
    /// the opposing side's total for the same type; Wait gives an empty list.
    /// </summary>
    public List<PvPSkillItem> IsPlayerSkill(Phase pvp)
    {
        List<PvPSkillItem> skilllist = new List<PvPSkillItem>();

        if (pvp == Phase.MyTurn)
        {
            foreach (KeyValuePair<CardType, int> kv in MyGameInfor._CardTotalDictionary)
            {
                if (kv.Value >= _SkillMaxCount)
                {
                    skilllist.Add(new PvPSkillItem(kv.Key, kv.Value));
                }
            }

            for (int i = 0; i < skilllist.Count; i++)
            {
                print("Mycard :" + MyGameInfor._CardTotalDictionary[skilllist[i].type] + " EnemyCard :" + EnemyGameInfor._CardTotalDictionary[skilllist[i].type]);
                // The enemy type is always the same as the skill type, so each item compares the
                // two sides on one card type.
                skilllist[i].enemytype = skilllist[i].type;
                skilllist[i].enemycount = EnemyGameInfor._CardTotalDictionary[skilllist[i].type];
            }
        }
        else if (pvp == Phase.EnemyTurn)
        {
            foreach (KeyValuePair<CardType, int> kv in EnemyGameInfor._CardTotalDictionary)
            {
                if (kv.Value >= _SkillMaxCount)
                {
                    skilllist.Add(new PvPSkillItem(kv.Key, kv.Value));
                }

            }
            for (int i = 0; i < skilllist.Count; i++)
            {
                skilllist[i].enemytype = skilllist[i].type;
                skilllist[i].enemycount = MyGameInfor._CardTotalDictionary[skilllist[i].type];
            }

        }

        return skilllist;
    }

    public void SuncheMinusCount(Phase pvp, CardType cardType, int count)
    {
        StageUIManager.GetSharedInstance().ShowSuncheCard(Phase.MyTurn);
        StageUIManager.GetSharedInstance().ShowSuncheCard(Phase.EnemyTurn);
    }

    /// <summary>
    /// Zeroes both sides' totals for every listed type, so a fired skill uses up that type's count
    /// for both players.
    /// </summary>
    public void SuncheCardScoreReset(List<PvPSkillItem> cardlist)
    {
        for (int i = 0; i < cardlist.Count; i++)
        {
            MyGameInfor._CardTotalDictionary[cardlist[i].type] = 0;
            EnemyGameInfor._CardTotalDictionary[cardlist[i].type] = 0;

        }
    }
	public bool _isPlayerAI = false;

	public bool _IsTutorialStage = false;

    /// <summary>
    /// In PVP, MyGameInfor already holds the local side, so both seats show the same win/lose panel.
    /// </summary>
    public void ResultPopUpOpen()
    {
        if (GetGameType() == GameType.PVE)
        {
            if (MyGameInfor._hp <= 0)
            {
                StageUIManager.GetSharedInstance().ResultPanelShow(false);
            }
            else if (EnemyGameInfor._hp <= 0)
            {
                StageUIManager.GetSharedInstance().ResultPanelShow(true);
            }
        }
        else if (GetGameType() == GameType.PVP)
        {
            if (PvpMyurn == Phase.MyTurn)
            {
                if (MyGameInfor._hp <= 0)
                {
                    StageUIManager.GetSharedInstance().ResultPanelShow(false);
                }
                else if (EnemyGameInfor._hp <= 0)
                {
                    StageUIManager.GetSharedInstance().ResultPanelShow(true);
                }
            }
            else if (PvpMyurn == Phase.EnemyTurn)
            {
                if (MyGameInfor._hp <= 0)
                {
                    StageUIManager.GetSharedInstance().ResultPanelShow(false);
                }
                else if (EnemyGameInfor._hp <= 0)
                {
                    StageUIManager.GetSharedInstance().ResultPanelShow(true);
                }
            }
        }
    }

	/// <summary>
	/// Only acts on a tutorial stage whose tutorial is waiting at timing None: it locks all cards
	/// before advancing the tutorial.
	/// </summary>
	public void StageTurnEnd()
	{
		if(_IsTutorialStage == true && GameTutorialManager.Instance.IsTimingTutorial(TutorialTimingType.None) == true)
		{
			// 튜토리얼 진행중 일땐 턴 교체 후 한턴 지연 시킴
			_gameCardManager.SetEnableAllCards(false);
			GameTutorialManager.Instance.TutorialNext();
		}
	}

    /// <summary>
    /// Low local HP is checked first, so if both sides are at 0 the result is Lose; None means the
    /// game continues.
    /// </summary>
    public PVPWinState WinGame()
    {
        if (GetGameType() == GameType.PVE)
        {
            if (MyGameInfor._hp <= 0)
            {
                return PVPWinState.Lose;
            }
            else if (EnemyGameInfor._hp <= 0)
            {
                return PVPWinState.Win;
            }
            else if (MyGameInfor._hp > 0 && MyGameInfor._hp > 0 && _moveCount <= 0)
            {
                // Running out of moves with HP left loses a PVE stage, but not a game against the
                // AI opponent, which is limited by time instead.
                if (_isPlayerAI == false)
                {
                    return PVPWinState.Lose;
                }
            }
        }
        else if (GetGameType() == GameType.PVP)
        {
            if (MyGameInfor._hp <= 0)
            {
                return PVPWinState.Lose;
            }
            else if (EnemyGameInfor._hp <= 0)
            {
                return PVPWinState.Win;
            }
        }
        return PVPWinState.None;
    }

    public void PveLoseResultPopUp()
    {
        // A loss with exactly 0 moves left and HP remaining shows the result panel directly; any
        // other case goes through StageLastPopUp.
        if (_moveCount == 0 && MyGameInfor._hp > 0)
        {
            StageUIManager.GetSharedInstance().ResultPanelShow(false);
        }
        else
        {
            StageUIManager.GetSharedInstance().StageLastPopUp(false);
        }

    }



    public void PvPHPSync()
    {
        // The MyTurn seat is player1 in the server's card set, so the HP values are swapped for
        // the other seat.
        if (PvpMyurn == Phase.MyTurn)
        {
            MyGameInfor._hp = PvPPlayManager.Instance._CardSet._player1Hp;
            EnemyGameInfor._hp = PvPPlayManager.Instance._CardSet._player2Hp;
        }
        else
        {
            MyGameInfor._hp = PvPPlayManager.Instance._CardSet._player2Hp;
            EnemyGameInfor._hp = PvPPlayManager.Instance._CardSet._player1Hp;
        }

        StageUIManager.GetSharedInstance().ShowScoreLabel(Phase.MyTurn, MyGameInfor._hp);
        StageUIManager.GetSharedInstance().ShowScoreLabel(Phase.EnemyTurn, EnemyGameInfor._hp);
    }

    public void PvPRoomOutGameEnd()
    {
        // Both PvP end methods assume real PVP, because only that mode attaches PvPGameCardManager
        // and the cast fails otherwise; they differ only in the flag passed to PvPEnemyRoomOut.
        _gameState = GameState.GameEnd;

        GameCardManager.Instance.SetEnableAllCards(false);

        ((PvPGameCardManager)GetGameCardManager()).PvPEnemyRoomOut(true);

        AudioManager.GetSharedInstance().PauseAudioSource("Timers");
    }

    public void PvPAliveTimeEnd()
    {
        _gameState = GameState.GameEnd;

        GameCardManager.Instance.SetEnableAllCards(false);

        ((PvPGameCardManager)GetGameCardManager()).PvPEnemyRoomOut(false);

        AudioManager.GetSharedInstance().PauseAudioSource("Timers");
    }

    public void PVEAILiveTimeEnd()
    {
        // Update, focus return and pause return can all call this, so an ended game returns early
        // and only one restart popup appears.
        if(_gameState == GameState.GameEnd || _gameState == GameState.GameResult)
        {
            return;
        }

        // Setting GameEnd also stops Update's timer, which only runs in GamePlay or GameItem.
        _gameState = GameState.GameEnd;
       
        GameCardManager.Instance.SetEnableAllCards(false);
        
        AudioManager.GetSharedInstance().PauseAudioSource("Timers");

        PopUpController.Instance(StageUIManager.GetSharedInstance().transform, TextManager.Instance.GetText("ERR_POP_TITLE_RESTART_GAME"), TextManager.Instance.GetText("ERR_POP_TEXT_RESTART_GAME")
        , false, AIAliveTimeOut);

    }

    /// <summary>
    /// Called by the restart popup whatever answer it reports, and ends the AI game through the
    /// card manager.
    /// </summary>
    private void AIAliveTimeOut(bool isok)
    {
        GetGameCardManager().PvEAIEnemyRoomOut(false);
    }

    /// <summary>
    /// Maps progress to one to three stars using the thresholds in StarPoint[1] and StarPoint[2];
    /// no goal total, no moves left, or an unmatched mode gives 1.
    /// </summary>
    public int GetStarRate()
    {
        ///stage모드일떈 stage count 목표와 비교하여 starrate정함
        if (GetGameType() == GameType.STAGE)
        {
            if (_totalPuzzleCount == 0)
            {
                return 1;
            }

            // Truncated percentage of goal progress; for example, 45 of 60 gives 75.
            int per = (int)(((float)_currentMissionCount / (float)_totalPuzzleCount) * 100);

            if (per >= _stageData.StarPoint[2])
            {                
                return 3;
            }
            else if (per >= _stageData.StarPoint[1])
            {
                return 2;
            }
        }
        /// pve모드일떈 팡이 목표와 비교하여 starrate 정함
        else if (GetGameType() == GameType.PVE)
        {
            if (_moveCount == 0)
            {

                return 1;
            }
            // Remaining moves as an untruncated percentage; for example, 6 of 20 gives 30.
            float per = (((float)_moveCount / (float)_MaxMove) * 100);

            if (per >= _stageData.StarPoint[2])
            {
                print("per : " + per + " star : " + _stageData.StarPoint[2]);
                print("PVE Star 3");
                return 3;
            }
            else if (per >= _stageData.StarPoint[1])
            {
                print("per : " + per + " star : " + _stageData.StarPoint[1]);
                print("PVE Star 2");
                return 2;
            }
        }

        return 1;
    }

    /// <returns> 스테이지 모드 몇퍼센트 달성했는지 , PVE모드 몇퍼센트 남았는지 </returns>
    public int GetMissionRate()
    {
        ///stage모드일땐 stagecount 목표와 비교하여 starrate정함
        if (GetGameType() == GameType.STAGE)
        {
            // Same ratios as GetStarRate but returns the truncated percentage itself, with 1 as
            // the fallback.
            if (_totalPuzzleCount == 0)
            {
                return 1;
            }
            int per = (int)(((float)_currentMissionCount / (float)_totalPuzzleCount) * 100);
            return per;
        }
        /// pve모드일땐 팡이 목표와 비교하여 starrate 정함
        else if (GetGameType() == GameType.PVE)
        {
            if (_moveCount == 0)
            {

                return 1;
            }
            int per = (int)(((float)_moveCount / (float)_MaxMove) * 100);
            return per;
        }
        return 1;
    }

    /// <summary>
    /// Sums every per-type score that CardScorePlus has recorded; an empty dictionary gives 0.
    /// </summary>
    public int GetTotalScore()
    {
        int score = 0;

        foreach (KeyValuePair<CardType, int> kv in _clearCardDictionary)
        {
            score += kv.Value;
        }

        print("GetTotal : " + score);

        return score;
    }

    /// <summary>
    /// Keeps only the highest damage reported this game.
    /// </summary>
    public void PvPSetHighDamage(int damage)
    {
        if(damage > _highMyDamage)
        {
            _highMyDamage = damage;
        }
    }

    void OnGUI()
    {
    }

	bool isCheat = false;

	bool _isClear = false;

	bool _isCheatClear = false;

	/// <summary>
	/// Sets every goal count to one below its aim, adds each full aim to _currentMissionCount, and
	/// refreshes each goal in the UI.
	/// </summary>
	void CheatClearStage()
	{
		for (int i = 0; i < _stageData.achieveList.Count; i++)
		{
			_missionCount[i] = _stageData.achieveList[i].AimCount-1;
			_currentMissionCount += _stageData.achieveList[i].AimCount;
			StageUIManager.GetSharedInstance().SetMissionPlusCount(_stageData.achieveList[i].CardType);
		}
	}

    void CheatWebServerPlayLog(int type, bool clear)
    {
		Debug.Log("CheatWebServerPlayLog");
		// Stored in fields so RetryCheatWebServerPlayLog can resend the same request.
		_cheatType = type;
		_isCheatClear = clear;

		WebServerManagerInstance ws = WebServerManagerInstance.Instance();

		// 여기서 요청 타입에 맞는 패킷을 만들어 줍니다.
		WebServerManagerInstance.RequstDelegate requestPacket = delegate ()
		{
			WebProtocol.ToServer.StagePlayEnd _packet = new WebProtocol.ToServer.StagePlayEnd();
			_packet._stageNumber = _stage;

			int _remainPlayCount = PlayerPrefs.GetInt(sb.ToString() , 0);

			_packet._remainPlayCount = _remainPlayCount;
			_packet._isClear = _isCheatClear;
			_packet._playCount = _playCount;

			// Sends a fixed score of 100, and a rate of 1, 2 or 3 taken from the type (any other
			// type gives 0).
			int score = 100;

			_packet._clearScore = score;

			int rate = 0;

			if(_cheatType == 1)
			{
				rate = 1;
			}
			else if(_cheatType == 2)
			{
				rate = 2;
			}
			else if(_cheatType == 3)
			{
				rate = 3;
			}

			_packet._clearRate = rate;

			if (_isCheatClear)
			{
				// A clear records StarPoint[rate - 1] as the result's last value.
				UserInformationManager.GetSharedInstance().SetStagePlayResult(new StagePlayResult(_stage, score,
				rate, _stageData.StarPoint[rate - 1]));
			}
			else
			{
				UserInformationManager.GetSharedInstance().SetStagePlayResult(new StagePlayResult(_stage, _missionCount.ToList()));
			}

			// In STAGE, each goal of type Spade, Crown, Diamond, Clover or Heart copies its count
			// into the matching packet field; other goal types are not sent, and all five fields
			// are 0 in other modes.
			if (_gameType == GameType.STAGE)
			{
				for (int i = 0; i < _stageData.achieveList.Count; i++)
				{
					StageAchieve stagedata = _stageData.achieveList[i];
					switch (stagedata.CardType)
					{
						case CardType.Spade:
							_packet._gwangCount = _missionCount[i];
							break;
						case CardType.Crown:
							_packet._godoriCount = _missionCount[i];
							break;
						case CardType.Diamond:
							_packet._cheondanCount = _missionCount[i];
							break;
						case CardType.Clover:
							_packet._chodanCount = _missionCount[i];
							break;
						case CardType.Heart:
							_packet._hongdanCount = _missionCount[i];
							break;
					}
				}
			}
			else
			{
				_packet._gwangCount = 0;
				_packet._godoriCount = 0;
				_packet._cheondanCount = 0;
				_packet._hongdanCount = 0;
				_packet._chodanCount = 0;
			}

			return _packet;
		};

		WebServerManagerInstance.ResponseDelegate responsePacket = delegate (WebProtocol.Response res)
				{
					WebProtocol.ToClient.StagePlayEnd _res = res as WebProtocol.ToClient.StagePlayEnd;

					// A successful response leaves for the main scene.
					if (_res.code == 0)
					{
						Instance.GameOut(SceneType.Main);
					}
					else
					{
						// Errors go to the shared handler with a retry callback; if it does not
						// take the code, a generic error popup is shown instead.
						if (WebProtocolErrorManager.ManagingWebWebProtocolError(_uiRoot, _res.code, RetryCheatWebServerPlayLog) == true)
						{
						}
						else
						{
							PopUpController.InstanceUnknownError(_uiRoot);
						}
					}
				};

		bool isSuccessRequst = ws.AsyncProcess(requestPacket, responsePacket);

		// False means the request could not be started, so a network-error popup offers the same
		// retry.
		if (isSuccessRequst == false)
		{
			// 네트워크 에러 안내 UI출력
			PopUpController.Instance(_uiRoot, TextManager.Instance.GetText("ERR_POP_TITLE_NETWORK_ERROR"), StageTextScirptController.Instance.GetTextIndex(66)
			, false, RetryCheatWebServerPlayLog);
		}
	}

	/// <summary>
	/// The popup's answer is ignored, and the request is resent with the stored type and clear
	/// flag.
	/// </summary>
	void RetryCheatWebServerPlayLog(bool isBool)
	{
		CheatWebServerPlayLog(_cheatType, _isCheatClear);
	}

    /// <summary>
	/// 클리어/실패시 자동 저장되는 로직 
	/// </summary>
	/// <param name="clear"></param>
	public void GameResultSave(bool clear)
    {
        _isClear = clear;

        int score = GetTotalScore();

        print("Score : " + score);

        if (_isClear == true)
        {
            print("Clear ");
            UserInformationManager.GetSharedInstance().SetStagePlayResult(new StagePlayResult(_stage, score,
            GetStarRate(), GetMissionRate()));
        }
        else
        {
            print("fail ");
            UserInformationManager.GetSharedInstance().SetStagePlayResult(new StagePlayResult(_stage, _missionCount.ToList()));
        }
    }

	/// <summary>
	/// Reports the end of a stage to the server; the request delegate builds the packet and also
	/// records the result locally whenever it is invoked.
	/// </summary>
	public void WebServerPlayLog(bool clear)
	{
		Debug.Log("WebServerPlayLog");
		_isClear = clear;

		// Set before the request goes out, and set again when the response reports code 0.
		_isGameEndSerComplete = true;

		WebServerManagerInstance ws = WebServerManagerInstance.Instance();

		WebServerManagerInstance.RequstDelegate requestPacket = delegate ()
		{
			WebProtocol.ToServer.StagePlayEnd _packet = new WebProtocol.ToServer.StagePlayEnd();
			_packet._stageNumber = _stage;

			int _remainPlayCount = PlayerPrefs.GetInt(sb.ToString() , 0);

			_packet._remainPlayCount = _remainPlayCount;
			_packet._isClear = _isClear;
			_packet._playCount = _playCount;

			int score = 0;

			// Score and star rate are read when the delegate runs, so they reflect the state at
			// that moment rather than at this call.
			score = GetTotalScore();

			_packet._clearScore = score;

			int rate = 0;

			rate = GetStarRate();

			_packet._clearRate = rate;

			if (_isClear == true)
			{
				UserInformationManager.GetSharedInstance().SetStagePlayResult(new StagePlayResult(_stage, score,
				GetStarRate(), GetMissionRate()));
			}
			else
			{
				UserInformationManager.GetSharedInstance().SetStagePlayResult(new StagePlayResult(_stage, _missionCount.ToList()));
			}

			// Same goal-to-field mapping as the other play-log request: five goal types in STAGE,
			// all zero otherwise.
			if (_gameType == GameType.STAGE)
			{
				for (int i = 0; i < _stageData.achieveList.Count; i++)
				{
					StageAchieve stagedata = _stageData.achieveList[i];
					switch (stagedata.CardType)
					{
						case CardType.Spade:
							_packet._gwangCount = _missionCount[i];
							break;
						case CardType.Crown:
							_packet._godoriCount = _missionCount[i];
							break;
						case CardType.Diamond:
							_packet._cheondanCount = _missionCount[i];
							break;
						case CardType.Clover:
							_packet._chodanCount = _missionCount[i];
							break;
						case CardType.Heart:
							_packet._hongdanCount = _missionCount[i];
							break;
					}
				}
			}
			else
			{
				_packet._gwangCount = 0;
				_packet._godoriCount = 0;
				_packet._cheondanCount = 0;
				_packet._hongdanCount = 0;
				_packet._chodanCount = 0;
			}

			return _packet;
		};

		WebServerManagerInstance.ResponseDelegate responsePacket = delegate (WebProtocol.Response res)
		{
			WebProtocol.ToClient.StagePlayEnd _res = res as WebProtocol.ToClient.StagePlayEnd;

			if (_res.code == 0)
			{
				_isGameEndSerComplete = true;
			}
			else
			{
				// Any nonzero code goes to the shared error handler, which can call
				// RetryWebServerPlayLog.
				WebProtocolErrorManager.ManagingWebWebProtocolError(_uiRoot, _res.code, RetryWebServerPlayLog);
			}
		};

		bool isSuccessRequst = ws.AsyncProcess(requestPacket, responsePacket);

		if (isSuccessRequst == false)
		{
			// 네트워크 에러 안내 UI출력
			PopUpController.Instance(_uiRoot, TextManager.Instance.GetText("ERR_POP_TITLE_NETWORK_ERROR"), StageTextScirptController.Instance.GetTextIndex(66)
			, false, RetryWebServerPlayLog);
		}
	}

	/// <summary>
	/// Resends using the clear flag stored by the last call.
	/// </summary>
	void RetryWebServerPlayLog(bool isBool)
	{
		WebServerPlayLog(_isClear);
	}

    /// <summary>
    /// The two counters move in opposite directions, so their sum stays at its starting value while
    /// they are in step. If the sum is positive, _turnCount is pulled back by it; for example, 5
    /// and -3 give 2, leaving 3 and -3. A negative sum is added to _turnCount.
    /// </summary>
    public void AddTurnCount()
	{
		_minusTurnCount --;
		_turnCount ++;

		int monitor = _turnCount + _minusTurnCount;

		if(monitor != 0)
		{
			if(monitor > 0)
			{
				_turnCount -= monitor;
			}
			else if(monitor < 0)
			{
				_turnCount += monitor;
			}
		}
	}

	public bool GetIsGameEndServerComplete()
	{
		return _isGameEndSerComplete;
	}

	public int _TotalTurnCount = 0;

	public int _handItemCount = 0;
	public int _pigItemCount = 0;
	public int _allOneCount = 0;
	public int _healItemCount = 0;
	public int _userSkillCount = 0;
	public int _aiSkillCount = 0;

	public int TurnPoisonCount = 0;
	public bool _useGameItem = false;

	DateTime pauseTime;
	DateTime focusTime;

	/// <summary>
	/// Records when focus is lost; on return, a game against the AI opponent ends if the time away
	/// exceeds _MaxPvPLiveTime.
	/// </summary>
	void OnApplicationFocus(bool focus)
	{
		if (focus == false)
		{
			focusTime = DateTime.Now;
		}
		else
		{
            if (GetGameType() == GameType.PVE && _isPlayerAI == true)
            {
                TimeSpan subResult = DateTime.Now - focusTime;
                Debug.Log("Focus Time: " + subResult.TotalSeconds);
                // Seconds are truncated before comparing, so 120.9 seconds away does not exceed
                // the default limit of 120.
                if ((int)subResult.TotalSeconds > _MaxPvPLiveTime)
                {
                    PVEAILiveTimeEnd();
                }
            }
		}
	}

	/// <summary>
	/// Same check as focus loss, but timed from the pause, so either event alone can end the game.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if (pause == true)
		{
			pauseTime = DateTime.Now;
		}
		else
		{
            if (GetGameType() == GameType.PVE && _isPlayerAI == true)
            {
                TimeSpan subResult = DateTime.Now - pauseTime;
                Debug.Log("Pause Time: " + subResult.TotalSeconds);
                if ((int)subResult.TotalSeconds > _MaxPvPLiveTime)
                {
                    PVEAILiveTimeEnd();
                }
            }
		}
	}

	/// <summary>
	/// Each target loads through the loading scene, with Title as the second argument; only Main
	/// and Pvp close the PVP socket, and only in PVP mode.
	/// </summary>
	public void GameOut(SceneType type)
	{
		Debug.Log("GameOut " + type);
		if (type == SceneType.Main)
		{
			if (GetGameType() == GameType.PVP)
			{
				PvPPlayManager.Instance.PvPSocketDisconnect();
			}

			LoadingSceneManager.GetSharedInstance().LoadingScene(SceneType.Main, SceneType.Title);
		}
		else if (type == SceneType.Play)
		{
			LoadingSceneManager.GetSharedInstance().LoadingScene(SceneType.Play, SceneType.Title);
		}
		else if (type == SceneType.Pvp)
		{
			if (GetGameType() == GameType.PVP)
			{
				PvPPlayManager.Instance.PvPSocketDisconnect();
			}

			LoadingSceneManager.GetSharedInstance().LoadingScene(SceneType.Pvp, SceneType.Title);
		}
	}


    /// <summary>
    /// Attached in Awake, as PvPGameCardManager for real PVP and as the base class in every other
    /// mode.
    /// </summary>
    GameCardManager _gameCardManager;

	public GameCardManager GetGameCardManager()
	{
		return _gameCardManager;
	}

	static Predicate<CostumeInfo> _costumeFilter;
	private bool _isBombPlay = false;

    Transform _uiRoot;
}
