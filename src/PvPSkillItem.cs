/*
 * Holds a card type and count, plus enemy counterparts that the constructor leaves at their
 * defaults.
 */
using UnityEngine;

public class PvPSkillItem
{
	public Common.CardType type;
	public Common.CardType enemytype;
	public int count;
	public int enemycount;
	public PvPSkillItem(Common.CardType stype, int scount)
	{
		type = stype;
		count = scount;
	}
}
