using UnityEngine;
using System.Collections.Generic;
using Common;

/// <summary>
/// The opponent of a boss stage or an AI match. On each of its turns (InitAI) it chooses a state:
/// an item (heal, pig line, tiger hand) or the search for a swap. Update runs the current state;
/// PveSearch moves the selector along x, then TeewnXendYStart along y, and the swap is made on
/// the card there as a player's swipe would be.
/// </summary>
public class PVEObjectAIController : MonoBehaviour
{
	public PVEAILevel _AIlevel = PVEAILevel.Normal;
	public bool _isTutorial;
	public GameObject _selectObject;

	public CardPosition goalposition = new CardPosition();
	public Vector3 goalpos3;
	public Vector3 firstpos3;
	public CardAIMoveType goalMoveType;

	private FSMState<PVEObjectAIController> _currentState;

	// Each item is used once a game; after a pig or tiger item the same turn goes on with a swap.
	private bool _isHealItemUse;
	private bool _isPigItemUse;
	private bool _isTigerItemUse;
	private bool _isItemTurn;

	void Awake()
	{
		_selectObject = transform.FindChild("Sprite_Select").gameObject;
		_selectObject.SetActive(false);
	}

	/// <summary>
	/// The states act only on the enemy's turn while the game is being played.
	/// </summary>
	void Update()
	{
		if (_currentState == null || GamePlayManager.Instance == null)
		{
			return;
		}
		if (GamePlayManager.Instance.GetPvPTurn() != Phase.EnemyTurn)
		{
			return;
		}
		if (GamePlayManager.Instance.GetGameState() != GameState.GamePlay && GamePlayManager.Instance.GetGameState() != GameState.GameItem)
		{
			return;
		}
		_currentState.Execute(this);
	}

	#region State
	/// <summary>
	/// Called by GamePlayManager.ChangeTurn on every enemy turn.
	/// </summary>
	public void InitAI()
	{
		GameCardManager manager = GameCardManager.Instance;
		firstpos3 = manager.IndexToPosition(new Vector2((manager._width - 1) * 0.5f, manager._height - 1));
		_selectObject.SetActive(true);
		_selectObject.transform.position = EffectManager.GetSharedInstance().GetEffectFromTk2DPosition(firstpos3);

		ChangeState(ChooseState());
	}

	public void ChangeState(FSMState<PVEObjectAIController> state)
	{
		if (_currentState != null)
		{
			_currentState.Exit(this);
		}
		_currentState = state;
		_currentState.Enter(this);
	}

	/// <summary>
	/// The heal when the enemy is down to a third of its HP (Smart and up); the pig line (Genius
	/// and up) or the tiger hand (Smart and up) one turn in four; else the search for a swap.
	/// </summary>
	FSMState<PVEObjectAIController> ChooseState()
	{
		if (_isItemTurn || GamePlayManager.Instance._IsTutorialStage)
		{
			_isItemTurn = false;
			return PveSearch.Instance;
		}

		Player enemy = GamePlayManager.Instance.EnemyGameInfor;
		if (!_isHealItemUse && _AIlevel >= PVEAILevel.Smart && enemy._hp * 3 <= enemy._maxhp)
		{
			_isHealItemUse = true;
			return PveHealItem.Instance;
		}
		if (!_isPigItemUse && _AIlevel >= PVEAILevel.Genius && Random.Range(0, 4) == 0)
		{
			_isPigItemUse = true;
			_isItemTurn = true;
			_selectObject.SetActive(false);
			return PvePigLineItem.Instance;
		}
		if (!_isTigerItemUse && _AIlevel >= PVEAILevel.Smart && Random.Range(0, 4) == 0)
		{
			_isTigerItemUse = true;
			_isItemTurn = true;
			_selectObject.SetActive(false);
			return PveTigerHandItem.Instance;
		}
		return PveSearch.Instance;
	}
	#endregion

	#region Search
	/// <summary>
	/// Every cell whose card makes a line of three or more when swapped one way.
	/// </summary>
	public List<CardPosition> FindMatchingList()
	{
		List<CardPosition> list = new List<CardPosition>();
		GameCardManager manager = GameCardManager.Instance;
		for (int y = 0; y < manager._height; y++)
		{
			for (int x = 0; x < manager._width; x++)
			{
				CardPosition position = new CardPosition(x, y);
				if (FindMoveType(position) != CardAIMoveType.None)
				{
					list.Add(position);
				}
			}
		}
		return list;
	}

	/// <summary>
	/// The first way (right, left, up, down) the goal card can be swapped to make a line.
	/// </summary>
	public CardAIMoveType GoalMoveType()
	{
		return FindMoveType(goalposition);
	}

	CardAIMoveType FindMoveType(CardPosition position)
	{
		CardAIMoveType[] types = { CardAIMoveType.Right, CardAIMoveType.Left, CardAIMoveType.Top, CardAIMoveType.Bottom };
		for (int i = 0; i < types.Length; i++)
		{
			if (GameCardManager.Instance.GetSwapMatchingList(position, MovePosition(position, types[i])).Count != 0)
			{
				return types[i];
			}
		}
		return CardAIMoveType.None;
	}

