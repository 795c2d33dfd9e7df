/*
 * Plain data holder for a card's level, type and position, all publicly writable.
 */
using UnityEngine;

public class PvPCardInfor {
	public int level;
	public Common.CardType type;
	public CardPosition index = new CardPosition();
}
