/*
 * Board queries and rule checks over the card grid `_cardArray`, indexed [x, y] within `_width` by
 * `_height`. Column and row scans find where a card boxed in by its neighbours can drop
 * diagonally, and find straight lines of three or more matching cards. They also classify
 * collected matches as 3/4/5 or T shapes, test whether any card type still has enough playable
 * copies, and clear locks on obstacles next to a removed card. A last group picks the type of each
 * new drop card while limiting timer cards through `_nTimerCardCount` and `_nMaxTimerCardCount`.
 * `SetMatchingType` reads whatever `_allMatchingList` holds, so that list must be filled before it
 * runs.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using Common;

public partial class GameCardManager : MonoBehaviour
{
	// FadeOut될 블럭이 양쪽에 나무가 있어서 움직일 수 없어도
	// 주변에 FadeOut될 수 있는 자리가 있으면 Fade Out 시키게 해주는 기능
	public Vector2 DropBothSideCheck(CardPosition cardposition)
	{
		int getWidthNum = cardposition.x;
		int getHeightNum = cardposition.y;
		
		// Nothing is tried unless row y + 1 exists. Every non-zero result is a diagonal cell in
		// that row whose card is non-null but not live. `Vector2.zero` means no branch matched.
		if (getHeightNum + 1 < _height)
		{
			bool check = IsSideLockAndEmptyPuzzle(cardposition.x, cardposition.y);
			
			// Interior column, so both side neighbours can be indexed. Columns 0 and `_width - 1`
			// fall to the edge branches below.
			if (getWidthNum - 1 >= 0 && getWidthNum + 1 < _width)
			{
				// Left side counts as open when it is empty or holds a locked card.
				if (_cardArray[getWidthNum - 1, getHeightNum] == null || (_cardArray[getWidthNum - 1, getHeightNum] != null && _cardArray[getWidthNum - 1, getHeightNum].GetIsLock() == true))
				{
					// Both sides open. The left diagonal (x-1, y+1) is preferred, and the right
					// one is tried only if the left fails. Example: x=3, y=2, (2,2) empty, (4,2)
					// locked, (2,3) not live gives (2,3).
					if (_cardArray[getWidthNum + 1, getHeightNum] == null || (_cardArray[getWidthNum + 1, getHeightNum] != null && _cardArray[getWidthNum + 1, getHeightNum].GetIsLock() == true))
					{
						if (_cardArray[getWidthNum - 1, getHeightNum + 1] != null && _cardArray[getWidthNum - 1, getHeightNum + 1].GetIsLive() == false)
						{
							print ("1");
							return new Vector2(getWidthNum - 1, getHeightNum + 1);
						}
						else if (_cardArray[getWidthNum + 1, getHeightNum + 1] != null && _cardArray[getWidthNum + 1, getHeightNum + 1].GetIsLive() == false)
						{
							print ("2");
							return new Vector2(getWidthNum + 1, getHeightNum + 1);
						}
					}
					else
					{
						// Right neighbour is an unlocked card, so only the left diagonal is
						// considered.
						if (_cardArray[getWidthNum - 1, getHeightNum + 1] != null && _cardArray[getWidthNum - 1, getHeightNum + 1].GetIsLive() == false)
						{
							print ("3");						
							return new Vector2(getWidthNum - 1, getHeightNum + 1);
						}
					}
				}
				else
				{
					// Mirror case: the left neighbour is an unlocked card, so only an open right
					// side can lead to the right diagonal.
					if (_cardArray[getWidthNum + 1, getHeightNum] == null || (_cardArray[getWidthNum + 1, getHeightNum] != null && _cardArray[getWidthNum + 1, getHeightNum].GetIsLock() == true))
					{
						if (_cardArray[getWidthNum + 1, getHeightNum + 1] != null && _cardArray[getWidthNum + 1, getHeightNum + 1].GetIsLive() == false)
						{
							print ("4");
							return new Vector2(getWidthNum + 1, getHeightNum + 1);
						}
					}
					else
					{
						// Both neighbours are unlocked cards. A side qualifies when that neighbour
						// is not live, the cell under the card (x, y-1) is not live, locked or
						// empty, `IsSideLockAndEmptyPuzzle` holds for the neighbour column, and
						// its diagonal is non-live. Because of the else-if, the right side is
						// examined only when the left neighbour is null or live. If the left
						// neighbour is not live but a later test fails, the method returns zero
						// without checking the right.
						if (getHeightNum - 1 >= 0)
						{
							if (_cardArray[getWidthNum - 1, getHeightNum] != null && _cardArray[getWidthNum - 1, getHeightNum].GetIsLive() == false)
							{
								if ((_cardArray[getWidthNum, getHeightNum - 1] != null && _cardArray[getWidthNum, getHeightNum - 1].GetIsLive() == false) || (_cardArray[getWidthNum, getHeightNum - 1] != null && _cardArray[getWidthNum, getHeightNum - 1].GetIsLock() == true) || (_cardArray[getWidthNum, getHeightNum - 1] == null))
								{
									if (IsSideLockAndEmptyPuzzle(getWidthNum - 1, getHeightNum) == true)
									{
										if (_cardArray[getWidthNum - 1, getHeightNum + 1] != null && _cardArray[getWidthNum - 1, getHeightNum + 1].GetIsLive() == false)
										{
											print ("5");
											return new Vector2(getWidthNum - 1, getHeightNum + 1);
										}
									}
								}
							}
							else if (_cardArray[getWidthNum + 1, getHeightNum] != null && _cardArray[getWidthNum + 1, getHeightNum].GetIsLive() == false)
							{
								if ((_cardArray[getWidthNum, getHeightNum - 1] != null && _cardArray[getWidthNum, getHeightNum - 1].GetIsLive() == false) || (_cardArray[getWidthNum, getHeightNum - 1] != null && _cardArray[getWidthNum, getHeightNum - 1].GetIsLock() == true) || (_cardArray[getWidthNum, getHeightNum - 1] == null))
								{								
									if (IsSideLockAndEmptyPuzzle(getWidthNum + 1, getHeightNum) == true)
									{
										if (_cardArray[getWidthNum + 1, getHeightNum + 1] != null && _cardArray[getWidthNum + 1, getHeightNum + 1].GetIsLive() == false)
										{
											print ("6");
											return new Vector2(getWidthNum + 1, getHeightNum + 1);
										}
									}
								}
							}
						}
					}
				}
			}
			else if (getWidthNum == 0)
			{
				if (getHeightNum - 1 >= 0)
				{
					if (_cardArray[getWidthNum + 1, getHeightNum] != null && _cardArray[getWidthNum + 1, getHeightNum].GetIsLive() == false)
					{
						if ((_cardArray[getWidthNum, getHeightNum - 1] != null && _cardArray[getWidthNum, getHeightNum - 1].GetIsLive() == false) || (_cardArray[getWidthNum, getHeightNum - 1] != null && _cardArray[getWidthNum, getHeightNum - 1].GetIsLock() == true) || (_cardArray[getWidthNum, getHeightNum - 1] == null))
						{
							if (IsSideLockAndEmptyPuzzle(getWidthNum + 1, getHeightNum) == true)
							{
								if (_cardArray[getWidthNum + 1, getHeightNum + 1] != null && _cardArray[getWidthNum + 1, getHeightNum + 1].GetIsLive() == false)
								{
									print ("7");
									return new Vector2(getWidthNum + 1, getHeightNum + 1);
								}
							}
						}
					}
				}
			}
			else if (getWidthNum == _width - 1)
			{
				if (getHeightNum - 1 >= 0)
				{
					if (_cardArray[getWidthNum - 1, getHeightNum] != null && _cardArray[getWidthNum - 1, getHeightNum].GetIsLive() == false)
					{
						if ((_cardArray[getWidthNum, getHeightNum - 1] != null && _cardArray[getWidthNum, getHeightNum - 1].GetIsLive() == false) || (_cardArray[getWidthNum, getHeightNum - 1] != null && _cardArray[getWidthNum, getHeightNum - 1].GetIsLock() == true) || (_cardArray[getWidthNum, getHeightNum - 1] == null))
						{
							if (IsSideLockAndEmptyPuzzle(getWidthNum - 1, getHeightNum) == true)
							{
								if (_cardArray[getWidthNum - 1, getHeightNum + 1] != null && _cardArray[getWidthNum - 1, getHeightNum + 1].GetIsLive() == false)
								{
									print ("8");
									return new Vector2(getWidthNum - 1, getHeightNum + 1);
								}
							}
						}
					}
				}
			}
		}
		return Vector2.zero;
	}

	// 양쪽 사이드에 막혀 있는 하나의 카드의 밑에 자리가 비어 있는지 체크
	public bool IsSideLockAndEmptyPuzzle(int x, int y)
	{
		// Walks column x downward from row y itself. A live unlocked card stops it with false. An
		// empty cell or a locked card stops it with true. Non-live unlocked cards are passed over.
		// Example: row 3 not live, row 2 null gives true. Row 3 live and unlocked gives false at
		// once.
		for (int i=y; i>=0; i--)
		{
			if (_cardArray[x, i] != null && _cardArray[x, i].GetIsLive() && !_cardArray[x, i].GetIsLock())
			{
				return false;
			}
			if (_cardArray[x, i] == null)
			{
				return true;
			}
			if (_cardArray[x, i] != null && _cardArray[x, i].GetIsLock())
			{
				return true;
			}
		}
		// Column exhausted past row 0 with only non-live unlocked cards seen.
		return false;
	}
	// 양쪽 사이드에 막혀 있는 하나의 카드의 밑에 자리가 비어 있는지 체크
	public CardPosition IsSideLockAndEmptyPuzzle2(int x, int y)
	{
		// Same downward walk, but live unlocked cards do not end it. It returns the position of
		// the first empty or locked cell at or below row y.
		for (int i=y; i>=0; i--)
		{
			CardPosition pos = new CardPosition(x, i);
			
			if (_cardArray[x, i] == null)
			{
				return pos;
			}
			if (_cardArray[x, i] != null && _cardArray[x, i].GetIsLock())
			{
				return pos;
			}
		}
		// No empty or locked cell in that column from row y down.
		return null;
	}

	// 가로 검색
	private List<CardPosition> CheckWidth(CardPosition position)
	{
		CardPosition input = position;

		int checkMatchingCount = 0;

		List<CardPosition> checkMatchList = new List<CardPosition>();

		// An empty origin cell yields an empty list, never a match.
		if (_cardArray[input.x, input.y] == null)
		{
			return checkMatchList;
		}

		// Check 오른쪽.
		for (int i = input.x + 1; i < _width; i++)
		{
			// A neighbour extends the line only if it is non-null, has the origin's card type,
			// that type passes `CheckMoveCardType`, and it is live. The origin's own live and lock
			// state is not tested here. The first failure ends the scan in that direction.
			if (_cardArray[i, input.y] != null && _cardArray[input.x, input.y].GetCardType() == _cardArray[i, input.y].GetCardType() && CheckMoveCardType(_cardArray[i, input.y].GetCardType()) && _cardArray[i, input.y].GetIsLive())
			{
				// A step card joins only when its bird-step flag equals the origin's.
				if (_cardArray[i, input.y].GetIsStepCard() == false || (((_cardArray[i, input.y].GetIsStepCard() == true) && (_cardArray[input.x, input.y].GetIsBirdStep() == _cardArray[i, input.y].GetIsBirdStep()))))
				{
					checkMatchingCount += 1;

					CardPosition pos = new CardPosition();
					pos.SetIndex(i, input.y);

					checkMatchList.Add(pos);				
				}
				else
				{
					break;
				}
			}
			else
			{
				break;
			}
		}

		// Check 왼쪽.
		for (int i = input.x-1; i >= 0; i--)
		{
			if (_cardArray[i, input.y] != null && _cardArray[input.x, input.y].GetCardType() == _cardArray[i, input.y].GetCardType() && CheckMoveCardType(_cardArray[i, input.y].GetCardType()) && _cardArray[i, input.y].GetIsLive())
			{
				if (_cardArray[i, input.y].GetIsStepCard() == false || (((_cardArray[i, input.y].GetIsStepCard() == true) && (_cardArray[input.x, input.y].GetIsBirdStep() == _cardArray[i, input.y].GetIsBirdStep()))))
				{
					checkMatchingCount += 1;

					CardPosition pos = new CardPosition();
					pos.SetIndex(i, input.y);

					checkMatchList.Add(pos);					
				}
				else
				{
					break;
				}
			}
			else
			{
				break;
			}
		}

		// 매칭 개수 2개 이하면 지우자.
		if (checkMatchingCount < 2)
		{
			// `checkMatchingCount` excludes the origin, so fewer than 2 neighbours means fewer
			// than 3 in a row and no match.
			checkMatchList.Clear();
		}
		else
		{
			// The origin goes first, then cards to the right in increasing x, then cards to the
			// left in decreasing x. Example: same type at x=2..4 with origin x=3 gives [3, 4, 2].
			checkMatchList.Insert(0, input);
		}

		return checkMatchList;
	}

	// 세로 검색
	private List<CardPosition> CheckHeight(CardPosition position)
	{
		CardPosition input = position;
		
		int checkMatchingCount = 0;

		List<CardPosition> checkMatchList = new List<CardPosition>();
		
		if (_cardArray[input.x, input.y] == null)
		{
			return checkMatchList;
		}
		
		// Check 위
		for (int i = input.y + 1; i < _height; i++)
		{
			// Vertical twin of `CheckWidth`, using the same match rules. Rows y+1 upward are
			// scanned first, then y-1 downward.
			if (_cardArray[input.x, i] != null && _cardArray[input.x, input.y].GetCardType() == _cardArray[input.x, i].GetCardType() && CheckMoveCardType(_cardArray[input.x, i].GetCardType()) && _cardArray[input.x, i].GetIsLive())
			{
				if (_cardArray[input.x, i].GetIsStepCard() == false || (((_cardArray[input.x, i].GetIsStepCard() == true) && (_cardArray[input.x, input.y].GetIsBirdStep() == _cardArray[input.x, i].GetIsBirdStep()))))
				{				
					checkMatchingCount += 1;

					CardPosition pos = new CardPosition();
					pos.SetIndex(input.x, i);

					checkMatchList.Add(pos);					
				}
				else
				{
					break;
				}
			}
			else
			{
				break;
			}
		}
		
		// Check 아래
		for (int i = input.y - 1; i >= 0; i--)
		{
			if (_cardArray[input.x, i] != null && _cardArray[input.x, input.y].GetCardType() == _cardArray[input.x, i].GetCardType() && CheckMoveCardType(_cardArray[input.x, i].GetCardType()) && _cardArray[input.x, i].GetIsLive())
			{
				if (_cardArray[input.x, i].GetIsStepCard() == false || (((_cardArray[input.x, i].GetIsStepCard() == true) && (_cardArray[input.x, input.y].GetIsBirdStep() == _cardArray[input.x, i].GetIsBirdStep()))))
				{
					checkMatchingCount += 1;

					CardPosition pos = new CardPosition();
					pos.SetIndex(input.x, i);

					checkMatchList.Add(pos);					
				}	
				else
				{
					break;
				}			
			}
			else
			{
				break;
			}
		}
		
		// 매칭 개수 2개 이하면 지우자.
		if (checkMatchingCount < 2)
		{
			checkMatchList.Clear();
		}
		else
		{
			// Result is either empty or holds at least three positions, with the origin at index
			// 0.
			checkMatchList.Insert(0, input);
		}
		return checkMatchList;
	}

	//////////////////////////////////////////////////////////////////////////////////////////

	// 매칭 타입을 정해준다.
	private void SetMatchingType()
	{
		for (int i = 0; i < _allMatchingList.Count; i++)
		{
			MatchingInfo info = _allMatchingList[i];

			// Plain matches set flags cumulatively by size: 3 cards sets `_Is3Match`, 4 adds
			// `_Is4Match`, 5 or more adds `_Is5Match`. Fewer than 3 sets nothing. These flags are
			// only ever set to true here.
			if (info._IsplusMatching == false)
			{
				// 일반 매칭
				if (info._matchingPosition.Count == 3)
				{
					info._Is3Match = true;
				}
				else if (info._matchingPosition.Count == 4)
				{
					info._Is3Match = true;
					info._Is4Match = true;
				}
				else if (info._matchingPosition.Count >= 5)
				{
					info._Is3Match = true;
					info._Is4Match = true;
					info._Is5Match = true;
				}	
			}
			else
			{
				// 플러스 매칭
				// 루트 좌표 계산.
				int rootPosIndex = 0;
				// Finds the index of `_rootCtrlPosition` among the match positions. If it appears
				// more than once the last index wins, and if absent index 0 is used as the root.
				for (int j = 0; j < info._matchingPosition.Count; j++)
				{
					if (info._matchingPosition[j].x == info._rootCtrlPosition.x && info._matchingPosition[j].y == info._rootCtrlPosition.y)
					{
						rootPosIndex = j;
					}
				}

				int checkRightCount = 0;
				int checkLeftCount = 0;
				int checkUpCount = 0;
				int checkDownCount = 0;

				// 오른쪽과 왼쪽 갯수 계산
				for (int j = 0; j < info._matchingPosition.Count; j++)
				{
					// Each position is compared with the root on x and y separately, so a diagonal
					// cell adds to two counters.
					if (info._matchingPosition[j].x > info._matchingPosition[rootPosIndex].x)
					{
						checkRightCount += 1;
					}
					if (info._matchingPosition[j].x < info._matchingPosition[rootPosIndex].x)
					{
						checkLeftCount += 1;
					}
					if (info._matchingPosition[j].y > info._matchingPosition[rootPosIndex].y)
					{
						checkUpCount += 1;
					}
					if (info._matchingPosition[j].y < info._matchingPosition[rootPosIndex].y)
					{
						checkDownCount += 1;
					}
				}

				// |- : 오른쪽 2개 이상이고 위쪽 1개 이상이고 아래쪽 1개 이상이면
				if (checkRightCount >= 2 && checkUpCount >= 1 && checkDownCount >= 1)
				{
					// The four T shapes are tried in order and the first hit sets `_IsTMatch`.
					// Example: root (3,3) with (4,3), (5,3), (3,4), (3,2) gives right 2, up 1,
					// down 1, which is type 1. A plus match fitting none of them gets no flag.
					print ("Cross type 1 |- ");
					info._IsTMatch = true;
					continue;
				}
				// -| : 왼쪽 2개 이상이고 위쪽 1개 이상이고 아래쪽 1개 이상이면
				else if (checkLeftCount >= 2 && checkUpCount >= 1 && checkDownCount >= 1)
				{
					print ("Cross type 2 -| ");
					info._IsTMatch = true;			
					continue;
				}	
				// -l- : 오른쪽 1개 이상이고 왼쪽 1개 이상이고 위쪽 2개면
				else if (checkUpCount >= 2 && checkRightCount >= 1 && checkLeftCount >= 1)
				{
					print ("Cross type 3 -l- ");
					info._IsTMatch = true;			
					continue;
				}			
				// _l_ : 오른쪽 1개 이상이고 왼쪽 1개 이상이고 아래쪽 2개면 	
				else if (checkDownCount >= 2 && checkRightCount >= 1 && checkLeftCount >= 1)
				{
					print ("Cross type 4 _l_ ");
					info._IsTMatch = true;		
					continue;
				}	
			}
		}
	}

	public bool FindPuzzlePosibleCount()
	{
		// Tallies, per card type, every non-null card whose type passes `CheckMoveCardType` and
		// that is unlocked and live.
		Dictionary<CardType, int> cardCount = new Dictionary<CardType, int>();

		// 블럭들 종류의 개수를 구한다.
		for (int i = 0; i < _height; i++)
		{
			for (int j = 0; j < _width; j++)
			{
				if (_cardArray[j, i] == null)
				{
					continue;
				}
				if (CheckMoveCardType(_cardArray[j, i].GetCardType()) == false)
				{
					continue;
				}
				if (_cardArray[j, i].GetIsLock())
				{
					continue;
				}
				if (_cardArray[j, i].GetIsLive() == false)
				{
					continue;
				}
				if (cardCount.ContainsKey(_cardArray[j, i].GetCardType()) == false)
				{
					cardCount.Add(_cardArray[j, i].GetCardType(), 1);
				}
				else
				{
					cardCount[_cardArray[j, i].GetCardType()] += 1;
				}
			}
		}

		foreach (var item in cardCount)
		{
			// True when any single type has at least three such cards anywhere on the board. Their
			// placement is not checked, so this does not prove a swap exists.
			if (item.Value > 2)
			{
				return true;
			}
		}
		return false;
	}

	// 지워진 블럭의 사방(puzzle이 없어도)이 장애물이면 지워짐
	private bool AroundLockBlockIsClear(CardPosition position)
	{
		bool isAroundLockCard = false;
		
		// Checks all four orthogonal neighbours of the removed cell independently. Each one in
		// bounds, non-null, live and of an obstacle type from `CheckAroundLockCard` gets
		// `ClearLock` with the removed cell's position.
		if (position.x - 1 >= 0 && _cardArray[position.x - 1, position.y] != null && _cardArray[position.x - 1, position.y].GetIsLive() && CheckAroundLockCard(_cardArray[position.x - 1, position.y].GetCardType()))
		{
			_cardArray[position.x - 1, position.y].ClearLock(position, false);
			
			if (isAroundLockCard == false)
			{
				isAroundLockCard = true;
			}
		}
		if (position.x + 1 < _width && _cardArray[position.x + 1, position.y] != null && _cardArray[position.x + 1, position.y].GetIsLive() && CheckAroundLockCard(_cardArray[position.x + 1, position.y].GetCardType()))
		{
			_cardArray[position.x + 1, position.y].ClearLock(position, false);

			if (isAroundLockCard == false)
			{
				isAroundLockCard = true;
			}
		}
		
		if (position.y - 1 >= 0 && _cardArray[position.x, position.y - 1] != null && _cardArray[position.x, position.y - 1].GetIsLive() && CheckAroundLockCard(_cardArray[position.x, position.y - 1].GetCardType()))
		{
			_cardArray[position.x, position.y - 1].ClearLock(position, false);
			
			if (isAroundLockCard == false)
			{
				isAroundLockCard = true;
			}
		}
		if (position.y + 1 < _height && _cardArray[position.x, position.y + 1] != null && _cardArray[position.x, position.y + 1].GetIsLive() && CheckAroundLockCard(_cardArray[position.x, position.y + 1].GetCardType()))
		{
			_cardArray[position.x, position.y + 1].ClearLock(position, false);
			
			if (isAroundLockCard == false)
			{
				isAroundLockCard = true;
			}
		}

		// True if at least one neighbour had its lock cleared.
		return isAroundLockCard;
	}

	// 지워진 블럭의 사방이 장애물이면 지워짐
	private bool CheckAroundLockCard(CardType type)
	{
		// The WaterCup and Web tests are enum ranges, so every `CardType` value declared between
		// the first and fifth member of each group is included too.
		if (type == CardType.Brick ||
		    type == CardType.FireCup ||
		    type == CardType.Lamp ||
		    (type >= CardType.WaterCup01 && type <= CardType.WaterCup05) ||
		    (type >= CardType.Web01 && type <= CardType.Web05) ||
		    type == CardType.FLowerAll)
		{
			return true;
		}

		return false;
	}

	// 매칭이 됐을 때 특별히 지정된 카드는 없어진다.
	private bool SpecialMatchingClearCard(CardController card)
	{
		// `Bomb` is the only type that this returns true for.
		if (card.GetCardType() == CardType.Bomb)
		{
			return true;
		}

		return false;
	}

	public void AddTimerCardCount(int count)
	{
		// No clamping: negative counts lower the total, and it may go below zero or past the
		// maximum.
		_nTimerCardCount += count;
	}

	public bool CheckIsTimerCard()
	{
		for (int i = 0; i < _width; i++)
		{
			for (int j = 0; j < _height; j++)
			{
				if (_cardArray[i, j] == null)
				{
					continue;
				}
				// Counts only timer cards that are live and not already flagged as part of a
				// match.
				if (_cardArray[i, j].GetIsTimerCard() && _cardArray[i, j].GetIsLive() && !_cardArray[i, j].GetIsMatchCard())
				{
					return true;
				}
			}
		}

		return false;
	}

	public CardType CreateDropCard()
	{
		// Timer types are filtered out only once `_nTimerCardCount` reaches `_nMaxTimerCardCount`.
		// Any lower count, including zero, draws from the full `_cardTypeList`.
		if (_nTimerCardCount > 0)
		{
			if (_nTimerCardCount >= _nMaxTimerCardCount)
			{
				List<CardType> checkList = new List<CardType>();

				for (int i = 0; i < _cardTypeList.Count; i++)
				{
					// Drops every type in the 60 enum values starting at `Timer01`, keeping all
					// others.
					if (_cardTypeList[i] < CardType.Timer01 || _cardTypeList[i] >= CardType.Timer01 + 60)
					{
						checkList.Add(_cardTypeList[i]);
					}
				}

				// `Random.Range` with ints excludes the upper bound, so every kept type is equally
				// likely. If the filter removed everything, `Range(0, 0)` returns 0 and indexing
				// the empty list throws.
				return checkList[UnityEngine.Random.Range(0, checkList.Count)];
			}
			else
			{
				return _cardTypeList[UnityEngine.Random.Range(0, _cardTypeList.Count)];
			}
		}
		else
		{
			// 평소때 출제
			return _cardTypeList[UnityEngine.Random.Range(0, _cardTypeList.Count)];
		}
	}
}