	/// <summary>
	/// The neighbour a move goes to; up is the row above (y - 1).
	/// </summary>
	CardPosition MovePosition(CardPosition position, CardAIMoveType type)
	{
		switch (type)
		{
		case CardAIMoveType.Right:
			return new CardPosition(position.x + 1, position.y);
		case CardAIMoveType.Left:
			return new CardPosition(position.x - 1, position.y);
		case CardAIMoveType.Top:
			return new CardPosition(position.x, position.y - 1);
		case CardAIMoveType.Bottom:
			return new CardPosition(position.x, position.y + 1);
		}
		return new CardPosition(position.x, position.y);
	}

	/// <summary>
	/// What moving the goal card that way makes: "matchtype" (PvEMatchType: a straight five,
	/// a cross, a four, else a three) and "totallevel" (the levels of all cards it clears).
	/// </summary>
	public Dictionary<string, int> CheckGoalMatchType(CardAIMoveType type)
	{
		GameCardManager manager = GameCardManager.Instance;
		CardPosition target = MovePosition(goalposition, type);
		List<MatchingInfo> list = manager.GetSwapMatchingList(goalposition, target);

		PvEMatchType matchType = PvEMatchType.Match3;
		int totallevel = 0;
		for (int i = 0; i < list.Count; i++)
		{
			int count = list[i]._matchingPosition.Count;
			if (count >= 5 && !list[i]._IsplusMatching)
			{
				matchType = PvEMatchType.Match5;
			}
			else if (list[i]._IsplusMatching && matchType != PvEMatchType.Match5)
			{
				matchType = PvEMatchType.Cross;
			}
			else if (count == 4 && matchType == PvEMatchType.Match3)
			{
				matchType = PvEMatchType.Match4;
			}

			for (int j = 0; j < count; j++)
			{
				// The groups are found on the swapped board, so the two moved cells hold each
				// other's card.
				CardPosition pos = list[i]._matchingPosition[j];
				CardPosition from = pos;
				if (pos.x == goalposition.x && pos.y == goalposition.y) from = target;
				else if (pos.x == target.x && pos.y == target.y) from = goalposition;
				totallevel += manager._cardArray[from.x, from.y].GetCardLevel();
			}
		}

		Dictionary<string, int> dic = new Dictionary<string, int>();
		dic.Add("matchtype", (int)matchType);
		dic.Add("totallevel", totallevel);
		return dic;
	}

	/// <summary>
	/// The tiger hand's target: the live suit card with the highest level.
	/// </summary>
	public CardPosition GetMaxCardLevelPosition()
	{
		GameCardManager manager = GameCardManager.Instance;
		CardPosition position = null;
		int maxLevel = -1;
		for (int y = 0; y < manager._height; y++)
		{
			for (int x = 0; x < manager._width; x++)
			{
				CardController card = manager._cardArray[x, y];
				if (manager.CheckLevelUpCardType(card, true) && card.GetCardLevel() > maxLevel)
				{
					maxLevel = card.GetCardLevel();
					position = new CardPosition(x, y);
				}
			}
		}
		return position;
	}

	/// <summary>
	/// The pig's row: the one whose suit cards hold the most levels (its first cell).
	/// </summary>
	public CardPosition GetMaxLineLevelPosition()
	{
		GameCardManager manager = GameCardManager.Instance;
		CardPosition position = null;
		int maxLevel = -1;
		for (int y = 0; y < manager._height; y++)
		{
			int level = 0;
			int firstX = -1;
			for (int x = 0; x < manager._width; x++)
			{
				CardController card = manager._cardArray[x, y];
				if (card == null) continue;
				if (firstX == -1) firstX = x;
				if (manager.CheckLevelUpCardType(card, false))
				{
					level += card.GetCardLevel();
				}
			}
			if (firstX != -1 && level > maxLevel)
			{
				maxLevel = level;
				position = new CardPosition(firstX, y);
			}
		}
		return position;
	}
	#endregion

	#region Move
	/// <summary>
	/// The selector has reached the goal's column; it now goes to the goal's row.
	/// </summary>
	public void TeewnXendYStart(object obj)
	{
		TweenManager.GetSharedInstance().PositionEase(_selectObject, TweenManager.EaseType.Linear,
			EffectManager.GetSharedInstance().GetEffectFromTk2DPosition(goalpos3), 0.5f, false, new EventHandler(TweenYEnd));
	}

	/// <summary>
	/// The selector is on the goal card: it is swiped toward goalMoveType (a swipe up goes to the
	/// row above).
	/// </summary>
	void TweenYEnd(object obj)
	{
		_selectObject.SetActive(false);
		CardPosition target = MovePosition(goalposition, goalMoveType);
		Vector2 delta = new Vector2((target.x - goalposition.x) * 10, (goalposition.y - target.y) * 10);
		GameCardManager.Instance._cardArray[goalposition.x, goalposition.y].ProcessManualCardPress(delta);
	}
	#endregion
}
