using UnityEngine;
using Common;

/// <summary>
/// The bonus card of a versus turn: the server names its kind (PlusOne with a card type, or
/// PlusTwo, Double, BbukCard, AllOne) and its cell. It appears at the board's top, flies onto the
/// cell, and the turn's match is then resolved with it (GameCardManager.Matching.cs, ProcessMatching).
/// </summary>
public class BonusCardController : MonoBehaviour
{
	public BonusCardType _bonusCardType = BonusCardType.MAX;
	/// <summary>
	/// The cell the card lies on; a match rooted here gets PlusTwo, Double or AllOne.
	/// </summary>
	public CardPosition _cardposition = new CardPosition(-1, -1);
	private bool _isHide;
	private tk2dSprite _cardSprite;

	void Awake()
	{
		_cardSprite = transform.FindChild("Background").GetComponent<tk2dSprite>();
	}

	public BonusCardType GetBonusCardType()
	{
		return _bonusCardType;
	}

	/// <summary>
	/// A bonus without a card face; its effect plays when it lands (the board asks for no other).
	/// </summary>
	public void SetBonusCardType(BonusCardType type, bool isEffect)
	{
		_bonusCardType = type;
		_cardSprite.SetSprite("img_bonus_card_" + (int)type);
	}

	/// <summary>
	/// A bonus that is also a card of the given type (PlusOne).
	/// </summary>
	public void SetCardType(CardType type, BonusCardType bonusType)
	{
		_bonusCardType = bonusType;
		_cardSprite.SetSprite("img_puzzle_card_type_" + (int)type);
	}

	public bool GetisHide()
	{
		return _isHide;
	}

	public void SetHide(bool isHide)
	{
		_isHide = isHide;
	}

	/// <summary>
	/// The cell a BbukCard bonus takes: a requested match through it scores nothing.
	/// </summary>
	public CardPosition GetTargetPosition()
	{
		return _cardposition;
	}

	/// <summary>
	/// Flies onto the cell the server named, then lets the board resolve the turn's match.
	/// </summary>
	public void PvPAppearCard()
	{
		CardPosition index = PvPPlayManager.Instance._CardSet._BounsCardIndex;
		_cardposition.SetIndex(index.x, index.y);

		AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_bonuscardtext");
		TweenManager.GetSharedInstance().ScaleEase(gameObject, TweenManager.EaseType.EaseOutBack, Vector3.one, 0.3f);
		TweenManager.GetSharedInstance().PositionEase(gameObject, TweenManager.EaseType.EaseInOutQuad,
			GameCardManager.Instance.IndexToPosition(new Vector2(index.x, index.y)), 0.3f, true, new EventHandler(AppearEnd));
	}

	private void AppearEnd(object obj)
	{
		if (_bonusCardType != BonusCardType.PlusOne && _bonusCardType != BonusCardType.MAX)
		{
			EffectManager.GetSharedInstance().BonusCardEffectsPlay(_bonusCardType, transform.position);
		}
		GameCardManager.Instance.PvPBonusCardAppearEnd();
	}
}
