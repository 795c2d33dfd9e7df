/*
 * Creates, pools and plays the visual and audio effects of a card puzzle match. Most effects are
 * placed by converting a point from the tk2d camera's world space into the effect camera's world
 * space. Awake preloads inactive prefab instances into per-effect lists, choosing which to fill
 * from a scan of StageDataManager's map and drop list and from the game type reported by
 * GamePlayManager. Play methods take the first inactive instance from a pool, activate and place
 * it, then start a coroutine that deactivates it after a delay so it is free again; when a pool
 * has nothing free, some methods create a temporary copy that is destroyed afterwards, while
 * others skip the effect. LateUpdate drives a shake started by ShakeCamera, and several coroutines
 * chain tweens, sounds and callbacks kept in the event fields.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Common;

public class EffectManager : MonoBehaviour
{
    /// <summary>
    /// Assigned only by GetSharedInstance; Awake does not set it, so an EffectManager added to a
    /// scene some other way is not the one GetSharedInstance returns, and that method would create
    /// a second one.
    /// </summary>
    private static EffectManager _sharedInstance;
    
    #region Events
    /// <summary>
    /// Raised by ReadyGoEffectCoroutine once the Go text is showing, and only when it is not null.
    /// </summary>
    NVoidEventHandler _readyGoEvent;
    /// <summary>
    /// Stored by PlayMissionFailEffect and raised by ClearEffectCoroutine when its clearfail flag
    /// is false; each call overwrites the previous handler, so only the latest mission-fail handler
    /// runs.
    /// </summary>
    NVoidEventHandler _missionFailEvent;
    /// <summary>
    /// Stored by PlayClearEffect and raised by ClearEffectCoroutine when clearfail is true;
    /// overlapping clear effects share this one field, so every pending coroutine calls whichever
    /// handler was set last.
    /// </summary>
    NVoidEventHandler _clearEvent;
    /// <summary>
    /// Stored by PlayDaeBakTimeEffect and raised at the end of DaeBakTImeClearEffectCoroutine.
    /// </summary>
    NVoidEventHandler _daeBakTimeEvent;

    #endregion

    #region Screen effect
    /// <summary>
    /// Camera the effects are placed for; positions pass through tk2dCamera.WorldToScreenPoint and
    /// then this camera's ScreenToWorldPoint. Awake finds it by the object name EffectCamera.
    /// </summary>
    private Camera _effectCamera;
    /// <summary>
    /// Current shake amplitude; LateUpdate multiplies it by 0.9 each frame once decay has begun and
    /// ends the shake when it drops below 0.05.
    /// </summary>
    private float _shakeSensitivity;

    /// <summary>
    /// True while LateUpdate should apply shake offsets; set by ShakeCamera and cleared when the
    /// amplitude has decayed away.
    /// </summary>
    bool _isShakingCamera = false;
    Vector3 _shakingPosition;
    /// <summary>
    /// Phase fed to Mathf.Cos for the single-axis shake types; it advances by 45 per second, so one
    /// full cosine cycle (2π) takes about 0.14 s.
    /// </summary>
    float _shakingTime;
    /// <summary>
    /// Seconds to wait before decay starts when positive; ShakeCamera sets it to 0, so decay begins
    /// on the first shaking frame.
    /// </summary>
    float _shakingDuration;
    CameraShakingType _shakingType;

    /// <summary>
    /// Object whose localPosition receives the shake offsets and is snapped back to zero when
    /// shaking ends; ShakeCamera replaces it with its argument.
    /// </summary>
    public GameObject _shakeObject;

    #endregion

    #region PvP 스킬 이펙트 객체

    GameObject _PvPSkillReady;
    GameObject _PvPSkillGo;
    #endregion


    #region Move 3개 뽑기

    GameObject _CARD1PLUSEffect;

    #endregion

    #region PvP 공격 이펙트 객체

    GameObject _PvPAttackReady;
    GameObject _EnemyAttackReady;

    #endregion

    #region Pve 보스 죽음 이펙트 객체

    GameObject _PveBossDeadEffect;

    #endregion

    #region Pve Heal Effect

    GameObject _PveHealEffect;
    #endregion

    #region Item Magic Stick Effect
    GameObject _MasicStick3Dobject;
    private GameObject _ItemMagicStickEffect;
    #endregion

    #region Item PachoSun Effect
    private GameObject _PachosunObject;
    private GameObject _PachosunHitEffectObject;
    #endregion

    #region Item Tiger Hand Effect
    private GameObject _TigerHand3DObject;
    private GameObject _TigerHandHitEffectObject;
    #endregion

    #region SkillDamageLabel
    GameObject _PveSkillDamageLabel;
    #endregion


    #region MoveWanning
    public GameObject _MoveWanningEffectObject;
    #endregion

    #region Bonus Time
    private GameObject _BonusTimeEffectObject;
    #endregion


    #region Object Pool for ScoreCard Control Label
    /// <summary>
    /// Each list holds prefab instances created inactive; an element counts as free while
    /// activeSelf is false, and play methods give it back by deactivating it rather than destroying
    /// it. Most lists are filled only in Awake, the fire card, fireball and fireball hit lists only
    /// in FireCupEffectInitialize.
    /// </summary>
    private List<GameObject> _ScoreEffectObjectPool = new List<GameObject>();
    private List<GameObject> _DamageEffectObjectPool = new List<GameObject>();
    private List<GameObject> _GolabelEffectObjectPool = new List<GameObject>();
    private List<GameObject> _MathchCardEffectObjectPool = new List<GameObject>();
    private List<GameObject> _MatchBonusCardEffectObjectPool = new List<GameObject>();
    private List<GameObject> _Match4EffectReadyObjectPool = new List<GameObject>();
    private List<GameObject> _Match4EffectGoObjectPool = new List<GameObject>();
    private List<GameObject> _Match5EffectObjectPool = new List<GameObject>();
    private List<GameObject> _CardLevelUpObjectPool = new List<GameObject>();
    private List<GameObject> _CardLevelUpStarObjectPool = new List<GameObject>();
    private List<GameObject> _CardLevelUpEffectObjectPool = new List<GameObject>();
    private List<GameObject> _CardMatchEffectObjectPool = new List<GameObject>();
    private List<GameObject> _IceExplosionEffectObjectPool = new List<GameObject>();
    private List<GameObject> _IceExplosionEffect2ObjectPool = new List<GameObject>();
    private List<GameObject> _RockHitEffectObjectPool = new List<GameObject>();
    private List<GameObject> _RockExplosionEffectObjectPool = new List<GameObject>();
    private List<GameObject> _EggExplosionEffectObjectPool = new List<GameObject>();
    private List<GameObject> _FireMoveEffectObjectPool = new List<GameObject>();
    private List<GameObject> _FireCardEffectObjectPool = new List<GameObject>();
    private List<GameObject> _FireEffectHitObjectPool = new List<GameObject>();
    private List<GameObject> _FireEffectBurnObjectPool = new List<GameObject>();
    private List<GameObject> _FireCupDamageEffectObjectPool = new List<GameObject>();
    private List<GameObject> _FireCupDeathEffectObjectPool = new List<GameObject>();
    private List<GameObject> _MissionGoalAddObjectPool = new List<GameObject>();
    private List<GameObject> _CardBBUKeffectObjectPool = new List<GameObject>();
    private List<GameObject> _SwitchEffectobjectPool = new List<GameObject>();
    private List<GameObject> _CardPlusOneObjectPool = new List<GameObject>();
    /// <summary>
    /// Keyed by BonusCardType; Awake adds entries only for the enum values 2, 3 and 4, with two
    /// instances each, so BonusCardEffectsPlay does nothing for any other type.
    /// </summary>
    private Dictionary<BonusCardType, List<GameObject>> _bonusCardEffectObjectPool = new Dictionary<BonusCardType, List<GameObject>>();
    /// <summary>
    /// Four stage-clear star instances; unlike the other pools they are not parented under this
    /// object until StageClearStarPlay shows one, and this class never deactivates them again, so
    /// at most four stars can be shown.
    /// </summary>
    public List<GameObject> _clearStarList = new List<GameObject>();
    
     

    #endregion

    #region pvp Card Object
    /// <summary>
    /// Card objects for the PvP attack animation, one per CardType value 0 to 4 on each side; Awake
    /// creates them only when the game type is not Stage, so both dictionaries are null in Stage
    /// games.
    /// </summary>
    Dictionary<CardType, GameObject> _enemyCardList;
    Dictionary<CardType, GameObject> _playerCardList;

    /// <summary>
    /// Local positions for the enemy's cards, indexed by an item's position in the list given to
    /// PvPAttackCardReady and PvPAttackCardGo, not by its CardType; a list of more than five items
    /// throws IndexOutOfRangeException.
    /// </summary>
    Vector3[] _enemyCardPosition = {
        new Vector3(84, 280, -4),
        new Vector3(79, 317, -4),
        new Vector3(35, 253, -4),
        new Vector3(95, 215, -4),
        new Vector3(132, 275, -4),
    };

    /// <summary>
    /// Mirror of _enemyCardPosition across x = 0, so an attacking card travels straight across to
    /// the same slot index on the other side.
    /// </summary>
    Vector3[] _playerCardPosition = {
        new Vector3(-84, 280, -4),
        new Vector3(-79, 317, -4),
        new Vector3(-35, 253, -4),
        new Vector3(-95, 215, -4),
        new Vector3(-132, 275, -4),
    };

    #endregion

    #region pvp 스킬 백그라운드 효과

    GameObject _fxskillBackGround;
        
    #endregion


    #region Bomb

    /// <summary>
    /// Set by PvPTimerBomb and destroyed two seconds later; after Destroy, Unity's overloaded null
    /// comparison treats the field as null again, which lets the next explosion be created.
    /// </summary>
    GameObject _bombEffectObject;


    #endregion



    #region 10Go Effect Object

    GameObject _TenGoTextObject;
    GameObject _TenGoStarEffect;


    #endregion







    /// <summary>
    /// Camera in which callers give board positions; Awake overwrites any Inspector value with the
    /// camera on the object named tk2dCamera.
    /// </summary>
    public Camera tk2dCamera;


    /// <summary>
    /// Seed counter for ComboEndEffectPlay, starting at the millisecond part of the current time (0
    /// to 999) when the component is created and incremented before each reseed.
    /// </summary>
    public int randomseed = DateTime.Now.Millisecond;

    /// <summary>
    /// Lazily creates a GameObject named EffectManager carrying this component; AddComponent runs
    /// Awake at once, so the first call loads every preset effect and needs stage data, both
    /// cameras and UICamera.mainCamera to be ready.
    /// </summary>
    public static EffectManager GetSharedInstance()
    {
        if (_sharedInstance == null)
        {
            GameObject go = new GameObject("EffectManager");
            _sharedInstance = go.AddComponent<EffectManager>();
        }

        return _sharedInstance;
    }

    public void Init()
    {

    }

    /// <summary>
    /// Builds everything up front: it first decides from the stage which obstacle effects are
    /// needed, then finds the two cameras and fills the pools group by group, then creates
    /// mode-specific single objects (PvE/PvP ones when the game type is not Stage, item ones when
    /// it is), and finally the tiger hand, 10 Go and move-warning objects used in every mode.
    /// </summary>
    void Awake()
    {
        #region 스테이지 맵이나 드랍률에 있는 마나카드들
        // Flags for which obstacle effect pools to fill; pools for obstacles the stage lacks stay
        // empty, and their play methods then return without showing anything.
        bool manasprite = false;
        bool bricksprite = false;
        bool Eggsprite = false;
        bool Lampsprite = false;
        bool FireCupsprite = false;
        


        // Scans every map cell; Map is indexed [column, row], so the width index j comes first.
        // Values 10 to 14 and 110 to 114 set the mana flag, which fills the two ice explosion
        // pools; for example a cell holding 112 sets it.
        for (int i = 0; i < StageDataManager.Instance._stageData.Height; i++)
        {
            for (int j = 0; j < StageDataManager.Instance._stageData.Width; j++)
            {
               CardType istype = (CardType)StageDataManager.Instance._stageData.Map[j, i];
               
               if (istype == CardType.Brick)
                   bricksprite = true;
               else if (istype == CardType.BirdEgg)
                   Eggsprite = true;
               else if (istype == CardType.Lamp)
                    Lampsprite = true;
               else if (istype == CardType.FireCup)
                   FireCupsprite = true;
               else if ((int)istype >= 10 && (int)istype <= 14 ||
                   (int)istype >= 110 && (int)istype <= 114)
               {
                    manasprite = true;

               }

            }
        }
        // Card types in the stage's drop list also count for mana (the same two ranges) and for
        // bird eggs; bricks, lamps and fire cups are looked for on the map only.
        if (StageDataManager.Instance._stageData._DropCardTypeList.FindIndex(istype => (int)istype >= 10 && (int)istype <= 14) != -1 ||
            StageDataManager.Instance._stageData._DropCardTypeList.FindIndex(istype => (int)istype >= 110 && (int)istype <= 114) != -1)
        {
            manasprite = true;

        }

        if (StageDataManager.Instance._stageData._DropCardTypeList.FindIndex(istype => istype == CardType.BirdEgg) != -1)
        {            
            Eggsprite = true;               
        }


        #endregion



        // GameObject.Find returns null when no active object has the name, and GetComponent on
        // that would throw, so both cameras must exist and be active when Awake runs.
        _effectCamera = GameObject.Find("EffectCamera").GetComponent<Camera>();
        tk2dCamera = GameObject.Find("tk2dCamera").GetComponent<Camera>();
        
        // A loop of one iteration makes a single instance; the pool sizes in these first loops are
        // one score label, five damage labels, one Go label, one level-up effect and one "+1"
        // label.
        for (int i = 0; i < 1; ++i)
        {
            GameObject labelEffect = Instantiate(Resources.Load("Prefabs/03_FX/GoPointLabel")) as GameObject;
            labelEffect.SetActive(false);
            labelEffect.transform.parent = transform;
            _ScoreEffectObjectPool.Add(labelEffect);
        }

        for (int i = 0; i < 5; ++i)
        {
            GameObject labelEffect = Instantiate(Resources.Load("Prefabs/03_FX/PointDamageLabel")) as GameObject;
            labelEffect.SetActive(false);
            labelEffect.transform.parent = transform;
            _DamageEffectObjectPool.Add(labelEffect);
        }

        for (int i = 0; i < 1; ++i)
        {
            GameObject labelEffect = Instantiate(Resources.Load("Prefabs/03_FX/GoLabel")) as GameObject;
            labelEffect.SetActive(false);
            labelEffect.transform.parent = transform;
            _GolabelEffectObjectPool.Add(labelEffect);
            
        
            //Match Effect
            GameObject labelEffect2 = Instantiate(Resources.Load("Prefabs/03_FX/Fx_CardLvUp")) as GameObject;
            labelEffect2.SetActive(false);
            labelEffect2.transform.parent = transform;
            _CardLevelUpEffectObjectPool.Add(labelEffect2);

            // The "+1" label lives under the StageUIManager so it renders with the stage UI; the
            // scale is reset because assigning transform.parent keeps the world scale.
            GameObject labelEffect3 = Instantiate(Resources.Load("Prefabs/UI/Play/CardLv+1")) as GameObject;
            labelEffect3.SetActive(false);
            labelEffect3.transform.parent = StageUIManager.GetSharedInstance().transform;
            labelEffect3.transform.localScale = Vector3.one;
            _CardPlusOneObjectPool.Add(labelEffect3);
                        
         }

        // Ten each of the plain and doubled match effects that BonusCardMatchEffectPlay draws
        // from.
        for (int i = 0; i < 10; ++i)
        {

            GameObject labelEffect = Instantiate(Resources.Load("Prefabs/03_FX/Fx_Matching")) as GameObject;
            labelEffect.SetActive(false);
            labelEffect.transform.parent = transform;
            _MathchCardEffectObjectPool.Add(labelEffect);

            GameObject labelEffect4 = Instantiate(Resources.Load("Prefabs/03_FX/Fx_Matchingx2")) as GameObject;
            labelEffect4.SetActive(false);
            labelEffect4.transform.parent = transform;
            _MatchBonusCardEffectObjectPool.Add(labelEffect4);
        }

        // Ten match-4 ready and go pairs are always made; the obstacle pools of ten are filled in
        // the same loop only when the stage scan set their flag.
        for (int i = 0; i < 10; ++i)
        {
            GameObject labelEffect6 = Instantiate(Resources.Load("Prefabs/03_FX/Fx_Matching4_Ready")) as GameObject;
            labelEffect6.SetActive(false);
            labelEffect6.transform.parent = transform;
            _Match4EffectReadyObjectPool.Add(labelEffect6);

            GameObject labelEffect7 = Instantiate(Resources.Load("Prefabs/03_FX/Fx_Matching4_Go")) as GameObject;
            labelEffect7.SetActive(false);
            labelEffect7.transform.parent = transform;
            _Match4EffectGoObjectPool.Add(labelEffect7);

            if (manasprite)
            {
                GameObject labelEffect8 = Instantiate(Resources.Load("Prefabs/03_FX/Fx_IceBoxExplosion")) as GameObject;
                labelEffect8.SetActive(false);
                labelEffect8.transform.parent = transform;
                _IceExplosionEffectObjectPool.Add(labelEffect8);

                GameObject labelEffect11 = Instantiate(Resources.Load("Prefabs/03_FX/Fx_IceBoxExplosion_02")) as GameObject;
                labelEffect11.SetActive(false);
                labelEffect11.transform.parent = transform;
                _IceExplosionEffect2ObjectPool.Add(labelEffect11);
            }

            if (bricksprite)
            {
                GameObject labelEffect12 = Instantiate(Resources.Load("Prefabs/03_FX/Fx_RockHit")) as GameObject;
                labelEffect12.SetActive(false);
                labelEffect12.transform.parent = transform;
                _RockHitEffectObjectPool.Add(labelEffect12);

                GameObject labelEffect13 = Instantiate(Resources.Load("Prefabs/03_FX/Fx_RockExplosion")) as GameObject;
                labelEffect13.SetActive(false);
                labelEffect13.transform.parent = transform;
                _RockExplosionEffectObjectPool.Add(labelEffect13);
            }

            if (Eggsprite)
            {
                GameObject labelEffect14 = Instantiate(Resources.Load("Prefabs/Effects/Effect_ComponentB_Water")) as GameObject;
                labelEffect14.SetActive(false);
                labelEffect14.transform.parent = transform;
                _EggExplosionEffectObjectPool.Add(labelEffect14);
            }

            if (Lampsprite)
            {
                GameObject labelEffect22 = Instantiate(Resources.Load("Prefabs/Effects/Effect_ComponentE_Damage")) as GameObject;
                labelEffect22.SetActive(false);
                labelEffect22.transform.parent = transform;
                _SwitchEffectobjectPool.Add(labelEffect22);
            }

            if (FireCupsprite)
            {
                
                GameObject labelEffect28 = Instantiate(Resources.Load("Prefabs/Effects/Effect_ComponentC_Damage")) as GameObject;
                labelEffect28.SetActive(false);
                labelEffect28.transform.parent = transform;
                _FireCupDamageEffectObjectPool.Add(labelEffect28);

                GameObject labelEffect29 = Instantiate(Resources.Load("Prefabs/Effects/Effect_ComponentC_Die")) as GameObject;
                labelEffect29.SetActive(false);
                labelEffect29.transform.parent = transform;
                _FireCupDeathEffectObjectPool.Add(labelEffect29);

            }
        }
        // Single instances; the magic missile gets a StarMoveEffectController here, as does the
        // temporary copy in CardLevelUpMoveStarEffectPlay, because that method reads the component
        // from whichever instance it uses.
        for (int i = 0; i < 1; ++i)
        {
            GameObject labelEffect5 = Instantiate(Resources.Load("Prefabs/Effects/Effect_MagicMissile")) as GameObject;
            labelEffect5.SetActive(false);
            labelEffect5.transform.parent = transform;
            labelEffect5.AddComponent<StarMoveEffectController>();
            _CardLevelUpObjectPool.Add(labelEffect5);

            GameObject labelEffect9 = Instantiate(Resources.Load("Prefabs/Effects/Effect_MagicMissileMatching")) as GameObject;
            labelEffect9.SetActive(false);
            labelEffect9.transform.parent = transform;
            _CardLevelUpStarObjectPool.Add(labelEffect9);

            // The fire burn pool depends on fire cups on the map; FireBurnEffectPlay still works
            // without it by creating a temporary instance.
            if (FireCupsprite)
            {
                GameObject labelEffect18 = Instantiate(Resources.Load("Prefabs/Effects/Effect_FireCardMatching")) as GameObject;
                labelEffect18.SetActive(false);
                labelEffect18.transform.parent = transform;
                _FireEffectBurnObjectPool.Add(labelEffect18);
            }
            

            GameObject labelEffect26;
            // The goal-add prefab depends on the game type; MissionAddGoalPlay chooses the same
            // path when it has to create an extra instance.
            if (GamePlayManager.Instance.GetGameType() == GameType.Stage)
            {
                labelEffect26 = Instantiate(Resources.Load("Prefabs/03_FX/Fx_GoalCard_Add")) as GameObject;
            }
            else
            {
                labelEffect26 = Instantiate(Resources.Load("Prefabs/Effects/Effect_GoalCardPve_Add")) as GameObject;
            }


            labelEffect26.SetActive(false);
            labelEffect26.transform.parent = transform;
            _MissionGoalAddObjectPool.Add(labelEffect26);

            GameObject labelEffect27 = Instantiate(Resources.Load("Prefabs/03_FX/Fx_BackCard_Cloud")) as GameObject;
            labelEffect27.SetActive(false);
            labelEffect27.transform.parent = transform;
            _CardBBUKeffectObjectPool.Add(labelEffect27);

        }

        // Builds the bonus-card pools for enum values 2, 3 and 4 with two instances each; the
        // Cloud prefab is also used by _CardBBUKeffectObjectPool, but these are separate
        // instances.
        for (int i =2; i < 5; ++i)
        {
            List<GameObject> objStack = new List<GameObject>();
          
          for (int j = 0; j < 2; ++j)
          {
              GameObject labelEffect35 = null;
              switch ((BonusCardType)i)
              {
                  case BonusCardType.PlusTwo:
                      labelEffect35 = Instantiate(Resources.Load("Prefabs/03_FX/Fx_BackCard_PlusTwo")) as GameObject;
                      break;
                  case BonusCardType.Double:
                      labelEffect35 = Instantiate(Resources.Load("Prefabs/03_FX/Fx_BackCard_Double")) as GameObject;
                      break;
                  case BonusCardType.BbukCard:
                      labelEffect35 = Instantiate(Resources.Load("Prefabs/03_FX/Fx_BackCard_Cloud")) as GameObject;
                      break;
              }
                  labelEffect35.SetActive(false);
                  labelEffect35.transform.parent = transform;

                  objStack.Add(labelEffect35);

              }

            _bonusCardEffectObjectPool.Add((BonusCardType)i, objStack);
        }


        // The stars are made inactive but left without a parent here; StageClearStarPlay parents
        // each under this object when it is shown.
        for (int i = 0; i < 4; ++i)
        {
            GameObject labelEffect117 = Instantiate(Resources.Load("Prefabs/03_FX/Fx_StarAdd")) as GameObject;
            labelEffect117.SetActive(false);
            _clearStarList.Add(labelEffect117);
        }
        

        // Objects needed only outside Stage mode; they stay null in Stage games, where
        // PveSkillDamage, PvPAttackReadyOnOff, PvPEnemyAttackReadyOnOff, PvPBossDeadEffectPlay,
        // PvPSkillBackgroundOnOff, PveHealEffectPlay and the PvP card methods would throw
        // NullReferenceException.
        if (GamePlayManager.Instance.GetGameType() != GameType.Stage)
        {
            _PveSkillDamageLabel = Instantiate(Resources.Load("Prefabs/Effects/SkillDamageLabel")) as GameObject;
            _PveSkillDamageLabel.transform.parent = transform;
            _PveSkillDamageLabel.SetActive(false);


            _PvPAttackReady = Instantiate(Resources.Load("Prefabs/03_FX/Fx_AttackReady")) as GameObject;
            _PvPAttackReady.SetActive(false);
            _EnemyAttackReady = Instantiate(Resources.Load("Prefabs/03_FX/Fx_AttackReadyBoss")) as GameObject;
            _EnemyAttackReady.SetActive(false);

            _PveBossDeadEffect = Instantiate(Resources.Load("Prefabs/03_FX/Fx_PvpBossDead")) as GameObject;
            _PveBossDeadEffect.SetActive(false);

            _fxskillBackGround = Instantiate(Resources.Load("Prefabs/03_FX/fx_skill_background")) as GameObject;
            _fxskillBackGround.SetActive(false);

            _enemyCardList = new Dictionary<CardType, GameObject>();
            _playerCardList = new Dictionary<CardType, GameObject>();
            // Five cards per side, one for each CardType 0 to 4, each showing the sprite
            // img_puzzle_card_type_ plus the index, with the ClearStreak and LockSprite children
            // hidden; the dictionaries hold only keys 0 to 4, so a PvPSkillItem of any other type
            // throws KeyNotFoundException.
            for (int i = 0; i < 5; i++)
            {
                GameObject pvpcard = (GameObject)Instantiate(Resources.Load("Prefabs/02_UI_InGame/Card2"));
                pvpcard.transform.FindChild("Background").GetComponent<tk2dSprite>().SetSprite("img_puzzle_card_type_" + i);
                pvpcard.transform.FindChild("ClearStreak").gameObject.SetActive(false);
                pvpcard.transform.FindChild("LockSprite").gameObject.SetActive(false);
                pvpcard.transform.localScale = Vector3.one;
                pvpcard.SetActive(false);
                _enemyCardList.Add((CardType)i, pvpcard);

                GameObject pvpcard2 = (GameObject)Instantiate(Resources.Load("Prefabs/02_UI_InGame/Card2"));
                pvpcard2.transform.FindChild("Background").GetComponent<tk2dSprite>().SetSprite("img_puzzle_card_type_" + i);
                pvpcard2.transform.FindChild("ClearStreak").gameObject.SetActive(false);
                pvpcard2.transform.FindChild("LockSprite").gameObject.SetActive(false);
                pvpcard2.transform.localScale = Vector3.one;
                pvpcard2.SetActive(false);
                _playerCardList.Add((CardType)i, pvpcard2);

            }

            _PveHealEffect = Instantiate(Resources.Load("Prefabs/03_Fx/Fx_Item_Potion")) as GameObject;
            _PveHealEffect.transform.parent = transform;
            _PveHealEffect.SetActive(false);
        }



        else
        {
            // Item objects made only in Stage mode; in other modes they stay null, so
            // Move3ItemPlusEffect, ItemMagicStickEffect, ItemPahoSunEffect, PlayBonusTimeEffect
            // and PlayDaeBakTimeEffect would throw there.
            _CARD1PLUSEffect = Instantiate(Resources.Load("Prefabs/03_FX/Fx_Item_Move3")) as GameObject;            
            _CARD1PLUSEffect.transform.parent = transform;
            _CARD1PLUSEffect.SetActive(false);

            _MasicStick3Dobject = Instantiate(Resources.Load("Prefabs/3DObject/HeartBat")) as GameObject;
            _MasicStick3Dobject.transform.parent = transform;
            _MasicStick3Dobject.SetActive(false);

            _ItemMagicStickEffect = Instantiate(Resources.Load("Prefabs/03_FX/Fx_Item_HeartBat")) as GameObject;
            _ItemMagicStickEffect.transform.parent = transform;
            _ItemMagicStickEffect.SetActive(false);


            _PachosunObject = Instantiate(Resources.Load("Prefabs/3DObject/Pachosun")) as GameObject;
            _PachosunObject.transform.parent = transform;
            _PachosunObject.SetActive(false);

            // The hit effect is made a child of the pachosun object at a fixed local offset, so it
            // follows that object's transform.
            _PachosunHitEffectObject = Instantiate(Resources.Load("Prefabs/03_FX/Fx_Item_Pachosun")) as GameObject;
            _PachosunHitEffectObject.transform.parent = _PachosunObject.transform;
            _PachosunHitEffectObject.transform.localPosition = new Vector3(-0.28f, 2.53f, -4.5f);
            _PachosunHitEffectObject.SetActive(false);

            _BonusTimeEffectObject = Instantiate(Resources.Load("Prefabs/03_FX/Fx_BonusTimeBg")) as GameObject;
            _BonusTimeEffectObject.transform.parent = transform;
            _BonusTimeEffectObject.SetActive(false);

            
            
        }

        // The tiger hand and its hit effect are created in every game mode.
        _TigerHand3DObject = Instantiate(Resources.Load("Prefabs/3DObject/TigerHand")) as GameObject;
        _TigerHand3DObject.transform.parent = transform;
        _TigerHand3DObject.SetActive(false);

        _TigerHandHitEffectObject = Instantiate(Resources.Load("Prefabs/03_FX/Fx_Item_TigerHand")) as GameObject;
        _TigerHandHitEffectObject.transform.parent = transform;
        _TigerHandHitEffectObject.SetActive(false);

        _TenGoTextObject = Instantiate(Resources.Load("Prefabs/03_FX/10Go")) as GameObject;
        // The 10 Go text is parented to the UI main camera instead of this object so it renders
        // with the UI; UICamera.mainCamera must already exist when Awake runs.
        _TenGoTextObject.transform.parent = UICamera.mainCamera.transform;
        _TenGoTextObject.transform.localScale = Vector3.one;
        _TenGoTextObject.SetActive(false);

        _TenGoStarEffect = Instantiate(Resources.Load("Prefabs/03_FX/Fx_10Go_Effect")) as GameObject;
        _TenGoStarEffect.transform.parent = transform;
        _TenGoStarEffect.SetActive(false);

        _MoveWanningEffectObject = Instantiate(Resources.Load("Prefabs/Effects/Effect_MoveWarning")) as GameObject;
        _MoveWanningEffectObject.transform.parent = transform;
        _MoveWanningEffectObject.SetActive(false);

    }
        



    /// <summary>
    /// Not called from Awake, so it must run before FireCardEffectPlay, FireBallMoveStarEffectPlay
    /// or FireBallCardHitEffetPlay; until then their pools are empty and they return null or do
    /// nothing. It makes 60 fire card instances plus 30 fireballs and 30 fireball hits, and each
    /// extra call adds the same amounts again.
    /// </summary>
    public void FireCupEffectInitialize()
    {
        for (int i = 0; i < 60; ++i)
        {
            GameObject labelEffect23 = Instantiate(Resources.Load("Prefabs/Effects/Effect_FireCard_NGUI")) as GameObject;
            labelEffect23.SetActive(false);
            labelEffect23.transform.parent = transform;
            _FireCardEffectObjectPool.Add(labelEffect23);
            
            
            if (i < 30)
            {
                GameObject labelEffect19 = Instantiate(Resources.Load("Prefabs/Effects/Effect_FireBall")) as GameObject;
                labelEffect19.SetActive(false);
                labelEffect19.AddComponent<FireBallMoveEffectController>();
                labelEffect19.transform.parent = transform;
                _FireMoveEffectObjectPool.Add(labelEffect19);

                GameObject labelEffect20 = Instantiate(Resources.Load("Prefabs/Effects/Effect_FireBallHit")) as GameObject;
                labelEffect20.SetActive(false);
                labelEffect20.AddComponent<FireBallMoveEffectController>();
                labelEffect20.transform.parent = transform;
                _FireEffectHitObjectPool.Add(labelEffect20);
            }
        }
    }

    /// <summary>
    /// Creates a fresh object on every call, with no pool, under the stage UI 30 units above its
    /// origin, and leaves its lifetime to Move3Effect.
    /// </summary>
    public void PlayMove3Effect()
    {
        GameObject move3Object = Instantiate(Resources.Load("Prefabs/03_FX/Fx_Item_3Move")) as GameObject;
        move3Object.transform.parent = StageUIManager.GetSharedInstance().transform;
        move3Object.transform.localScale = Vector3.one;
        move3Object.transform.SetLocalPosition(0, 30, 0);

        // In tutorial stages every widget in the effect gets depth 501, 502 and so on in child
        // order, so it draws above widgets of lower depth.
        if (GamePlayManager.Instance._IsTutorialStage)
        {
            UIWidget[] widgetlist = move3Object.GetComponentsInChildren<UIWidget>();
            for (int i = 0; i < widgetlist.Length; i++)
            {
                widgetlist[i].depth = 501 + i;
            }
        }

        StartCoroutine(Move3Effect(move3Object));
    }

    /// <summary>
    /// Plays the first popup sound, the second after 2 s, and destroys the object 1 s after that, 3
    /// s in all.
    /// </summary>
    IEnumerator Move3Effect(GameObject obj)
    {
        AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_3popup1", 1f);
        yield return new WaitForSeconds(2f);
        AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_3popup2", 1f);
        yield return new WaitForSeconds(1f);
        Destroy(obj);
    }

    /// <summary>
    /// Calls the handler synchronously and shows nothing; parentTransform is not read.
    /// </summary>
    public void PlayReadyGoEffect(Transform parentTransform, Common.NVoidEventHandler hdr)
    {
        hdr();
    }
    
    /// <summary>
    /// Tweens the sprite to the centre, out to x −636, then back from the right as the Go sprite,
    /// raising _readyGoEvent before sliding it off and destroying it. Each 0.5 s tween is followed
    /// by a 0.6 s wait so the next one starts after it ends; the whole sequence takes about 2.8 s.
    /// </summary>
    IEnumerator ReadyGoEffectCoroutine(GameObject effectObj)
    {
        TweenManager.GetSharedInstance().PositionEase(effectObj, TweenManager.EaseType.EaseOutBack, Vector3.zero, 0.5f);
        yield return new WaitForSeconds(0.6f);
        TweenManager.GetSharedInstance().PositionEase(effectObj, TweenManager.EaseType.EaseOutBack, new Vector3(-636, 0, 0), 0.5f);
        yield return new WaitForSeconds(0.6f);
        TweenManager.GetSharedInstance().PositionEase(effectObj, TweenManager.EaseType.EaseOutBack, new Vector3(636, 0, 0), Vector3.zero, 0.5f);
        effectObj.GetComponent<UISprite>().spriteName = "Img_Txt_Go";
        effectObj.GetComponent<UISprite>().MakePixelPerfect();
        yield return new WaitForSeconds(0.6f);
        if (_readyGoEvent != null)
        {
            _readyGoEvent();
        }
        TweenManager.GetSharedInstance().PositionEase(effectObj, TweenManager.EaseType.EaseOutBack, new Vector3(-636, 0, 0), 0.5f);
        yield return new WaitForSeconds(1f);
        Destroy(effectObj);
    }

    /// <summary>
    /// Shows "+count" at a world position with a pooled CardLv+1 label, for example count 3 shows
    /// "+3". When none is free, a new label is created and destroyed after 1 s rather than added to
    /// the pool, so the pool never grows.
    /// </summary>
    public void PlayCardLevelUpEffect(Vector3 position, int count = 1)
    {
        GameObject labelEffectObject = _CardPlusOneObjectPool.Find(istype => !istype.activeSelf);
        bool isNew = false;
        if (labelEffectObject == null)
        {
            isNew = true;
            labelEffectObject = Instantiate(Resources.Load("Prefabs/UI/Play/CardLv+1")) as GameObject;
            labelEffectObject.SetActive(false);
            labelEffectObject.transform.parent = StageUIManager.GetSharedInstance().transform;
            labelEffectObject.transform.localScale = Vector3.one;
        }

        labelEffectObject.transform.FindChild("Label").GetComponent<UILabel>().text = "+" + count;
        labelEffectObject.transform.position = position;
        
        labelEffectObject.SetActive(true);

        if (!isNew)
        {
            StartCoroutine(ScoreLabelTweenEnd(labelEffectObject));
        }
        else
        {
            StartCoroutine(DestroyObject(labelEffectObject));
        }
    }

    /// <summary>
    /// Spawns the clear banner at local x 636 under the given parent, stores the handler, switches
    /// the effect camera off and starts ClearEffectCoroutine with clearfail true, then plays the
    /// mission-clear sound.
    /// </summary>
    public void PlayClearEffect(Transform parentTransform, Common.NVoidEventHandler hdr)
    {
        GameObject goEffectObject = Instantiate(Resources.Load("Prefabs/02_UI_InGame/ClearSprite")) as GameObject;
        goEffectObject.transform.parent = parentTransform;
        goEffectObject.transform.localScale = Vector3.one;
        goEffectObject.transform.localPosition = new Vector3(636, 0, 0);
        _clearEvent = hdr;

        EffectCameraOnOff(false);
        
        StartCoroutine(ClearEffectCoroutine(goEffectObject, true));
        AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_missionclear1", 1f);
    }

    /// <summary>
    /// Shared by the clear and mission-fail banners: slides the banner to the centre, holds it,
    /// slides it to x −636, and 0.6 s later raises _clearEvent when clearfail is true or
    /// _missionFailEvent otherwise, destroying the banner about 2.2 s after starting. The effect
    /// camera is switched on in both cases, about 1.6 s in.
    /// </summary>
    IEnumerator ClearEffectCoroutine(GameObject effectObj,bool clearfail)
    {
        TweenManager.GetSharedInstance().PositionEase(effectObj, TweenManager.EaseType.EaseOutBack, Vector3.zero, 0.5f);
        yield return new WaitForSeconds(1.6f);
        TweenManager.GetSharedInstance().PositionEase(effectObj, TweenManager.EaseType.EaseOutBack, new Vector3(-636, 0, 0), 0.5f);

        EffectCameraOnOff(true);

        yield return new WaitForSeconds(0.6f);
        if (clearfail)
        {
            if (_clearEvent != null)
            {
                _clearEvent();
            }
        }
        else
        {
            if (_missionFailEvent != null)
            {
                _missionFailEvent();
            } 
        }

        Destroy(effectObj);
    }

    /// <summary>
    /// Same banner sequence as PlayClearEffect with the mission-fail sprite and a stop voice clip,
    /// except that it does not switch the effect camera off first.
    /// </summary>
    public void PlayMissionFailEffect(Transform parentTransform, Common.NVoidEventHandler hdr)
    {
        GameObject goEffectObject = Instantiate(Resources.Load("Prefabs/UI/Stage/MissionFailSprite")) as GameObject;
        goEffectObject.transform.parent = parentTransform;
        goEffectObject.transform.localScale = Vector3.one;
        goEffectObject.transform.localPosition = new Vector3(636, 0, 0);
        _missionFailEvent = hdr;

        StartCoroutine(ClearEffectCoroutine(goEffectObject, false));
        AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/PlaySound/Go_vo_stop", 1f);
    }

    public void PlayDaeBakTimeEffect(Transform parentTransform, Common.NVoidEventHandler hdr)
    {
        
        GameObject goEffectObject = Instantiate(Resources.Load("Prefabs/02_UI_InGame/Clear_BonusTime")) as GameObject;
        goEffectObject.transform.parent = parentTransform;
        goEffectObject.transform.localScale = Vector3.one;
        goEffectObject.transform.localPosition = Vector3.zero;
        _daeBakTimeEvent = hdr;
        
        StartCoroutine(DaeBakTImeClearEffectCoroutine(goEffectObject));
        AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_bonuscardtext", 1f);
    }

    /// <summary>
    /// Pops the PopUpObject child from scale 0 to 1.2, and at 1.6 s turns on the bonus-time
    /// background and shrinks the popup away; at 2.2 s it raises _daeBakTimeEvent and destroys the
    /// banner, while the background stays on until PlayBonusTimeEffect(false) is called.
    /// </summary>
    IEnumerator DaeBakTImeClearEffectCoroutine(GameObject effectObj)
    {
        GameObject popup = effectObj.transform.FindChild("PopUpObject").gameObject;
        popup.transform.localScale = Vector3.zero;
        TweenManager.GetSharedInstance().ScaleEase(popup, TweenManager.EaseType.EaseOutBack, new Vector3(1.2f, 1.2f, 1.2f), 0.5f);
        yield return new WaitForSeconds(1.6f);
        PlayBonusTimeEffect(true);
        TweenManager.GetSharedInstance().ScaleEase(popup, TweenManager.EaseType.EaseInBack, Vector3.zero, 0.5f);

        yield return new WaitForSeconds(0.6f);
        if (_daeBakTimeEvent != null)
            _daeBakTimeEvent();

        Destroy(effectObj);
    }

    /// <summary>
    /// Toggles the bonus-time background, which Awake creates only in Stage mode.
    /// </summary>
    public void PlayBonusTimeEffect(bool check)
    {
        _BonusTimeEffectObject.SetActive(check);
    }

    /// <summary>
    /// Destroys an instance that belongs to no pool after delay seconds, 1 by default, so it is
    /// removed rather than merely deactivated.
    /// </summary>
    IEnumerator DestroyObject(GameObject obj, float delay = 1f)
    {
        yield return new WaitForSeconds(delay);
        Destroy(obj);
    }

    /// <summary>
    /// Creates a juice burst whose prefab is chosen by suit, with Heart and every other type
    /// falling through to the red one, places it at parentTransform's converted world position and
    /// destroys it after 0.5 s; localPos is not read.
    /// </summary>
    public void PlayMatchingEffect(Transform parentTransform, Vector3 localPos, CardType type)
    {
        GameObject juiceEffectObject;
        if (type == CardType.Spade)
        {
            juiceEffectObject = Instantiate(Resources.Load("Prefabs/03_FX/Fx_Juice_Purple")) as GameObject;
        }
        else if (type == CardType.Crown)
        {
            juiceEffectObject = Instantiate(Resources.Load("Prefabs/03_FX/Fx_Juice_Orange")) as GameObject;
        }
        else if (type == CardType.Clover)
        {
            juiceEffectObject = Instantiate(Resources.Load("Prefabs/03_FX/Fx_Juice_Green")) as GameObject;
        }
        else if (type == CardType.Diamond)
        {
            juiceEffectObject = Instantiate(Resources.Load("Prefabs/03_FX/Fx_Juice_Blue")) as GameObject;
        }
        else
        {
            juiceEffectObject = Instantiate(Resources.Load("Prefabs/03_FX/Fx_Juice_Red")) as GameObject;
        }

        
        juiceEffectObject.SetActive(true);
        // WorldToScreenPoint returns pixel coordinates with z set to the distance from the tk2d
        // camera, and ScreenToWorldPoint on the effect camera uses that z as its own depth, so the
        // effect lands under the same pixel; GetEffectFromTk2DPosition wraps this same conversion.
        juiceEffectObject.transform.position = _effectCamera.ScreenToWorldPoint(tk2dCamera.WorldToScreenPoint(parentTransform.transform.position));
        StartCoroutine(DestroyObject(juiceEffectObject, 0.5f));
        }

    /// <summary>
    /// Level 1 uses the first ice pool with a 1 s lifetime, any other level the second with 2 s;
    /// both hold ten instances only when the stage has mana cards, and otherwise the call shows
    /// nothing.
    /// </summary>
    public void IceMatchingEffect(Vector3 position,int level = 1)
    {
        GameObject IceobjectEffect = null;
        float delay = 1f;
        if(level == 1)
         IceobjectEffect = _IceExplosionEffectObjectPool.Find(istype => !istype.activeSelf);
        else
        {
            IceobjectEffect = _IceExplosionEffect2ObjectPool.Find(istype => !istype.activeSelf);
            delay = 2f;
        }

        if (IceobjectEffect == null)
        {
            return;
        }

      IceobjectEffect.SetActive(true);
      IceobjectEffect.transform.position = _effectCamera.ScreenToWorldPoint(tk2dCamera.WorldToScreenPoint(position));
      StartCoroutine(ScoreLabelTweenEnd(IceobjectEffect, delay));
    }

    /// <summary>
    /// type true plays a rock hit returned after 1 s, false a rock explosion returned after 2 s;
    /// nothing happens when the chosen pool has no free instance.
    /// </summary>
    public void RockmatchingEffect(bool type, Vector3 position)
    {

        GameObject RockobjectEffect = null;
        if(type)
        RockobjectEffect = _RockHitEffectObjectPool.Find(istype => !istype.activeSelf);
        else
        RockobjectEffect = _RockExplosionEffectObjectPool.Find(istype => !istype.activeSelf);

        if (RockobjectEffect == null)
            return;

        RockobjectEffect.SetActive(true);
        RockobjectEffect.transform.position = _effectCamera.ScreenToWorldPoint(tk2dCamera.WorldToScreenPoint(position));

        if(type)
        StartCoroutine(ScoreLabelTweenEnd(RockobjectEffect, 1f));
        else
        StartCoroutine(ScoreLabelTweenEnd(RockobjectEffect, 2f));
    }

    /// <summary>
    /// Creates a shockwave at the converted startPos, rotated by rotZ around z, and tweens it
    /// linearly to endPos over 0.7 s; ShockwaveMoveEnd destroys it when the tween completes.
    /// </summary>
    public void PlayShockwaveEffect(Transform parentTransform, Vector3 startPos, Vector3 endPos, float rotZ)
    {
        GameObject shockWave = Instantiate(Resources.Load("Prefabs/Effects/ShockwaveEffect")) as GameObject;
        shockWave.transform.parent = parentTransform;
        shockWave.transform.localScale = Vector3.one;
        shockWave.transform.position = _effectCamera.ScreenToWorldPoint(tk2dCamera.WorldToScreenPoint(startPos));
        shockWave.transform.localRotation = Quaternion.Euler(0, 0, rotZ);

        TweenManager.GetSharedInstance().PositionEase(shockWave, TweenManager.EaseType.Linear, endPos, 0.7f, true, ShockwaveMoveEnd, shockWave);
    }

    /// <summary>
    /// Smaller variant at half scale, with a caller-chosen duration and its direction set by
    /// pointing transform.right along endPos − startPos instead of by an angle.
    /// </summary>
    public void PlaySmallShockwaveEffect(Transform parentTransform, Vector3 startPos, Vector3 endPos, float duration)
    {
        GameObject shockWave = Instantiate(Resources.Load("Prefabs/Effects/SmallShockwaveEffect")) as GameObject;
        shockWave.transform.parent = parentTransform;
        shockWave.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        shockWave.transform.position = _effectCamera.ScreenToWorldPoint(tk2dCamera.WorldToScreenPoint(startPos));
        shockWave.transform.right = endPos - startPos;

        TweenManager.GetSharedInstance().PositionEase(shockWave, TweenManager.EaseType.Linear, endPos, duration, true, ShockwaveMoveEnd, shockWave);
    }

    /// <summary>
    /// Completion callback for both shockwave tweens; it receives the object passed as the tween's
    /// user argument and destroys it.
    /// </summary>
    void ShockwaveMoveEnd(object obj)
    {
        Destroy(obj as GameObject);
    }

    /// <summary>
    /// Shows "+amount" at the converted localPos and tweens it over 1.5 s towards localPos raised
    /// by 100 units, after which MoneyEffectTweenEnd destroys it.
    /// </summary>
    public void PlayGetMoneyEffect(Transform parentTransform, Vector3 localPos, int amount)
    {
        GameObject moneyEffect = Instantiate(Resources.Load("Prefabs/Effects/ScoreEffectLabel")) as GameObject;
        moneyEffect.transform.parent = parentTransform;
        moneyEffect.transform.localScale = Vector3.one;
        moneyEffect.transform.position = _effectCamera.ScreenToWorldPoint(tk2dCamera.WorldToScreenPoint(localPos));

        UILabel label = moneyEffect.GetComponent<UILabel>();
        label.text = "+" + amount;
        TweenManager.GetSharedInstance().PositionEase(moneyEffect, TweenManager.EaseType.EaseOutQuad, localPos + new Vector3(0, 100, 0), 1.5f, true, MoneyEffectTweenEnd, moneyEffect);
    }

    void MoneyEffectTweenEnd(object obj)
    {
        Destroy(obj as GameObject);
    }

    /// <summary>
    /// Runs after the frame's Update calls, so the shake offset is applied last. ONLY_Y and ONLY_X
    /// use cos(phase) times the amplitude on one axis, RANDOM a random direction of that length;
    /// the offset is added to localPosition rather than assigned, so offsets build up frame to
    /// frame until the final reset.
    /// </summary>
    void LateUpdate()
    {
        #region Screen Shake
        if (_isShakingCamera)
        {

            if (_shakingType == CameraShakingType.ONLY_Y)
            {
                _shakingPosition = new Vector3(0, Mathf.Cos(_shakingTime) * _shakeSensitivity, 0);

            }
            else if (_shakingType == CameraShakingType.ONLY_X)
            {
                _shakingPosition = new Vector3(Mathf.Cos(_shakingTime) * _shakeSensitivity, 0, 0);
            }
            else if (_shakingType == CameraShakingType.RANDOM)
            {
                _shakingPosition = UnityEngine.Random.onUnitSphere * _shakeSensitivity;
            }


            _shakeObject.transform.localPosition += _shakingPosition ;

            // With a positive duration, decay waits until phase / 45, the elapsed seconds, exceeds
            // it; otherwise the amplitude shrinks by 10 % every frame. Starting at 1.0 it is
            // 0.9^28 ≈ 0.052 after 28 frames and 0.9^29 ≈ 0.047 after 29, so the shake stops on
            // frame 29; being per frame, it lasts longer in seconds at low frame rates.
            if(_shakingDuration > 0)
            {
                if (_shakingTime / 45f > _shakingDuration)
                    _shakeSensitivity *= 0.9f;

            }else
                _shakeSensitivity *= 0.9f;

            _shakingTime += Time.deltaTime * 45f;


            // Snapping to local zero removes any offset built up during the shake, so the shaken
            // object must rest at its local origin or it will be moved there.
            if (_shakeSensitivity < 0.05f)
            {
                _shakeSensitivity = 0f;
                _isShakingCamera = false;
                _shakeObject.transform.localPosition = Vector3.zero;
            }
        }
        #endregion
    }

    /// <summary>
    /// Shows a signed score at a local position in the stage UI, coloured by suit, and moves it up
    /// 30 units over 0.5 s; goPoint is not read. Positive scores get a "+" prefix, while zero and
    /// negatives print as ToString gives them, e.g. 0 shows "0" and −5 shows "-5".
    /// </summary>
    public void ScoreCardLabelEffect(Vector3 position, int score, int goPoint, CardType type)
    {

        GameObject labelEffectObject = _ScoreEffectObjectPool.Find(istype => !istype.activeSelf);
        bool isNew = false;
        if (labelEffectObject == null)
        {
            isNew = true;
            labelEffectObject = Instantiate(Resources.Load("Prefabs/03_FX/GoPointLabel")) as GameObject;
            labelEffectObject.SetActive(false);
            labelEffectObject.transform.parent = transform;
        }
        UILabel label = labelEffectObject.transform.FindChild("PointLabel").GetComponent<UILabel>();
        if (score > 0)
        {
            label.text = "+" + score.ToString();

        }
        else
        {
            label.text = score.ToString();
        }
        // new Color() starts at (0, 0, 0, 0), so alpha is set to 1 here and each case fills r, g
        // and b of the gradient top, gradient bottom and effect colour; types without a case get a
        // white gradient.
        Color labelColorTop = new Color();
        Color labelColorBot= new Color();
        Color effectColor = new Color();
        labelColorTop.a = 1;
        labelColorBot.a = 1;
        effectColor.a = 1;
        switch (type)
        {
            case CardType.Spade:
                labelColorTop.r = 1;
                labelColorTop.g = 0.13333334f;
                labelColorTop.b = 0.9411765f;

                labelColorBot.r = 0.63529414f;
                labelColorBot.g = 0.04705882f;
                labelColorBot.b = 0.8901961f;

                effectColor.r = 0.50980395f;
                effectColor.g = 0.05882353f;
                effectColor.b = 0.64705884f;

                break;
            case CardType.Crown:
                labelColorTop.r = 1;
                labelColorTop.g = 0.83137256f;
                labelColorTop.b = 0.13333334f;

                labelColorBot.r = 1;
                labelColorBot.g = 0.34117648f;
                labelColorBot.b = 0.04705882f;

                effectColor.r = 0.627451f;
                effectColor.g = 0.25490198f;
                effectColor.b = 0.019607844f;

                break;
            case CardType.Diamond:
                labelColorTop.r = 0.13333334f;
                labelColorTop.g = 0.92941177f;
                labelColorTop.b = 1;

                labelColorBot.r = 0.04705882f;
                labelColorBot.g = 0.5058824f;
                labelColorBot.b = 0.8901961f;

                effectColor.r = 0.05882353f;
                effectColor.g = 0.30588236f;
                effectColor.b = 0.64705884f;

                break;
            case CardType.Clover:
                labelColorTop.r = 1;
                labelColorTop.g = 1; 
                labelColorTop.b = 0.13333334f;

                labelColorBot.r = 0.5294118f;
                labelColorBot.g = 0.8901961f;
                labelColorBot.b = 0.04705882f;

                effectColor.r = 0.29411766f;
                effectColor.g = 0.64705884f;
                effectColor.b = 0.05882353f;



                break;
            case CardType.Heart:
                labelColorTop.r = 1;
                labelColorTop.g = 0.6666667f;
                labelColorTop.b = 0.13725491f;

                labelColorBot.r = 0.9019608f;
                labelColorBot.g = 0.05882353f;
                labelColorBot.b = 0.039215688f;

                effectColor.r = 0.6666667f;
                effectColor.g = 0.019607844f;
                effectColor.b = 0.019607844f;

                break;
            default:
                labelColorTop.r = 1;
                labelColorTop.g = 1;
                labelColorTop.b = 1;

                labelColorBot.r = 1;
                labelColorBot.g = 1;
                labelColorBot.b = 1;

                effectColor.r = 0.5882353f;
                effectColor.g = 0.05882353f;
                effectColor.b = 1;

                break;		

        }
		
        label.gradientTop = labelColorTop;
        label.gradientBottom = labelColorBot;
        label.effectColor = effectColor;
		label.effectDistance = new Vector2(2f,2f);
        labelEffectObject.SetActive(true);
        // The label is reparented to the stage UI each time it is shown and stays there
        // afterwards; the scale reset undoes the world-scale preservation of the parent change.
        labelEffectObject.transform.parent = StageUIManager.GetSharedInstance().transform;
        labelEffectObject.transform.localScale = Vector3.one;
        labelEffectObject.transform.localPosition = position;

        
        TweenManager.GetSharedInstance().PositionEase(labelEffectObject, TweenManager.EaseType.Linear, new Vector3(labelEffectObject.transform.localPosition.x, labelEffectObject.transform.localPosition.y + 30, 0f), 0.5f);
        // Pooled labels go back to the pool after 1 s, while a label created because none was free
        // is destroyed after 1 s instead.
        if (!isNew)
        {
            StartCoroutine(ScoreLabelTweenEnd(labelEffectObject));
        }
        else
        {
            StartCoroutine(DestroyObject(labelEffectObject));
        }
    }

    /// <summary>
    /// Uses the five pooled damage labels with no fallback, so a sixth overlapping call shows
    /// nothing. The enemy turn places the label at (−260, 380) and any other phase at (260, 380);
    /// it then rises 30 units and is returned after 1 s.
    /// </summary>
    public void ScoreDamageLabelEffect(Phase pvp, int score)
    {
        GameObject labelEffectObject = _DamageEffectObjectPool.Find(istype => !istype.activeSelf);

        if (labelEffectObject == null)
            return;


        UILabel label = labelEffectObject.GetComponent<UILabel>();
        if (score > 0)
        {
            label.text = "+" + score.ToString();
            
        }
        else
        {
            label.text = score.ToString();
        }

        labelEffectObject.SetActive(true);
        labelEffectObject.transform.parent = StageUIManager.GetSharedInstance().transform;
        labelEffectObject.transform.localScale = Vector3.one;
        if (pvp == Phase.EnemyTurn)
            labelEffectObject.transform.localPosition = new Vector3(-260, 380);
        else
            labelEffectObject.transform.localPosition = new Vector3(260, 380);

        TweenManager.GetSharedInstance().PositionEase(labelEffectObject, TweenManager.EaseType.Linear, new Vector3(labelEffectObject.transform.localPosition.x, labelEffectObject.transform.localPosition.y + 30, 0f), 0.5f);
        StartCoroutine(ScoreLabelTweenEnd(labelEffectObject));
    }

    /// <summary>
    /// Shows the go count at the top centre (0, 380) under the stage UI with the same rise and 1 s
    /// lifetime as the score labels; pvp is not read.
    /// </summary>
    public void GoLabelEffect(Phase pvp, int score)
    {
        GameObject labelEffectObject = _GolabelEffectObjectPool.Find(istype => !istype.activeSelf);
        bool isNew = false;
        if (labelEffectObject == null)
        {
            isNew = true;
            labelEffectObject = Instantiate(Resources.Load("Prefabs/Effects/GoLabel")) as GameObject;
            labelEffectObject.SetActive(false);
            labelEffectObject.transform.parent = transform;
        }
        UILabel label = labelEffectObject.transform.FindChild("Label").GetComponent<UILabel>();
        
        label.text = "고 x" + score.ToString();
        
        labelEffectObject.SetActive(true);
        labelEffectObject.transform.parent = StageUIManager.GetSharedInstance().transform;
        labelEffectObject.transform.localScale = Vector3.one;
        labelEffectObject.transform.localPosition = new Vector3(0, 380);
        

        TweenManager.GetSharedInstance().PositionEase(labelEffectObject, TweenManager.EaseType.Linear, new Vector3(labelEffectObject.transform.localPosition.x, labelEffectObject.transform.localPosition.y + 30, 0f), 0.5f);
        if (!isNew)
        {
            StartCoroutine(ScoreLabelTweenEnd(labelEffectObject));
        }
        else
        {
            StartCoroutine(DestroyObject(labelEffectObject));
        }
    }

    /// <summary>
    /// Reuses the single skill-damage label: sets "-damage", moves it to local y 400, tweens it up
    /// 30 units and fades it out through ScoreAlphaweenEnd over 2 s. A call before the previous one
    /// ends restarts text and tween, but the earlier coroutine can still hide the label early.
    /// </summary>
    public void PveSkillDamage(int damage)
    {
        UILabel  label = _PveSkillDamageLabel.GetComponent<UILabel>();
        

        _PveSkillDamageLabel.transform.parent = StageUIManager.GetSharedInstance().transform;
        _PveSkillDamageLabel.transform.localScale = Vector3.one;
        _PveSkillDamageLabel.SetActive(true);


        label.text = "-" + damage;
        _PveSkillDamageLabel.transform.SetLocalPositionY(400);
        


        TweenManager.GetSharedInstance().PositionEase(_PveSkillDamageLabel, TweenManager.EaseType.Linear, new Vector3(_PveSkillDamageLabel.transform.localPosition.x, _PveSkillDamageLabel.transform.localPosition.y + 30, 0f), 0.5f);
        StartCoroutine(ScoreAlphaweenEnd(_PveSkillDamageLabel,2));
    }

    /// <summary>
    /// Waits delay − 0.5 s, fades alpha to 0 over 0.5 s, then restores alpha to 1 before
    /// deactivating so the next activation starts fully visible; with delay 2 the fade starts at
    /// 1.5 s.
    /// </summary>
    IEnumerator ScoreAlphaweenEnd(GameObject obj, float delay = 1f)
    {
        yield return new WaitForSeconds(delay - 0.5f);
        TweenAlpha.Begin(obj,0.5f,0);
        yield return new WaitForSeconds(0.5f);
        GameObject go = obj;
        obj.GetComponent<UIWidget>().alpha = 1;
        go.SetActive(false);
    }

    /// <summary>
    /// Common return-to-pool step: after delay seconds, 1 by default, it stops a ParticleSystem on
    /// the root object if there is one and deactivates the object, which makes it free again for
    /// the pools' activeSelf checks.
    /// </summary>
    IEnumerator ScoreLabelTweenEnd(GameObject obj, float delay = 1f)
    {
        yield return new WaitForSeconds(delay);
        GameObject go = obj;

        if (go.GetComponent<ParticleSystem>() != null)
            go.GetComponent<ParticleSystem>().Stop();

        go.SetActive(false);
    }

    /// <summary>
    /// Picks a point left of centre (x −0.4) on the enemy turn and right (x 0.4) otherwise, at y 0
    /// for skills and 0.7 for normal attacks, and plays the plain match effect there.
    /// </summary>
    public void CharacterDamageEffectPlay(Common.Phase pvp, bool isskill)
    {
        Vector3 fromtkPos;
        if (pvp == Phase.EnemyTurn)
        {
            if (isskill)
            {
                fromtkPos = new Vector3(-0.4f, 0);
            }
            else
            {
                fromtkPos = new Vector3(-0.4f, 0.7f);
            }
        }
        else
        {
            if (isskill)
            {
                fromtkPos = new Vector3(0.4f, 0);
            }
            else
            {
                fromtkPos = new Vector3(0.4f, 0.7f);
            }
            
            
        }

        BonusCardMatchEffectPlay(fromtkPos, false);
    }


    /// <summary>
    /// toggle false uses the plain match pool and true the doubled pool; the bonus-match sound
    /// plays only when a free instance is found, and the position is assigned to the world position
    /// as given, with no camera conversion.
    /// </summary>
    public void BonusCardMatchEffectPlay(Vector3 position, bool toggle)
    {
        GameObject labelEffectObject = null;

        if (toggle == false)
        {
            labelEffectObject = _MathchCardEffectObjectPool.Find(istype => !istype.activeSelf);
        }
        else //2x
        {
            labelEffectObject = _MatchBonusCardEffectObjectPool.Find(istype => !istype.activeSelf);
        }


        if (labelEffectObject == null)
            return;


        labelEffectObject.SetActive(true);
        AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_bonusmatch", 1f);
        print("  "+_effectCamera.ScreenToWorldPoint(tk2dCamera.WorldToScreenPoint(position)));
        labelEffectObject.transform.position = position;
        StartCoroutine(ScoreLabelTweenEnd(labelEffectObject));
    }

    /// <summary>
    /// Only types that have a pool entry, values 2 to 4, play anything; the effect is placed at
    /// position as given and returned after 1 s.
    /// </summary>
    public void BonusCardEffectsPlay(BonusCardType type, Vector3 position)
    {
        GameObject labelEffectObject = null;
        if (_bonusCardEffectObjectPool.ContainsKey(type) == true)
        {
            labelEffectObject = _bonusCardEffectObjectPool[type].Find(istype => !istype.activeSelf);




            if (labelEffectObject == null)
                return;

            labelEffectObject.SetActive(true);

            labelEffectObject.transform.position = position;
             

            StartCoroutine(ScoreLabelTweenEnd(labelEffectObject));
        }

    }

    /// <summary>
    /// Shows a match-4 ready effect, and after 0.8 s Match4GoEffectPlay replaces it with a go
    /// effect rotated 0° for type 1 or 90° for type 2. Type 3 starts both coroutines, so two go
    /// effects appear at right angles, each taking its own pool instance; count is not read.
    /// </summary>
    public void MatchCardEffectPlay(Vector3 position, int count, int type)
    {
        GameObject labelEffectObject = null;
        
            labelEffectObject = _Match4EffectReadyObjectPool.Find(istype => !istype.activeSelf);


        if (labelEffectObject == null)
        {
            return;
        }

        labelEffectObject.SetActive(true);
        labelEffectObject.transform.position = _effectCamera.ScreenToWorldPoint(tk2dCamera.WorldToScreenPoint(position));
        if (type != 3)
            StartCoroutine(Match4GoEffectPlay(labelEffectObject, 0.8f, position, type));
        else
        {
            StartCoroutine(Match4GoEffectPlay(labelEffectObject, 0.8f, position, 1));
            StartCoroutine(Match4GoEffectPlay(labelEffectObject, 0.8f, position, 2));
            
        }
    }

    IEnumerator Match4GoEffectPlay(GameObject obj, float delay, Vector3 position, int type)
    {
        yield return new WaitForSeconds(delay);
        // The ready instance is returned to its pool here rather than through ScoreLabelTweenEnd;
        // for type 3 both coroutines deactivate the same instance.
        obj.SetActive(false);

        AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/PlaySound/make_gwangbomb_se", 1f);
        GameObject labelEffectObject = null;
        
        
        labelEffectObject = _Match4EffectGoObjectPool.Find(istype => !istype.activeSelf);

        if (labelEffectObject == null)
        {
            yield break;
        }

        labelEffectObject.SetActive(true);
        labelEffectObject.transform.position = _effectCamera.ScreenToWorldPoint(tk2dCamera.WorldToScreenPoint(position));
        // Types other than 1 and 2 leave the go instance with whatever rotation it had from its
        // last use.
        if (type == 2)
            labelEffectObject.transform.rotation = Quaternion.AngleAxis(90, Vector3.forward);
        else if (type == 1)
            labelEffectObject.transform.rotation = Quaternion.AngleAxis(0, Vector3.forward);
        
        StartCoroutine(ScoreLabelTweenEnd(labelEffectObject));
    }

    /// <summary>
    /// Same pool-or-temporary pattern as PlayCardLevelUpEffect, for the magic-missile impact at a
    /// converted position, with a 1 s lifetime.
    /// </summary>
    public void CardLevelUpStarEffectPlay(Vector3 position)
    {
        GameObject effectLevelUp = null;
        effectLevelUp = _CardLevelUpStarObjectPool.Find(istype => !istype.activeSelf);
        bool isnew = false;

        if (effectLevelUp == null)
        {
            isnew = true;
            effectLevelUp = Instantiate(Resources.Load("Prefabs/Effects/Effect_MagicMissileMatching")) as GameObject;
            effectLevelUp.SetActive(false);
            effectLevelUp.transform.parent = transform;
        }

        effectLevelUp.SetActive(true);
        effectLevelUp.transform.position = _effectCamera.ScreenToWorldPoint(tk2dCamera.WorldToScreenPoint(position));
        if (!isnew)
        {
            StartCoroutine(ScoreLabelTweenEnd(effectLevelUp));
        }
        else
        {
            StartCoroutine(DestroyObject(effectLevelUp));
        }
    }


    /// <summary>
    /// Plays the card level-up burst at a converted position, returned to its pool of one after 1 s
    /// or, for an extra copy, destroyed after 1 s.
    /// </summary>
    public void CardLevelUpEffectPlay(Vector3 postion)
    {
        #region lvup Effect
        GameObject effectLevelUp = _CardLevelUpEffectObjectPool.Find(istype => !istype.activeSelf);
        bool isnew = false;

        if (effectLevelUp == null)
        {
            isnew = true;
            effectLevelUp = Instantiate(Resources.Load("Prefabs/03_FX/Fx_CardLvUp")) as GameObject;
            effectLevelUp.SetActive(false);
            effectLevelUp.transform.parent = transform;
        }

        effectLevelUp.SetActive(true);
        effectLevelUp.transform.position = _effectCamera.ScreenToWorldPoint(tk2dCamera.WorldToScreenPoint(postion));
        if (!isnew)
        {
            StartCoroutine(ScoreLabelTweenEnd(effectLevelUp));
        }
        else
        {
            StartCoroutine(DestroyObject(effectLevelUp));
        }
        #endregion

       

    }

    /// <summary>
    /// When the single pooled goal-add effect is busy, a temporary copy is loaded from the same
    /// prefab path Awake chose for the game type; the position is used as given.
    /// </summary>
    public void MissionAddGoalPlay(Vector3 position)
    {
        GameObject labelEffectObject = _MissionGoalAddObjectPool.Find(istype => !istype.activeSelf);
        bool isnew = false;

        if (labelEffectObject == null)
        {
            isnew = true;
            string kk;
            if (GamePlayManager.Instance.GetGameType() == GameType.Stage)
            {
                kk = "Prefabs/03_FX/Fx_GoalCard_Add";
            }
            else
            {
                kk = "Prefabs/Effects/Effect_GoalCardPve_Add";
            }


            labelEffectObject = Instantiate(Resources.Load(kk)) as GameObject;
            labelEffectObject.SetActive(false);
            labelEffectObject.transform.parent = transform;
        }

        labelEffectObject.SetActive(true);
        labelEffectObject.transform.position = position;
        if (!isnew)
        {
            StartCoroutine(ScoreLabelTweenEnd(labelEffectObject));
        }
        else
        {
            StartCoroutine(DestroyObject(labelEffectObject));
        }
    }

    /// <summary>
    /// The ten splash instances exist only when eggs appear on the map or in the drop list; each is
    /// returned after 0.8 s.
    /// </summary>
    public void EggExplosionStep1(Vector3 position)
    {
        GameObject gameObject = _EggExplosionEffectObjectPool.Find(istype => !istype.activeSelf);
        
        if (gameObject == null)
        {
            return;
        }

        gameObject.SetActive(true);
        gameObject.transform.position = _effectCamera.ScreenToWorldPoint(tk2dCamera.WorldToScreenPoint(position));
        StartCoroutine(ScoreLabelTweenEnd(gameObject, 0.8f));
    }

    /// <summary>
    /// Places a magic missile at the converted beginposition and passes the converted target to its
    /// StarMoveEffectController, returning that controller to the caller. The object is returned or
    /// destroyed after 1 s however far the flight has got.
    /// </summary>
    public StarMoveEffectController CardLevelUpMoveStarEffectPlay(Vector3 beginposition, Vector3 targetposition)
    {
        GameObject effectLevelUp = null;
        effectLevelUp = _CardLevelUpObjectPool.Find(istype => !istype.activeSelf);
        bool isnew = false;


        if (effectLevelUp == null)
        {
            isnew = true;
            effectLevelUp = Instantiate(Resources.Load("Prefabs/Effects/Effect_MagicMissile")) as GameObject;
            effectLevelUp.SetActive(false);
            effectLevelUp.transform.parent = transform;
            effectLevelUp.AddComponent<StarMoveEffectController>();
        }

        effectLevelUp.SetActive(true);
        effectLevelUp.transform.position = _effectCamera.ScreenToWorldPoint(tk2dCamera.WorldToScreenPoint(beginposition));
        effectLevelUp.GetComponent<StarMoveEffectController>().Open(_effectCamera.ScreenToWorldPoint(tk2dCamera.WorldToScreenPoint(targetposition)));
        if (!isnew)
        {
            StartCoroutine(ScoreLabelTweenEnd(effectLevelUp));
        }
        else
        {
            StartCoroutine(DestroyObject(effectLevelUp));
        }

        return effectLevelUp.GetComponent<StarMoveEffectController>();
    }


    /// <summary>
    /// Like the star version but without a fallback: it returns null when no fireball is free,
    /// which includes every call before FireCupEffectInitialize, so callers must check for null.
    /// </summary>
    public FireBallMoveEffectController FireBallMoveStarEffectPlay(Vector3 beginposition, Vector3 targetposition)
    {
        GameObject effectLevelUp = null;
        effectLevelUp = _FireMoveEffectObjectPool.Find(istype => !istype.activeSelf);


        if (effectLevelUp == null)
        {
            return null;
        }

        effectLevelUp.SetActive(true);
        effectLevelUp.transform.position = _effectCamera.ScreenToWorldPoint(tk2dCamera.WorldToScreenPoint(beginposition));
        effectLevelUp.GetComponent<FireBallMoveEffectController>().Open(_effectCamera.ScreenToWorldPoint(tk2dCamera.WorldToScreenPoint(targetposition)));
            StartCoroutine(ScoreLabelTweenEnd(effectLevelUp));

        return effectLevelUp.GetComponent<FireBallMoveEffectController>();
    }

    /// <summary>
    /// Plays a free fireball hit at a converted position for 0.5 s, or nothing when none is free.
    /// </summary>
    public void FireBallCardHitEffetPlay(Vector3 position)
    {
        GameObject effectLevelUp = _FireEffectHitObjectPool.Find(istype => !istype.activeSelf);

        if (effectLevelUp == null)
        {
            return;
        }

        effectLevelUp.SetActive(true);
        effectLevelUp.transform.position = _effectCamera.ScreenToWorldPoint(tk2dCamera.WorldToScreenPoint(position));
        StartCoroutine(ScoreLabelTweenEnd(effectLevelUp,0.5f));
             
    }
    
    
    /// <summary>
    /// Activates and returns a free fire card instance without placing it or starting a timer; the
    /// caller owns it and must deactivate it to free it. Returns null when none is free.
    /// </summary>
    public GameObject FireCardEffectPlay()
    {
        GameObject effectLevelUp = _FireCardEffectObjectPool.Find(istype => !istype.activeSelf);

        if (effectLevelUp == null)
        {
            return null;
        }

        effectLevelUp.SetActive(true);
        
        return effectLevelUp;
    }

    /// <summary>
    /// Pool-or-temporary fire burn at a converted position, ending after 0.6 s in both cases.
    /// </summary>
    public void FireBurnEffectPlay(Vector3 position)
    {
        GameObject labelEffectObject = null;
        labelEffectObject = _FireEffectBurnObjectPool.Find(istype => !istype.activeSelf);
        bool isnew = false;

        if (labelEffectObject == null)
        {
            isnew = true;
            labelEffectObject = Instantiate(Resources.Load("Prefabs/Effects/Effect_FireCardMatching")) as GameObject;
            labelEffectObject.SetActive(false);
            labelEffectObject.transform.parent = transform;
        }

        labelEffectObject.SetActive(true);
        labelEffectObject.transform.position = _effectCamera.ScreenToWorldPoint(tk2dCamera.WorldToScreenPoint(position));
        if (!isnew)
        {
            StartCoroutine(ScoreLabelTweenEnd(labelEffectObject,0.6f));
        }
        else
        {
            StartCoroutine(DestroyObject(labelEffectObject,0.6f));
        }
    }

    /// <summary>
    /// die true draws from the fire cup death pool and false from the damage pool; both are filled
    /// only when fire cups are on the map, and each instance is returned after 0.6 s.
    /// </summary>
    public void FireCupDamageEffectPlay(bool die,Vector3 position)
    {
        GameObject labelEffectObject = null;

        if (die)
            labelEffectObject = _FireCupDeathEffectObjectPool.Find(istype => !istype.activeSelf);
        else
            labelEffectObject = _FireCupDamageEffectObjectPool.Find(istype => !istype.activeSelf);

        if (labelEffectObject == null)
        {
            return;
        }

        labelEffectObject.SetActive(true);
        labelEffectObject.transform.position = _effectCamera.ScreenToWorldPoint(tk2dCamera.WorldToScreenPoint(position));
        
            StartCoroutine(ScoreLabelTweenEnd(labelEffectObject,0.6f));
        
    }

    /// <summary>
    /// labelEffectObject starts as null, so every call instantiates a new explosion, which is
    /// destroyed after 1.5 s.
    /// </summary>
    public void BombFinishEffectPlay(Vector3 position)
    {

        GameObject labelEffectObject = null;

        if (labelEffectObject == null)
        {
            labelEffectObject = Instantiate(Resources.Load("Prefabs/Effects/Effect_ComponentF_Explosion")) as GameObject;
            labelEffectObject.SetActive(false);
            labelEffectObject.transform.parent = transform;
        }

        labelEffectObject.SetActive(true);
        labelEffectObject.transform.position = _effectCamera.ScreenToWorldPoint(tk2dCamera.WorldToScreenPoint(position));
        StartCoroutine(DestroyObject(labelEffectObject, 1.5f));
    }

    /// <summary>
    /// Pool-or-temporary cloud burst at a converted position with a 1 s lifetime.
    /// </summary>
    public void CardBBukEffectPlay(Vector3 position)
    {
        GameObject labelEffectObject = null;
        labelEffectObject = _CardBBUKeffectObjectPool.Find(istype => !istype.activeSelf);
        bool isnew = false;

        if (labelEffectObject == null)
        {
            isnew = true;
            labelEffectObject = Instantiate(Resources.Load("Prefabs/03_FX/Fx_BackCard_Cloud")) as GameObject;
            labelEffectObject.SetActive(false);
            labelEffectObject.transform.parent = transform;
        }

        labelEffectObject.SetActive(true);
        labelEffectObject.transform.position = _effectCamera.ScreenToWorldPoint(tk2dCamera.WorldToScreenPoint(position));
        if (!isnew)
        {
            StartCoroutine(ScoreLabelTweenEnd(labelEffectObject));
        }
        else
        {
            StartCoroutine(DestroyObject(labelEffectObject));
        }
    }

    /// <summary>
    /// Draws from the lamp pool, which exists only when lamps are on the map, and returns the
    /// instance after 0.4 s.
    /// </summary>
    public void SwitchCardEffectPlay(Vector3 positio)
    {
        GameObject labelEffectObject = null;
        labelEffectObject = _SwitchEffectobjectPool.Find(istype => !istype.activeSelf);

        if (labelEffectObject == null)
        {
            return;
        }

        labelEffectObject.SetActive(true);
        labelEffectObject.transform.position = _effectCamera.ScreenToWorldPoint(tk2dCamera.WorldToScreenPoint(positio));

        StartCoroutine(ScoreLabelTweenEnd(labelEffectObject,0.4f));
    }

    /// <summary>
    /// Places the 3D bat 0.7 units below the target in tk2d space at z −1 and shows it.
    /// MagicStickEffectEnd shows the hit effect 0.8 s later and hides both after another 0.7 s;
    /// overlapping calls share the two objects, so the first coroutine to finish hides them for
    /// both.
    /// </summary>
    public void ItemMagicStickEffect(Vector3 position)
    {
        _MasicStick3Dobject.transform.position = _effectCamera.ScreenToWorldPoint(tk2dCamera.WorldToScreenPoint(new Vector3(position.x, position.y - 0.7f, -1f)));
        _MasicStick3Dobject.SetActive(true);
        _ItemMagicStickEffect.transform.position = _effectCamera.ScreenToWorldPoint(tk2dCamera.WorldToScreenPoint(position));
        StartCoroutine(MagicStickEffectEnd());
    }

    IEnumerator MagicStickEffectEnd()
    {
        yield return new WaitForSeconds(0.8f);

        _ItemMagicStickEffect.SetActive(true);

        yield return new WaitForSeconds(0.7f);

        _MasicStick3Dobject.SetActive(false);
        _ItemMagicStickEffect.SetActive(false);
    }

    /// <summary>
    /// isWidth and position are not read; the hit effect is shown at its fixed offset under the
    /// pachosun object for 0.7 s.
    /// </summary>
    public void ItemPahoSunEffect(bool isWidth, Vector3 position)
    {
        StartCoroutine(PachoSunEffectEnd());
    }

    IEnumerator PachoSunEffectEnd()
    {
        // WaitForSeconds(0) still yields, so the hit effect turns on in a later frame, not in the
        // calling frame.
        yield return new WaitForSeconds(0f);
        _PachosunHitEffectObject.SetActive(true);
        yield return new WaitForSeconds(0.7f);
        _PachosunHitEffectObject.SetActive(false);
    }

    /// <summary>
    /// Starts the hand far below the target (tk2d y −1000.5) and eases it up to the target over 0.3
    /// s. TigerHandEffectEnd then plays its animation, shows the hit effect 0.6 s later for 0.5 s
    /// and eases the hand back down before hiding it, about 1.7 s in all.
    /// </summary>
    public void ItemTigerHandEffect(Vector3 position)
    {
        _TigerHand3DObject.SetActive(true);
        _TigerHand3DObject.transform.SetLocalPosition(_effectCamera.ScreenToWorldPoint(tk2dCamera.WorldToScreenPoint(new Vector3(position.x, -1000.5f, -1f))));
        _TigerHandHitEffectObject.transform.position = _effectCamera.ScreenToWorldPoint(tk2dCamera.WorldToScreenPoint(position));
        TweenManager.GetSharedInstance().PositionEase(_TigerHand3DObject, TweenManager.EaseType.EaseOutSine, _effectCamera.ScreenToWorldPoint(tk2dCamera.WorldToScreenPoint(new Vector3(position.x, position.y, -1f))), 0.3f);
        StartCoroutine(TigerHandEffectEnd());
    }

    IEnumerator TigerHandEffectEnd()
    {
        yield return new WaitForSeconds(0.3f);

        _TigerHand3DObject.GetComponent<Animation>().Play();

        yield return new WaitForSeconds(0.6f);
        _TigerHandHitEffectObject.SetActive(true);

        yield return new WaitForSeconds(0.5f);

        _TigerHandHitEffectObject.SetActive(false);
        TweenManager.GetSharedInstance().PositionEase(_TigerHand3DObject, TweenManager.EaseType.EaseOutSine, new Vector3(_TigerHand3DObject.transform.position.x, -1000f, -1f), 0.3f);
        yield return new WaitForSeconds(0.3f);
        _TigerHand3DObject.SetActive(false);
    }

    /// <summary>
    /// Uses the single Stage-only plus effect for 0.6 s; a second call within that time moves it,
    /// and the first timer then hides it early.
    /// </summary>
    public void Move3ItemPlusEffect(Vector3 position)
    {
        _CARD1PLUSEffect.SetActive(true);
        _CARD1PLUSEffect.transform.position = _effectCamera.ScreenToWorldPoint(tk2dCamera.WorldToScreenPoint(position));

        StartCoroutine(ScoreLabelTweenEnd(_CARD1PLUSEffect, 0.6f));
    }
    
    /// <summary>
    /// Takes a free star and leaves it active at the given world position, so once all four have
    /// been used the call returns without showing anything.
    /// </summary>
    public void StageClearStarPlay(Vector3 position)
    {
        GameObject obj = _clearStarList.Find(istype => !istype.activeSelf);
        if (obj == null)
            return;

        obj.SetActive(false);
        obj.SetActive(true);
        
        obj.transform.parent = transform;
        obj.transform.position = position;
    }

    public void PlayTenGoEffect()
    {
        StartCoroutine(TenGoEffectCoroutin());
    }

    /// <summary>
    /// Shows the 10 Go text, adds the star effect 0.32 s later at local y 0.3, and hides both 3 s
    /// after that; repeated calls share the objects, so an earlier coroutine can hide a later
    /// display early.
    /// </summary>
    IEnumerator TenGoEffectCoroutin()
    {
        _TenGoTextObject.SetActive(true);

        yield return new WaitForSeconds(0.32f);
        _TenGoStarEffect.SetActive(true);
        _TenGoStarEffect.transform.SetLocalPositionY(0.3f);
        yield return new WaitForSeconds(3f);

        _TenGoTextObject.SetActive(false);
        _TenGoStarEffect.SetActive(false);
    }

    public void PvPCardSkillReady()
    {
    }

    public void PvPCardSkillGo()
    {
    }
    

    /// <summary>
    /// For each item at index i, shows both sides' card of that type at slot i, popping from scale
    /// 0.1 to 1 over 0.2 s; the two branches differ only in which side is tweened first, and other
    /// phases do nothing. Duplicate types reuse the same card objects, so the later slot wins.
    /// </summary>
    public void PvPAttackCardReady(Phase pvp, List<PvPSkillItem> cardlist)
    {
        
        for (int i = 0; i < cardlist.Count; i++)
        {
            CardType ctype = cardlist[i].type;
            
            if (pvp == Phase.PlayerTurn)
            {
                _playerCardList[ctype].SetActive(true);
                _playerCardList[ctype].transform.localPosition = _playerCardPosition[i];
                _playerCardList[ctype].transform.localScale = new Vector3(0.1f, 0.1f);
                TweenManager.GetSharedInstance().ScaleEase(_playerCardList[ctype], TweenManager.EaseType.EaseOutBounce, Vector3.one, 0.2f);

                _enemyCardList[ctype].SetActive(true);
                _enemyCardList[ctype].transform.localPosition = _enemyCardPosition[i];
                _enemyCardList[ctype].transform.localScale = new Vector3(0.1f, 0.1f);
                TweenManager.GetSharedInstance().ScaleEase(_enemyCardList[ctype], TweenManager.EaseType.EaseOutBounce, Vector3.one, 0.2f);
            }
            else if (pvp == Phase.EnemyTurn)
            {
                _enemyCardList[ctype].SetActive(true);
                _enemyCardList[ctype].transform.localPosition = _enemyCardPosition[i];
                _enemyCardList[ctype].transform.localScale = new Vector3(0.1f, 0.1f);
                TweenManager.GetSharedInstance().ScaleEase(_enemyCardList[ctype], TweenManager.EaseType.EaseOutBounce, Vector3.one, 0.2f);

                _playerCardList[ctype].SetActive(true);
                _playerCardList[ctype].transform.localPosition = _playerCardPosition[i];
                _playerCardList[ctype].transform.localScale = new Vector3(0.1f, 0.1f);
                TweenManager.GetSharedInstance().ScaleEase(_playerCardList[ctype], TweenManager.EaseType.EaseOutBounce, Vector3.one, 0.2f);
            }
        }

    }

    /// <summary>
    /// The attacking side's card shrinks while flying to the opposite slot i and is hidden by
    /// PvPAttackEnd; the defending card shrinks in place and is hidden by PvPHitAttackEnd, both
    /// over 0.2 s. Pass the same list as to PvPAttackCardReady so the slots match.
    /// </summary>
    public void PvPAttackCardGo(Phase pvp, List<PvPSkillItem> cardlist)
    {
        for (int i = 0; i < cardlist.Count; i++)
        {
            CardType ctype = cardlist[i].type;

            if (pvp == Phase.PlayerTurn)
            {
                TweenManager.GetSharedInstance().ScaleEase(_playerCardList[ctype], TweenManager.EaseType.EaseOutBounce, new Vector3(0.1f, 0.1f), 0.2f);
                TweenManager.GetSharedInstance().PositionEase(_playerCardList[ctype], TweenManager.EaseType.EaseOutCubic, _enemyCardPosition[i], 0.2f, true, PvPAttackEnd, _playerCardList[ctype]);
            
                TweenManager.GetSharedInstance().ScaleEase(_enemyCardList[ctype], TweenManager.EaseType.EaseOutBounce, new Vector3(0.1f, 0.1f), 0.2f, PvPHitAttackEnd, _enemyCardList[ctype]);
            }
            else if (pvp == Phase.EnemyTurn)
            {
                TweenManager.GetSharedInstance().ScaleEase(_enemyCardList[ctype], TweenManager.EaseType.EaseOutBounce, new Vector3(0.1f, 0.1f), 0.2f);

                TweenManager.GetSharedInstance().PositionEase(_enemyCardList[ctype], TweenManager.EaseType.EaseOutCubic, _playerCardPosition[i], 0.2f, true, PvPAttackEnd, _enemyCardList[ctype]);
                TweenManager.GetSharedInstance().ScaleEase(_playerCardList[ctype], TweenManager.EaseType.EaseOutBounce, new Vector3(0.1f, 0.1f), 0.2f, PvPHitAttackEnd, _playerCardList[ctype]);
            
            }
        }
    }

    /// <summary>
    /// The position is applied even when switching off and is a world position used as given.
    /// </summary>
    public void MoveWanningEffectOnOff(Vector3 postion, bool onoff)
    {
        _MoveWanningEffectObject.SetActive(onoff);
        _MoveWanningEffectObject.transform.position = postion;
    }

    /// <summary>
    /// Reparents the shared indicator under the given transform at local (0, 60); the player
    /// version is mirrored by an x scale of −1, while the enemy version below keeps unit scale.
    /// </summary>
    public void PvPAttackReadyOnOff(Transform transforms, bool onoff)
    {
        _PvPAttackReady.SetActive(onoff);
        _PvPAttackReady.transform.parent = transforms;
        _PvPAttackReady.transform.localScale = new Vector3(-1, 1, 1);
        _PvPAttackReady.transform.localPosition = new Vector3(0, 60);
    }

    public void PvPEnemyAttackReadyOnOff(Transform transforms, bool onoff)
    {
        _EnemyAttackReady.SetActive(onoff);
        _EnemyAttackReady.transform.parent = transforms;
        _EnemyAttackReady.transform.localScale = Vector3.one;
        _EnemyAttackReady.transform.localPosition = new Vector3(0, 60);
    }

    /// <summary>
    /// Tween completion callbacks that hide the PvP cards, leaving them in their dictionaries for
    /// the next PvPAttackCardReady.
    /// </summary>
    private void PvPHitAttackEnd(object obj)
    {
        GameObject go = (GameObject)obj;

        go.SetActive(false);
    }

    private void PvPAttackEnd(object obj)
    {
        GameObject go = (GameObject)obj;
       
        go.SetActive(false);
    }

    /// <summary>
    /// Only one clock explosion exists at a time at world (0, 0.826, 0); further calls are ignored
    /// until it is destroyed 2 s later.
    /// </summary>
    public void PvPTimerBomb()
    {
        if (_bombEffectObject == null)
        {
            _bombEffectObject = Instantiate(Resources.Load("Prefabs/03_FX/Fx_ClockExplosion")) as GameObject;

            _bombEffectObject.transform.SetPosition(0, 0.826f, 0);

            StartCoroutine(DestroyObject(_bombEffectObject, 2f));
        }
    }

    /// <summary>
    /// Shows the single heal effect at a converted position and returns it after 1 s.
    /// </summary>
    public void PveHealEffectPlay(Vector3 position)
    {
        _PveHealEffect.transform.position = _effectCamera.ScreenToWorldPoint(tk2dCamera.WorldToScreenPoint(position));
        _PveHealEffect.SetActive(true);
        StartCoroutine(ScoreLabelTweenEnd(_PveHealEffect, 1f));
    }

    /// <summary>
    /// When isWin is false, the local x is negated in place and the change persists, so consecutive
    /// losses alternate sides: x 3 becomes −3, then 3 again. The effect is returned after 2 s.
    /// </summary>
    public void PvPBossDeadEffectPlay(bool isWin = false)
    {
        _PveBossDeadEffect.SetActive(true);
        if (!isWin)
        {
            Vector3 vec = _PveBossDeadEffect.transform.localPosition;
            vec.x = -vec.x;
            _PveBossDeadEffect.transform.localPosition = vec;
        }
        StartCoroutine(ScoreLabelTweenEnd(_PveBossDeadEffect, 2f));
    }

    /// <summary>
    /// The scale is set to 0.0017 on every call, before the background is shown or hidden.
    /// </summary>
    public void PvPSkillBackgroundOnOff(bool toggle)
    {
        _fxskillBackGround.transform.localScale = new Vector3(0.0017f, 0.0017f, 0.0017f);
        _fxskillBackGround.SetActive(toggle);
    }

    public void StageClearStarStop()
    {
    }

    /// <summary>
    /// Each flower type shares its prefab with the plain suit of the same colour, while FLowerAll
    /// has its own; any other type leaves obj null and the next line throws. The effect is
    /// destroyed after 5 s.
    /// </summary>
    public void FlowerEffectPlay(CardType type, Vector3 position)
    {
        GameObject obj = null;
        switch (type)
        {
            case CardType.FLowerSpade:
                obj = Instantiate(Resources.Load("Prefabs/03_FX/Fx_ComponentG_White")) as GameObject;
                break;
            case CardType.FLowerCrown:
                obj = Instantiate(Resources.Load("Prefabs/03_FX/Fx_ComponentG_Yellow")) as GameObject;
                break;
            case CardType.FLowerClover:
                obj = Instantiate(Resources.Load("Prefabs/03_FX/Fx_ComponentG_Green")) as GameObject;
                break;
            case CardType.FLowerDiamond:
                obj = Instantiate(Resources.Load("Prefabs/03_FX/Fx_ComponentG_Blue")) as GameObject;
                break;
            case CardType.FLowerHeart:
                obj = Instantiate(Resources.Load("Prefabs/03_FX/Fx_ComponentG_Red")) as GameObject;
                break;
            case CardType.FLowerAll:
                obj = Instantiate(Resources.Load("Prefabs/03_FX/Fx_ComponentH_All")) as GameObject;
                break;
            

            case CardType.Spade:
                obj = Instantiate(Resources.Load("Prefabs/03_FX/Fx_ComponentG_White")) as GameObject;
                break;
            case CardType.Crown:
                obj = Instantiate(Resources.Load("Prefabs/03_FX/Fx_ComponentG_Yellow")) as GameObject;
                break;
            case CardType.Clover:
                obj = Instantiate(Resources.Load("Prefabs/03_FX/Fx_ComponentG_Green")) as GameObject;
                break;
            case CardType.Diamond:
                obj = Instantiate(Resources.Load("Prefabs/03_FX/Fx_ComponentG_Blue")) as GameObject;
                break;
            case CardType.Heart:
                obj = Instantiate(Resources.Load("Prefabs/03_FX/Fx_ComponentG_Red")) as GameObject;
                break;

        }
        obj.transform.parent = transform;
        obj.SetActive(true);

        obj.transform.position = GetEffectFromTk2DPosition(position);
        StartCoroutine(DestroyObject(obj, 5f));
    }
    

    /// <summary>
    /// Counts of 10 or more return before anything is created. Counts 3 to 5 pick one of three
    /// words at random, 6 to 9 one of two, for example count 7 with a roll of 0 shows text_amazing;
    /// counts below 3 still show the label with its prefab sprite unchanged, and every label is
    /// destroyed after 1.5 s.
    /// </summary>
    public void ComboEndEffectPlay(int count)
    {
        if (count >= 10)
            return;

        GameObject popUpLabel = null;
        popUpLabel = Instantiate(Resources.Load("Prefabs/03_FX/ComboLabel")) as GameObject;
        popUpLabel.transform.parent = UICamera.mainCamera.transform;
        popUpLabel.transform.localScale = Vector3.one;
        popUpLabel.SetActive(true);
        UISprite sp = popUpLabel.transform.transform.FindChild("Sprite").GetComponent<UISprite>();
        

        if (count >= 3 && count < 6)
        {

            int rand;
            // The int overload of Random.Range excludes its maximum, so this gives 0, 1 or 2; the
            // global seed is then set to the next counter value, which also affects every later
            // UnityEngine.Random call.
            rand = UnityEngine.Random.Range(0, 3);
            UnityEngine.Random.seed = ++randomseed;

            switch (rand)
            {
                case 0:
                    AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/InGame/Good_2", 1f);
                    sp.spriteName = "text_good";
                    break;
                case 1:
                    AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/InGame/Excellent_2", 1f);
                    sp.spriteName = "text_excellent";
                    break;
                case 2:
                    AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/InGame/Wonderful_4", 1f);
                    sp.spriteName = "text_wonderful";
                    break;
            }
        }
        else if (count >= 6 && count < 10)
        {

            int rand;
            rand = UnityEngine.Random.Range(0, 2);
            UnityEngine.Random.seed = ++randomseed;

            switch (rand)
            {
                case 0:
                    AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/InGame/Amazing_2", 1f);
                    sp.spriteName = "text_amazing";
                    break;
                case 1:
                    AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/InGame/Mighty Good_2", 1f);
                    sp.spriteName = "text_mightygood";
                    break;
            }
        }
        else if (count >= 10)
        {
            AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/InGame/Awesome_1", 1f);
            sp.spriteName = "text_awesome";
        }

        sp.MakePixelPerfect();
        popUpLabel.transform.SetLocalPosition(0,0,0);
        Animation anima = popUpLabel.GetComponent<Animation>();
        // Rewinding the clip to time 0 before Play makes it start from the beginning.
        anima["Anim_Combo_Txt"].time = 0f;
        anima.Play("Anim_Combo_Txt");

        

        StartCoroutine(DestroyObject(popUpLabel, 1.5f));
    }

    /// <summary>
    /// Starts or restarts a shake on obj: the amplitude is raised to at least 0.05, and phase and
    /// duration are reset to 0, so decay starts on the next LateUpdate. Switching to a new object
    /// while another is shaking leaves the old one at its offset position.
    /// </summary>
    public void ShakeCamera(GameObject obj, float sensitivity, CameraShakingType shakingType = CameraShakingType.ONLY_Y)
    {
        _shakeObject = obj;
        _isShakingCamera = true;
        _shakeSensitivity = sensitivity;

        if (_shakeSensitivity < 0.05f)
            _shakeSensitivity = 0.05f;

        _shakingPosition = Vector3.zero;
        _shakingType = shakingType;
        _shakingTime = 0f;
        _shakingDuration = 0;
       
    }

    /// <summary>
    /// Activates or deactivates the whole camera GameObject; ClearEffectCoroutine uses it to
    /// restore the camera after PlayClearEffect switches it off.
    /// </summary>
    public void EffectCameraOnOff(bool onoff)
    {
        _effectCamera.gameObject.SetActive(onoff);
    }

    /// <summary>
    /// Converts a tk2d-camera world point to the effect camera's world point at the same screen
    /// pixel, the same conversion the play methods write out inline.
    /// </summary>
    public Vector3 GetEffectFromTk2DPosition(Vector3 pos)
    {
        return _effectCamera.ScreenToWorldPoint(tk2dCamera.WorldToScreenPoint(pos));
    }
}
