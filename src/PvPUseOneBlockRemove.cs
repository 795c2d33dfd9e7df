/*
 * Plain data holder for both players' HP, a target position and card counts.
 */
using UnityEngine;

public class PvPUseOneBlockRemove {
	public int player1Hp;
	public int player2Hp;
	public CardPosition target = new CardPosition();
	
	/// <summary>
	/// Both count arrays start with five zeroed slots.
	/// </summary>
	public int[] player1CardCount = new int[5];
	public int[] player2CardCount = new int[5];
}
