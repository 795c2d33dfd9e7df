/*
 * Drives one tile on a match-3 board. It sets up the tile's visuals from a numeric spawn code and
 * handles presses and swipes that swap the tile with a neighbour in the game card manager's shared
 * board array. It also plays the hit, clear, merge and fall animations. Awake caches child parts
 * before any SetCardType call, and Start hooks the tk2d button's press and release events. A
 * cleared tile goes back to the manager's object pool through MatchingEnd, SumTweenEnd or
 * BirdTweenEnd, and SetCardType makes it into a new kind. Update moves falling tiles along the
 * waypoints that TweenDropDownNew collects, and it runs the idle ice, egg and fire effects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Many fields are public, so other code may read or write them directly. SetCardType resets most
/// per-kind flags, so a reused card starts from a known state.
/// </summary>
[System.Serializable]
public class CardController : MonoBehaviour 
{
	/// <summary>
	/// Grid cell of the card, with x as the column and y as the row. Row indexes grow downward: a
	/// falling card moves to y+1 and new cards enter at y 0. SetCardPosition copies values into
	/// this instance instead of replacing it. SumTweenMatchingCard sets (-1,-1) for absorbed cards,
	/// and AroundCardLevelEffect treats that as off the board.
	/// </summary>
	[SerializeField]
	public CardPosition _cardPosition = new CardPosition();
	/// <summary>
	/// Cells of the last swipe: picked is this card's starting cell and target is the neighbour it
	/// swapped with. SwipeTweenEnd reads them after the tween, when the board array already holds
	/// the swapped cards, so the picked cell then contains the other card.
	/// </summary>
	private CardPosition _pickedIndex = new CardPosition();
	private CardPosition _targetIndex = new CardPosition(); 
	private CardPosition _matchIndex = new CardPosition();
	/// <summary>
	/// _cardType is the type the rules match on, and it can change during play: two-layer codes
	/// 110-114 drop to 0-4 in ClearLock, and timer spawns use a plain type here. _originalType
	/// keeps the spawn kind, for example 10-14 for single ice or a Timer value, and Update's ice
	/// shimmer tests it.
	/// </summary>
	public Common.CardType _cardType;
	public Common.CardType _originalType;
	/// <summary>
	/// Multiplier shown on the ClearStreak badge. CardLevelMinus floors it at 1,
	/// CheckAroundCardLevel adds or removes 2, and merged cards add their level to the root card in
	/// SumTweenMatchingCard.
	/// </summary>
	public int _level = 1;
	public bool _isEnable = true;
	public bool _IsFirstRandomCard;

	/// <summary>
	/// These three visuals are looked up again in Awake from fixed child paths, so inspector
	/// assignments are replaced at start-up.
	/// </summary>
	public tk2dSprite _cardSprite;
	public tk2dSprite _cardMultiplySprite;
	public tk2dTextMesh _cardMultiplyLabel;
	
	/// <summary>
	/// Timer ring parts under the SpiralSpring child, cached in Awake. The On sprite and label show
	/// while the count is above zero, and the Off pair shows once it reaches zero (see ShowFront
	/// and TimerCardBomb).
	/// </summary>
	private tk2dSprite _cardTimerBgSprite;
	private tk2dSprite _cardTimerBGOnRoundSprite;
	private tk2dSprite _cardTimerBGOffRoundSprite;
	private tk2dTextMesh _cardTimerCountLabel;
	private tk2dTextMesh _cardTimerCountOffLabel;
	private GameObject _cardTimerLightObject;
	private tk2dSprite _selectedSprite;
	private tk2dSprite _lockSprite;

	/// <summary>
	/// _isSwipe is armed by a valid press and cleared once a swap starts, and ProcessCardUp only
	/// acts while it is set. _isAuto marks a swipe made through ProcessManualCardPress;
	/// SwipeTweenEnd then skips the ThreeLine and RandomClear item triggers.
	/// </summary>
	private bool _isSwipe;
	private bool _isAuto;
	
	/// <summary>
	/// Gates per-frame work in Update: the level badge is refreshed only while this is false, and
	/// the ice, egg, fire cup and fire bonus idle effects run only while it is true.
	/// </summary>
	public bool _isHide = false;
	/// <summary>
	/// Set by ShowTheBack and cleared by ShowFront. While it is true, Update suppresses the idle
	/// ice, egg and fire effects.
	/// </summary>
	public bool _isBackFront;
	/// <summary>
	/// While set, Update walks _dropPositionList, and TweenDropDownNew returns without searching.
	/// </summary>
	public bool _isDropDownTween;
	public Vector3 _DropTargetPosition;
	public float _tempDropDurationTime;
	public bool _isLiveCard;
	/// <summary>
	/// Falling motion: each frame Update lowers the card by _gravityY and then grows _gravityY by
	/// _speed times the frame time, so the fall speeds up. _gravityY goes back to _speed when a
	/// card lands away from row 0 or is returned to the pool.
	/// </summary>
	public float _gravityY = 20f;
	public float _speed = 20f;
	
	/// <summary>
	/// _IsLock blocks pressing the card, swiping onto it and letting it fall, and it sends match
	/// hits to ClearLock instead of clearing the card. _IsSpecial is set only for Bomb, so
	/// BombCardExplosion gives such a card ClearSpecialMatch instead of ClearLock.
	/// </summary>
	public bool _IsLock;
	public bool _IsSpecial;

	/// <summary>
	/// Hits left on Brick (3), FireCup (3) and Bomb (2). Brick and FireCup pick their sprite by the
	/// suffix 1 + (3 - _ClearLevel): 3 gives 01, 2 gives 02 and 1 gives 03.
	/// </summary>
	public int _ClearLevel;
	
	/// <summary>
	/// _IsmatchCard is written by SetIsMatch and cleared on the clear and pooling paths below.
	/// _IsStepCard marks bird eggs and is cleared when a non-root egg is pooled.
	/// </summary>
	public bool _IsmatchCard;	
	public bool _IsStepCard;
	public bool _Is3Match;
	public bool _Is4Match;
	public bool _Is5Match;
	public bool _IsPlusMatch;
	public bool _IsTMatch;
	public bool _IsLMatch;
	/// <summary>
	/// Target cell recorded by TweenDropDown; DropLeftRightEnd reads it to choose the tween
	/// duration.
	/// </summary>
	public Vector2 _DropTargetCardPosition = new Vector2();
	public GameObject _IceEffect;
	/// <summary>
	/// Ice shimmer timing for single-layer ice. Only _iceEffectTime gets the 3-second initializer,
	/// and _iceEffectDuration starts at 0. Update waits _iceEffectDelayTime, shows _IceEffect for
	/// _iceEffectTime seconds, then hides it and draws a new delay.
	/// </summary>
	public float _iceEffectDuration, _iceEffectTime = 3.0f;
	public float _iceEffectDelayDuration;
	public float _iceEffectDelayTime;

	/// <summary>
	/// Hint highlight created once in Awake. PlayGuideEffect shows it for two seconds, and Update
	/// hides it while cards move or when play is paused or over.
	/// </summary>
	public GameObject _GuideEffect;
	
	/// <summary>
	/// Item target area, created hidden in Awake and toggled by SetItemSelectArea; SetCardType
	/// hides it again on each reuse.
	/// </summary>
	private GameObject _ItemSelectObject;
	/// <summary>
	/// Egg stage. BirdTweenEnd and BirdClear advance it from EGG to CRASHEGG to BIRD, and in Stage
	/// mode the card clears on BIRD.
	/// </summary>
	public Common.BirdEggStep _birdEggStep = Common.BirdEggStep.EGG;

	/// <summary>
	/// SetCardType appends the resolved _cardType here on each call.
	/// </summary>
	public List<Common.CardType> _tempPrevCardType = new List<Common.CardType>();

	/// <summary>
	/// Rule category chosen by SetCardType (NORMAL, ICE, BRICK, STEP, SWITCH or ADDEFFECT). It is
	/// set back to NORMAL when an obstacle is freed.
	/// </summary>
	public Common.CardState _state = Common.CardState.NORMAL;

	/// <summary>
	/// Egg wobble state. Once eggMoveDuration passes eggMoveTime (random 3 to 7 s per egg), Update
	/// plays six 0.1 s rotation tweens, one for each eggMoveStep from 0 to 5. eggIsMoveAni stops a
	/// new tween from starting before EggTweenMoveEnd runs.
	/// </summary>
	private int eggMoveStep;
	private float eggMoveDuration;
	private float eggMoveTime = 3.0f;
	private bool eggIsMoveAni;
	
	/// <summary>
	/// Fire bonus card: _FireObject is the NGUI flame attached by SetFireGameObject. GetCardLevel
	/// returns 0 while _IsFireCard is set.
	/// </summary>
	public bool _IsFireCard;	
	public GameObject _FireObject;
	/// <summary>
	/// Counts FireBall calls. Every _MAXFIRECOUNT-th call flashes the fire sprite and returns true.
	/// </summary>
	public int _FireCount;
	public int _MAXFIRECOUNT = 2;
	/// <summary>
	/// Set in SetCardType when the board is 8 wide or 8 high. The rest-scale resets below then
	/// target _Card8Size (0.9) instead of one.
	/// </summary>
	public bool _Is8CardSize;
	public Vector3 _Card8Size = new Vector3(0.9f,0.9f,1.0f);
	/// <summary>
	/// Front sprite name, saved by SetCardType and BirdEggSpriteSetting, so ShowFront can undo the
	/// card back that ShowTheBack draws.
	/// </summary>
	public string _tempCardSpritename;
	public float _tempDropTime = 1.0f;
	public bool _IsDaebakSelect;
	
	/// <summary>
	/// Lazily created effects: the fire cup flame, the Daebak highlight, the lamp halo, the item
	/// glow and the bomb fuse. SetCardType hides or destroys leftovers from the card's previous
	/// use.
	/// </summary>
	private GameObject _fireObjectEffect;
	private GameObject _DaeBakSelectEffect;
	private GameObject _HaloObjectEffect;
	private GameObject _ItemCardEffect;
	private GameObject _BombFireEffect;
	
	/// <summary>
	/// Waypoints in board-local space for the current fall, filled by TweenCreateDropDownNew and
	/// TweenDropDownNew. Update steps through them with _currentDropPosition and clears both after
	/// the last one.
	/// </summary>
	private List<Vector3> _dropPositionList = new List<Vector3>();
	
	private CardPosition tempCardPosition;
	
	private GameObject _selectCard;
	private int _currentDropPosition = 0;
	
	public bool _IsAddEffect;
	private GameObject _JangSengEffect;
	
	/// <summary>
	/// Score label the card flies to in PVP and PVE. PvPTweenMatchingCard sets it, and MatchingEnd
	/// reads it outside Stage mode, so it must be set before those paths finish.
	/// </summary>
	private Transform PvPTopTarget;
	private bool isPvPTopFollow;
	
	/// <summary>
	/// Release point for a manual swipe. ProcessManualCardPress zeroes the press point, so this
	/// value is the swipe delta itself.
	/// </summary>
	private Vector3 _manualCardUpPosition;
	
	/* Lamp */
	public bool _IsSwitch;
	
	/* JangSueng */
	public bool _IsInvincible;
	
	/* TimerCard */
	public bool[] _IsTurnOff = {false,false,false,false,false,false,false};
	/// <summary>
	/// SpiralSpring root of the timer ring; SetCardType hides it first and shows it again only for
	/// codes 210-269.
	/// </summary>
	private GameObject _TimerGameObject;
	/// <summary>
	/// _IsTimerCard makes SetCardLevel skip the badge and makes ShowFront show the ring.
	/// _IsNewTimerCard makes the next CardTimerMinus call do nothing. TimerCardBomb sets
	/// _IsTimerCardEnd.
	/// </summary>
	public bool _IsTimerCard;
	public bool _IsNewTimerCard;
	public int _TimerCount;
	public bool _IsTimerCardEnd;

	//Flower
	private Dictionary<Common.CardType, bool> _isFlowerAllClear = new Dictionary<Common.CardType,bool>();
	/// <summary>
	/// FlowerAll child and its five mini sprites, keyed by types 0-4. Together with
	/// _isFlowerAllClear they track which types a collect-all tile (code 35) has received.
	/// </summary>
	private GameObject _FlowerAllObject;
	private Dictionary<Common.CardType, tk2dSprite> _FlowerAllCardSprite = new Dictionary<Common.CardType,tk2dSprite>();
	
	/// <summary>
	/// Used to carry a point from the tk2d camera's world space to screen space, and then into NGUI
	/// space under the UI Root, for _FireObject.
	/// </summary>
	private Camera _tk2dCamera;
	private Transform _uiRoot;
	private Vector3 pressPosition;
	private bool ismanual;

	private int OriginalDepth = 301;
	private int ClearDepth = 302;
	/// <summary>
	/// Caches child components by fixed path and creates the guide and item-area effects once per
	/// card instance. FindChild returns null for a missing path and the chained GetComponent then
	/// throws, so the prefab needs every child named here. SetCardType relies on these references.
	/// </summary>
	private void Awake()
	{
		_tk2dCamera = GameObject.Find("tk2dCamera").GetComponent<Camera>();

		_uiRoot = GameObject.Find("UI Root").transform;

		// _IsTurnOff is public and serialized, so inspector data can replace its initializer; this
		// loop forces entries 0-6 to false. The array needs at least seven entries, matching the
		// indexes used in TurnOffEffect.
		for(int i = 0 ; i < 7 ; i++)
		{
			_IsTurnOff[i] = false;
		}

		_cardSprite = transform.FindChild("Background").GetComponent<tk2dSprite>();
		_cardMultiplySprite = transform.FindChild("ClearStreak/Sprite").GetComponent<tk2dSprite>();
		_cardMultiplyLabel = transform.FindChild("ClearStreak/Label").GetComponent<tk2dTextMesh>();
		_cardMultiplyLabel.text = string.Empty;

		//Timer
		_TimerGameObject = transform.FindChild("SpiralSpring").gameObject;
		_cardTimerBgSprite = transform.FindChild("SpiralSpring/Sprite_OutLine").GetComponent<tk2dSprite>();
		_cardTimerCountLabel = transform.FindChild("SpiralSpring/Label_On").GetComponent<tk2dTextMesh>();
		_cardTimerCountLabel.text = string.Empty;
		_cardTimerBGOnRoundSprite = transform.FindChild("SpiralSpring/Sprite_On").GetComponent<tk2dSprite>();
		_cardTimerBGOffRoundSprite = transform.FindChild("SpiralSpring/Sprite_Off").GetComponent<tk2dSprite>();
		_cardTimerCountOffLabel = transform.FindChild("SpiralSpring/Label_Off").GetComponent<tk2dTextMesh>();
		_cardTimerLightObject = transform.FindChild("SpiralSpring/Sprite_Light").gameObject;

		_selectedSprite = transform.FindChild("SelectedSprite").GetComponent<tk2dSprite>(); 
		_lockSprite = transform.FindChild("LockSprite").GetComponent<tk2dSprite>();
		
		// Effects are parented to the card so they move, scale and get destroyed with it.
		_GuideEffect = Instantiate(Resources.Load("Prefabs/Effects/Effect_CardGuide")) as GameObject;
		_GuideEffect.transform.parent = transform;
		_GuideEffect.transform.position = transform.position;
		_GuideEffect.SetActive(false);
		
		_ItemSelectObject = Instantiate(Resources.Load("Prefabs/02_UI_InGame/Item_Area_1x1")) as GameObject;
		_ItemSelectObject.transform.parent = this.transform;
		_ItemSelectObject.transform.localPosition = Vector3.zero;
		_ItemSelectObject.transform.localScale = Vector3.one;
		_ItemSelectObject.SetActive(false);

		// Select Card
		_selectCard = transform.FindChild("SelectCard").gameObject;
		
		//Flower
		_FlowerAllObject = transform.FindChild("FlowerAll").gameObject;
		// Keys are the five types cast from 0-4, paired with the children Card_0 to Card_4.
		for(int z = 0 ; z < 5 ; z++)
		{
			tk2dSprite sprite = _FlowerAllObject.transform.FindChild("Card_"+z).GetComponent<tk2dSprite>();
			_FlowerAllCardSprite.Add((Common.CardType)z,sprite);
		}
	}

	/// <summary>
	/// Subscribes the press and release handlers once, so a pooled card keeps them across
	/// SetCardType calls. This needs a tk2dUIItem on the same object.
	/// </summary>
	void Start() 
	{
		tk2dUIItem _cardButton = GetComponent<tk2dUIItem>();
		_cardButton.OnDown += ProcessCardDown;
		_cardButton.OnUp += ProcessCardUp;
	}
	public CardPosition GetCardPosition()
	{
		return _cardPosition;
	}
	
	/// <summary>
	/// Copies x and y into the existing _cardPosition instead of keeping the caller's instance, so
	/// later changes to an argument object do not move this card.
	/// </summary>
	public void SetCardPosition(int x, int y)
	{
		_cardPosition.x = x;
		_cardPosition.y = y;
	}
	
	public void SetCardPosition(CardPosition position)
	{
		_cardPosition.x = position.x;
		_cardPosition.y = position.y;
	}
	
	
	public void SetFirstRandomCard(bool type)
	{
		_IsFirstRandomCard = type;
	}
	
	public bool GetIsFirstRandomCard()
	{
		return _IsFirstRandomCard;
	}	
	/// <summary>
	/// Turns a numeric spawn code into a card kind, after resetting flags, effects and visuals.
	/// Codes by range: 0-4 plain; 10-14 locked ICE over type code-10; 110-114 a two-hit version; 26
	/// and 27 BirdEgg; 30-34 flower tiles; 35 collect-all; 36 a random flower; 210-269 timer cards.
	/// Any other code is cast to CardType and handled by the enum branches. Defaultlevel true keeps
	/// the current level. Board width and height come from the game card manager, so the board must
	/// exist.
	/// </summary>
	public void SetCardType(int type, bool Defaultlevel = false)
	{
		_cardSprite = transform.FindChild("Background").GetComponent<tk2dSprite>();
		// An 8-wide or 8-high board shrinks cards to _Card8Size. Otherwise _Card8Size becomes one,
		// so later uses of it on a smaller board give normal scale. _Is8CardSize is not cleared in
		// this method.
		if(GamePlayManager.Instance.GetGameCardManager()._width == 8 || GamePlayManager.Instance.GetGameCardManager()._height == 8)
		{
			_Is8CardSize = true;
		}
		else
		{
			_Card8Size = Vector3.one;
		}
		// Level resets to 1 unless the caller asks to keep it; that also hides the badge.
		if(!Defaultlevel)
		{
			SetCardLevel(1);
		}
		// Shows the background again, since the timer branch hides it, then hides every timer part
		// and clears the per-kind flags, so a pooled card carries nothing from its previous kind.
		_cardSprite.gameObject.SetActive(true);
		
		/* Timer Card */
		_TimerGameObject.SetActive(false);
		_cardTimerBgSprite.gameObject.SetActive(false);
		_cardTimerCountLabel.gameObject.SetActive(false);
		_cardTimerBGOnRoundSprite.gameObject.SetActive(false);
		_cardTimerBGOffRoundSprite.gameObject.SetActive(false);
		_cardTimerCountOffLabel.gameObject.SetActive(false);
		_cardTimerLightObject.gameObject.SetActive(false);
		
		/* JangSueng */
		_IsInvincible = false;
		
		/* Fire Cup */
		_IsFireCard = false;
		
		/* BirdEgg */
		_IsStepCard = false;
		
		/* 드랍 이펙트 */
		_isDropDownTween = false;
		
		/* State -> cookie*/
		_IsmatchCard = false;
		
		/* Bomb */
		_IsSpecial = false;
		
		/* Timer */
		_IsTimerCard = false;
		_IsNewTimerCard = false;
		_IsTimerCardEnd = false;
		
		// Defaults for direct codes. The branches below overwrite both fields for composite codes.
		_cardType = (Common.CardType)type;
		_originalType = (Common.CardType)type;
		
		// Flower
		_FlowerAllObject.SetActive(false);
		// Timer cards recolor this label below; every other kind gets white back.
		_cardMultiplyLabel.color = Color.white;

		/* Case */
		if(type == 26 || type == 27)
		{
			// Both egg codes become BirdEgg. The egg branch below uses the raw code to pick EGG
			// for 26 and CRASHEGG for 27.
			_cardType = Common.CardType.BirdEgg;
			_originalType = Common.CardType.BirdEgg;
		}
		else if(type == 36) // All Flower Special Spawn
		{
			// Draws a random type 0-4 until the stage's drop list contains it, then rewrites type
			// as 30 plus that value, so the flower branch below handles it; a draw of 3 gives 33.
			// The drop list must contain at least one of 0-4 for this loop to end.
			Common.CardType tempType = Common.CardType.Spade;
			while(true)
			{
				tempType = (Common.CardType)UnityEngine.Random.Range(0,5);
				if(GamePlayManager.Instance._stageData._DropCardTypeList.FindIndex(istype => istype == tempType) != -1)
				{
					break;
				}
			}
			type = 30 + (int)tempType;
			_cardType = (Common.CardType)type;
			_originalType = _cardType;
		}
		else if(type >= 210 && type < 270) // Timer Card
		{
			// The tens digit picks the type, and the count is the code minus the block start plus
			// one: 210 gives 1, 219 gives 10, and 243 gives Diamond with count 4. Codes 260-269
			// pick a random type 0-4, and _originalType then equals that plain type.
			_IsTimerCard = true;
			_IsNewTimerCard = true;
			if(type >= 210 && type < 220)
			{
				_cardType = Common.CardType.Spade;
				_originalType = Common.CardType.TimerSpade;
				_TimerCount = (type - 209);
			}
			else if(type >= 220 && type < 230)
			{
				_cardType = Common.CardType.Crown;
				_originalType = Common.CardType.TimerCrown;
				_TimerCount = (type - 219);
			}
			else if(type >= 230 && type < 240)
			{
				_cardType = Common.CardType.Clover;
				_originalType = Common.CardType.TimerClover;
				_TimerCount = (type - 229);
			}
			else if(type >= 240 && type < 250)
			{
				_cardType = Common.CardType.Diamond;
				_originalType = Common.CardType.TimerDiamond;
				_TimerCount = (type - 239);
			}
			else if(type >= 250 && type < 260)
			{
				_cardType = Common.CardType.Heart;
				_originalType = Common.CardType.TimerHeart;
				_TimerCount = (type - 249);
			}
			else if(type >= 260 && type < 270)
			{
				_cardType = (Common.CardType)UnityEngine.Random.Range(0,5);
				_originalType = _cardType;
				_TimerCount = (type - 259);
			}
		}
		_tempPrevCardType.Add(_cardType);

		transform.rotation = Quaternion.identity;
		_ItemSelectObject.SetActive(false);
		
		_FireCount = 0;
		
		// Hides effects left over from this card's previous kind. The bomb fuse is destroyed
		// rather than hidden, and ClearSpecialMatch recreates it when needed.
		if(_fireObjectEffect != null)
		{
			_fireObjectEffect.SetActive(false);
		}
		if(_HaloObjectEffect != null)
		{
			_HaloObjectEffect.SetActive(false);
		}
		if(_ItemCardEffect != null)
		{
			_ItemCardEffect.SetActive(false);
		}

		if(_BombFireEffect != null)
		{
			Destroy(_BombFireEffect);
		}
		/* Case end */

		/* 초콜릿 타입 */
		if(type >= 10 && type <= 14)  /* 초콜릿 타입 */
		{
			// Single-hit ice: the playing type is the code minus 10 and the lock overlay shows.
			// _IceEffect is created hidden on first use and shown on reuse. The first shimmer
			// delay is drawn here from 4 to 8 seconds, and Update later restarts the cycle with 3
			// to 8 seconds.
			_IsLock = true;
			_cardType = (Common.CardType)(type-10);
			_cardSprite.SetSprite("img_puzzle_card_type_"+(int)_cardType);
			_lockSprite.gameObject.SetActive(true);
			if(_IceEffect == null)
			{
				_IceEffect = Instantiate(Resources.Load("Prefabs/03_FX/Fx_IceBox")) as GameObject;
				_IceEffect.transform.parent = transform;
				_IceEffect.transform.position = transform.position;
				_IceEffect.SetActive(false);
			}
			else
			{
				_IceEffect.transform.position = transform.position;
				_IceEffect.SetActive(true);
			}
			_IceEffect.transform.localScale = Vector3.one;
			_iceEffectDelayDuration = 0;
			_iceEffectDuration = 0;
			_iceEffectDelayTime = UnityEngine.Random.Range(4.0f,8.0f);
			_state = Common.CardState.ICE;
		}
		else if(type >= 110 && type <= 114)  /* 초콜릿 타입 2층*/
		{
			// Two-hit ice keeps _cardType at 110-114 and only draws the base sprite from the code
			// minus 110. The first ClearLock hit lowers _cardType to 0-4 and keeps the lock, so
			// the second hit goes through the single-ice branch. _originalType stays 110-114,
			// outside the 10-14 range Update checks for the shimmer.
			_IsLock = true;
			_cardType = (Common.CardType)type;
			_cardSprite.SetSprite("img_puzzle_card_type_"+(type-110));
			_lockSprite.gameObject.SetActive(true);
			_lockSprite.SetSprite("Img_IceBox_02");
			
			if(_IceEffect == null)
			{
				_IceEffect = Instantiate(Resources.Load("Prefabs/03_FX/Fx_IceBox")) as GameObject;
				_IceEffect.transform.parent = transform;
				_IceEffect.transform.position = transform.position;
				_IceEffect.SetActive(false);
			}
			else
			{
				_IceEffect.transform.position = transform.position;
				_IceEffect.SetActive(true);
			}
			_IceEffect.transform.localScale = Vector3.one;
			_iceEffectDelayDuration = 0;
			_iceEffectDuration = 0;
			_iceEffectDelayTime = UnityEngine.Random.Range(4.0f,8.0f);
			_state = Common.CardState.ICE;
		}
		else if(type >= 210 && type < 270) /* Timer Card */
		{
			// Counts the timer card with the manager and stores its count as the level.
			// SetCardLevel draws no badge because _IsTimerCard is already set. The normal
			// background is hidden, and the timer ring is tinted by type instead.
			_TimerGameObject.SetActive(true);
			GamePlayManager.Instance.GetGameCardManager().AddTimerCardCount(1);
			SetCardLevel(_TimerCount);
			_IsLock = false;
			_cardSprite.SetSprite("img_puzzle_card_type_"+(int)_cardType);
			_cardSprite.gameObject.SetActive(false);
			_lockSprite.gameObject.SetActive(false);
			_state = Common.CardState.NORMAL;
			_cardMultiplyLabel.color = new Color(0.94f,0.29f,0.1f);
			
			_cardTimerBgSprite.gameObject.SetActive(true);
			_cardTimerCountLabel.gameObject.SetActive(true);
			_cardTimerCountLabel.text = _TimerCount.ToString();
			_cardTimerBGOnRoundSprite.gameObject.SetActive(true);
			_cardTimerLightObject.SetActive(true);
			switch(_cardType)
			{
			case Common.CardType.Spade:
				_cardTimerBgSprite.SetSprite("Img_Timer_White");
				break;
			case Common.CardType.Crown:
				_cardTimerBgSprite.SetSprite("Img_Timer_Yellow");
				break;
			case Common.CardType.Clover:
				_cardTimerBgSprite.SetSprite("Img_Timer_Green");
				break;
			case Common.CardType.Diamond:
				_cardTimerBgSprite.SetSprite("Img_Timer_Blue");
				break;
			case Common.CardType.Heart:
				_cardTimerBgSprite.SetSprite("Img_Timer_Red");
				break;
			}
		}
		else if(type >= 0 && type <= 4)  /* 일반 타입 */
		{
			// Plain card: unlocked, NORMAL state, sprite chosen by type number.
			_IsLock = false;
			_cardSprite.SetSprite("img_puzzle_card_type_"+(int)_cardType);
			_lockSprite.gameObject.SetActive(false);
			_state = Common.CardState.NORMAL;
		}
		else if(type >= 30 && type <= 34) /* 꽃 카드 */
		{
			// Flower tiles are locked BRICK cells with no lock overlay. ClearLock frees one when
			// the hit comes from a match of the code minus 30, from a Bomb, or from an item.
			_IsLock = true;
			_lockSprite.gameObject.SetActive(false);
			switch(_cardType)
			{
			case Common.CardType.FLowerSpade:
				_cardSprite.SetSprite("Img_ComponentG_White");
				break;
			case Common.CardType.FLowerCrown:
				_cardSprite.SetSprite("Img_ComponentG_Yellow");
				break;
			case Common.CardType.FLowerClover:
				_cardSprite.SetSprite("Img_ComponentG_Green");
				break;
			case Common.CardType.FLowerDiamond:
				_cardSprite.SetSprite("Img_ComponentG_Blue");
				break;
			case Common.CardType.FLowerHeart:
				_cardSprite.SetSprite("Img_ComponentG_Red");
				break;
			}
			_state = Common.CardState.BRICK;
		}
		else if(type == 35)  // 모두 수집 타일
		{
			// Collect-all tile: all five type flags start false and all five mini sprites start
			// hidden; ClearLock sets them as types arrive.
			_IsLock = true;
			_cardSprite.gameObject.SetActive(false);
			_lockSprite.gameObject.SetActive(false);
			
			_isFlowerAllClear.Clear();
			for(int z = 0 ; z < 5 ; z++)
			{
				if(!_isFlowerAllClear.ContainsKey((Common.CardType)z))
				{
					_isFlowerAllClear.Add((Common.CardType)z,false);
				}
				else
				{
					_isFlowerAllClear[(Common.CardType)z] = false;
				}
			}
			_state = Common.CardState.BRICK;
			_FlowerAllObject.SetActive(true);
			for(int z = 0 ; z < 5 ; z++)
			{
				_FlowerAllCardSprite[(Common.CardType)z].gameObject.SetActive(false);
			}
		}
		else if(_cardType == Common.CardType.Brick)  /* 벽돌 타입 1*/
		{
			// Brick takes three hits, and ClearLock changes its sprite on each one.
			_IsLock = true;
			_ClearLevel = 3;
			_cardSprite.SetSprite("Img_ComponentA_01");
			_lockSprite.gameObject.SetActive(false);
			_state = Common.CardState.BRICK;
		}
		else if(_cardType == Common.CardType.BirdEgg)  /* 버드 이벤트 타입 */
		{
			// Outside tutorials a generic egg starts at a random step, an int from 1 to 2 cast to
			// BirdEggStep. Tutorials start generic eggs at EGG. Codes 26 and 27 fix the step in
			// both cases.
			_birdEggStep = Common.BirdEggStep.EGG;
			_cardSprite.SetSprite("Img_ComponentB_01");
			_lockSprite.gameObject.SetActive(false);
		
			_IsStepCard = true;
			eggMoveTime = UnityEngine.Random.Range(3.0f,7.0f);
			_state = Common.CardState.STEP;
			
			if(!GamePlayManager.Instance._IsTutorialStage)
			{
				if(type == 26 || type == 27)
				{
					if(type == 26)
					{
						_birdEggStep = Common.BirdEggStep.EGG;
					}
					else
					{
						_birdEggStep = Common.BirdEggStep.CRASHEGG;
					}
				}
				else
				{
					_birdEggStep = (Common.BirdEggStep)UnityEngine.Random.Range(1,3);
				}
			}
			else
			{
				if(type == 26 || type == 27)
				{
					if(type == 26)
					{
						_birdEggStep = Common.BirdEggStep.EGG;
					}
					else
					{
						_birdEggStep = Common.BirdEggStep.CRASHEGG;
					}
				}
				else
				{
					_birdEggStep = Common.BirdEggStep.EGG;
				}
			}
			BirdEggSpriteSetting();
		}
		else if(_cardType == Common.CardType.FireCup)  /* 불 머그컵 타입 */
		{
			// Three-hit fire cup. Its flame effect is parented under the card and offset 17 units
			// down; a reused card just reactivates the existing flame.
			_IsLock = true;
			_ClearLevel = 3;
			_cardSprite.SetSprite("Img_ComponentC_01_Normal");
			_lockSprite.gameObject.SetActive(false);
			_state = Common.CardState.BRICK;
			if(_fireObjectEffect == null)
			{
				_fireObjectEffect = Instantiate(Resources.Load("Prefabs/Effects/Effect_FireComponent")) as GameObject;
				_fireObjectEffect.transform.parent = transform;
				_fireObjectEffect.transform.localScale = Vector3.one;
				_fireObjectEffect.transform.localPosition = new Vector3(0,-17,0);
			}
			else
			{
				_fireObjectEffect.SetActive(true);
			}
		}
		else if(_cardType == Common.CardType.Lamp)  /* 전구 타입 */
		{
			// Lamp: the halo is created unparented and hidden. ClearLock places it in effect space
			// when the lamp is switched on.
			_IsLock = true;
			_cardSprite.SetSprite("Img_ComponentE_01");
			_lockSprite.gameObject.SetActive(false);
			_state = Common.CardState.SWITCH;
			if(_HaloObjectEffect == null)
			{
				_HaloObjectEffect = Instantiate(Resources.Load("Prefabs/Effects/Effect_ComponentE_Halo")) as GameObject;
				_HaloObjectEffect.transform.localScale = Vector3.one;
				_HaloObjectEffect.SetActive(false);
			}
			else
			{
				_HaloObjectEffect.SetActive(false);
			}
		}
		else if(_cardType == Common.CardType.JangSueng)  /* 방어막 타입 */
		{
			// JangSueng is locked, and _IsInvincible keeps item presses off it. When the aura is
			// first created, the parts facing off-board edges are hidden: top and left at (0,0),
			// left and bottom at x 0 on the last row, and so on. The aura is parented to the
			// StageUIManager, and Update keeps it over the card each frame.
			_IsLock = true;
			_IsInvincible = true;
			if(_JangSengEffect == null)
			{
				_JangSengEffect = Instantiate(Resources.Load("Prefabs/Effects/Effect_ComponentD_Aura")) as GameObject;
				
				if(_cardPosition.x == 0 && _cardPosition.y == 0)
				{
					_JangSengEffect.transform.FindChild("Effect_ComponentD_AuraT").gameObject.SetActive(false);
					_JangSengEffect.transform.FindChild("Effect_ComponentD_AuraL").gameObject.SetActive(false);
					_JangSengEffect.transform.FindChild("Effect_ComponentD_StarL").gameObject.SetActive(false);
					_JangSengEffect.transform.FindChild("Effect_ComponentD_StarT").gameObject.SetActive(false);
				}
				else if(_cardPosition.x == 0 && _cardPosition.y == GamePlayManager.Instance.GetGameCardManager()._height - 1)
				{
					_JangSengEffect.transform.FindChild("Effect_ComponentD_AuraL").gameObject.SetActive(false);
					_JangSengEffect.transform.FindChild("Effect_ComponentD_StarL").gameObject.SetActive(false);
					_JangSengEffect.transform.FindChild("Effect_ComponentD_AuraB").gameObject.SetActive(false);
					_JangSengEffect.transform.FindChild("Effect_ComponentD_StarB").gameObject.SetActive(false);
				}
				else if(_cardPosition.x == GamePlayManager.Instance.GetGameCardManager()._width - 1 && _cardPosition.y == 0)
				{
					_JangSengEffect.transform.FindChild("Effect_ComponentD_AuraT").gameObject.SetActive(false);
					_JangSengEffect.transform.FindChild("Effect_ComponentD_StarT").gameObject.SetActive(false);
					_JangSengEffect.transform.FindChild("Effect_ComponentD_AuraR").gameObject.SetActive(false);
					_JangSengEffect.transform.FindChild("Effect_ComponentD_StarR").gameObject.SetActive(false);
				}
				else if(_cardPosition.x == GamePlayManager.Instance.GetGameCardManager()._width - 1 && _cardPosition.y == GamePlayManager.Instance.GetGameCardManager()._height - 1)
				{
					_JangSengEffect.transform.FindChild("Effect_ComponentD_AuraB").gameObject.SetActive(false);
					_JangSengEffect.transform.FindChild("Effect_ComponentD_StarB").gameObject.SetActive(false);
					_JangSengEffect.transform.FindChild("Effect_ComponentD_AuraR").gameObject.SetActive(false);
					_JangSengEffect.transform.FindChild("Effect_ComponentD_StarR").gameObject.SetActive(false);
				}
				else if(_cardPosition.x == 0)
				{
					_JangSengEffect.transform.FindChild("Effect_ComponentD_AuraL").gameObject.SetActive(false);
					_JangSengEffect.transform.FindChild("Effect_ComponentD_StarL").gameObject.SetActive(false);
				}
				else if(_cardPosition.y == 0)
				{
					_JangSengEffect.transform.FindChild("Effect_ComponentD_AuraT").gameObject.SetActive(false);
					_JangSengEffect.transform.FindChild("Effect_ComponentD_StarT").gameObject.SetActive(false);
				}
				else if(_cardPosition.x == GamePlayManager.Instance.GetGameCardManager()._width - 1)
				{
					_JangSengEffect.transform.FindChild("Effect_ComponentD_AuraR").gameObject.SetActive(false);
					_JangSengEffect.transform.FindChild("Effect_ComponentD_StarR").gameObject.SetActive(false);
				}
				else if(_cardPosition.y == GamePlayManager.Instance.GetGameCardManager()._height - 1)
				{
					_JangSengEffect.transform.FindChild("Effect_ComponentD_AuraB").gameObject.SetActive(false);
					_JangSengEffect.transform.FindChild("Effect_ComponentD_StarB").gameObject.SetActive(false);
				}
				
				_JangSengEffect.transform.parent = StageUIManager.GetSharedInstance().transform;
				_JangSengEffect.transform.localScale = Vector3.one;
				_JangSengEffect.transform.localPosition = Vector3.one;
			}
			_cardSprite.SetSprite("Img_ComponentD_01");
			_lockSprite.gameObject.SetActive(false);
			_state = Common.CardState.ADDEFFECT;
		}
		else if(_cardType == Common.CardType.Bomb)
		{
			// Bomb: locked and special, it takes two hits through ClearSpecialMatch and then
			// explodes.
			_IsLock = true;
			_IsSpecial = true;
			_cardSprite.SetSprite("Img_ComponentF_01");
			_lockSprite.gameObject.SetActive(false);
			_state = Common.CardState.STEP;
			_ClearLevel = 2;
		}
		else if(_cardType == Common.CardType.ThreeLine)  // 3줄 타입
		{
			// Item card: unlocked and swappable. Its glow effect is created hidden here and shown
			// by ShowFront.
			_state = Common.CardState.NORMAL;
			_IsLock = false;
			_cardSprite.SetSprite("img_ready_item_3_3line");
			_lockSprite.gameObject.SetActive(false);
			if(_ItemCardEffect != null)
			{
				_ItemCardEffect.SetActive(false);
			}
			else
			{
				_ItemCardEffect = Instantiate(Resources.Load("Prefabs/Effects/Effect_ItemOnCell")) as GameObject;
				_ItemCardEffect.transform.parent = transform;
				_ItemCardEffect.transform.localPosition = Vector3.zero;
				_ItemCardEffect.transform.localScale = new Vector3(1.0f,0.5f,800);
				_ItemCardEffect.SetActive(false);
			}
		}
		else if(_cardType == Common.CardType.RandomClear)  // 랜덤 1종류 클리어
		{
			// Same setup as ThreeLine with a different sprite; swiping it triggers the one-type
			// clear in SwipeTweenEnd.
			_state = Common.CardState.NORMAL;
			_IsLock = false;
			_cardSprite.SetSprite("img_ready_item_2_bat");
			_lockSprite.gameObject.SetActive(false);
			if(_ItemCardEffect != null)
			{
				_ItemCardEffect.SetActive(false);
			}
			else
			{
				_ItemCardEffect = Instantiate(Resources.Load("Prefabs/Effects/Effect_ItemOnCell")) as GameObject;
				_ItemCardEffect.transform.parent = transform;
				_ItemCardEffect.transform.localPosition = Vector3.zero;
				_ItemCardEffect.transform.localScale = new Vector3(1.0f,0.5f,800);
				_ItemCardEffect.SetActive(false);
			}
		}
		
		// Saves the sprite chosen above so ShowFront can restore it after ShowTheBack.
		_tempCardSpritename = _cardSprite.GetCurrentSpriteDef().name;
		
		if(_Is8CardSize)
		{
			transform.localScale = _Card8Size;
		}

	}	
	
	/// <summary>
	/// Re-applies the rest scale that matches _Is8CardSize.
	/// </summary>
	public void CardSizeRefresh()
	{
		if(_Is8CardSize)
		{
			transform.localScale = _Card8Size;
		}
		else
		{
			transform.localScale = Vector3.one;
		}
	}
	
	public Common.CardType GetCardType()
	{
		return _cardType;
	}

	/// <summary>
	/// Ticks a timer card down by one. The first call after spawn only clears _IsNewTimerCard, so a
	/// timer placed this turn does not lose a count, and at zero nothing happens. Each tick also
	/// lowers the level by one with a floor of 1. Example: a card spawned with 3 skips the first
	/// call; the second call gives count 2 and label 2.
	/// </summary>
	public void CardTimerMinus()
	{
		if(_IsNewTimerCard)
		{
			_IsNewTimerCard = false;
			return;
		}
		if(_TimerCount == 0)
		{
			return;
		}
		_cardTimerBgSprite.GetComponent<Animation>().Play("UI_Sprite_Rotation_360");
		CardLevelMinus(1);
		_TimerCount--;
		_cardTimerCountLabel.text = _TimerCount.ToString();
	}

	/// <summary>
	/// Adds to the level and redraws through SetCardLevel.
	/// </summary>
	public void CardLevelPlus(int level)
	{
		_level += level;
		SetCardLevel(_level);
	}
	
	/// <summary>
	/// Lowers the level but never below 1, then redraws.
	/// </summary>
	public void CardLevelMinus(int level)
	{
		_level -= level;
		if(_level < 1)
		{
			_level = 1;
		}
		SetCardLevel(_level);
	}
	
	/// <summary>
	/// Stores the level and, for non-timer cards, redraws the badge: hidden with an empty label at
	/// level 1, hidden at 0 or below, shown above 1, using the two-digit frame from 10 up. Example:
	/// level 12 shows label 12 on the two-digit frame.
	/// </summary>
	public void SetCardLevel(int level)
	{
		_level = level;
		if(!_IsTimerCard && _cardMultiplySprite != null && _cardMultiplyLabel != null)
		{
			if(_level > 1)
			{
				_cardMultiplyLabel.gameObject.SetActive(true);
				_cardMultiplySprite.gameObject.SetActive(true);
			}
			else
			{
				_cardMultiplyLabel.gameObject.SetActive(false);
				_cardMultiplySprite.gameObject.SetActive(false);
			}
			_cardMultiplyLabel.text = _level == 1 ? string.Empty : _level.ToString();
			_cardMultiplySprite.SetSprite( _level < 10 ? "img_clearstreak_one_digit" : "img_clearstreak_two_digits" );
			
			float Flipscale = 1;
			Flipscale = 1 + (_level-1) * 0.1f;
			if(Flipscale > 1.5f)
			{
				Flipscale = 1.5f;
			}
		}
	}
	
	/// <summary>
	/// Per-frame badge redraw from Update. It uses GetCardLevel, which is 0 for fire cards, so
	/// their badge stays hidden. Timer cards are hidden again at the end.
	/// </summary>
	private void CardLevelRefresh()
	{
		int delevel = GetCardLevel();
		
		if(delevel > 1)
		{
			_cardMultiplyLabel.gameObject.SetActive(true);
			_cardMultiplySprite.gameObject.SetActive(true);
		}
		else
		{
			_cardMultiplyLabel.gameObject.SetActive(false);
			_cardMultiplySprite.gameObject.SetActive(false);
		}
		_cardMultiplyLabel.text = delevel == 1 ? string.Empty : delevel.ToString();
		_cardMultiplySprite.SetSprite( delevel < 10 ? "img_clearstreak_one_digit" : "img_clearstreak_two_digits" );

		float Flipscale = 1;
		Flipscale = 1 + (delevel-1) * 0.1f;
		if(Flipscale > 1.5f)
		{
			Flipscale = 1.5f;
		}
		
		if(_IsTimerCard)
		{
			_cardMultiplyLabel.gameObject.SetActive(false);
			_cardMultiplySprite.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Returns 0 for fire bonus cards. Bomb explosions pass this value to MissionPlus, so a fire
	/// card adds nothing there.
	/// </summary>
	public int GetCardLevel()
	{
		if(_IsFireCard)
		{
			return 0;
		}
		return _level;
	}
	
	public int GetTimerCount()
	{
		return _TimerCount;
	}
	
	/// <summary>
	/// Scales to 1.2 over 0.3 s, then LevelUpTweenEnd eases back to the rest scale.
	/// </summary>
	public void CardMatch4PlusAnimation()
	{
		print("CardMatch4PlusAnimation");
		TweenManager.GetSharedInstance().ScaleEase( this.gameObject, TweenManager.EaseType.EaseOutQuad, new Vector3(1.2f, 1.2f, 1f), 0.3f, new EventHandler( LevelUpTweenEnd ) );
	}
	
	/// <summary>
	/// A bigger, faster pop (2.5 over 0.1 s), used on obstacle hits and merge roots, which also
	/// settles back through LevelUpTweenEnd.
	/// </summary>
	public void CardLevelUpAnimation()
	{
		print("CardLevelUpAnimation");
		TweenManager.GetSharedInstance().ScaleEase( this.gameObject, TweenManager.EaseType.EaseOutQuad, new Vector3(2.5f, 2.5f, 1f), 0.1f, new EventHandler( LevelUpTweenEnd ) );
	}
	
	/// <summary>
	/// Plays the level-up effect with count only when the manager accepts this card's type.
	/// </summary>
	public void CardLevelUpPoint(int count)
	{
		if(GamePlayManager.Instance.GetGameCardManager().CheckLevelUpCardType(this, true))
		{
			EffectManager.GetSharedInstance().PlayCardLevelUpEffect(transform.position,count);
		}
	}
	
	/// <summary>
	/// Eases back to 0.9 on 8-size boards and to one otherwise.
	/// </summary>
	private void LevelUpTweenEnd( System.Object obj )
	{
		if(_Is8CardSize)
		{
			TweenManager.GetSharedInstance().ScaleEase( this.gameObject, TweenManager.EaseType.EaseOutQuad, _Card8Size, 0.2f );
		}
		else
		{
			TweenManager.GetSharedInstance().ScaleEase( this.gameObject, TweenManager.EaseType.EaseOutQuad, Vector3.one, 0.2f );
		}
	}
	
	/// <summary>
	/// Grows from zero to the rest scale over 0.2 s, then SpawnEnd shows the front.
	/// </summary>
	public void SpawnCard()
	{
		if(_Is8CardSize)
		{
			TweenManager.GetSharedInstance().ScaleEase( this.gameObject, TweenManager.EaseType.EaseOutBack, Vector3.zero, _Card8Size, 0.2f, new EventHandler( SpawnEnd ) );
		}
		else
		{
			TweenManager.GetSharedInstance().ScaleEase( this.gameObject, TweenManager.EaseType.EaseOutBack, Vector3.zero, Vector3.one, 0.2f, new EventHandler( SpawnEnd ) );
		}
	}
	
	private void SpawnEnd(object sender)
	{
		SetHide(false);
		ShowFront();
	}
	
	public void SetHide(bool isHide)
	{
	}	
	public void SetEnable(bool isEnable)
	{
	}
	
	/// <summary>
	/// Shows the card back: replaces the sprite and hides the badge, lock overlay, fire objects,
	/// aura, item glow, timer parts and collect-all sprites. _tempCardSpritename is left as it is,
	/// so ShowFront can restore the front.
	/// </summary>
	public void ShowTheBack()
	{
		_lockSprite.gameObject.SetActive(false);
		_cardSprite.SetSprite("img_surplus_card_single");
		_cardMultiplyLabel.gameObject.SetActive(false);
		_cardMultiplySprite.gameObject.SetActive(false);
		
		_isBackFront = true;
		
		if(_IsFireCard && _FireObject != null)
		{
			_FireObject.SetActive(false);
		}
		
		if(_fireObjectEffect != null)
		{
			_fireObjectEffect.SetActive(false);
		}
		
		if(_JangSengEffect != null)
		{
			_JangSengEffect.SetActive(false);
		}
		
		if(_ItemCardEffect != null)
		{
			_ItemCardEffect.SetActive(false);
		}

		// Timer
		if(_IsTimerCard)
		{
			_cardTimerBgSprite.gameObject.SetActive(false);
			_cardTimerBGOnRoundSprite.gameObject.SetActive(false);
			_cardTimerLightObject.SetActive(false);
			_cardTimerCountLabel.gameObject.SetActive(false);
			_cardTimerCountOffLabel.gameObject.SetActive(false);
			_cardTimerBGOffRoundSprite.gameObject.SetActive(false);
		}
		
		// Flower
		_FlowerAllObject.SetActive(false);
	}
	
	/// <summary>
	/// Undoes ShowTheBack. It restores the saved sprite, then re-applies the state-based visuals;
	/// LockCardSprite and BirdEggSpriteSetting may overwrite that sprite with the current hit or
	/// egg stage. A timer at 0 shows the Off ring and label. It ends with the JangSueng neighbour
	/// check.
	/// </summary>
	public void ShowFront()
	{
		_isBackFront = false;
		
		_cardSprite.SetSprite(_tempCardSpritename);
		if(_level > 1 && !_IsTimerCard)
		{
			_cardMultiplyLabel.gameObject.SetActive(true);
			_cardMultiplySprite.gameObject.SetActive(true);
		}
		
		if(_IsLock)
		{
			LockCardSprite();
		}
		
		if(_cardType == Common.CardType.BirdEgg)
		{
			BirdEggSpriteSetting();
		}
		
		if(_IsFireCard && _FireObject != null)
		{
			_FireObject.SetActive(true);
		}

		if(_cardType == Common.CardType.JangSueng && _JangSengEffect != null)
		{
			_JangSengEffect.SetActive(true);
		}
		
		if(_cardType == Common.CardType.RandomClear || _cardType == Common.CardType.ThreeLine)
		{
			if(_ItemCardEffect != null)
			{
				_ItemCardEffect.SetActive(true);
			}
		}

		// Flower
		if(_cardType == Common.CardType.FLowerAll)
		{
			_FlowerAllObject.SetActive(true);
		}

		// Timer
		if(_IsTimerCard)
		{
			_cardTimerBgSprite.gameObject.SetActive(true);
			_cardTimerLightObject.SetActive(true);
			if(_TimerCount > 0)
			{
				_cardTimerCountLabel.gameObject.SetActive(true);
				_cardTimerBGOnRoundSprite.gameObject.SetActive(true);
			}
			else
			{
				_cardTimerCountLabel.gameObject.SetActive(false);
				_cardTimerBGOnRoundSprite.gameObject.SetActive(false);
				_cardTimerCountOffLabel.gameObject.SetActive(true);
				_cardTimerBGOffRoundSprite.gameObject.SetActive(true);
			}
			
			_cardMultiplyLabel.gameObject.SetActive(false);
			_cardMultiplySprite.gameObject.SetActive(false);
		}

		CheckAroundCardLevel();
	}
	
	/// <summary>
	/// Selection lives in the sprite's enabled flag, and GetIsSected reads the same flag back.
	/// </summary>
	public void SetIsSelected(bool seleted)
	{
		_selectedSprite.enabled = seleted;
	}
	
	public bool GetIsSected()
	{
		return _selectedSprite.enabled;
	}
	
	public void SetIsLive(bool islive)
	{
		_isLiveCard = islive;
	}

	public Common.CardState GetCardState()
	{
		return _state;
	}
	
	public void SetCardState(Common.CardState state)
	{
		_state = state;
	}
	
	public bool GetIsStepCard()
	{
		return _IsStepCard;
	}
	
	public Common.BirdEggStep GetIsBirdStep()
	{
		return _birdEggStep;
	}
	
	public bool GetIsLive()
	{
		return _isLiveCard;
	}
	public void SetFireCard(bool on)
	{
		_IsFireCard = true;
	}
	
	public bool GetIsFireCard()
	{
		return _IsFireCard;
	}

	/// <summary>
	/// Shows or hides the SelectCard child; ProcessCardDown also shows it for movable types.
	/// </summary>
	public void SetCardSelect(bool onoff)
	{
		_selectCard.SetActive(onoff);
	}
	
	public void SetItemSelectArea(bool onoff)
	{
		if(_ItemSelectObject != null)
		{
			_ItemSelectObject.SetActive(onoff);
		}
	}

	/// <summary>
	/// Creates the Daebak effect once, unparented. Turning it on moves the effect to the card and
	/// plays the bonus sound each time.
	/// </summary>
	public void SetIsDaeBakSelect(bool onoff)
	{
		_IsDaebakSelect = onoff;

		if(_DaeBakSelectEffect == null)
		{
			_DaeBakSelectEffect = Instantiate(Resources.Load("Prefabs/Effects/Effect_BonusTime")) as GameObject;
			_DaeBakSelectEffect.SetActive(false);
		}
		
		if(_IsDaebakSelect)
		{
			_DaeBakSelectEffect.SetActive(true);
			_DaeBakSelectEffect.transform.position = transform.position;
			AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_bonusbling",1);
		}
		else
		{
			_DaeBakSelectEffect.SetActive(false);
		}
	}
	
	public bool GetIsDaeBakSelect()
	{
		return _IsDaebakSelect;
	}
	
	public bool GetIsLock()
	{
		return _IsLock;
	}
	
	/// <summary>
	/// Applies one hit to a locked or obstacle card, with the branch chosen by _cardType. position
	/// is the cell of the card whose clear caused the hit, and the flower branches look at the card
	/// in that cell. isItem marks item hits, which free flowers whatever the type. Each branch that
	/// frees the card sets _IsLock false before StageTweenMatchingCard, so that call clears the
	/// card instead of coming back here.
	/// </summary>
	public void ClearLock(CardPosition position, bool isItem = false)
	{
		_IsmatchCard = false;
		
		// Single ice over a plain type: one hit unlocks it, and it stays on the board as a normal
		// card.
		if(((int)_cardType >= 0 && (int)_cardType <= 4))  // 1. 일반 초콜릿 클리어
		{
			EffectManager.GetSharedInstance().IceMatchingEffect(transform.position,1);
			AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_iceclear",1);
			_IsLock = false;
			_lockSprite.gameObject.SetActive(false);
			_IceEffect.SetActive(false);
			_state = Common.CardState.NORMAL;
			CheckAroundCardLevel();
		}
		else if(((int)_cardType >= 110 && (int)_cardType <= 114)) // 2. 2겹 초콜릿 클리어
		{
			// Two-hit ice: the type drops by 110, so 112 becomes 2. The lock stays, so the next
			// hit takes the single-ice branch above.
			EffectManager.GetSharedInstance().IceMatchingEffect(transform.position,2);
			AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_iceclear",1);
			_lockSprite.SetSprite("Img_IceBox");
			_cardType = (Common.CardType)((int)_cardType-110);
		}
		else if(_cardType == Common.CardType.Brick)  // 3. 벽돌
		{
			// Brick: a hit from 3 to 2 shows sprite 02 and a hit from 2 to 1 shows 03. At 0 the
			// brick counts toward the mission and is cleared.
			CardLevelUpAnimation();
			_ClearLevel--;
			if(_ClearLevel == 0)
			{
				EffectManager.GetSharedInstance().RockmatchingEffect(false,transform.position);
				_IsLock = false;
				GamePlayManager.Instance.MissionPlus(_cardType,1);
				AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_stonefinish",1);
				StageTweenMatchingCard();
				_state = Common.CardState.NORMAL;
			}
			else
			{
				_cardSprite.SetSprite("Img_ComponentA_0"+(1+(3 - _ClearLevel)));
				AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_stonecrush",1);
				EffectManager.GetSharedInstance().RockmatchingEffect(true,transform.position);
			}
		}
		else if(_cardType == Common.CardType.FireCup)  // 5. 불통
		{
			// Same hit counting as Brick. The flame effect is hidden only on the final hit.
			CardLevelUpAnimation();
			_ClearLevel--;
			if(_ClearLevel != 0)
			{
				_cardSprite.SetSprite("Img_ComponentC_0"+(1+(3 - _ClearLevel))+"_Normal");
			}
			
			if(_ClearLevel <= 0)
			{
				EffectManager.GetSharedInstance().FireCupDamageEffectPlay(true,transform.position);
				_IsLock = false;
				GamePlayManager.Instance.MissionPlus(_cardType,1);
				AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_firefinish",1);
				StageTweenMatchingCard();
				_state = Common.CardState.NORMAL;
				if(_fireObjectEffect != null)
				{
					_fireObjectEffect.SetActive(false);
				}
			}
			else
			{
				EffectManager.GetSharedInstance().FireCupDamageEffectPlay(false,transform.position);
				AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_firecrush",1);
			}
		}
		else if(_cardType == Common.CardType.Lamp)  // 6. 램프
		{
			// Lamp switches only in Stage mode during play or item use. Each hit flips _IsSwitch
			// and adds 1 to or takes 1 from the mission count, so two hits leave the count
			// unchanged. The lamp stays locked and on the board.
			if( GamePlayManager.Instance.GetGameType() == Common.GameType.Stage)
			{
				if(GamePlayManager.Instance.GetGameState() == Common.GameState.GamePlay
				   || GamePlayManager.Instance.GetGameState() == Common.GameState.GameItem
				  )
				{
					if(!_IsSwitch)
					{
						_IsSwitch = true;
						GamePlayManager.Instance.MissionPlus(_cardType,1);
						StageUIManager.GetSharedInstance().SetMissionPlusCount(_cardType);
						if(_HaloObjectEffect != null)
						{
							_HaloObjectEffect.transform.position = EffectManager.GetSharedInstance().GetEffectFromTk2DPosition(transform.position);
							_HaloObjectEffect.SetActive(true);
						}
					}
					else
					{
						_IsSwitch = false;
						GamePlayManager.Instance.MissionPlus(_cardType,-1);
						StageUIManager.GetSharedInstance().SetMissionPlusCount(_cardType);
						if(_HaloObjectEffect != null)
						{
							_HaloObjectEffect.SetActive(false);
						}
					}
					EffectManager.GetSharedInstance().SwitchCardEffectPlay(transform.position);
					LockCardSprite();
					CardLevelUpAnimation();
				}
			}
		}
		else if((int)_cardType >= 30 && (int)_cardType <= 34) // 7. 해바라기 꽃
		{
			// Flower tile for codes 30-34 frees on a match of the code minus 30 (33 needs type 3),
			// on a Bomb at position, or on an item hit. Any other hit does nothing.
			if((int)GameCardManager.Instance._cardArray[position.x,position.y].GetCardType() == (int)_cardType-30 &&
			   !isItem)
			{
				EffectManager.GetSharedInstance().FlowerEffectPlay(_cardType,transform.position);
				AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_cosmosGet",1);

				CardLevelUpAnimation();
				_IsLock = false;
				GamePlayManager.Instance.MissionPlus(_cardType,1);
				StageTweenMatchingCard();
				_state = Common.CardState.NORMAL;
			}
			else if(GameCardManager.Instance._cardArray[position.x,position.y].GetCardType() == Common.CardType.Bomb 
			        && !isItem)
			{
				EffectManager.GetSharedInstance().FlowerEffectPlay(_cardType,transform.position);
				AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_cosmosGet",1);

				CardLevelUpAnimation();
				_IsLock = false;
				GamePlayManager.Instance.MissionPlus(_cardType,1);
				StageTweenMatchingCard();
				_state = Common.CardState.NORMAL;
			}
			else if(isItem)
			{
				EffectManager.GetSharedInstance().FlowerEffectPlay(_cardType,transform.position);
				AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_cosmosGet",1);

				CardLevelUpAnimation();
				_IsLock = false;
				GamePlayManager.Instance.MissionPlus(_cardType,1);
				StageTweenMatchingCard();
				_state = Common.CardState.NORMAL;
			}
		}
		else if(_cardType == Common.CardType.FLowerAll) // 8. 모두 수집 꽃
		{
			// Collect-all tile: a normal hit marks the type of the card at position. ContainsKey
			// holds only for types 0-4, so other types fall through to the Bomb or item check.
			Common.CardType flowertype = GameCardManager.Instance._cardArray[position.x,position.y].GetCardType();
			bool isFinish = false;
			if(_isFlowerAllClear.ContainsKey(flowertype) && !isItem)
			{
				_FlowerAllCardSprite[flowertype].gameObject.SetActive(true);
				// The effect and sound play only when a type arrives for the first time; repeats
				// just keep its sprite shown.
				if(_isFlowerAllClear[flowertype] == false)
				{
					EffectManager.GetSharedInstance().FlowerEffectPlay(flowertype,transform.position);
					_FlowerAllObject.GetComponent<Animation>().Play("Anim_ComponentH");
					AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_cosmosLeaf",1);
				}
				_isFlowerAllClear[flowertype] = true;
				
				isFinish = true;
				for(int z = 0 ; z < 5 ; z++)
				{
					if(!_isFlowerAllClear[(Common.CardType)z])
					{
						isFinish = false;
						break;
					}
				}
			}
			else if(flowertype == Common.CardType.Bomb || isItem)
			{
				// A Bomb or item hit marks only the first uncollected type, in order 0 to 4.
				// Example: with 0 and 1 collected, one bomb hit adds 2.
				for(int z = 0 ; z < 5 ; z++)
				{
					if(!_isFlowerAllClear[(Common.CardType)z])
					{
						_isFlowerAllClear[(Common.CardType)z] = true;
						EffectManager.GetSharedInstance().FlowerEffectPlay((Common.CardType)z,transform.position);
						_FlowerAllCardSprite[(Common.CardType)z].gameObject.SetActive(true);
						_FlowerAllObject.GetComponent<Animation>().Play("Anim_ComponentH");
						AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_cosmosLeaf",1);
						break;
					}
				}
				isFinish = true;
				for(int z = 0 ; z < 5 ; z++)
				{
					if(!_isFlowerAllClear[(Common.CardType)z])
					{
						isFinish = false;
						break;
					}
				}
			}
			// All five collected: the tile counts toward the mission and clears.
			if(isFinish)
			{
				EffectManager.GetSharedInstance().FlowerEffectPlay(_cardType,transform.position);
				EffectManager.GetSharedInstance().RockmatchingEffect(false,transform.position);
				AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_cosmosGet",1);
				
				CardLevelUpAnimation();
				_IsLock = false;
				GamePlayManager.Instance.MissionPlus(_cardType,1);
				StageTweenMatchingCard();
				_state = Common.CardState.NORMAL;
			}
		}
	}

	/// <summary>
	/// Bomb hit. From 2 to 1 it swaps the sprite, creates the fuse effect and sets level 1, which
	/// shows no badge. From 1 to 0 it unlocks, counts the mission, clears the card, removes the
	/// fuse and explodes. Other types ignore this call.
	/// </summary>
	public void ClearSpecialMatch()
	{
		if(_cardType == Common.CardType.Bomb)
		{
			_ClearLevel--;
			_cardSprite.SetSprite("Img_ComponentF_02");
			SetCardLevel(_ClearLevel);
			if(_ClearLevel == 0)
			{
				_IsLock = false;
				EffectManager.GetSharedInstance().BombFinishEffectPlay(transform.position);
				GamePlayManager.Instance.MissionPlus(_cardType,1);
				AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_bomb2",1);
				StageTweenMatchingCard();
				_state = Common.CardState.NORMAL;
				
				if(_BombFireEffect != null)
				{
					Destroy(_BombFireEffect);
				}
				// Runs after StageTweenMatchingCard has marked this card not live, so the
				// explosion loop skips the bomb's own cell.
				BombCardExplosion();
			}
			else
			{
				AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_bomb1",1);
				EffectManager.GetSharedInstance().CardLevelUpEffectPlay(transform.position);
				
				if(_BombFireEffect == null)
				{
					_BombFireEffect = Instantiate(Resources.Load("Prefabs/Effects/Effect_ComponentF_Fire")) as GameObject;
					_BombFireEffect.transform.parent = transform;
					_BombFireEffect.transform.localScale = Vector3.one;
					_BombFireEffect.transform.localPosition = Vector3.zero;
				}
			}
		}
	}
	
	/// <summary>
	/// Hits the 3x3 block around the bomb, clipped to the board; a bomb at (0,0) checks only (0,0),
	/// (0,1), (1,0) and (1,1). Null, dead and item cards are skipped. Locked cards take one hit,
	/// and another bomb gets ClearSpecialMatch, so bombs chain. Eggs advance one step and count
	/// toward the mission unless they were at EGG. Other cards count their level and clear.
	/// </summary>
	private void BombCardExplosion()
	{
		CardController[,] cardArray = GamePlayManager.Instance.GetGameCardManager()._cardArray;
		for (int i = _cardPosition.x - 1; i < _cardPosition.x + 2; i++)
		{
			if (i < 0)
				continue;
			if (i >= GamePlayManager.Instance.GetGameCardManager()._width)
				continue;
			for (int j = _cardPosition.y - 1; j < _cardPosition.y + 2; j++)
			{
				if (j < 0)
					continue;
				if (j >= GamePlayManager.Instance.GetGameCardManager()._height)
					continue;
				if (cardArray[i,j] == null)
					continue;
				if (!cardArray[i,j].GetIsLive())
					continue;
				
				if (cardArray[i,j].GetCardType() == Common.CardType.ThreeLine ||
				    cardArray[i,j].GetCardType() == Common.CardType.RandomClear)
				{
					continue;
				}
				
				if (cardArray[i,j].GetIsLock())
				{
					if(!cardArray[i,j].GetIsSpecialMatchRemoveCard())
					{
						cardArray[i,j].ClearLock(_cardPosition, false);
					}
					else
					{
						cardArray[i,j].ClearSpecialMatch();
					}
				}
				else if (cardArray[i,j].GetCardType() == Common.CardType.BirdEgg)
				{
					if (cardArray[i,j].GetIsBirdStep() == Common.BirdEggStep.EGG)
					{

					}
					else
					{
						// Credits the mission with the egg's level before BirdClear advances its
						// step.
						GamePlayManager.Instance.MissionPlus(cardArray[i,j].GetCardType(), cardArray[i,j].GetCardLevel());
					}
					cardArray[i,j].BirdClear(cardArray[i,j].GetIsBirdStep());
				}
				else
				{
					// Unlocked cards count toward the mission with their GetCardLevel value, so a
					// fire card adds 0.
					GamePlayManager.Instance.MissionPlus(cardArray[i,j].GetCardType(), cardArray[i,j].GetCardLevel());
					cardArray[i,j].StageTweenMatchingCard();
				}
			}
		}
	}
	
	public bool GetIsSpecialMatchRemoveCard()
	{
		return _IsSpecial;
	}
	
	/* Timer Card */
	public bool GetIsTimerCard()
	{
		return _IsTimerCard;
	}
	
	public bool GetIsTimerCardEnd()
	{
		return _IsTimerCardEnd;
	}
	
	public void SetIsNewTimerCard(bool toggle)
	{
		_IsNewTimerCard = toggle;
	}
	
	public bool GetIsNewTimerCard()
	{
		return _IsNewTimerCard;
	}
	
	
	/// <summary>
	/// Press handler that records the press point for ProcessCardUp. In play it arms a swipe in
	/// Stage, in PVP, or in PVE on the player's turn (&amp;&amp; binds before ||). The card must be
	/// unlocked and enabled, and the board idle; movable types also show the selection frame. In
	/// item mode it plays the held item on this cell unless _IsInvincible is set or this is an item
	/// card; in PVP that happens only on the player's turn.
	/// </summary>
	private void ProcessCardDown() 
	{
		bool cardPressResult = true;
		pressPosition = Input.mousePosition;
		if (GamePlayManager.Instance.GetGameState() == Common.GameState.GamePlay)
		{
			if(GamePlayManager.Instance.GetGameType() == Common.GameType.PVE
			   && GamePlayManager.Instance.GetPvPTurn() == Common.Phase.PlayerTurn
			    || GamePlayManager.Instance.GetGameType() == Common.GameType.PVP
			    || GamePlayManager.Instance.GetGameType() == Common.GameType.Stage
			   )
			{
			 	if (!_IsLock && GamePlayManager.Instance.GetGameCardManager().GetGameCardMoveState() == Common.GameCardMoveState.NONE && cardPressResult && _isEnable)
				{
					_isSwipe = cardPressResult;
					_isAuto = false;
					GamePlayManager.Instance.GetGameCardManager().AllSetIsSelectCard(false);
					if(GamePlayManager.Instance.GetGameCardManager().CheckMoveCardType(_cardType))
					{
						_selectCard.SetActive(true);
					}
				}
			}
		}
		else if(GamePlayManager.Instance.GetGameState() == Common.GameState.GameItem)
		{
			if(cardPressResult &&
			   _isEnable &&
			   !_IsInvincible && 
			   _cardType != Common.CardType.RandomClear && _cardType != Common.CardType.ThreeLine 
			   		&& GamePlayManager.Instance.GetGameCardManager().GetGameCardMoveState() == Common.GameCardMoveState.NONE)
			{
				if(GamePlayManager.Instance.GetGameType() == Common.GameType.PVP)
				{
					if(GamePlayManager.Instance.GetPvPTurn() == Common.Phase.PlayerTurn)
					{
						GameItemManager.Instance.PlayItem(_cardPosition);
					}
				}
				else
				{
					GameItemManager.Instance.PlayItem(_cardPosition);
				}
			}
		}			
	}

	/// <summary>
	/// Simulates a swipe from code, with delta as the finger movement. The press point is zeroed so
	/// the release point equals delta, and _isAuto keeps the item triggers from firing. The call is
	/// ignored once a Stage mission is complete.
	/// </summary>
	public void ProcessManualCardPress(Vector2 delta)
	{
		// 수동 처리
		if(GamePlayManager.Instance.GetGameType() == Common.GameType.Stage)
		{
			if(GamePlayManager.Instance.IsMissionComplete())
			{
				return;
			}
		}
		
		_isSwipe = true;
		_isAuto = true;
		pressPosition = Vector3.zero;

		_manualCardUpPosition = new Vector3(delta.x,delta.y);

		ismanual = true;
		ProcessCardUp();
	}
	/// <summary>
	/// Release handler. In Stage it does nothing after the mission is complete or when no moves are
	/// left. A swipe needs _isSwipe, an enabled card, play state and an idle board. Movement of 5
	/// pixels or less on both axes is ignored; otherwise the larger axis picks the neighbour.
	/// </summary>
	private void ProcessCardUp() 
	{
		// 무브 갯수 처리
		if(GamePlayManager.Instance.GetGameType() == Common.GameType.Stage)
		{
			if(GamePlayManager.Instance.IsMissionComplete())
			{
				return;
			}
			if(GamePlayManager.Instance.GetMoveCount() <= 0)
			{
				return;
			}
		}
		
		Vector3 upPosition;

		if(!ismanual)
		{
			upPosition = Input.mousePosition;
		}
		else
		{
			upPosition = _manualCardUpPosition;
		}
		
		Vector2 delta = new Vector2(upPosition.x - pressPosition.x, upPosition.y - pressPosition.y);
		
		print(" Up Position : "+upPosition+" delta : "+delta);
		print(" IsFireCup : "+_IsFireCard);
		
		if(_isSwipe && _isEnable && GamePlayManager.Instance.GetGameState() == Common.GameState.GamePlay && GamePlayManager.Instance.GetGameCardManager().GetGameCardMoveState() == Common.GameCardMoveState.NONE )
		{
			int posX = GetCardPosition().x;
			int posY = GetCardPosition().y;
		
			float width = GamePlayManager.Instance.GetGameCardManager()._width;
			float height = GamePlayManager.Instance.GetGameCardManager()._height;
			
			float x = Mathf.Abs(delta.x);
			float y = Mathf.Abs(delta.y);
			
			bool IsMoveCard = false;
			int movePosX = 0,movePosY = 0;
				if(x > 5 || y > 5)
				{
					// Screen y grows upward while row indexes grow downward, so a negative delta.y
					// moves to y+1. Examples: (-12, 4) goes left to x-1; (3, -20) goes to y+1; an
					// exact tie such as (8, -8) counts as horizontal and goes right.
					if(x > y && delta.x < 0)
					{
						movePosX = posX-1; movePosY = posY;
					}
					else if(x > y && delta.x > 0)
					{
						movePosX = posX+1; movePosY = posY;
					}
					else if(x < y && delta.y < 0)
					{
						movePosX = posX; movePosY = posY+1;
					}
					else if(x < y && delta.y > 0)
					{
						movePosX = posX; movePosY = posY-1;
					}
					else if(x == y)
					{
						if(delta.x > 0)
						{
							movePosX = posX+1; movePosY = posY;
						}
						else
						{
							movePosX = posX-1; movePosY = posY;
						}
					}
					// The neighbour must be on the board, non-null, a movable type, unlocked, live
					// and enabled. The pause button is disabled once a swap is accepted.
					if((!(movePosX < 0)	&& !(movePosX > width-1) &&	!(movePosY < 0) && !(movePosY > height-1)))
					{
						if(GamePlayManager.Instance.GetGameCardManager()._cardArray[movePosX,movePosY] != null)
						{
							if(GamePlayManager.Instance.GetGameCardManager().CheckMoveCardType(GamePlayManager.Instance.GetGameCardManager()._cardArray[movePosX,movePosY].GetCardType()) &&
							   !GamePlayManager.Instance.GetGameCardManager()._cardArray[movePosX,movePosY].GetIsLock() && 
							   GamePlayManager.Instance.GetGameCardManager()._cardArray[movePosX,movePosY].GetIsLive() &&
							   GamePlayManager.Instance.GetGameCardManager()._cardArray[movePosX,movePosY].GetIsEnable())
							{
								IsMoveCard = true;
								StageUIManager.GetSharedInstance().SetPauseButtonEnable(false);
							}
						}
					}
				}
			
			if(IsMoveCard)
			{
				_isSwipe = false;
				/* Swap */
				GamePlayManager.Instance.GetGameCardManager().AllSetIsSelectCard(false);
				// Both cards tween into each other's place. The second tween, at 0.25 s, is the
				// longer one, so its SwipeTweenEnd callback runs after both have arrived.
				TweenManager.GetSharedInstance().PositionEase( GamePlayManager.Instance.GetGameCardManager()._cardArray[posX,posY].gameObject, TweenManager.EaseType.EaseInOutQuad, GamePlayManager.Instance.GetGameCardManager().IndexToPosition( new Vector2 (movePosX, movePosY) ), 0.2f );
				TweenManager.GetSharedInstance().PositionEase( GamePlayManager.Instance.GetGameCardManager()._cardArray[movePosX,movePosY].gameObject, TweenManager.EaseType.EaseInOutQuad, GamePlayManager.Instance.GetGameCardManager().IndexToPosition( new Vector2 (posX, posY) ), 0.25f, new EventHandler( SwipeTweenEnd ) );
				
				/* Change Card */
				CardController tempCard = GamePlayManager.Instance.GetGameCardManager()._cardArray[posX, posY]; 
				// The board array and both positions are swapped at once, before the tweens
				// finish. MOVE state and disabling all cards block further input until the swap is
				// resolved.
				GamePlayManager.Instance.GetGameCardManager()._cardArray[posX, posY] = GamePlayManager.Instance.GetGameCardManager()._cardArray[movePosX, movePosY];
				GamePlayManager.Instance.GetGameCardManager()._cardArray[posX, posY].SetCardPosition(posX , posY);
				GamePlayManager.Instance.GetGameCardManager()._cardArray[movePosX, movePosY] = tempCard;
				GamePlayManager.Instance.GetGameCardManager()._cardArray[movePosX, movePosY].SetCardPosition(movePosX , movePosY);
				GamePlayManager.Instance.GetGameCardManager().SetCardMoveState(Common.GameCardMoveState.MOVE);
				
				_pickedIndex.SetIndex(posX, posY);
				_targetIndex.SetIndex(movePosX, movePosY);
				
				AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_swap",1);
				GamePlayManager.Instance.GetGameCardManager().SetEnableAllCards(false);
			}
		}
		// Clears the manual flag so the next release reads the mouse again.
		ismanual = false;
	}
	
	
	/// <summary>
	/// Runs after a swap animation, when the board array already holds the swapped cards. A user
	/// swipe that involves a ThreeLine or RandomClear card fires that item. Otherwise the manager's
	/// CheckMatching decides whether the swap stays.
	/// </summary>
	private void SwipeTweenEnd(object sender)
	{
		if((GamePlayManager.Instance.GetGameCardManager()._cardArray[_pickedIndex.x,_pickedIndex.y].GetCardType() == Common.CardType.ThreeLine
		   || GamePlayManager.Instance.GetGameCardManager()._cardArray[_targetIndex.x,_targetIndex.y].GetCardType() == Common.CardType.ThreeLine)
		   && !_isAuto)
		{
			if(GamePlayManager.Instance._IsTutorialStage)
			{
				GameTutorialManager.Instance.TutorialGamePlay(true);
			}
			GameItemManager.Instance.PlayThreeLineItem(_pickedIndex, _targetIndex);
		}
		else if((GamePlayManager.Instance.GetGameCardManager()._cardArray[_pickedIndex.x,_pickedIndex.y].GetCardType() == Common.CardType.RandomClear
		        || GamePlayManager.Instance.GetGameCardManager()._cardArray[_targetIndex.x,_targetIndex.y].GetCardType() == Common.CardType.RandomClear)
		        && !_isAuto)
		{
			// 랜덤 클리어 아이템 처리 
			if(GamePlayManager.Instance._IsTutorialStage)
			{
				GameTutorialManager.Instance.TutorialGamePlay(true);
			}
			GameItemManager.Instance.OneTypeCardClearPlay(_pickedIndex, _targetIndex);
		}
		else
		{
			// No match: the cards tween back (0.1 s and 0.15 s, the later one calling
			// SwipeReturnEnd), the array entries and positions are swapped back, neighbour bonuses
			// are rechecked at both cells, and the board is set idle again.
			if(!GamePlayManager.Instance.GetGameCardManager().CheckMatching(_pickedIndex, _targetIndex))
			{
				TweenManager.GetSharedInstance().PositionEase( GamePlayManager.Instance.GetGameCardManager()._cardArray[_pickedIndex.x,_pickedIndex.y].gameObject, TweenManager.EaseType.EaseInOutQuad, GamePlayManager.Instance.GetGameCardManager().IndexToPosition( new Vector2 (_targetIndex.x, _targetIndex.y) ), 0.1f );
				TweenManager.GetSharedInstance().PositionEase( GamePlayManager.Instance.GetGameCardManager()._cardArray[_targetIndex.x,_targetIndex.y].gameObject, TweenManager.EaseType.EaseInOutQuad, GamePlayManager.Instance.GetGameCardManager().IndexToPosition( new Vector2 (_pickedIndex.x, _pickedIndex.y) ), 0.15f, new EventHandler( SwipeReturnEnd ) );
				
				/* Change Card */
				CardController tempCard = GamePlayManager.Instance.GetGameCardManager()._cardArray[_pickedIndex.x, _pickedIndex.y]; 
				GamePlayManager.Instance.GetGameCardManager()._cardArray[_pickedIndex.x, _pickedIndex.y] = GamePlayManager.Instance.GetGameCardManager()._cardArray[_targetIndex.x, _targetIndex.y];
				GamePlayManager.Instance.GetGameCardManager()._cardArray[_pickedIndex.x, _pickedIndex.y].SetCardPosition(_pickedIndex.x , _pickedIndex.y);
				GamePlayManager.Instance.GetGameCardManager()._cardArray[_targetIndex.x, _targetIndex.y] = tempCard;
				GamePlayManager.Instance.GetGameCardManager()._cardArray[_targetIndex.x, _targetIndex.y].SetCardPosition(_targetIndex.x , _targetIndex.y);
				
				AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_swap",1);
				
				GamePlayManager.Instance.GetGameCardManager()._cardArray[_pickedIndex.x, _pickedIndex.y].CheckAroundCardLevel();
				GamePlayManager.Instance.GetGameCardManager()._cardArray[_targetIndex.x, _targetIndex.y].CheckAroundCardLevel();
				
				GamePlayManager.Instance.GetGameCardManager().SetCardMoveState(Common.GameCardMoveState.NONE);

				StageUIManager.GetSharedInstance().SetPauseButtonEnable(true);
			}
			else
			{
				// Match kept: rechecks neighbour bonuses at both cells, counts a move in Stage or
				// on the PVE player's turn, and then handles PVE AI timing and the PVP move
				// report.
				GamePlayManager.Instance.GetGameCardManager()._cardArray[_pickedIndex.x, _pickedIndex.y].CheckAroundCardLevel();
				GamePlayManager.Instance.GetGameCardManager()._cardArray[_targetIndex.x, _targetIndex.y].CheckAroundCardLevel();
				
				if(GamePlayManager.Instance.GetGameType() == Common.GameType.PVE
				   && GamePlayManager.Instance.GetPvPTurn() == Common.Phase.PlayerTurn
				   || GamePlayManager.Instance.GetGameType() == Common.GameType.Stage)
				{
					GamePlayManager.Instance.MovePlus();
				}
				
				if(GamePlayManager.Instance.GetGameType() == Common.GameType.PVE)
				{
					StageUIManager.GetSharedInstance().PvPCharacterAnimation(GamePlayManager.Instance.GetPvPTurn(),Common.AnimationState.AttackReady);
					if(GamePlayManager.Instance._isPlayerAI)
					{
						StageUIManager.GetSharedInstance().PvPTimerStartStop(false);
						if(GamePlayManager.Instance.GetPvPTurn() == Common.Phase.PlayerTurn)
						{
							GamePlayManager.Instance._pvpAILiveTime = 0f;
							GamePlayManager.Instance._pveAITurnOutCount = 0;
						}
					}
				}
				
				if(GamePlayManager.Instance.GetGameType() == Common.GameType.PVP)
				{
					StageUIManager.GetSharedInstance().PvPCharacterAnimation(GamePlayManager.Instance.GetPvPTurn(),Common.AnimationState.AttackReady);
					// The flat cell index for the PVP report uses the board height as the row
					// stride; on a 7x7 board, cell (2,3) gives 3*7+2 = 23.
					int pickedindex = (_pickedIndex.y)*GamePlayManager.Instance.GetGameCardManager()._height + _pickedIndex.x;
					int targetindex = (_targetIndex.y)*GamePlayManager.Instance.GetGameCardManager()._height + _targetIndex.x;
					
					Debug.Log("Pickindex "+pickedindex + " target "+targetindex);
					StageUIManager.GetSharedInstance().PvPTimerStartStop(false);
					PvPPlayManager.Instance.MoveCard(pickedindex,targetindex);
				}
			}
		}
	}
	
	/// <summary>
	/// Moves this card's object to another cell for a swap in PVP; the board array is not changed
	/// here.
	/// </summary>
	public void PvPCardSwap(CardPosition targetposition)
	{
		StageUIManager.GetSharedInstance().PvPTimerStartStop(false);
		TweenManager.GetSharedInstance().PositionEase( gameObject, TweenManager.EaseType.EaseInOutQuad, GamePlayManager.Instance.GetGameCardManager().IndexToPosition( new Vector2 (targetposition.x, targetposition.y) ), 0.2f );
	}
	
	/// <summary>
	/// Re-enables input after a rejected swap. In a tutorial the card set is restored through the
	/// tutorial manager unless the current step's timing is BonusTime.
	/// </summary>
	private void SwipeReturnEnd(object sender)
	{
		if(!GamePlayManager.Instance._IsTutorialStage)
		{
			GamePlayManager.Instance.GetGameCardManager().SetEnableAllCards(true);
		}
		else
		{
			if(GameTutorialManager.Instance.GetCurrentItem().timing == TutorialTimingType.BonusTime)
			{
				GamePlayManager.Instance.GetGameCardManager().SetEnableAllCards(true);
			}
			else
			{
				GameTutorialManager.Instance.CurrentCardSet();
			}
		}
	}
	
	/// <summary>
	/// PVP and PVE clear. A locked card takes a hit. Otherwise a UI copy flies to the acting side's
	/// score label for this type, and only the player's turn adds score here. The card itself is
	/// marked not live and set to zero scale at once.
	/// </summary>
	public void PvPTweenMatchingCard(Common.Phase pvp) 
	{
		if (_IsLock)
		{
			ClearLock(_cardPosition,false);
		}
		else
		{
			SetIsLive(false);
			_IsmatchCard = false;
			isPvPTopFollow = true;
			if(pvp == Common.Phase.PlayerTurn)
			{
				PvPTopTarget = StageUIManager.GetSharedInstance()._playerScoreLabelList[_cardType].transform;
				GamePlayManager.Instance.CardScorePlus(_cardType,1);
			}
			else if(pvp == Common.Phase.EnemyTurn)
			{
				PvPTopTarget = StageUIManager.GetSharedInstance()._enemyScoreLabelList[_cardType].transform;
			}

			TweenManager.GetSharedInstance().ScaleEaseStop(gameObject);
			transform.localScale = Vector3.zero;
			GlobalClearCard(0,PvPTopTarget.position);
		}
	}
	
	private void TempScaleCard(object obj)
	{
	}
	
	/// <summary>
	/// Main Stage clear. A locked card takes one ClearLock hit and stays. Otherwise the neighbour
	/// bonus is rechecked, a fire bonus card burns and waits 0.5 s instead of 0.05 s before its
	/// flying copy leaves, score is added, and the card is marked not live. With no mission UI for
	/// its type the card shrinks and MatchingEnd pools it; otherwise a flying copy is made and the
	/// card hides at zero scale.
	/// </summary>
	public void StageTweenMatchingCard() 
	{
		if (_IsLock)
		{
			ClearLock(_cardPosition,false);
		}
		else
		{
			CheckAroundCardLevel();

			float GoalDelayTime = 0.05f;
			if(_IsFireCard)
			{
				EffectManager.GetSharedInstance().FireBurnEffectPlay(transform.position);
				_state = Common.CardState.NORMAL;
				FireGameObjectStop();
				_IsFireCard = false;
				
				GoalDelayTime = 0.5f;
			}
			
			/* Timer Card */
			if(_IsTimerCard)
			{
				// A timer already at zero is not subtracted here; TimerCardBomb also calls
				// AddTimerCardCount(-1).
				if(_TimerCount != 0)
				{
					GamePlayManager.Instance.GetGameCardManager().AddTimerCardCount(-1);
				}
				_IsTimerCard = false;
			}
			
			Vector3 MissionTargetPosition = StageUIManager.GetSharedInstance().GetMissionUIPosition(_cardType);

			SetIsLive(false);
			_IsmatchCard = false;
			
			GamePlayManager.Instance.CardScorePlus(_cardType,1);
			if(MissionTargetPosition == Vector3.zero)
			{
				TweenManager.GetSharedInstance().ScaleEase(gameObject, TweenManager.EaseType.EaseInOutBack, Vector3.zero, 0.4f, new EventHandler (MatchingEnd));
			}
			else
			{
				TweenManager.GetSharedInstance().ScaleEaseStop(gameObject);
				transform.localScale = Vector3.zero;
				GlobalClearCard(GoalDelayTime,MissionTargetPosition);
			}

			if(_IceEffect != null)
			{
				_IceEffect.SetActive(false);
			}
		}
	}

	private void StageScaleTweenEnd(object obj)
	{
		TweenManager.GetSharedInstance().ScaleEase(gameObject, TweenManager.EaseType.EaseInOutQuad, new Vector3(0.2f,0.2f), 0.3f);
	}
	

	
	/// <summary>
	/// Merge clear. Non-root cards give their level to Rootctrl (a fire card resets the root to 1
	/// instead), leave the grid at (-1,-1), are marked not live and move to Targetposition over 0.7
	/// s. Example: a level-1 root absorbing cards of level 1 and 2 ends at level 4. Rootctrl must
	/// be non-null for non-root calls. A locked card takes a hit first and then carries on.
	/// </summary>
	public void SumTweenMatchingCard(bool isRoot, Vector3 Targetposition, CardController Rootctrl = null) 
	{
		if (_IsLock)
		{
			ClearLock(_cardPosition,false);
		}
		if(!isRoot)
		{
			SetIsLive(false);
			_IsmatchCard = false;
			_IsAddEffect = false;
			_cardPosition.SetIndex(-1 , -1);
			if(!_IsFireCard)
			{
				Rootctrl.CardLevelPlus(_level);
			}
			else
			{
				Rootctrl.SetCardLevel(1);
			}
			TweenManager.GetSharedInstance().PositionEase(gameObject, TweenManager.EaseType.EaseInOutQuad, Targetposition, 0.7f, true);
		}
		
		EffectManager.GetSharedInstance().CardBBukEffectPlay(transform.position);
		// SumTweenEnd waits 0.74 s, just after the 0.7 s move.
		StartCoroutine(SumTweenEnd(isRoot));
	}
	
	/// <summary>
	/// The root gets its rest scale and a level-up pop. Other cards are reset, parked at local y
	/// 1000, given level 1 and returned to the manager's pool.
	/// </summary>
	private IEnumerator SumTweenEnd(bool isroot)
	{
		yield return new WaitForSeconds(0.74f);
		
		if(_IsFireCard)
		{
			_state = Common.CardState.NORMAL;
			FireGameObjectStop();
			_IsFireCard = false;
			EffectManager.GetSharedInstance().FireBurnEffectPlay(transform.position);
		}
		if(_Is8CardSize)
		{
			transform.localScale = _Card8Size;
		}
		else
		{
			transform.localScale = Vector3.one;
		}
		
		if(isroot)
		{
			/* 매칭 상태 종료 */
			_IsmatchCard = false;
			CardLevelUpAnimation();
		}
		else
		{
			print("Card Position : "+_cardPosition.x+" Y "+_cardPosition.y);
			_IsFireCard = false;
			isPvPTopFollow = false;
			_IsAddEffect = false;
			
			if(_Is8CardSize)
			{
				transform.localScale = _Card8Size;
			}
			else
			{
				transform.localScale = Vector3.one;
			}
			
			transform.SetLocalPositionY(1000f);
			
			SetHide(true);
			SetIsSelected(false);
			SetCardLevel(1);
			
			_gravityY = _speed;
			
			/* 매칭 상태 종료 */
			_IsmatchCard = false;
			
			GamePlayManager.Instance.GetGameCardManager().AddCardObjectPool(this);
		}
	}
	
	/// <summary>
	/// Egg merge. Non-root cards fly to TargetPosition, and after the delay BirdTweenEnd either
	/// advances the root egg or pools the others.
	/// </summary>
	public void BirdTweenMatchingCard(bool isRoot, Vector3 TargetPosition, float delay = 0.74f)
	{
		if(!isRoot)
		{
			SetIsLive(false);
			_IsmatchCard = false;
			TweenManager.GetSharedInstance().PositionEase( gameObject, TweenManager.EaseType.EaseInOutQuad, TargetPosition, 0.7f, true);
		}
		StartCoroutine(BirdTweenEnd(isRoot,delay));
	}
	
	private IEnumerator BirdTweenEnd(bool isroot ,float delay)
	{
		yield return new WaitForSeconds(delay);
		
		if(isroot)
		{
			// EGG becomes CRASHEGG, and CRASHEGG becomes BIRD. In Stage mode a BIRD clears through
			// StageTweenMatchingCard, so a new egg needs two such hits. This code does not change
			// a BIRD step any further.
			if (_birdEggStep == Common.BirdEggStep.EGG)
			{
				_birdEggStep = Common.BirdEggStep.CRASHEGG;
				transform.rotation = Quaternion.identity;
				AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_turtle1match",1);
			}
			else if (_birdEggStep == Common.BirdEggStep.CRASHEGG)
			{
				AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_turtle2match",1);
				_birdEggStep = Common.BirdEggStep.BIRD;
			}
			
			EffectManager.GetSharedInstance().EggExplosionStep1(transform.position);
			BirdEggSpriteSetting();
			
			if(GamePlayManager.Instance.GetGameType() == Common.GameType.Stage)
			{
				if (_birdEggStep == Common.BirdEggStep.BIRD)
				{
					AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_turtlefinish",1);
					StageTweenMatchingCard();
				}
			}
		}
		else
		{
			if(_Is8CardSize)
			{
				transform.localScale = _Card8Size;
			}
			else
			{
				transform.localScale = Vector3.one;
			}
			
			transform.SetLocalPositionY(1000f);
			
			SetHide(true);
			SetIsSelected(false);
			SetCardLevel(1);

			_gravityY = _speed;
			
			_IsmatchCard = false;
			_IsStepCard = false;
			GamePlayManager.Instance.GetGameCardManager().AddCardObjectPool(this);
		}
	}

	/// <summary>
	/// One-step egg advance without delay, used by bomb explosions. step is the egg's current step,
	/// so the same rules as BirdTweenEnd apply.
	/// </summary>
	public void BirdClear(Common.BirdEggStep step)
	{
		_birdEggStep = step;
		if (_birdEggStep == Common.BirdEggStep.EGG)
		{
			_birdEggStep = Common.BirdEggStep.CRASHEGG;
			transform.rotation = Quaternion.identity;
			AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_turtle1match",1);
		}
		else if (_birdEggStep == Common.BirdEggStep.CRASHEGG)
		{
			AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_turtle2match",1);
			_birdEggStep = Common.BirdEggStep.BIRD;
		}
		
		EffectManager.GetSharedInstance().EggExplosionStep1(transform.position);
		BirdEggSpriteSetting();
		if(GamePlayManager.Instance.GetGameType() == Common.GameType.Stage)
		{
			if (_birdEggStep == Common.BirdEggStep.BIRD)
			{
				AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_turtlefinish",1);
				StageTweenMatchingCard();
			}
		}
	}
	
	/// <summary>
	/// Clear by fire. An unlocked card burns, shrinks after 0.2 s and is pooled by MatchingEnd.
	/// _IsFireCard is set true first, so MatchingEnd skips the Stage mission count for this card.
	/// </summary>
	public void FireMatchingCard()
	{
		if (_IsLock)
		{
			ClearLock(_cardPosition,false);
		}
		else
		{
			AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_firematch",1);
			EffectManager.GetSharedInstance().FireBurnEffectPlay(transform.position);
			
			_state = Common.CardState.NORMAL;
			FireGameObjectStop();
			_IsFireCard = true;
			float delay = 0.2f;
			
			SetIsLive(false);
			_IsmatchCard = false;
			TweenManager.GetSharedInstance().ScaleEaseDelay(gameObject, TweenManager.EaseType.Linear, Vector3.zero, 0.2f, delay, new EventHandler (MatchingEnd));
		}
	}

	/// <summary>
	/// Puts a timer card into its finished state: level 0 with no badge, the Off ring and a 0
	/// label, one timer fewer in the manager's count, and _IsTimerCardEnd set.
	/// </summary>
	public void TimerCardBomb()
	{
		SetCardLevel(0);
		_state = Common.CardState.NORMAL;
		_cardTimerCountLabel.gameObject.SetActive(false);
		_cardTimerCountOffLabel.gameObject.SetActive(true);
		_cardTimerCountOffLabel.text = "0";

		_cardTimerBGOnRoundSprite.gameObject.SetActive(false);
		_cardTimerBGOffRoundSprite.gameObject.SetActive(true);
		_cardTimerLightObject.gameObject.SetActive(true);
		
		GamePlayManager.Instance.GetGameCardManager().AddTimerCardCount(-1);
		
		_IsTimerCardEnd = true;
	}
	
	/// <summary>
	/// Last step of a shrink clear; it returns the card to the manager's pool. In Stage it bumps
	/// the mission UI for the type, using FLowerSpade for all flower tiles 30-34, and skips fire
	/// cards. Outside Stage it needs PvPTopTarget and bounces that label's Label_DemageCount child.
	/// It then resets scale, level, falling speed and flags.
	/// </summary>
	public void MatchingEnd(System.Object obj) 
	{
		if(GamePlayManager.Instance.GetGameType() == Common.GameType.Stage)
		{
			if(!_IsFireCard)
			{
				if((int)_cardType >= 30 && (int)_cardType <= 34)
				{
					StageUIManager.GetSharedInstance().SetMissionPlusCount(Common.CardType.FLowerSpade);
				}
				else
				{
					StageUIManager.GetSharedInstance().SetMissionPlusCount(_cardType);
				}
			}
		}
		else
		{
			if(GamePlayManager.Instance.GetGameType() == Common.GameType.PVE)
			{
				EffectManager.GetSharedInstance().MissionAddGoalPlay(PvPTopTarget.position);
			}
			else if(GamePlayManager.Instance.GetGameType() == Common.GameType.PVP)
			{
				EffectManager.GetSharedInstance().MissionAddGoalPlay(PvPTopTarget.position);
			}
			
			GameObject Label_DemageCount =  PvPTopTarget.FindChild("Label_DemageCount").gameObject;
			Label_DemageCount.GetComponent<Animation>()["UI_Position_YBounce"].time = 0;
			Label_DemageCount.GetComponent<Animation>().Play("UI_Position_YBounce");
			
		}
		
		_IsFireCard = false;
		isPvPTopFollow = false;
		if(_Is8CardSize)
		{
			transform.localScale = _Card8Size;
		}
		else
		{
			transform.localScale = Vector3.one;
		}
		SetHide(true);
		SetIsSelected(false);
		SetCardLevel(1);
		
		_gravityY = _speed;
		/* 매칭 상태 종료 */
		_IsmatchCard = false;
		
		_FlowerAllObject.SetActive(false);
		
		GamePlayManager.Instance.GetGameCardManager().AddCardObjectPool(this);
	}
	
	public bool GetIsDropDownTween()
	{
		return _isDropDownTween;
	}
	
	public void SetIsEnable(bool enable)
	{
		_isEnable = enable;
	}
	
	public bool GetIsEnable()
	{
		return _isEnable;
	}
	/// <summary>
	/// Marking a card as matched rechecks its JangSueng bonus.
	/// </summary>
	public void SetIsMatch(bool match)
	{
		_IsmatchCard = match;
		if(_IsmatchCard)
		{
			CheckAroundCardLevel();
		}
	}
	
	public bool GetIsMatchCard()
	{
		return _IsmatchCard;
	}
	
	/// <summary>
	/// Starts a newly spawned card's fall: its first waypoint is the top row of its column, and the
	/// falling flag lets Update move it at once.
	/// </summary>
	public void TweenCreateDropDownNew()
	{
		_isDropDownTween = true;
		if(_Is8CardSize)
		{
			transform.localScale = _Card8Size;
		}
		else
		{
			transform.localScale = Vector3.one;
		}
		
		_dropPositionList.Add(GamePlayManager.Instance.GetGameCardManager().IndexToPosition( new Vector2 (_cardPosition.x, 0) ));
	}
	
	/// <summary>
	/// One settling step. It looks for one empty cell for this card and, if it finds one, swaps the
	/// card there in the board array and adds a waypoint. An empty cell is a non-null, unlocked
	/// entry whose card is not live. Straight down is tried first. A diagonal below-left or
	/// below-right is used only when side neighbours are null, locked or dead and the manager's
	/// IsSideLockAndEmptyPuzzle2 returns a cell that passes further checks. When nothing is found
	/// and waypoints exist, the fall starts.
	/// </summary>
	public void TweenDropDownNew()
	{
		CardPosition Emptycard =  new CardPosition(-1,-1);
		CardController[,] Cardarray = GameCardManager.Instance._cardArray;
		
		float delay = 0.1f;
		// Cards already falling, dead or locked do not move here.
		if(_isDropDownTween)
		{
			return;
		}
		
		if(!_isLiveCard)
		{
			return;
		}
		
		if(_IsLock)
		{
			return;
		}
		
		// Row 0 at a board edge checks only straight down or one diagonal, since the other side is
		// off the board.
		if(_cardPosition.y == 0)
		{
			if(_cardPosition.x == 0)
			{
				if(Cardarray[_cardPosition.x, _cardPosition.y + 1] != null && !Cardarray[_cardPosition.x, _cardPosition.y + 1].GetIsLock() && !Cardarray[_cardPosition.x, _cardPosition.y + 1].GetIsLive())
				{
					if(!Cardarray[_cardPosition.x, _cardPosition.y + 1].GetIsLive())
						Emptycard.SetIndex(_cardPosition.x, _cardPosition.y + 1);
				}
				else if(Cardarray[_cardPosition.x + 1, _cardPosition.y + 1] != null)
				{
					// Corner diagonal: taken only when the side cell is null or locked and the
					// diagonal card is not live.
					if(Cardarray[_cardPosition.x + 1, _cardPosition.y] == null || (Cardarray[_cardPosition.x + 1, _cardPosition.y] != null && Cardarray[_cardPosition.x + 1, _cardPosition.y].GetIsLock()))
					{
						if (!Cardarray[_cardPosition.x + 1, _cardPosition.y+1].GetIsLive())
							Emptycard.SetIndex(_cardPosition.x + 1, _cardPosition.y + 1);
					}
				}
			}
			else if(_cardPosition.x == GamePlayManager.Instance.GetGameCardManager()._width -1 )
			{
				if(Cardarray[_cardPosition.x, _cardPosition.y + 1] != null && !Cardarray[_cardPosition.x, _cardPosition.y + 1].GetIsLock() && !Cardarray[_cardPosition.x, _cardPosition.y + 1].GetIsLive())
				{
					if(!Cardarray[_cardPosition.x, _cardPosition.y + 1].GetIsLive())
						Emptycard.SetIndex(_cardPosition.x, _cardPosition.y + 1);
				}
				else if(Cardarray[_cardPosition.x - 1, _cardPosition.y + 1] != null)
				{
					if(Cardarray[_cardPosition.x - 1, _cardPosition.y] == null || (Cardarray[_cardPosition.x - 1, _cardPosition.y] != null && Cardarray[_cardPosition.x - 1, _cardPosition.y].GetIsLock()))
					{
						if (!Cardarray[_cardPosition.x - 1, _cardPosition.y+1].GetIsLive())
							Emptycard.SetIndex(_cardPosition.x - 1, _cardPosition.y + 1);
					}
				}
			}
			else
			{
				if(Cardarray[_cardPosition.x, _cardPosition.y + 1] != null && !Cardarray[_cardPosition.x, _cardPosition.y + 1].GetIsLock() && !Cardarray[_cardPosition.x, _cardPosition.y + 1].GetIsLive())
				{
					Emptycard.SetIndex(_cardPosition.x, _cardPosition.y + 1);
				}
				else if(_cardPosition.x-1 >= 0
				        && _cardPosition.x+1 < GamePlayManager.Instance.GetGameCardManager()._width)
				{
					// A side cell counts as blocked when it is null, locked or not live; && binds
					// before ||, so this reads null || (non-null && locked) || not live.
					if((Cardarray[_cardPosition.x - 1, _cardPosition.y] == null ||
					   (Cardarray[_cardPosition.x - 1, _cardPosition.y] != null && Cardarray[_cardPosition.x - 1, _cardPosition.y].GetIsLock() || !Cardarray[_cardPosition.x - 1, _cardPosition.y].GetIsLive())) &&
					   (Cardarray[_cardPosition.x + 1, _cardPosition.y] == null ||
					   (Cardarray[_cardPosition.x + 1, _cardPosition.y] != null && Cardarray[_cardPosition.x + 1, _cardPosition.y].GetIsLock() || !Cardarray[_cardPosition.x + 1, _cardPosition.y].GetIsLive())))
					{
						if(Cardarray[_cardPosition.x - 1, _cardPosition.y + 1] != null && !Cardarray[_cardPosition.x - 1, _cardPosition.y + 1].GetIsLock() && !Cardarray[_cardPosition.x - 1, _cardPosition.y + 1].GetIsLive())
						{
							// The manager's result must exist. If it lies in this card's row, the
							// diagonal is taken. Otherwise the cell below the result must be on
							// the board and either null, or not live with a second manager check
							// on this card's cell also returning a cell.
							CardPosition Enablecard = GamePlayManager.Instance.GetGameCardManager().IsSideLockAndEmptyPuzzle2(_cardPosition.x - 1, _cardPosition.y + 1);
							if(Enablecard != null)
							{
								if(Enablecard.y == _cardPosition.y)
								{
									Emptycard.SetIndex(_cardPosition.x - 1, _cardPosition.y + 1);
								}
								else
								{
									if(Enablecard.y + 1 < GamePlayManager.Instance.GetGameCardManager()._height)
									{
										if(Cardarray[Enablecard.x, Enablecard.y+1] == null || 
										         (Cardarray[Enablecard.x, Enablecard.y+1] != null && !Cardarray[Enablecard.x, Enablecard.y+1].GetIsLive() &&
										 GamePlayManager.Instance.GetGameCardManager().IsSideLockAndEmptyPuzzle2(_cardPosition.x, _cardPosition.y) != null))
										{
											Emptycard.SetIndex(_cardPosition.x - 1, _cardPosition.y + 1);
										}
									}
								}
							}
						}
						else if(Cardarray[_cardPosition.x + 1, _cardPosition.y + 1] != null && !Cardarray[_cardPosition.x + 1, _cardPosition.y + 1].GetIsLock() && !Cardarray[_cardPosition.x + 1, _cardPosition.y + 1].GetIsLive())
						{
							CardPosition Enablecard = GamePlayManager.Instance.GetGameCardManager().IsSideLockAndEmptyPuzzle2(_cardPosition.x + 1, _cardPosition.y + 1);
							
							if(Enablecard != null)
							{
								if(Enablecard.y == _cardPosition.y)
								{
									Emptycard.SetIndex(_cardPosition.x + 1, _cardPosition.y + 1);
								}
								else
								{
									if(Enablecard.y + 1 < GamePlayManager.Instance.GetGameCardManager()._height)
									{
										if(Cardarray[Enablecard.x, Enablecard.y+1] == null || 
										         (Cardarray[Enablecard.x, Enablecard.y+1] != null && !Cardarray[Enablecard.x, Enablecard.y+1].GetIsLive() &&
										 GamePlayManager.Instance.GetGameCardManager().IsSideLockAndEmptyPuzzle2(_cardPosition.x, _cardPosition.y) != null))
										{
											Emptycard.SetIndex(_cardPosition.x + 1, _cardPosition.y + 1);
										}
									}
								}
							}
						}
					}
					else
					{
						// When only one side is blocked, the diagonal on that side is tried, left
						// first.
						if(Cardarray[_cardPosition.x - 1, _cardPosition.y] == null ||
						   (Cardarray[_cardPosition.x - 1, _cardPosition.y] != null && Cardarray[_cardPosition.x - 1, _cardPosition.y].GetIsLock() || !Cardarray[_cardPosition.x - 1, _cardPosition.y].GetIsLive()))
						{
							CardPosition Enablecard = GamePlayManager.Instance.GetGameCardManager().IsSideLockAndEmptyPuzzle2(_cardPosition.x - 1, _cardPosition.y + 1);
							if(Cardarray[_cardPosition.x - 1, _cardPosition.y + 1] != null && !Cardarray[_cardPosition.x - 1, _cardPosition.y + 1].GetIsLock() && !Cardarray[_cardPosition.x - 1, _cardPosition.y + 1].GetIsLive() && Enablecard != null)
							{
								if(Enablecard.y == _cardPosition.y)
								{
									Emptycard.SetIndex(_cardPosition.x - 1, _cardPosition.y + 1);
								}
								else
								{
									if(Enablecard.y + 1 < GamePlayManager.Instance.GetGameCardManager()._height)
									{
										if(Cardarray[Enablecard.x, Enablecard.y+1] == null || 
										         (Cardarray[Enablecard.x, Enablecard.y+1] != null && !Cardarray[Enablecard.x, Enablecard.y+1].GetIsLive() &&
										 GamePlayManager.Instance.GetGameCardManager().IsSideLockAndEmptyPuzzle2(_cardPosition.x, _cardPosition.y) != null))
										{
											Emptycard.SetIndex(_cardPosition.x - 1, _cardPosition.y + 1);
										}
									}
								}
							}
						}
						else if(Cardarray[_cardPosition.x + 1, _cardPosition.y] == null ||
						        (Cardarray[_cardPosition.x + 1, _cardPosition.y] != null && Cardarray[_cardPosition.x + 1, _cardPosition.y].GetIsLock() || !Cardarray[_cardPosition.x + 1, _cardPosition.y].GetIsLive()))
						{
							CardPosition Enablecard = GamePlayManager.Instance.GetGameCardManager().IsSideLockAndEmptyPuzzle2(_cardPosition.x + 1, _cardPosition.y + 1);
							if(Cardarray[_cardPosition.x + 1, _cardPosition.y + 1] != null && !Cardarray[_cardPosition.x + 1, _cardPosition.y + 1].GetIsLock() && !Cardarray[_cardPosition.x + 1, _cardPosition.y + 1].GetIsLive() && Enablecard != null)
							{
								if(Enablecard.y == _cardPosition.y)
								{
									Emptycard.SetIndex(_cardPosition.x + 1, _cardPosition.y + 1);
								}
								else
								{
									if(Enablecard.y + 1 < GamePlayManager.Instance.GetGameCardManager()._height)
									{
										if(Cardarray[Enablecard.x, Enablecard.y+1] == null || 
										         (Cardarray[Enablecard.x, Enablecard.y+1] != null && !Cardarray[Enablecard.x, Enablecard.y+1].GetIsLive() &&
										 GamePlayManager.Instance.GetGameCardManager().IsSideLockAndEmptyPuzzle2(_cardPosition.x, _cardPosition.y) != null))
										{
											Emptycard.SetIndex(_cardPosition.x + 1, _cardPosition.y + 1);
										}
									}
								}
							}
						}
					}
				}
			}
		}
		else if(_cardPosition.y != GamePlayManager.Instance.GetGameCardManager()._height-1)
		{
			// Middle rows follow the same rules. The last row (y == height-1) has no branch, so a
			// bottom card does not move here.
			if(Cardarray[_cardPosition.x, _cardPosition.y + 1] != null && !Cardarray[_cardPosition.x, _cardPosition.y + 1].GetIsLock() && !Cardarray[_cardPosition.x, _cardPosition.y + 1].GetIsLive())
			{
				Emptycard.SetIndex(_cardPosition.x, _cardPosition.y + 1);
			}
			else if(_cardPosition.x == 0)
			{
				if(Cardarray[_cardPosition.x + 1, _cardPosition.y] == null || 
				   (Cardarray[_cardPosition.x + 1, _cardPosition.y] != null && Cardarray[_cardPosition.x + 1, _cardPosition.y].GetIsLock() || !Cardarray[_cardPosition.x + 1, _cardPosition.y].GetIsLive()))
				{
					CardPosition Enablecard = GamePlayManager.Instance.GetGameCardManager().IsSideLockAndEmptyPuzzle2(_cardPosition.x + 1, _cardPosition.y + 1);
					if(Cardarray[_cardPosition.x + 1, _cardPosition.y + 1] != null && !Cardarray[_cardPosition.x + 1, _cardPosition.y + 1].GetIsLock() && !Cardarray[_cardPosition.x + 1, _cardPosition.y + 1].GetIsLive() && Enablecard != null)
					{
						if(Enablecard.y == _cardPosition.y)
						{
							Emptycard.SetIndex(_cardPosition.x + 1, _cardPosition.y + 1);
						}
						else
						{
							if(Enablecard.y + 1 < GamePlayManager.Instance.GetGameCardManager()._height)
							{
								if(Cardarray[Enablecard.x, Enablecard.y+1] == null || 
								         (Cardarray[Enablecard.x, Enablecard.y+1] != null && !Cardarray[Enablecard.x, Enablecard.y+1].GetIsLive() &&
								 GamePlayManager.Instance.GetGameCardManager().IsSideLockAndEmptyPuzzle2(_cardPosition.x, _cardPosition.y) != null))
								{
									Emptycard.SetIndex(_cardPosition.x + 1, _cardPosition.y + 1);
								}
							}
						}
					}
				}
			}
			else if(_cardPosition.x == GamePlayManager.Instance.GetGameCardManager()._width -1 )
			{
				if(Cardarray[_cardPosition.x - 1, _cardPosition.y] == null || 
				   (Cardarray[_cardPosition.x - 1, _cardPosition.y] != null && Cardarray[_cardPosition.x - 1, _cardPosition.y].GetIsLock() || !Cardarray[_cardPosition.x - 1, _cardPosition.y].GetIsLive()))
				{
					CardPosition Enablecard = GamePlayManager.Instance.GetGameCardManager().IsSideLockAndEmptyPuzzle2(_cardPosition.x - 1, _cardPosition.y + 1);
					if(Cardarray[_cardPosition.x - 1, _cardPosition.y + 1] != null && !Cardarray[_cardPosition.x - 1, _cardPosition.y + 1].GetIsLock() && !Cardarray[_cardPosition.x - 1, _cardPosition.y + 1].GetIsLive() && Enablecard != null)
					{
						if(Enablecard.y == _cardPosition.y)
						{
							Emptycard.SetIndex(_cardPosition.x - 1, _cardPosition.y + 1);
						}
						else
						{
							if(Enablecard.y + 1 < GamePlayManager.Instance.GetGameCardManager()._height)
							{
								if(Cardarray[Enablecard.x, Enablecard.y+1] == null || 
								         (Cardarray[Enablecard.x, Enablecard.y+1] != null && !Cardarray[Enablecard.x, Enablecard.y+1].GetIsLive() &&
								 GamePlayManager.Instance.GetGameCardManager().IsSideLockAndEmptyPuzzle2(_cardPosition.x, _cardPosition.y) != null))
								{
									Emptycard.SetIndex(_cardPosition.x - 1, _cardPosition.y + 1);
								}
							}
						}
					}
				}
			}
			else
			{
				if(_cardPosition.x-1 >= 0
				   && _cardPosition.x+1 < GamePlayManager.Instance.GetGameCardManager()._width)
				{
					if((Cardarray[_cardPosition.x - 1, _cardPosition.y] == null || 
					   (Cardarray[_cardPosition.x - 1, _cardPosition.y] != null && Cardarray[_cardPosition.x - 1, _cardPosition.y].GetIsLock() || !Cardarray[_cardPosition.x - 1, _cardPosition.y].GetIsLive())) &&
					   (Cardarray[_cardPosition.x + 1, _cardPosition.y] == null || 
					   (Cardarray[_cardPosition.x + 1, _cardPosition.y] != null && Cardarray[_cardPosition.x + 1, _cardPosition.y].GetIsLock() || !Cardarray[_cardPosition.x + 1, _cardPosition.y].GetIsLive())))
					{
						if(Cardarray[_cardPosition.x - 1, _cardPosition.y + 1] != null && !Cardarray[_cardPosition.x - 1, _cardPosition.y + 1].GetIsLock() && !Cardarray[_cardPosition.x - 1, _cardPosition.y + 1].GetIsLive())
						{
							CardPosition Enablecard = GamePlayManager.Instance.GetGameCardManager().IsSideLockAndEmptyPuzzle2(_cardPosition.x - 1, _cardPosition.y + 1);
							if(Enablecard != null)
							{
								if(Enablecard.y == _cardPosition.y)
								{
									Emptycard.SetIndex(_cardPosition.x - 1, _cardPosition.y + 1);
								}
								else
								{
									if(Enablecard.y + 1 < GamePlayManager.Instance.GetGameCardManager()._height)
									{
										if(Cardarray[Enablecard.x, Enablecard.y+1] == null || 
										         (Cardarray[Enablecard.x, Enablecard.y+1] != null && !Cardarray[Enablecard.x, Enablecard.y+1].GetIsLive() &&
										 GamePlayManager.Instance.GetGameCardManager().IsSideLockAndEmptyPuzzle2(_cardPosition.x, _cardPosition.y) != null))
										{
											Emptycard.SetIndex(_cardPosition.x - 1, _cardPosition.y + 1);
										}
									}
								}
							}
						}
						else if(Cardarray[_cardPosition.x + 1, _cardPosition.y + 1] != null && !Cardarray[_cardPosition.x + 1, _cardPosition.y + 1].GetIsLock() && !Cardarray[_cardPosition.x + 1, _cardPosition.y + 1].GetIsLive())
						{
							CardPosition Enablecard = GamePlayManager.Instance.GetGameCardManager().IsSideLockAndEmptyPuzzle2(_cardPosition.x + 1, _cardPosition.y + 1);
							
							if(Enablecard != null)
							{
								if(Enablecard.y == _cardPosition.y)
								{
									Emptycard.SetIndex(_cardPosition.x + 1, _cardPosition.y + 1);
								}
								else
								{
									if(Enablecard.y + 1 < GamePlayManager.Instance.GetGameCardManager()._height)
									{
										if(Cardarray[Enablecard.x, Enablecard.y+1] == null || 
										         (Cardarray[Enablecard.x, Enablecard.y+1] != null && !Cardarray[Enablecard.x, Enablecard.y+1].GetIsLive() &&
										 GamePlayManager.Instance.GetGameCardManager().IsSideLockAndEmptyPuzzle2(_cardPosition.x, _cardPosition.y) != null))
										{
											Emptycard.SetIndex(_cardPosition.x + 1, _cardPosition.y + 1);
										}
									}
								}
							}
						}
					}
					else
					{
						if(Cardarray[_cardPosition.x - 1, _cardPosition.y] == null ||
						   (Cardarray[_cardPosition.x - 1, _cardPosition.y] != null && Cardarray[_cardPosition.x - 1, _cardPosition.y].GetIsLock() || !Cardarray[_cardPosition.x - 1, _cardPosition.y].GetIsLive()))
						{
							CardPosition Enablecard = GamePlayManager.Instance.GetGameCardManager().IsSideLockAndEmptyPuzzle2(_cardPosition.x - 1, _cardPosition.y + 1);
							if(Cardarray[_cardPosition.x - 1, _cardPosition.y + 1] != null && !Cardarray[_cardPosition.x - 1, _cardPosition.y + 1].GetIsLock() && !Cardarray[_cardPosition.x - 1, _cardPosition.y + 1].GetIsLive() && Enablecard != null)
							{
								if(Enablecard.y == _cardPosition.y)
								{
									Emptycard.SetIndex(_cardPosition.x - 1, _cardPosition.y + 1);
								}
								else
								{
									if(Enablecard.y + 1 < GamePlayManager.Instance.GetGameCardManager()._height)
									{
										if(Cardarray[Enablecard.x, Enablecard.y+1] == null ||
										         (Cardarray[Enablecard.x, Enablecard.y+1] != null && !Cardarray[Enablecard.x, Enablecard.y+1].GetIsLive() &&
										 GamePlayManager.Instance.GetGameCardManager().IsSideLockAndEmptyPuzzle2(_cardPosition.x, _cardPosition.y) != null))
										{
											Emptycard.SetIndex(_cardPosition.x - 1, _cardPosition.y + 1);
										}
									}
								}
							}
						}
						else if(Cardarray[_cardPosition.x + 1, _cardPosition.y] == null ||
						        (Cardarray[_cardPosition.x + 1, _cardPosition.y] != null && Cardarray[_cardPosition.x + 1, _cardPosition.y].GetIsLock() || !Cardarray[_cardPosition.x + 1, _cardPosition.y].GetIsLive()))
						{
							CardPosition Enablecard = GamePlayManager.Instance.GetGameCardManager().IsSideLockAndEmptyPuzzle2(_cardPosition.x + 1, _cardPosition.y + 1);
							if(Cardarray[_cardPosition.x + 1, _cardPosition.y + 1] != null && !Cardarray[_cardPosition.x + 1, _cardPosition.y + 1].GetIsLock() && !Cardarray[_cardPosition.x + 1, _cardPosition.y + 1].GetIsLive() && Enablecard != null)
							{
								if(Enablecard.y == _cardPosition.y)
								{
									Emptycard.SetIndex(_cardPosition.x + 1, _cardPosition.y + 1);
								}
								else
								{
									if(Enablecard.y + 1 < GamePlayManager.Instance.GetGameCardManager()._height)
									{
										if(Cardarray[Enablecard.x, Enablecard.y+1] == null || 
										         (Cardarray[Enablecard.x, Enablecard.y+1] != null && !Cardarray[Enablecard.x, Enablecard.y+1].GetIsLive() &&
										 GamePlayManager.Instance.GetGameCardManager().IsSideLockAndEmptyPuzzle2(_cardPosition.x, _cardPosition.y) != null))
										{
											Emptycard.SetIndex(_cardPosition.x + 1, _cardPosition.y + 1);
										}
									}
								}
							}
						}
					}
				}
			}
		}
		
		if(Emptycard.x != -1)
		{
			// Found: the card is squashed to 0.7 x 0.85 while falling, placed in the empty cell,
			// and the dead card takes its old cell, with both positions updated.
			transform.localScale = new Vector3(0.7f,0.85f,1);
			CardPosition temp = new CardPosition(_cardPosition.x, _cardPosition.y);
			CardController tempary = Cardarray[Emptycard.x, Emptycard.y];
			GamePlayManager.Instance.GetGameCardManager()._cardArray[Emptycard.x, Emptycard.y] = this;
			GamePlayManager.Instance.GetGameCardManager()._cardArray[_cardPosition.x, _cardPosition.y] = tempary;
			tempary.SetCardPosition(temp);
			SetCardPosition(Emptycard);
			
			_dropPositionList.Add(GamePlayManager.Instance.GetGameCardManager().IndexToPosition( new Vector2 (Emptycard.x, Emptycard.y) ));
		}
		else
		{
			// Nothing more to move into: if earlier calls added waypoints, the fall starts.
			if(_dropPositionList.Count != 0)
			{
				_isDropDownTween = true;
			}
		}
	}
	
	
	/// <summary>
	/// Records a target cell and its position, squashes the card and sets the falling flag so
	/// Update walks _dropPositionList. With an empty list, Update goes straight to its landing
	/// branch.
	/// </summary>
	public void TweenDropDown(Vector2 targetPosition, float delay)
	{
		_isDropDownTween = true;
		TweenManager.EaseType easetype = TweenManager.EaseType.EaseOutCubic;

		_DropTargetCardPosition = targetPosition;
		_DropTargetPosition = GamePlayManager.Instance.GetGameCardManager().IndexToPosition( targetPosition );
		_tempDropDurationTime = 0.0f;
		
		transform.localScale = new Vector3(0.7f,0.85f,1);
		
		float newSpeedDuration = 0.4f;

		if(targetPosition.y == 0)
		{
			newSpeedDuration = 0.05f;
		}
		else
		{
			newSpeedDuration = Mathf.Abs(targetPosition.y - _cardPosition.y) *0.05f;
		}
	}
	
	/// <summary>
	/// Tweens to _DropTargetPosition and then calls DropDownEnd. Duration is 0.3 s when the target
	/// is row 0, otherwise 0.15 s per row measured from tempCardPosition.y + 1, or 0.4 s if
	/// tempCardPosition is null. Example: target row 5 from y 1 gives |5 - 2| x 0.15 = 0.45 s.
	/// </summary>
	private void DropLeftRightEnd(System.Object obj)
	{
		float newSpeedDuration = 0.4f;
		if(_DropTargetCardPosition.y == 0)
		{
			newSpeedDuration = 0.3f;
		}
		else
		{
			if(tempCardPosition != null)
			{
				newSpeedDuration = Mathf.Abs(_DropTargetCardPosition.y - (tempCardPosition.y+1)) *0.15f;
			}
		} 
		
		print("Time 1 : "+newSpeedDuration+" targetposition : "+_DropTargetCardPosition.x+"Y : "+_DropTargetCardPosition.y+ " Card "+_cardPosition.x+" Y "+_cardPosition.y);
		TweenManager.GetSharedInstance().PositionEase( gameObject, TweenManager.EaseType.EaseOutSine, _DropTargetPosition , newSpeedDuration, new EventHandler( DropDownEnd ) );
	}
	
	/// <summary>
	/// Ends a tween-driven fall: clears the falling state and waypoints, then bounces to 1.1, and
	/// DropScaleEnd settles back.
	/// </summary>
	private void DropDownEnd(System.Object obj)
	{
		_isDropDownTween = false;
		_dropPositionList.Clear();
		
		CardController[,] Cardarray = GameCardManager.Instance._cardArray;
		CardPosition Emptycard =  new CardPosition(-1,-1);
		
		TweenManager.GetSharedInstance().ScaleEase(gameObject, TweenManager.EaseType.EaseOutBounce, new Vector3(1.1f,1.1f,1), 0.1f, new EventHandler(DropScaleEnd));
	}
	

	
	/// <summary>
	/// Rechecks the JangSueng bonus at the landing cell and eases back to the rest scale.
	/// </summary>
	private void DropScaleEnd(object obj)
	{
		CheckAroundCardLevel();
		
		if(_Is8CardSize)
		{
			TweenManager.GetSharedInstance().ScaleEase(gameObject, TweenManager.EaseType.EaseOutBounce, _Card8Size, 0.1f);
		}
		else
		{
			TweenManager.GetSharedInstance().ScaleEase(gameObject, TweenManager.EaseType.EaseOutBounce, new Vector3(1.0f,1.0f,1), 0.1f);
		}
	}
	
	/// <summary>
	/// Places the hint in effect space over the card for two seconds; GuideEffectStop or Update can
	/// hide it sooner.
	/// </summary>
	public void PlayGuideEffect()
	{
		_GuideEffect.transform.position = EffectManager.GetSharedInstance().GetEffectFromTk2DPosition(transform.position);
		_GuideEffect.SetActive(true);
		StartCoroutine(EndGuideEffect());
	}
	
	private IEnumerator EndGuideEffect()
	{
		yield return new WaitForSeconds(2.0f);
		_GuideEffect.SetActive(false);
	}
	
	public void GuideEffectStop()
	{
		_GuideEffect.SetActive(false);
	}
	
	/// <summary>
	/// Callback for each wobble tween. After the sixth one (step reaches 6), the timer and step
	/// reset and the rotation is squared, so the next wobble waits eggMoveTime again.
	/// </summary>
	private void EggTweenMoveEnd(object obj)
	{
		eggMoveStep ++;
		eggIsMoveAni = false;
		if(eggMoveStep == 6)
		{
			eggMoveDuration = 0;
			eggMoveStep = 0;
			transform.rotation = Quaternion.identity;
		}
	}
	
	/// <summary>
	/// Attaches an NGUI flame under the UI Root, placed by converting the card's tk2d world point
	/// to screen space and then to NGUI world space. In tutorials its widgets get depths from 550
	/// upward.
	/// </summary>
	public void SetFireGameObject(GameObject obj)
	{
		_FireObject = obj;
		_FireObject.transform.parent = _uiRoot;
		_FireObject.transform.position = UICamera.mainCamera.ScreenToWorldPoint(_tk2dCamera.WorldToScreenPoint(transform.position));
		_FireObject.transform.localScale = new Vector3(1.2f,1.2f);
		
		if(GamePlayManager.Instance._IsTutorialStage)
		{
			UIWidget[] Widgets = _FireObject.GetComponentsInChildren<UIWidget>();
			for(int i = 0 ; i < Widgets.Length; ++i)
			{
				Widgets[i].depth = 550 + i;
			}
		}
	}
	
	/// <summary>
	/// Hides the flame and drops the reference; the object itself stays in the scene, inactive.
	/// </summary>
	private void FireGameObjectStop()
	{
		if(_FireObject != null)
		{
			_FireObject.SetActive(false);
			_FireObject = null;
		}
	}
	
	/// <summary>
	/// Gives a plain, live, non-timer card a +2 level bonus while it has a JangSueng neighbour, and
	/// removes the bonus when the neighbour is gone. _IsAddEffect records whether the bonus is on,
	/// so repeated checks do not stack. Example: level 1 next to JangSueng becomes 3, and after the
	/// card moves away it returns to 1.
	/// </summary>
	private void CheckAroundCardLevel()
	{
		if(((int)_cardType >= 0 && (int)_cardType <= 4) && _isLiveCard == true && !_IsTimerCard)
		{
			bool beforeAddEffect = _IsAddEffect;
			_IsAddEffect = AroundCardLevelEffect(); 
			
			if(!beforeAddEffect)
			{
				if(_IsAddEffect)
				{
					CardLevelPlus(2);
				}
			}
			else
			{
				if(!_IsAddEffect)
				{
					CardLevelMinus(2);
				}
			}
		}
	}
	
	/// <summary>
	/// Per-frame driver: keeps the flame over the card, moves falling cards, refreshes the badge
	/// and runs the state-based effects.
	/// </summary>
	void Update()
	{
		// While a swipe is armed the flame is not moved here, though the falling branch below
		// still moves it.
		if(!_isSwipe && _FireObject != null)
		{
			_FireObject.transform.position = UICamera.mainCamera.ScreenToWorldPoint(_tk2dCamera.WorldToScreenPoint(transform.position));
			
		}
		
		if(_isDropDownTween)
		{
			if(_currentDropPosition < _dropPositionList.Count)
			{
				_DropTargetPosition = _dropPositionList[_currentDropPosition];
				// Each frame, x eases toward the waypoint by _speed x deltaTime of the gap and y
				// drops by _gravityY, which then grows. Example at _speed 20 and 60 fps: the first
				// frame drops 20 units and _gravityY becomes about 20.33.
				transform.localPosition = new Vector3(Mathf.Lerp(transform.localPosition.x, _DropTargetPosition.x , _speed * Time.deltaTime),transform.localPosition.y - _gravityY,transform.localPosition.z);
				if(_FireObject != null)
				{
					_FireObject.transform.position =  UICamera.mainCamera.ScreenToWorldPoint(_tk2dCamera.WorldToScreenPoint(transform.position));
				}
				_gravityY += _speed * Time.deltaTime;
				
				// The arrival test is one-sided, so overshooting below the waypoint also counts.
				// The card snaps to the waypoint and moves on to the next, and the object is
				// renamed after its cell.
				if(transform.localPosition.y - _DropTargetPosition.y <= 0.1f)
				{
					_currentDropPosition++;
					transform.localPosition = new Vector3(_DropTargetPosition.x, _DropTargetPosition.y ,_DropTargetPosition.z);
					name = "Card"+_cardPosition.x+"_"+_cardPosition.y;
				}
			}
			else
			{
				// Last waypoint done: the fall resets, the badge and bonus are refreshed, and the
				// card bounces unless it landed in row 0.
				_currentDropPosition = 0;
				_dropPositionList.Clear();
				_isDropDownTween = false;

				CardLevelRefresh();
				CheckAroundCardLevel();
				if(_cardPosition.y != 0)
				{
					_gravityY = _speed;
					TweenManager.GetSharedInstance().ScaleEase(gameObject, TweenManager.EaseType.EaseOutBounce, new Vector3(1.1f,1.1f,1), 0.1f, new EventHandler(DropScaleEnd));
				}
				
				if(_FireObject != null)
				{
					_FireObject.transform.position = UICamera.mainCamera.ScreenToWorldPoint(_tk2dCamera.WorldToScreenPoint(transform.position));
				}
			}
		}
		
		if(!_isHide)
		{
			CardLevelRefresh();
		}
		
		if(GamePlayManager.Instance.GetGameState() == Common.GameState.GamePlay)
		{
				// The hint is hidden while cards are moving.
				if(GamePlayManager.Instance.GetGameCardManager().GetGameCardMoveState() != Common.GameCardMoveState.NONE)
				{
					GuideEffectStop();
				}
				
				// Ice shimmer for spawn codes 10-14 while the card is locked. After
				// _iceEffectDelayTime the effect shows for _iceEffectTime (3 s), then hides, and a
				// new delay of 3 to 8 s starts.
				if(((int)_originalType >= 10 && (int)_originalType <= 14) && _isLiveCard && _IsLock && _isHide && !_isBackFront) // Ice
				{
					_iceEffectDelayDuration +=Time.deltaTime;
					if(_iceEffectDelayDuration > _iceEffectDelayTime)
					{
						_iceEffectDuration +=Time.deltaTime;
						if(GamePlayManager.Instance.GetGameState() == Common.GameState.GamePlay)
						{
							_IceEffect.SetActive(true);
						}
						if(_iceEffectDuration > _iceEffectTime)
						{
							_IceEffect.SetActive(false);
							_iceEffectDuration = 0;
							_iceEffectDelayDuration = 0;
							_iceEffectDelayTime = UnityEngine.Random.Range(3.0f,8.0f);
						}
					}
				}
				else if(_cardType == Common.CardType.BirdEgg  && _isLiveCard && _isHide && !_isBackFront)  // BirdEgg
				{
					// Eggs wobble only at EGG; later steps hold a square rotation.
					if(_birdEggStep == Common.BirdEggStep.EGG)
					{
						eggMoveDuration += Time.deltaTime;
						if(eggMoveDuration > eggMoveTime)
						{
							if(eggMoveStep == 0 && eggIsMoveAni == false)
							{
								eggIsMoveAni = true;
								TweenManager.GetSharedInstance().RotationEase(gameObject, TweenManager.EaseType.EaseInExpo, Quaternion.AngleAxis(15,Vector3.forward), 0.1f, false, new EventHandler(EggTweenMoveEnd));
								
							}
							else if(eggMoveStep == 1  && eggIsMoveAni == false)
							{
								eggIsMoveAni = true;
								TweenManager.GetSharedInstance().RotationEase(gameObject, TweenManager.EaseType.EaseOutSine, Quaternion.AngleAxis(-15,Vector3.forward), 0.1f, false, new EventHandler(EggTweenMoveEnd));
							}
							else if(eggMoveStep == 2  && eggIsMoveAni == false)
							{
								eggIsMoveAni = true;
								TweenManager.GetSharedInstance().RotationEase(gameObject, TweenManager.EaseType.EaseInOutBounce, Quaternion.AngleAxis(10,Vector3.forward), 0.1f, false, new EventHandler(EggTweenMoveEnd)); 
							}
							else if(eggMoveStep == 3 && eggIsMoveAni == false)
							{
								eggIsMoveAni = true;
								TweenManager.GetSharedInstance().RotationEase(gameObject, TweenManager.EaseType.EaseOutSine, Quaternion.AngleAxis(10,Vector3.forward), 0.1f, false, new EventHandler(EggTweenMoveEnd)); 
							}
							else if(eggMoveStep == 4 && eggIsMoveAni == false)
							{
								eggIsMoveAni = true;
								TweenManager.GetSharedInstance().RotationEase(gameObject, TweenManager.EaseType.EaseInOutBounce, Quaternion.AngleAxis(-3,Vector3.forward), 0.1f, false, new EventHandler(EggTweenMoveEnd)); 
							}
							else if(eggMoveStep == 5 && eggIsMoveAni == false)
							{
								eggIsMoveAni = true;
								TweenManager.GetSharedInstance().RotationEase(gameObject, TweenManager.EaseType.Linear, Quaternion.AngleAxis(0,Vector3.forward), 0.1f, false, new EventHandler(EggTweenMoveEnd)); 
							}
						}
					}
					else
					{
						transform.rotation = Quaternion.identity;
					}
				}
				else if(_cardType == Common.CardType.FireCup) // FireCup
				{
					// A fire cup keeps its flame visible while it has hits left.
					if (_isHide && !_isBackFront && _ClearLevel > 0 && _fireObjectEffect != null)
					{
						_fireObjectEffect.SetActive(true);
					}
				}
				else if(_IsFireCard && _isHide && !_isBackFront && _FireObject != null) // Firebonus
				{
					_FireObject.SetActive(true);
				}
		}
		else if(GamePlayManager.Instance.GetGameState() == Common.GameState.GamePause)
		{
			// Pause hides ice, flames and the hint. During play the branches above show them again
			// when their conditions hold.
			if(_IceEffect != null)
			{
				_IceEffect.SetActive(false);
			}
			if(_FireObject != null)
			{
				_FireObject.SetActive(false);
			}
			if(_fireObjectEffect != null)
			{
				_fireObjectEffect.SetActive(false);
			}
			_GuideEffect.SetActive(false);
		}
		else if(GamePlayManager.Instance.GetGameState() == Common.GameState.GameEnd)
		{
			// Game end hides the ice and the hint; game result below hides the flames and the
			// hint.
			if(_IceEffect != null)
			{
				_IceEffect.SetActive(false);
			}
			_GuideEffect.SetActive(false);
		}
		else if(GamePlayManager.Instance.GetGameState() == Common.GameState.GameResult)
		{
			if(_FireObject != null)
			{
				_FireObject.SetActive(false);
			}
			if(_fireObjectEffect != null)
			{
				_fireObjectEffect.SetActive(false);
			}
			_GuideEffect.SetActive(false);
		}
		
		// The unparented aura follows the card in effect space each frame.
		if(_cardType == Common.CardType.JangSueng && _JangSengEffect != null)
		{
			_JangSengEffect.transform.position = EffectManager.GetSharedInstance().GetEffectFromTk2DPosition(transform.position);
		}
	}
	
	/// <summary>
	/// Counts a fire hit on the card. Every _MAXFIRECOUNT-th call (the second, with the default 2)
	/// resets the count, flashes the fire version of the hit-stage sprite for 0.3 s with a bounce,
	/// and returns true; other calls return false. The sprite name follows FireCup's scheme, so
	/// _ClearLevel 2 gives Img_ComponentC_02_Fire.
	/// </summary>
	public bool FireBall()
	{
		_FireCount ++;
		if(_FireCount >= _MAXFIRECOUNT)
		{
			_FireCount = 0;
		}
		else
		{
			return false;
		}
		string currentsprite = _cardSprite.GetCurrentSpriteDef().name;
		_cardSprite.SetSprite("Img_ComponentC_0"+(1+(3 - _ClearLevel))+"_Fire");
		TweenManager.GetSharedInstance().ScaleEase( this.gameObject, TweenManager.EaseType.EaseOutBounce, new Vector3(1.2f, 1.2f), 0.1f );
		
		StartCoroutine(FireBackSprite(currentsprite));
		return true;
	}
	
	/// <summary>
	/// After 0.3 s restores the saved sprite and eases back: to _Card8Size on 8-size boards,
	/// otherwise to 1.1.
	/// </summary>
	private IEnumerator FireBackSprite(string sprite)
	{
		yield return new WaitForSeconds(0.3f);
		
		if(_Is8CardSize)
		{
			TweenManager.GetSharedInstance().ScaleEase(gameObject, TweenManager.EaseType.EaseOutBack, _Card8Size, 0.15f);
		}
		else
		{
			TweenManager.GetSharedInstance().ScaleEase(gameObject, TweenManager.EaseType.EaseOutBack, new Vector3(1.1f,1.1f), 0.1f);
		}
		_cardSprite.SetSprite(sprite);
	}
	
	/// <summary>
	/// Redraws the lock or obstacle look from the current state: the overlay for types 0-4 and
	/// 110-114, the hit-stage sprite for Brick and FireCup, the base sprite for JangSueng, and the
	/// on or off sprite for Lamp.
	/// </summary>
	private void LockCardSprite()
	{
		if((int)_cardType >= 0 && (int)_cardType <= 4 || (int)_cardType >= 110 && (int)_cardType <= 114)
		{
			_lockSprite.gameObject.SetActive(true);
		}
		else if(_cardType == Common.CardType.Brick)
		{
			_cardSprite.SetSprite("Img_ComponentA_0"+(1+(3 - _ClearLevel)));
		}
		else if(_cardType == Common.CardType.FireCup)
		{
			_cardSprite.SetSprite("Img_ComponentC_0"+(1+(3 - _ClearLevel))+"_Normal");
		}
		else if(_cardType == Common.CardType.JangSueng)
		{
			_cardSprite.SetSprite("Img_ComponentD_01");
		}
		else if(_cardType == Common.CardType.Lamp)
		{
			if(_IsSwitch)
			{
				_cardSprite.SetSprite("Img_ComponentE_02");
			}
			else
			{
				_cardSprite.SetSprite("Img_ComponentE_01");
			}
		}
	}
	
	/// <summary>
	/// A negative depth sets local z to 1.0 on the card and each direct child; any other depth sets
	/// -1.5. Only one level of children is changed.
	/// </summary>
	public void SetCardDepth(int depth)
	{
		if(depth < 0)
		{
			transform.SetLocalPositionZ(1.0f);
		}
		else
		{
			transform.SetLocalPositionZ(-1.5f);
		}
		
		for(int i = 0 ; i < transform.childCount; ++i)
		{
			if(depth < 0)
			{
				transform.GetChild(i).SetLocalPositionZ(1.0f);
			}
			else
			{
				transform.GetChild(i).SetLocalPositionZ(-1.5f);
			}
		}
	}
	
	/// <summary>
	/// Toggles the card's seven optional effects as a group. The first call hides each active
	/// effect and records it by index 0-6 in _IsTurnOff. The next call shows the recorded ones
	/// again and hides any that became active in between. Effects that stay inactive are left
	/// alone.
	/// </summary>
	public void TurnOffEffect()
	{
		EffectOnOff(_fireObjectEffect, 0);
		EffectOnOff(_DaeBakSelectEffect, 1);
		EffectOnOff(_HaloObjectEffect, 2);
		EffectOnOff(_ItemCardEffect, 3);
		EffectOnOff(_BombFireEffect, 4);
		EffectOnOff(_JangSengEffect, 5);
		EffectOnOff(_GuideEffect,6);
	}
	
	private void EffectOnOff(GameObject obj,int index)
	{
		if(obj != null)
		{
			if(_IsTurnOff[index] == true)
			{
				_IsTurnOff[index] = false;
				obj.SetActive(true);
			}
			else
			{
				if(obj.activeSelf)
				{
					_IsTurnOff[index] = true;
					obj.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// True when any of the four orthogonal neighbours is a JangSueng card, live or not. A card at
	/// (-1,-1) after a merge returns false.
	/// </summary>
	private bool AroundCardLevelEffect()
	{
		CardPosition currentInedex = _cardPosition;
		CardController[,] cardarry = GamePlayManager.Instance.GetGameCardManager()._cardArray;
		if(currentInedex.x == -1 || currentInedex.y == -1)
		{
			return false;
		}
		
		if(currentInedex.x-1 >= 0)
		{
			if(cardarry[currentInedex.x-1, currentInedex.y] != null)
			{
				if(cardarry[currentInedex.x-1, currentInedex.y].GetCardType() == Common.CardType.JangSueng)
				{
					return true;
				}
			}
		}
		
		if(currentInedex.x+1 < GamePlayManager.Instance.GetGameCardManager()._width)
		{
			if(cardarry[currentInedex.x+1, currentInedex.y] != null)
			{
				if(cardarry[currentInedex.x+1, currentInedex.y].GetCardType() == Common.CardType.JangSueng)
				{
					return true;
				}
			}
		}
		
		if(currentInedex.y-1 >= 0)
		{
			if(cardarry[currentInedex.x, currentInedex.y-1] != null)
			{
				if(cardarry[currentInedex.x, currentInedex.y-1].GetCardType() == Common.CardType.JangSueng)
				{
					return true;
				}
			}
		}
		
		if(currentInedex.y+1 < GamePlayManager.Instance.GetGameCardManager()._height)
		{
			if(cardarry[currentInedex.x, currentInedex.y+1] != null)
			{
				if(cardarry[currentInedex.x, currentInedex.y+1].GetCardType() == Common.CardType.JangSueng)
				{
					return true;
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Sets the sprite for the egg step and saves it as the front sprite, so ShowFront restores the
	/// current step.
	/// </summary>
	private void BirdEggSpriteSetting()
	{
		if(_birdEggStep == Common.BirdEggStep.EGG)
		{
			_cardSprite.SetSprite("Img_ComponentB_01");
		}
		else if(_birdEggStep == Common.BirdEggStep.CRASHEGG)
		{
			_cardSprite.SetSprite("Img_ComponentB_02");
		}
		else if(_birdEggStep == Common.BirdEggStep.BIRD)
		{
			_cardSprite.SetSprite("Img_ComponentB_03");
		}
		_tempCardSpritename = _cardSprite.GetCurrentSpriteDef().name;
	}

	/// <summary>
	/// Spawns an NGUI card copy, attaches GlobalClearCardController, and hands it this card, the
	/// goal position and the start delay.
	/// </summary>
	private void GlobalClearCard(float delay,Vector3 goal)
	{
		GameObject GlobalClearCardOrigin = Instantiate(Resources.Load("Prefabs/02_UI_InGame/NguiCard")) as GameObject;
		GlobalClearCardController GlobalClearCardScript = GlobalClearCardOrigin.AddComponent<GlobalClearCardController>();
		GlobalClearCardScript.Init(this, goal, delay);
	}
}
