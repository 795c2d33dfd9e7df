/*
 * Same shape as PvPCardInfor without a card type, holding only level and position.
 */
using UnityEngine;

public class PvPSprayCard {
	public int level;
	public CardPosition index = new CardPosition();
}
