/*
 * Flies a star to a card in half a second, then plays a star burst where it lands and hides
 * itself. Depending on the level-up flag, it either starts the card's matching tween or raises the
 * card's level and plays its level-up animation.
 */
using UnityEngine;

public class StarMoveEffectController : MonoBehaviour {

	private CardController card;
	bool _isLevelUp;
	int _level;
	public void Open (Vector3 targetPosition)
	{
		TweenManager.GetSharedInstance().PositionEase(gameObject, TweenManager.EaseType.Linear, targetPosition, 0.5f,false, new EventHandler(TweenEnd),null);
	}

	public void SetCardController(CardController car,bool levelup)
	{
		card = car;
		_isLevelUp = levelup;
	}

	public void SetLevel(int level)
	{
		_level = level;
	}
	/// <summary>
	/// The card is used here without a null check, so SetCardController must run before the tween
	/// ends.
	/// </summary>
	void TweenEnd(object obj)
	{
		EffectManager.GetSharedInstance ().CardLevelUpStarEffectPlay (transform.position);
		gameObject.SetActive (false);
		if(_isLevelUp)
		{

			// PVP and PVE both use the PvP turn here, but in the level branch only PVP takes the
			// level from SetLevel.
			if(GamePlayManager.Instance.GetGameType() == Common.GameType.PVP || GamePlayManager.Instance.GetGameType() == Common.GameType.PVE)
				card.PvPTweenMatchingCard(GamePlayManager.Instance.GetPvPTurn());
			else
			{
				if(card.GetIsFireCard())
				{
					card.FireMatchingCard();
				}
				else
					card.StageTweenMatchingCard();
			}

		}
		else
		{
			// 레벨업 애니메이션
			if(GamePlayManager.Instance.GetGameType() == Common.GameType.PVP)
			{
				card.SetCardLevel(_level);
			}
			else
			{
				// Outside PVP the level rises by one, for example from 2 to 3.
				card.SetCardLevel(card.GetCardLevel()+1);
			}
			card.CardLevelUpAnimation();
		}
	}


}
