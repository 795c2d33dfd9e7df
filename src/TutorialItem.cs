/*
 * Holds one tutorial step's settings as plain public fields with no methods of its own.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialItem
{
	public string Text;

	public string type;

	public bool enable;

	public GameObject _gameobject;

	public TutorialTimingType timing;

	public Vector3 characterposition;

	public int charcterdirection;

	public bool end;

	public bool handicon;

	public int handtype;

	public Vector3 handposition;

	public bool textboxenable;

	public Vector3 textboxPosition;

	/// <summary>
	/// The three card lists start empty, so they are never null unless something assigns null.
	/// </summary>
	public List<CardPosition> _cardList = new List<CardPosition>();

	public List<CardPosition> _cardEnableList = new List<CardPosition>();

	public List<CardPosition> _levelUpcardList = new List<CardPosition>();

	public int itemtype;

	public int blackboardtype;

	/// <summary>
	/// Starts at -1, unlike the other int fields here, which default to zero.
	/// </summary>
	public int BackCardType = -1;

	public bool _isLive;
}
