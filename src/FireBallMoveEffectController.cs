/*
 * Moves this effect object in a straight line to a target over one second and, on arrival, hides
 * it and sets the bound card on fire with its effects.
 */
using UnityEngine;

public class FireBallMoveEffectController : MonoBehaviour {

  
	private CardController card;

	public void Open (Vector3 targetPosition)
	{
		TweenManager.GetSharedInstance().PositionEase(gameObject, TweenManager.EaseType.Linear, targetPosition, 1.0f, false,new EventHandler(TweenEnd),null);

	}

	public void SetCardController (CardController car)
	{
		card = car;
	}

	void TweenEnd(object obj)
	{
		gameObject.SetActive (false);

		// Without a card set through SetCardController, arrival only hides the object.
		if (card != null) {
			card.SetCardState (Common.CardState.FIRE);


			card.SetFireGameObject(EffectManager.GetSharedInstance().FireCardEffectPlay());

			EffectManager.GetSharedInstance ().FireBallCardHitEffetPlay (card.transform.position);
		}
	}


}
