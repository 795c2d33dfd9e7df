/*
 * Builds and runs the in-game interface for three game types: stage mode (GAME_1), PVE boss
 * battles, which split on GamePlayManager._isPlayerAI, and PVP matches. Awake loads shared popups
 * and finds the anchor and the tk2d camera. Start calls Init, which instantiates the board prefab
 * for the mode and caches its widgets, then creates two AdMob banners that stay hidden until a
 * result popup or an extra-moves offer appears. Once Init sets _isInit, Update moves the star
 * gauge from the mission rate in stage mode and non-AI PVE, while game managers call the public
 * methods to update HP bars, card counters, goals, moves, turn markers, emoticons and character
 * animations. Item taps either use an owned item or open a purchase popup, whose callbacks save a
 * guest's items and wallet locally or confirm a member's purchase with the web server. Widgets are
 * found with FindChild on fixed child paths, so renaming a prefab child breaks the lookup.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class StageUIManager : MonoBehaviour
{
    /// <summary>
    /// Reused builder for child paths; every use first clears it with Remove(0, Length), so no text
    /// from the previous path remains in the next one.
    /// </summary>
    private StringBuilder sb = new StringBuilder();
    /// <summary>
    /// Set in Awake and otherwise looked up lazily by GetSharedInstance on the object named "UI
    /// Root"; popups and managers reach this UI through it without holding their own reference.
    /// </summary>
    private static StageUIManager _sharedInstance;

    /// <summary>
    /// The three star widgets of the bonus-puzzle gauge, filled by Init from the mode's prefab in
    /// order; index 0 is the first star, and Update and BounceScaleMiddle both depend on that
    /// order.
    /// </summary>
    public UISprite[] _starSprite = new UISprite[3];
    UIAnchor _anchorCenter;
    private GameObject _gameBoardObject;
    private ResultFailedPanelController _resultFailPanel;
    private StageGoalPopUpController _stageGoalPopup;
    public StageMoveFivePlusPopUpController _moveFivePopUpController;
    private ShufflePopUpController _shufflePopUpController;
    private Transform _cardObjectTransform;
    /// <summary>
    /// Fill sprite of the stage-mode star gauge; it is assigned only in the stage branch of Init
    /// and written by Update only when the game type is GAME_1.
    /// </summary>
    private UISprite _boardStarSlider;
    /// <summary>
    /// Bonus-card effect and the ring object it accompanies; BackCardEffectStart shows the effect
    /// and turns the ring, and DelayBackCardEffectEnd hides the effect again two seconds later.
    /// </summary>
    private GameObject _BackCardEffect;
    private GameObject _BackCardBoardObject;

    /// <summary>
    /// The three bottom-right item buttons in slot order. Slots 0 and 1 hold the one-block and
    /// one-line items; slot 2 holds the card-plus item in stage mode and the HP recovery item in
    /// the other modes.
    /// </summary>
    public GameObject[] ItemObject = new GameObject[3];

    /// <summary>
    /// Last gauge fill computed by Update; on a frame where a star changes state it is not
    /// recomputed, so it keeps the previous value for that frame.
    /// </summary>
    public float _starbarValue;
    /// <summary>
    /// Number of lit stars. Stage mode starts at 0 and counts up as thresholds are passed; Init
    /// sets 3 for PVE and PVP, and non-AI PVE counts it down in Update, never below 1.
    /// </summary>
    public int _starCount;

    //PvP, PvE Card , score, tk2dObject
    public Dictionary<Common.CardType, GameObject> _enemyScoreLabelList;
    /// <summary>
    /// Both maps use card types 0 to 4 as keys, built from slots Sprite_Slot_01 to 05 of the 2P and
    /// 1P columns; DamageCard, ResetDamageLabel, ChangeTurnColor and ShowSuncheCard index them with
    /// those keys, and a key outside that set throws.
    /// </summary>
    public Dictionary<Common.CardType, GameObject> _playerScoreLabelList;
    /// <summary>
    /// Black overlay parented to this UI object; SuncheEventEnd shows it and fades its alpha from 0
    /// to 1.
    /// </summary>
    private GameObject _blackBoardObject;


    /// <summary>
    /// HP bars and HP numbers for the two sides; ShowScoreLabel writes them from the current HP
    /// against each side's max HP.
    /// </summary>
    private UISlider _plyaerHPSlider;
    private UISlider _enemyHPSlider;
    private UILabel _playerHPLabel;
    private UILabel _enemyHPLabel;

    //PvP , PvE Character
    private GameObject _playerCharacterSprite;
    /// <summary>
    /// Spine character instances placed in world space at x = -210 and x = 210 (y 206, z -2); the
    /// enemy is mirrored with FlipX so the two face each other.
    /// </summary>
    private GameObject _enemyCharacterSprite;

    //move , Search
    public GameObject _MoveGameObject;
    /// <summary>
    /// Label with the remaining moves; SetMovelabel writes it and also uses its position to place
    /// the low-moves warning effect.
    /// </summary>
    public UILabel _MoveLabel;
    public UILabel _MoveShadowLabel;
    public GameObject _PvPTimerObject;
    public GameObject _PvPTimer;
    public UISprite _PvPRingSprite;
    /// <summary>
    /// Root of the bonus-puzzle widget, looked up after the mode branch of Init, so both board
    /// prefabs must contain Sprite_BonusPuzzle.
    /// </summary>
    public GameObject _BackBonusCardObject;



    private GameObject _StarScoreStateObject;

    //StageMission
    public List<GameObject> _StageMissionGameObject;

    //StageBackGround
    private UISprite _stageBackGround;
    /// <summary>
    /// Created only in the non-AI PVE branch of Init, so PvePopUpShow works only in that mode.
    /// </summary>
    private PVEPopUpController _pvePopupController;

    private GameObject _ResultObject;

    /// <summary>
    /// Last animation state requested for each side; AnimationReset reads it after its delay to
    /// decide whether to fall back to idle.
    /// </summary>
    public Common.AnimationState _PlayerAnimationState = Common.AnimationState.Idle;
    public Common.AnimationState _EnemyAnimationState = Common.AnimationState.Idle;

    //Pvp
    public GameObject _pveTopBarObject;
    /// <summary>
    /// One fill sprite with two roles: in non-AI PVE it is the star gauge written by Update, in PVP
    /// and AI-driven PVE it is the turn ring written by PvPTimeRing, PvPTimerStartStop and
    /// PvPStarGauge.
    /// </summary>
    public UISprite _PveStarGauge;
    public StagePopUpController _stagePopupController; 

    public StageYesNoPopUpController _stageYesNoPopUpController;

    /// <summary>
    /// Emoticon popups currently shown for each side; a popup's position in its list sets its depth
    /// offset so newer ones draw above older ones, and PvPEmoticonEnd removes finished ones.
    /// </summary>
    public List<GameObject> _MyemoticonList = new List<GameObject>();
    public List<GameObject> _EnemyemoticonList = new List<GameObject>();

    public GameObject _PvPEmoticon;
    /// <summary>
    /// Set only at the end of Init; Update returns early until then, so it never reads board
    /// widgets that have not been found yet.
    /// </summary>
    private bool _isInit = false;
    /// <summary>
    /// Records whether the last extra-moves offer showed an IAP popup instead of the half banner;
    /// OnExtra5ToShop reads it so the banner is not shown again over that popup.
    /// </summary>
    private bool _isIAPBanner;

    #region new UI

    private GameObject _stageBg;
    private GameObject _TurnGameObject;
    private GameObject _fxpvegiveCardObject;

    #endregion

    #region new UI

    /// <summary>
    /// Camera of the tk2d layer, found by name in Awake; it is the parent of the stage background
    /// and the target camera in GetTk2dPositionFromNGUIPosition.
    /// </summary>
    Camera _tk2dCamera;
    GameObject _tkBlackBoard;
    GameObject _tkPvPResultBoard;

    #endregion

    /// <summary>
    /// A bottom banner shown with the win and fail popups and a medium-rectangle banner shown with
    /// the extra-moves offer; both are built and hidden in Start and destroyed in OnDestroy.
    /// </summary>
    private GoogleMobileAds.Api.BannerView _admobBanner;
    private GoogleMobileAds.Api.AdRequest _admobRequest;
    private GoogleMobileAds.Api.BannerView _admobHalfBanner;
    private GoogleMobileAds.Api.AdRequest _admobHarfBannerRequest;
    private UIButton _pauseButton;


    /// <summary>
    /// Runs before Start, so the anchor and the tk2d camera found here are ready when Init parents
    /// the board under them. Each popup is parented to AnchorCenter before its local scale and
    /// position are set, so those values are relative to the anchor. The move-five object and the
    /// two default in-game popups are left inactive under the anchor and are not kept in fields.
    /// </summary>
    void Awake()
    {
        
        // Reads the component from this object's own GameObject, so the stored instance is this
        // one.
        _sharedInstance = this.GetComponent<StageUIManager>();
        _anchorCenter = this.transform.FindChild("AnchorCenter").transform.GetComponent<UIAnchor>();
        // The shuffle popup is placed 124 units below the anchor center and stays inactive until
        // ShufflePopUpOnOff turns it on.
        GameObject shuffleObject = (GameObject)Instantiate(Resources.Load("Prefabs/02_UI_InGame/UI_Popup_Shuffle"), Vector3.zero, Quaternion.identity);
        _shufflePopUpController = shuffleObject.AddComponent<ShufflePopUpController>();
        shuffleObject.transform.parent = _anchorCenter.transform;
        shuffleObject.transform.localScale = Vector3.one;
        shuffleObject.transform.localPosition = new Vector3(0, 0 - 124, 0);
        shuffleObject.SetActive(false);

        GameObject MoveFiveObject = (GameObject)Instantiate(Resources.Load("Prefabs/UI/Public/Item_Buy2"), Vector3.zero, Quaternion.identity);
        MoveFiveObject.transform.parent = _anchorCenter.transform;
        MoveFiveObject.transform.localScale = Vector3.one;
        MoveFiveObject.transform.localPosition = Vector3.one;
        MoveFiveObject.SetActive(false);

        GameObject globalPOpup = Instantiate(Resources.Load("Prefabs/UI/Public/Popup_Default_InGame")) as GameObject;
        globalPOpup.SetActive(false);
        globalPOpup.transform.parent = _anchorCenter.transform;
        globalPOpup.transform.SetLocalPosition(0, 0, 0);
        globalPOpup.transform.localScale = Vector3.one;

        GameObject mainstoryPopup = Instantiate(Resources.Load("Prefabs/UI/Public/Popup_Default_InGame")) as GameObject;
        mainstoryPopup.SetActive(false);
        mainstoryPopup.transform.parent = _anchorCenter.transform;
        mainstoryPopup.transform.SetLocalPosition(0, 0, 0);
        mainstoryPopup.transform.localScale = Vector3.one ;


        this.transform.FindChild("AnchorCenter/FPSLabel").gameObject.SetActive(false);

        #region new UI
        // Registers the tk2d camera with the tk2d UI manager; the lookup is by the name
        // "tk2dCamera", so the scene must contain an object with that name.
        tk2dUIManager.Instance.GetUICameraForControl(GameObject.Find("tk2dCamera"));
        _tk2dCamera = GameObject.Find("tk2dCamera").GetComponent<Camera>();
        #endregion




    }

    /// <summary>
    /// Init runs first so the board exists before anything else touches it. Both banners request
    /// their ads now and are hidden at once, so the ads can load during the match; StageLastPopUp
    /// and BuyMoveFivePopupOpen only call Show later. The ad unit ids come from entries 0 and 1 of
    /// PlugInManager's Android id array.
    /// </summary>
    void Start()
    {
        Init();

        _admobBanner = new GoogleMobileAds.Api.BannerView(PlugInManager._sharedInstance._androidAdId[0], GoogleMobileAds.Api.AdSize.Banner, GoogleMobileAds.Api.AdPosition.Bottom);
        _admobRequest = new GoogleMobileAds.Api.AdRequest.Builder().Build();
        _admobBanner.LoadAd(_admobRequest);
        _admobBanner.Hide();

        _admobHalfBanner = new GoogleMobileAds.Api.BannerView(PlugInManager._sharedInstance._androidAdId[1], GoogleMobileAds.Api.AdSize.MediumRectangle, GoogleMobileAds.Api.AdPosition.Bottom);
        _admobHarfBannerRequest = new GoogleMobileAds.Api.AdRequest.Builder().Build();
        _admobHalfBanner.LoadAd(_admobHarfBannerRequest);
        _admobHalfBanner.Hide();
    }
    /// <summary>
    /// Assumes Start has run, because both banners are used here without a null check; the requests
    /// are dropped after their banners are destroyed.
    /// </summary>
    void OnDestroy()
    {
        Debug.Log("OnDestroy");
        // Both banners are destroyed here.
        _admobBanner.Destroy();
        _admobRequest = null;
        _admobHalfBanner.Destroy();
        _admobHarfBannerRequest = null;
    }



    /// <summary>
    /// Returns the cached instance, or finds it on "UI Root" when Awake has not stored it yet; that
    /// object must carry this component, or GetComponent yields null.
    /// </summary>
    public static StageUIManager GetSharedInstance()
    {
        if (_sharedInstance == null)
        {
            _sharedInstance = GameObject.Find("UI Root").GetComponent<StageUIManager>();
        }
        return _sharedInstance;
    }
    /// <summary>
    /// Needs Init to have created _gameBoardObject; both board prefabs contain this pause button
    /// path.
    /// </summary>
    public void SetPauseButtonEnable(bool enable = true)
    {
        _gameBoardObject.transform.FindChild("Anchor_BottomLeft/Button_Pause").GetComponent<UIButton>().isEnabled = enable;
    }
    public bool GetIsInit()
    {
        return _isInit;
    }

    /// <summary>
    /// Builds the UI for the current game type. PVP and PVE share the UI_InGame_PVE prefab with HP
    /// bars and two columns of five card slots; stage mode uses UI_InGame_Stage with goals, a move
    /// counter and the star gauge. Inside PVE the layout splits on _isPlayerAI: the AI-driven case
    /// is set up like PVP, the other against a scripted boss. After the branch, both layouts wire
    /// the pause button and the three item buttons, pick the background, and set _isInit, which
    /// releases Update.
    /// </summary>
    private void Init()
    {

        #region new UI

        // The background is parented to the tk2d camera so it follows that camera; its sprite is
        // set by SetStageBackGround and may be replaced by the stage-range block at the end of
        // this method.
        _stageBg = Instantiate(Resources.Load("Prefabs/02_UI_InGame/InGameBG")) as GameObject;
        _stageBg.transform.parent = _tk2dCamera.transform;

        // Dark sprite at z -1, hidden until PvPCharacterSpriteDeathSwitch shows it.
        _tkBlackBoard = Instantiate(Resources.Load("Prefabs/02_UI_InGame/TkBlackBoard")) as GameObject;
        _tkBlackBoard.transform.SetPosition(0f, 0f, -1f);
        _tkBlackBoard.SetActive(false);

        #endregion


        /// <summary>
        /// 스테이지 종류 확인
        /// </summary>
        /// 
        if (GamePlayManager.Instance.GetGameType() == Common.GameType.PVP
            || GamePlayManager.Instance.GetGameType() == Common.GameType.PVE)
        {
            // PVE and PVP start with three stars because non-AI PVE counts stars down in Update.
            _starCount = 3;
            _gameBoardObject = (GameObject)Instantiate(Resources.Load("Prefabs/02_UI_InGame/UI_InGame_PVE"), Vector3.zero, Quaternion.identity);
            _gameBoardObject.transform.parent = _anchorCenter.transform;
            _gameBoardObject.transform.localScale = Vector3.one;
            _gameBoardObject.transform.localPosition = Vector3.zero;

            // Result backdrop at z -1, shown by PvPResultVisualSetting when the match ends.
            _tkPvPResultBoard = Instantiate(Resources.Load("Prefabs/02_UI_InGame/TKPvPResultBlackBoard")) as GameObject;
            _tkPvPResultBoard.transform.SetPosition(0f, 0f, -1f);
            _tkPvPResultBoard.SetActive(false);

            _enemyScoreLabelList = new Dictionary<Common.CardType, GameObject>();
            _playerScoreLabelList = new Dictionary<Common.CardType, GameObject>();
            // Slots 1 to 5 map to card types 0 to 4. Example: i = 1 finds "Slot_2P/Sprite_Slot_01"
            // and stores it under (CardType)0; both columns start at "0/" followed by the skill
            // count, with their damage numbers hidden.
            for (int i = 1; i < 6; i++)
            {
                Transform scoreTransform = (_gameBoardObject.transform.FindChild("Slot_2P" + "/" + "Sprite_Slot_0" + i));
                GameObject scoreLabelObject = scoreTransform.gameObject;

                scoreLabelObject.transform.FindChild("Label_DemageCount").gameObject.SetActive(false);
                scoreLabelObject.transform.FindChild("Label_Num").GetComponent<UILabel>().text = "0/" + GamePlayManager.Instance.GetSkillCount().ToString();
                _enemyScoreLabelList.Add((Common.CardType)(i - 1), scoreLabelObject);


                Transform scoreTransform2 = (_gameBoardObject.transform.FindChild("Slot_1P" + "/" + "Sprite_Slot_0" + i));
                GameObject scoreLabelObject2 = scoreTransform2.gameObject;


                scoreLabelObject2.transform.FindChild("Label_DemageCount").gameObject.SetActive(false);
                scoreLabelObject2.transform.FindChild("Label_Num").GetComponent<UILabel>().text = "0/" + GamePlayManager.Instance.GetSkillCount().ToString();
                _playerScoreLabelList.Add((Common.CardType)(i - 1), scoreLabelObject2);


            }

            // The overlay is parented to this UI object rather than to the board, and stays hidden
            // until SuncheEventEnd.
            _blackBoardObject = (GameObject)Instantiate(Resources.Load("Prefabs/UI/BlackBoard")) as GameObject;
            _blackBoardObject.transform.parent = this.transform;
            _blackBoardObject.SetActive(false);

            #region new UI

            // 역방향
            _playerHPLabel = _gameBoardObject.transform.FindChild("Sprite_Hp_1P" + "/" + "Label_Hp").GetComponent<UILabel>();
            _enemyHPLabel = _gameBoardObject.transform.FindChild("Sprite_Hp_2P" + "/" + "Label_Hp").GetComponent<UILabel>();
            // The sliders are on the same HP sprites whose child labels were taken just above.
            _plyaerHPSlider = _gameBoardObject.transform.FindChild("Sprite_Hp_1P").GetComponent<UISlider>();
            _enemyHPSlider = _gameBoardObject.transform.FindChild("Sprite_Hp_2P").GetComponent<UISlider>();

            #endregion


            // In this prefab the move object is the label itself; _MoveLabel is taken from it only
            // in the non-AI PVE branch.
            _MoveGameObject = _gameBoardObject.transform.FindChild("Anchor_TopLeft" + "/" + "Label_MovesNum").gameObject;

            // Hidden until PvPTurnArrowShow or ChangeTurnColor turns it on.
            _TurnGameObject = _gameBoardObject.transform.FindChild("Turn_Change").gameObject;
            _TurnGameObject.SetActive(false);



            // Both HP labels start at max HP; the sliders keep their prefab values until
            // ShowScoreLabel writes them.
            _playerHPLabel.text = GamePlayManager.Instance.MyGameInfor._maxhp.ToString();
            _enemyHPLabel.text = GamePlayManager.Instance.EnemyGameInfor._maxhp.ToString();

            // Marks the player's skill slot: finds the costume whose index equals the selected
            // costume and casts its first skill type to a card type. If no costume matches, Find
            // returns null and GetSkill1Type throws.
            SetPvESkillCardSetting(Common.Phase.MyTurn, (Common.CardType)(UserInformationManager.GetSharedInstance().GetCostumesInfo().Find(istype => istype.GetCostumeIndex() == UserInformationManager.GetSharedInstance().GetSelectCostume())).GetSkill1Type());


            // The PVE prefab names the stars "Sprite_Star_01" to "_03", while the stage prefab
            // uses "Sprite_Star01" without the underscore, so each branch builds its own path.
            // Example: i = 2 gives "Sprite_BonusPuzzle/Sprite_Star_02", stored at index 1.
            for (int i = 1; i < 4; i++)
            {
                sb.Remove(0, sb.Length);
                sb.Append("Sprite_BonusPuzzle/Sprite_Star_0");
                sb.Append(i);
                _starSprite[i - 1] = _gameBoardObject.transform.FindChild(sb.ToString()).GetComponent<UISprite>();
            }

            

            // PlayerCharacter init
            if (UserInformationManager.GetSharedInstance().GetCostumesDictionary().ContainsKey(UserInformationManager.GetSharedInstance().GetSelectCostume()))
            {
                // The costume's name is also the prefab name under Character/. When the selected
                // costume is not in the dictionary, no player character is created, and later
                // calls that move or animate _playerCharacterSprite need one.
                string PlayerCharacterSpriteName = UserInformationManager.GetSharedInstance().GetCostumesInfo()[UserInformationManager.GetSharedInstance().GetSelectCostume()].GetName();
                _playerCharacterSprite = Instantiate(Resources.Load("Prefabs/02_UI_InGame/Character/" + PlayerCharacterSpriteName)) as GameObject;
                // 캐릭터 위치 확인
                _playerCharacterSprite.transform.position = new Vector3(-210, 206, -2);
            }


            // PvE 일때 CharacterSprite Setting
            if (GamePlayManager.Instance.GetGameType() == Common.GameType.PVE)
            {
                // AI-driven PVE is laid out like PVP: stars hidden, the PvP ring used as gauge,
                // move counter and pause button hidden, and both names and the enemy costume taken
                // from PvPPlayManager's user list.
                if (GamePlayManager.Instance._isPlayerAI)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        _starSprite[i].gameObject.SetActive(false);
                    }
                    _gameBoardObject.transform.FindChild("Sprite_BonusPuzzle/Sprite_Circle2_Pve").gameObject.SetActive(false);
                    _PveStarGauge = _gameBoardObject.transform.FindChild("Sprite_BonusPuzzle/Sprite_Circle2_Pvp").GetComponent<UISprite>();
                    _PveStarGauge.gameObject.SetActive(true);

                    // The opponent is the first user entry whose index differs from this user's;
                    // when there is none, Find returns null and reading _costume throws.
                    ulong costumeIndex = PvPPlayManager.Instance.userinfo.info.Find(t => t._idx.ToString() != UserInformationManager.GetSharedInstance().GetUserIndex())._costume;
                    string EnemyCharacterSpriteName = UserInformationManager.GetSharedInstance().GetCostumesInfo()[(int)costumeIndex].GetName();


                    _enemyCharacterSprite = Instantiate(Resources.Load("Prefabs/02_UI_InGame/Character/" + EnemyCharacterSpriteName)) as GameObject;
                    _enemyCharacterSprite.transform.position = new Vector3(210, 206, -2);
                    _enemyCharacterSprite.GetComponent<SkeletonUtility>().skeletonRenderer.skeleton.FlipX = true;

                    // The entry matching this user fills the 1P name; each other entry fills the
                    // 2P name and sets the enemy skill slot, so with more than two entries the
                    // last non-matching one ends up shown.
                    for (int i = 0; i < PvPPlayManager.Instance.userinfo.info.Count; i++)
                    {
                        if (PvPPlayManager.Instance.userinfo.info[i]._idx.ToString() == UserInformationManager.GetSharedInstance().GetUserIndex())
                        {
                            _gameBoardObject.transform.FindChild("Label_Name_1P").GetComponent<UILabel>().text = PvPPlayManager.Instance.userinfo.info[i]._nickname;

                        }
                        else
                        {
                            _gameBoardObject.transform.FindChild("Label_Name_2P").GetComponent<UILabel>().text = PvPPlayManager.Instance.userinfo.info[i]._nickname;
                            SetPvESkillCardSetting(Common.Phase.EnemyTurn, (Common.CardType)(UserInformationManager.GetSharedInstance().GetCostumesInfo().Find(istype => istype.GetCostumeIndex() == (int)PvPPlayManager.Instance.userinfo.info[i]._costume)).GetSkill1Type());

                        }

                    }
                    _MoveGameObject.SetActive(false);
                    _gameBoardObject.transform.FindChild("Anchor_BottomLeft/Button_Pause").gameObject.SetActive(false);
                }
                else
                {
                    // Scripted boss battle: the three stars start lit to match _starCount = 3, and
                    // Update turns them off as the mission rate falls below each threshold.
                    for (int i = 0; i < 3; i++)
                    {
                        _starSprite[i].spriteName = "gauge_ingame_star_on";
                    }
                    _gameBoardObject.transform.FindChild("Sprite_BonusPuzzle/Sprite_Circle2_Pvp").gameObject.SetActive(false);
                    _PveStarGauge = _gameBoardObject.transform.FindChild("Sprite_BonusPuzzle/Sprite_Circle2_Pve").GetComponent<UISprite>();
                    _PveStarGauge.gameObject.SetActive(true);

                    // Neutral matches neither branch of SetRankDisplay, so both rank labels keep
                    // their prefab text here.
                    SetRankDisplay(Common.Phase.Neutral);
                    _MoveGameObject.SetActive(true);
                    // The boss gets CardType.Empty as its skill type; every enemy slot whose key
                    // differs from Empty loses its skill symbol.
                    SetPvESkillCardSetting(Common.Phase.EnemyTurn, Common.CardType.Empty);
                    // enemy CharacterSprite Setting
                    _enemyCharacterSprite = Instantiate(Resources.Load("Prefabs/02_UI_InGame/Character/" + GamePlayManager.Instance._stageData.bossinfo.spriteName)) as GameObject;
                    _enemyCharacterSprite.transform.position = new Vector3(210, 206, -2);
                    _enemyCharacterSprite.GetComponent<SkeletonUtility>().skeletonRenderer.skeleton.FlipX = true;


                    // Created only in this branch; PvePopUpShow opens it.
                    GameObject pvepop = (GameObject)Instantiate(Resources.Load("Prefabs/02_UI_InGame/UI_Popup_PVE"), Vector3.zero, Quaternion.identity);
                    _pvePopupController = pvepop.AddComponent<PVEPopUpController>();
                    pvepop.transform.parent = _anchorCenter.transform;
                    pvepop.transform.localScale = Vector3.one;
                    pvepop.transform.localPosition = Vector3.zero;
                    pvepop.SetActive(false);

                    // When the user has no nickname, the 1P label is hidden instead of keeping the
                    // prefab text.
                    if (UserInformationManager.GetSharedInstance().GetNickName() != null)
                    {
                        _gameBoardObject.transform.FindChild("Label_Name_1P").GetComponent<UILabel>().text = UserInformationManager.GetSharedInstance().GetNickName();
                    }
                    else
                    {
                        _gameBoardObject.transform.FindChild("Label_Name_1P").gameObject.SetActive(false);

                    }       
                    _gameBoardObject.transform.FindChild("Label_Name_2P").GetComponent<UILabel>().text = GamePlayManager.Instance._stageData.bossinfo.name;

                    // Non-AI PVE counts moves from stage data just like stage mode, so
                    // SetMovelabel and StageLastPopUp can use _MoveLabel here.
                    _MoveLabel = _MoveGameObject.GetComponent<UILabel>();
                    _MoveLabel.text = StageDataManager.Instance._stageData.MoveCount.ToString();
                }
                // Each PVE and PVP branch takes these itself because the stage branch looks them
                // up separately from its own prefab.
                _BackCardEffect = _gameBoardObject.transform.FindChild("Fx_BonusPuzzle").gameObject;
                _BackCardEffect.SetActive(false);
                _BackCardBoardObject = _gameBoardObject.transform.FindChild("Sprite_BonusPuzzle/Sprite_Circle4").gameObject;

            }
            else
            {
                // PVP uses the same layout as AI-driven PVE. In addition, the name loop stores
                // this user's turn value into GamePlayManager.PvpMyurn, and the enemy HP label is
                // written again from max HP.
                for (int i = 0; i < 3; i++)
                {
                    _starSprite[i].gameObject.SetActive(false);
                }
                _gameBoardObject.transform.FindChild("Sprite_BonusPuzzle/Sprite_Circle2_Pve").gameObject.SetActive(false);
                _PveStarGauge = _gameBoardObject.transform.FindChild("Sprite_BonusPuzzle/Sprite_Circle2_Pvp").GetComponent<UISprite>();
                _PveStarGauge.gameObject.SetActive(true);
                _MoveGameObject.SetActive(false);
                _gameBoardObject.transform.FindChild("Anchor_BottomLeft/Button_Pause").gameObject.SetActive(false);
                _enemyHPLabel.text = GamePlayManager.Instance.EnemyGameInfor._maxhp.ToString();

                // Same opponent lookup as in AI-driven PVE; without an opponent entry Find returns
                // null and reading _costume throws.
                ulong costumeIndex = PvPPlayManager.Instance.userinfo.info.Find(t => t._idx.ToString() != UserInformationManager.GetSharedInstance().GetUserIndex())._costume;

                Debug.Log("Costume ID : " + costumeIndex);
                string EnemyCharacterSpriteName = UserInformationManager.GetSharedInstance().GetCostumesInfo()[(int)costumeIndex].GetName();
                _enemyCharacterSprite = Instantiate(Resources.Load("Prefabs/02_UI_InGame/Character/" + EnemyCharacterSpriteName)) as GameObject;
                _enemyCharacterSprite.transform.position = new Vector3(210, 206, -2);
                _enemyCharacterSprite.GetComponent<SkeletonUtility>().skeletonRenderer.skeleton.FlipX = true;
                for (int i = 0; i < PvPPlayManager.Instance.userinfo.info.Count; i++)
                {
                    if (PvPPlayManager.Instance.userinfo.info[i]._idx.ToString() == UserInformationManager.GetSharedInstance().GetUserIndex())
                    {
                        _gameBoardObject.transform.FindChild("Label_Name_1P").GetComponent<UILabel>().text = PvPPlayManager.Instance.userinfo.info[i]._nickname;
                        GamePlayManager.Instance.PvpMyurn = PvPPlayManager.Instance.userinfo.info[i].turn;

                    }
                    else
                    {
                        _gameBoardObject.transform.FindChild("Label_Name_2P").GetComponent<UILabel>().text = PvPPlayManager.Instance.userinfo.info[i]._nickname;
                        SetPvESkillCardSetting(Common.Phase.EnemyTurn, (Common.CardType)(UserInformationManager.GetSharedInstance().GetCostumesInfo().Find(istype => istype.GetCostumeIndex() == (int)PvPPlayManager.Instance.userinfo.info[i]._costume)).GetSkill1Type());

                    }

                }

                _BackCardEffect = _gameBoardObject.transform.FindChild("Fx_BonusPuzzle").gameObject;
                _BackCardEffect.SetActive(false);
                _BackCardBoardObject = _gameBoardObject.transform.FindChild("Sprite_BonusPuzzle/Sprite_Circle4").gameObject;

            }
            // 66 falls in the 61 to 90 band of SetStageBackGround and selects Img_StageBg_02; the
            // stage-range block at the end of Init may replace it.
            SetStageBackGround(66);

        }
        else
        {
            // Stage mode: the board gets a move counter, up to five goal slots, a goal popup, the
            // star gauge and the hidden rabbit.
            _gameBoardObject = (GameObject)Instantiate(Resources.Load("Prefabs/02_UI_InGame/UI_InGame_Stage"), Vector3.zero, Quaternion.identity);
            _gameBoardObject.transform.parent = _anchorCenter.transform;
            _gameBoardObject.transform.localScale = Vector3.one;
            _gameBoardObject.transform.localPosition = Vector3.zero;


            _MoveGameObject = _gameBoardObject.transform.FindChild("Anchor_TopLeft" + "/" + "Sprite_MoveBg").gameObject;
            _MoveLabel = _gameBoardObject.transform.FindChild("Anchor_TopLeft/Sprite_MoveBg/Label_MoveNum").GetComponent<UILabel>();
            _MoveLabel.text = StageDataManager.Instance._stageData.MoveCount.ToString();
            _StageMissionGameObject = new List<GameObject>();


            // Five goal slots, Sprite_Goal_01 to 05, are hidden and stored in order;
            // SetStageMission shows one per goal, so stage data with more than five goals would
            // index past this list.
            for (int i = 1; i < 6; i++)
            {
                sb.Remove(0, sb.Length);
                sb.Append("Anchor_TopLeft/Sprite_TopBar/Goals/Sprite_Goal_0");
                sb.Append(i.ToString());
                GameObject misstionObject = _gameBoardObject.transform.FindChild(sb.ToString()).gameObject;
                misstionObject.SetActive(false);
                _StageMissionGameObject.Add(misstionObject);
            }

            // Goal popup, opened by StageGoalPopUpShow.
            GameObject stagePopup = (GameObject)Instantiate(Resources.Load("Prefabs/02_UI_InGame/UI_Popup_StageGoals"), Vector3.zero, Quaternion.identity);
            _stageGoalPopup = stagePopup.AddComponent<StageGoalPopUpController>();
            stagePopup.transform.parent = _anchorCenter.transform;
            stagePopup.transform.localScale = Vector3.one;
            stagePopup.transform.localPosition = Vector3.zero;
            stagePopup.SetActive(false);

            // Fill sprite written by Update in stage mode.
            _boardStarSlider = _gameBoardObject.transform.FindChild("Sprite_BonusPuzzle/Sprite_Circle2").GetComponent<UISprite>();
            // Stage stars start unlit and Update lights them; i = 1 gives
            // "Sprite_BonusPuzzle/Sprite_Star01".
            for (int i = 1; i < 4; i++)
            {
                sb.Remove(0, sb.Length);
                sb.Append("Sprite_BonusPuzzle/Sprite_Star0");
                sb.Append(i);
                _starSprite[i - 1] = _gameBoardObject.transform.FindChild(sb.ToString()).GetComponent<UISprite>();
                _starSprite[i - 1].spriteName = "gauge_ingame_star";
            }
            _BackCardEffect = _gameBoardObject.transform.FindChild("Fx_BonusPuzzle").gameObject;
            _BackCardEffect.SetActive(false);
            _BackCardBoardObject = _gameBoardObject.transform.FindChild("Sprite_BonusPuzzle/Sprite_Circle4").gameObject;

            // The rabbit is hidden at (0, -396, -2) until StageWinStartRabbitAnimtaion shows it
            // for the win dance.
            _playerCharacterSprite = Instantiate(Resources.Load("Prefabs/02_UI_InGame/Character/Rabbit")) as GameObject;
            _playerCharacterSprite.transform.position = new Vector3(0, -396, -2);
            _playerCharacterSprite.SetActive(false);
            SetStageBackGround(GamePlayManager.Instance._stage);
        }
        #region PauseButton
        // Both prefabs must contain these children; the pause button gets its controller and
        // routes clicks to ProcessPauseButton.
        _BackBonusCardObject = _gameBoardObject.transform.FindChild("Sprite_BonusPuzzle").gameObject;
        _gameBoardObject.transform.FindChild("Anchor_BottomLeft/Button_Pause").gameObject.AddComponent<PauseButtonController>();
        UIEventListener.Get(_gameBoardObject.transform.FindChild("Anchor_BottomLeft/Button_Pause").gameObject).onClick += this.ProcessPauseButton;

        #endregion
        #region item Setting

        // Item slots Button_Item_01 to 03 fill ItemObject 0 to 2; the lock is hidden when present,
        // and TurnOnItem and the other item methods later expect that lock child to exist.
        for (int i = 1; i < 4; i++)
        {
            sb.Remove(0, sb.Length);
            sb.Append("Anchor_BottomRight/Bottom_Item/Button_Item_0");
            sb.Append(i.ToString());
            ItemObject[i - 1] = _gameBoardObject.transform.Find(sb.ToString()).gameObject;
            if (ItemObject[i - 1].transform.FindChild("Sprite_Lock") != null)
            {
                ItemObject[i - 1].transform.FindChild("Sprite_Lock").gameObject.SetActive(false);
            }
        }

        // Each slot has its own handler, so the tapped GameObject is not needed to tell them
        // apart.
        UIEventListener.Get(ItemObject[0]).onClick += this.IngameItemUse1;
        UIEventListener.Get(ItemObject[1]).onClick += this.IngameItemUse2;
        UIEventListener.Get(ItemObject[2]).onClick += this.IngameItemUse3;
        Debug.Log("Item  object init");
        // Sets badges and lock states; needs ItemObject filled by the loop above.
        GameItemSetting();

        #endregion
        // Replaces the earlier background for stages 1 to 150 in bands of 30: stage 45 gives
        // Img_StageBg_02, stage 130 loads the tk2dIngameBGAtlas2 collection for Img_StageBg_05.
        // Outside 1 to 150 the sprite chosen by SetStageBackGround stays.
        tk2dSprite stageBgSprite = _stageBg.GetComponent<tk2dSprite>();

        int stageNum = GamePlayManager.Instance._stage;

        if (stageNum > 0 && stageNum <= 30)
        {
            stageBgSprite.SetSprite("Img_StageBg_01");
        }
        else if (stageNum > 30 && stageNum <= 60)
        {
            stageBgSprite.SetSprite("Img_StageBg_02");
        }
        else if (stageNum > 60 && stageNum <= 90)
        {
            stageBgSprite.SetSprite("Img_StageBg_03");
        }
        else if (stageNum > 90 && stageNum <= 120)
        {
            stageBgSprite.SetSprite("Img_StageBg_04");
        }
        else if (stageNum > 120 && stageNum <= 150)
        {
            stageBgSprite.SetSprite(tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>("tk2dIngameBGAtlas2"), "Img_StageBg_05");
        }

        // Last step of Init, so Update starts driving gauges only when every widget above exists.
        _isInit = true;

    }

    /// <summary>
    /// TurnOnItem sets the lock to the opposite of on, and this line then sets it equal to on; with
    /// on = true the button ends up enabled and bright while its lock is shown.
    /// </summary>
    public void TurnOnUse(int idx, bool on = true)
    {
        TurnOnItem(idx, on);
        ItemObject[idx].transform.FindChild("Sprite_Lock").gameObject.SetActive(on);
    }
    public void TurnOnAllItems(bool on = true)
    {
        for (int i = 0; i < 3; i++)
        {
	        TurnOnItem(i, on);
        }
    }
    /// <summary>
    /// Off disables the button, shows the lock and tints the icon 0.35 grey; on enables it, hides
    /// the lock and restores white. Example: TurnOnItem(1, false) greys out the one-line slot.
    /// </summary>
    public void TurnOnItem(int idx, bool on = true)
    {
        ItemObject[idx].GetComponent<UIButton>().isEnabled = on;
        ItemObject[idx].transform.FindChild("Sprite_Lock").gameObject.SetActive(!on);
        if (!on)
        {
            ItemObject[idx].transform.FindChild("Sprite_Item").GetComponent<UISprite>().color = new Color(0.35f,0.35f,0.35f);
        }
        else
        {
            ItemObject[idx].transform.FindChild("Sprite_Item").GetComponent<UISprite>().color = new Color(1,1,1);
        }
    }
    /// <summary>
    /// Checks only the first two slots and only disables: a slot is turned off when there is no
    /// clear record keyed one below its stage number, e.g. key 7 for the first entry.
    /// </summary>
    private void CheckPVPEnableItem()
    {
        int[] stages = new[] { 8, 11, 27 };
        var clearStages = UserInformationManager.GetSharedInstance().GetStageClearInfos();
        for (int i = 0; i < 2; ++i)
        {
            if (!clearStages.ContainsKey(stages[i] - 1))
            {
                TurnOnItem(i, false);
            }
        }
    }
    /// <summary>
    /// Slot i is on when the clear record keyed stages[i] - 1 exists or the current stage is
    /// stages[i] itself. Example at stage 11 with key 10 missing: slot 1 is still on because the
    /// current stage matches, slot 2 stays off unless key 26 exists.
    /// </summary>
    private void CheckStageEnableItem()
    {
        int[] stages = new[] { 8, 11, 27 };
        var clearStages = UserInformationManager.GetSharedInstance().GetStageClearInfos();
        for (int i = 0; i < stages.Length; ++i)
        {
            TurnOnItem(i, clearStages.ContainsKey(stages[i] - 1) || GamePlayManager.Instance._stage == stages[i]);
        }
    }
    /// <summary>
    /// Sets each slot's badge: a count when the user holds at least one, a plus sign otherwise.
    /// Slots 0 and 1 check keys 4 and 5; slot 2 checks key 7 with the meat icon outside stage mode
    /// and key 6 in stage mode. Then the enable rules: isPvp, PVP and AI-driven PVE stop early and
    /// leave button states to PvPItemSetEnable; otherwise CheckStageEnableItem decides, and in
    /// non-AI PVE slot 2 is turned on regardless of clears.
    /// </summary>
    public void GameItemSetting(bool isPvp = false)
    {
        Dictionary<int, int> items = UserInformationManager.GetSharedInstance().GetItems();

        foreach (KeyValuePair<int,int> pair in items)
        {

        }
        print("Item Count" + items.Count);

        // Example: no entry or a count of 0 shows the plus badge; a count of 3 shows "3" on the
        // count badge.
        if (!items.ContainsKey(4))
        {
            ItemObject[0].transform.FindChild("Sprite_NumBg").gameObject.SetActive(false);
            ItemObject[0].transform.FindChild("Sprite_NumPlus").gameObject.SetActive(true);
        }
        else
        {
            if (items[(int)Common.ItemType.ONEBLOCK] == 0)
            {
                ItemObject[0].transform.FindChild("Sprite_NumBg").gameObject.SetActive(false);
                ItemObject[0].transform.FindChild("Sprite_NumPlus").gameObject.SetActive(true);
            }
            else
            {
                ItemObject[0].transform.FindChild("Sprite_NumPlus").gameObject.SetActive(false);
                ItemObject[0].transform.FindChild("Sprite_NumBg").gameObject.SetActive(true);
                ItemObject[0].transform.FindChild("Sprite_NumBg/Label_Num").GetComponent<UILabel>().text = items[(int)Common.ItemType.ONEBLOCK].ToString();
            }
        }
        if (!items.ContainsKey(5))
        {
            ItemObject[1].transform.FindChild("Sprite_NumBg").gameObject.SetActive(false);
            ItemObject[1].transform.FindChild("Sprite_NumPlus").gameObject.SetActive(true);
        }
        else
        {

            if (items[(int)Common.ItemType.ONELINE] == 0)
            {
                ItemObject[1].transform.FindChild("Sprite_NumBg").gameObject.SetActive(false);
                ItemObject[1].transform.FindChild("Sprite_NumPlus").gameObject.SetActive(true);
            }
            else
            {
                ItemObject[1].transform.FindChild("Sprite_NumPlus").gameObject.SetActive(false);
                ItemObject[1].transform.FindChild("Sprite_NumBg").gameObject.SetActive(true);
                ItemObject[1].transform.FindChild("Sprite_NumBg/Label_Num").GetComponent<UILabel>().text = items[(int)Common.ItemType.ONELINE].ToString();



            }
        }
        // Outside stage mode the third slot becomes the HP recovery item with the meat icon.
        if (GamePlayManager.Instance.GetGameType() != Common.GameType.GAME_1)
        {

            ItemObject[2].transform.FindChild("Sprite_Item").GetComponent<UISprite>().spriteName = "img_ingame_item_meat";


            if (!items.ContainsKey(7))
            {


                ItemObject[2].transform.FindChild("Sprite_NumBg").gameObject.SetActive(false);
                ItemObject[2].transform.FindChild("Sprite_NumPlus").gameObject.SetActive(true);

            }
            else
            {

                if (items[(int)Common.ItemType.HPRecover] == 0)
                {
                    ItemObject[2].transform.FindChild("Sprite_NumBg").gameObject.SetActive(false);
                    ItemObject[2].transform.FindChild("Sprite_NumPlus").gameObject.SetActive(true);

                }
                else
                {

                    ItemObject[2].transform.FindChild("Sprite_NumPlus").gameObject.SetActive(false);
                    ItemObject[2].transform.FindChild("Sprite_NumBg").gameObject.SetActive(true);
                    ItemObject[2].transform.FindChild("Sprite_NumBg/Label_Num").GetComponent<UILabel>().text = items[(int)Common.ItemType.HPRecover].ToString();


                }
            }
        }
        else
        {

            if (!items.ContainsKey(6))
            {
                ItemObject[2].transform.FindChild("Sprite_NumBg").gameObject.SetActive(false);
                ItemObject[2].transform.FindChild("Sprite_NumPlus").gameObject.SetActive(true);
            }
            else
            {

                if (items[(int)Common.ItemType.CARD1PLUS] == 0)
                {
                    ItemObject[2].transform.FindChild("Sprite_NumBg").gameObject.SetActive(false);
                    ItemObject[2].transform.FindChild("Sprite_NumPlus").gameObject.SetActive(true);

                }
                else
                {

                    ItemObject[2].transform.FindChild("Sprite_NumPlus").gameObject.SetActive(false);
                    ItemObject[2].transform.FindChild("Sprite_NumBg").gameObject.SetActive(true);
                    ItemObject[2].transform.FindChild("Sprite_NumBg/Label_Num").GetComponent<UILabel>().text = items[(int)Common.ItemType.CARD1PLUS].ToString();


                }
            }
        }
        // Callers passing isPvp keep the badges updated without changing which buttons are
        // enabled.
        if (isPvp) return;
        if (GamePlayManager.Instance.GetGameType() == Common.GameType.PVP ||
            (GamePlayManager.Instance.GetGameType() == Common.GameType.PVE &&
            GamePlayManager.Instance._isPlayerAI)) return;
        CheckStageEnableItem();
        if (GamePlayManager.Instance.GetGameType() != Common.GameType.GAME_1)
        {
            TurnOnItem(2);
        }
    }
    /// <summary>
    /// In PVP and AI-driven PVE each slot follows GamePlayManager.IsPvPUseItem: a set flag with
    /// toggle true disables, dims and locks the slot; a clear flag with toggle true enables it only
    /// while the user holds at least one. Toggle false disables and dims every slot and shows the
    /// lock on flagged ones; nothing here hides a lock. In other modes only isEnabled changes.
    /// </summary>
    public void PvPItemSetEnable(bool toggle)
    {
        Dictionary<int, int> items = UserInformationManager.GetSharedInstance().GetItems();
        for (int i = 0; i < 3; i++)
        {
            if ((GamePlayManager.Instance.GetGameType() == Common.GameType.PVP || (GamePlayManager.Instance.GetGameType() == Common.GameType.PVE && GamePlayManager.Instance._isPlayerAI)))
            {

                if (GamePlayManager.Instance.IsPvPUseItem[i] == false && toggle == true)
                {
                    bool isOne = toggle;
                    if (i == 2)
                    {
                        // Slot 2 needs a nonzero entry under key 7, slots 0 and 1 under keys i + 4
                        // (4 and 5); the icon turns white even when the count is zero and the
                        // button stays disabled.
                        if (!items.ContainsKey(7) || items.ContainsKey(7) && items[7] == 0)
                        {
                            isOne = false;
                        }
                    }
                    else
                    {
                        if (!items.ContainsKey(i + 4) || items.ContainsKey(i + 4) && items[i + 4] == 0)
                        {
                            isOne = false;
                        }
                    }
                    ItemObject[i].transform.FindChild("Sprite_Item").GetComponent<UISprite>().color = new Color(1f, 1f, 1f);
                    ItemObject[i].GetComponent<UIButton>().isEnabled = isOne;
                }
                else if (GamePlayManager.Instance.IsPvPUseItem[i] == true && toggle == true)
                {
                    ItemObject[i].GetComponent<UIButton>().isEnabled = false;
                    ItemObject[i].transform.FindChild("Sprite_Item").GetComponent<UISprite>().color = new Color(0.35f, 0.35f, 0.35f);
                    ItemObject[i].transform.FindChild("Sprite_Lock").gameObject.SetActive(true);

                }
                else if (toggle == false)
                {
                    ItemObject[i].GetComponent<UIButton>().isEnabled = toggle;
                    ItemObject[i].transform.FindChild("Sprite_Item").GetComponent<UISprite>().color = new Color(0.35f, 0.35f, 0.35f);
                    if (GamePlayManager.Instance.IsPvPUseItem[i] == true)
                    {
                        ItemObject[i].transform.FindChild("Sprite_Lock").gameObject.SetActive(true);
                    }
                }

            }
            else
            {
                ItemObject[i].GetComponent<UIButton>().isEnabled = toggle;
            }
        }
    }
    /// <summary>
    /// itemCount picks how many leading slots look available: 0 dims and locks all three, 1 frees
    /// slot 0, 2 frees slots 0 and 1, 3 frees all. Only tint and lock change, not isEnabled, and
    /// any other count leaves the slots untouched.
    /// </summary>
    public void GameItemViewOnoff(bool on,int itemCount)
    {

        int viewNum = itemCount;
        if (viewNum == 0)
        {
            for (int i = 0; i < 3; i++)
            {
                ItemObject[i].transform.FindChild("Sprite_Item").GetComponent<UISprite>().color = new Color(0.35f, 0.35f, 0.35f);
                ItemObject[i].transform.FindChild("Sprite_Lock").gameObject.SetActive(true);
            }
        }
        else if (viewNum == 1)
        {
            for (int i = 0; i < 3; i++)
            {
                if (i == 0)
                {
                    ItemObject[i].transform.FindChild("Sprite_Lock").gameObject.SetActive(false);
                    ItemObject[i].transform.FindChild("Sprite_Item").GetComponent<UISprite>().color = new Color(1f, 1f, 1f);
                }
                else
                {
                    ItemObject[i].transform.FindChild("Sprite_Item").GetComponent<UISprite>().color = new Color(0.35f, 0.35f, 0.35f);
                    ItemObject[i].transform.FindChild("Sprite_Lock").gameObject.SetActive(true);
                }
            }
        }
        else if (viewNum == 2)
        {
            for (int i = 0; i < 3; i++)
            {
                if (i == 2)
                {
                    ItemObject[i].transform.FindChild("Sprite_Item").GetComponent<UISprite>().color = new Color(0.35f, 0.35f, 0.35f);
                    ItemObject[i].transform.FindChild("Sprite_Lock").gameObject.SetActive(true);
                }
                else
                {
                    ItemObject[i].transform.FindChild("Sprite_Lock").gameObject.SetActive(false);
                    ItemObject[i].transform.FindChild("Sprite_Item").GetComponent<UISprite>().color = new Color(1f, 1f, 1f);
                }
            }
        }
        else if (viewNum == 3)
        {
            for (int i = 0; i < 3; i++)
            {
                ItemObject[i].transform.FindChild("Sprite_Lock").gameObject.SetActive(false);
                ItemObject[i].transform.FindChild("Sprite_Item").GetComponent<UISprite>().color = new Color(1f, 1f, 1f);
            }
        }
    }

    /// <summary>
    /// Creates the pause popup only when none exists, so repeated taps do not stack popups.
    /// </summary>
    public void ProcessPauseButton(GameObject obj)
    {
        if (GlobalGamePauseController.GetSharedInstance() == null)
        {
            GlobalGamePauseController.Instance(this.transform, GamePlayManager.Instance._stage);
        }
    }
    /// <summary>
    /// The popup object is activated before Open runs on its controller.
    /// </summary>
    public void StageGoalPopUpShow(Common.NVoidEventHandler hdr)
    {
        _stageGoalPopup.gameObject.SetActive(true);
        _stageGoalPopup.Open(hdr);
    }

    /// <summary>
    /// Works only in non-AI PVE, the one branch of Init that creates the PVE popup.
    /// </summary>
    public void PvePopUpShow(Common.NVoidEventHandler hdr)
    {
        _pvePopupController.Open(hdr);
    }
    /// <summary>
    /// Ends a match: turns off the move warning, then opens the clear or the fail popup, each
    /// guarded by an existing instance so a second call opens nothing. Both paths stop card
    /// effects, send analytics and show the bottom banner.
    /// </summary>
    public void StageLastPopUp(bool isWin)
    {
        #region GA Event
        print("StageLastPoup ");
        #endregion
        // Uses _MoveLabel's position, which Init assigns only in stage mode and non-AI PVE.
        EffectManager.GetSharedInstance().MoveWanningEffectOnOff(_MoveLabel.transform.position, false);
        if (isWin)
        {
            // Runs before the guard, so each win call reports the stage clear to the achievement
            // manager.
            Singleton<AchieveMgr>.Instance.CheckStageClear(StageDataManager.Instance._stageData.Stage);
            if (GlobalGameClearController.GetSharedInstance() == null)
            {
                GlobalGameClearController.Instance(this.transform, GamePlayManager.Instance._stage);
                GameCardManager.Instance.CardEffectTurnOff();

                string eventVar = "Stage " + GamePlayManager.Instance._stage;
                Debug.Log("Stage - Clear : " + eventVar);
                UnityEngine.Analytics.Analytics.CustomEvent("Stage", new Dictionary<string, object> { { "Clear", eventVar } });
                Debug.Log("Stage Result - true : " + eventVar + " - true");
                UnityEngine.Analytics.Analytics.CustomEvent("Stage Result", new Dictionary<string, object> { { "True", eventVar } });
                _admobBanner.Show();
            }
        }
        else
        {
            if (GlobalGameFailController.GetSharedInstance() == null)
            {
                // The failed-stage music plays only in stage mode.
                if (GamePlayManager.Instance.GetGameType() == Common.GameType.GAME_1)
                {
                    UISoundManager.GetShardInstance().PlayBackgroundMusic(UISoundManager.BGMType.StageFailed);
                }
                GlobalGameFailController.Instance(this.transform, GamePlayManager.Instance._stage);
                GameCardManager.Instance.CardEffectTurnOff();
                _admobBanner.Show();
                string eventVar = "Stage " + GamePlayManager.Instance._stage;

                Debug.Log("Stage Result - true : " + eventVar + " - false");
                UnityEngine.Analytics.Analytics.CustomEvent("Stage Result", new Dictionary<string, object> { { "False", eventVar } });
                #region 상점 버튼 활성화를 위한 스테이지 실패 횟수
                // The fail counter rises for guests and members alike; guests save it through
                // UserSaveDataManager, members store it in PlayerPrefs under "FAIL_COUNT".
                // BuyMoveFivePopupOpen reads this counter.
                if (UserInformationManager.GetSharedInstance().GetIsGuestMode())
                {
                    UserInformationManager.GetSharedInstance().AddStageFailCount();
                    UserSaveDataManager.Instance.SaveFailCount();
                }
                else
                {
                    UserInformationManager.GetSharedInstance().AddStageFailCount();
                    PlayerPrefs.SetInt("FAIL_COUNT", UserInformationManager.GetSharedInstance().GetStageFailCount());

                }
                #endregion
            }
        }
    }

    /// <summary>
    /// Started by ResultPanelShow after the offer sound and the top goods bar, so the popup opens
    /// half a second later.
    /// </summary>
    IEnumerator DelayBuyMoveFivePopupOpen(bool ischance = false)
    {
        yield return new WaitForSeconds(0.5f);
        BuyMoveFivePopupOpen(ischance);
    }


    /// <summary>
    /// Opens the purchase popup for five extra moves at price 10, with ProcessItemBuy handling the
    /// answer and OnExtra5ToShop as its second callback, then decides what to show beside it.
    /// </summary>
    public void BuyMoveFivePopupOpen(bool ischance = false)
    {
        int moveFiveCount = GamePlayManager.Instance.GetMoveFiveCount();
        // The extra-five-moves offer costs 10 gems; GlobalItemBuyController checks and takes it.
        int localprice = 10;
        var popup = GlobalItemBuyController.Instance(this.transform, Common.ItemType.MOVE5PLUS, ProcessItemBuy, OnExtra5ToShop);
        popup.SetPrice(localprice);

        EffectManager.GetSharedInstance().EffectCameraOnOff(false); //메인 카메라 점선 이펙트  
        int stageFailCont = UserInformationManager.GetSharedInstance().GetStageFailCount();
        int cash = UserInformationManager.GetSharedInstance().GetWallet().GetGem();
        Debug.Log("  stageFail: " + stageFailCont);
        Debug.Log("package1 : " + UserInformationManager.GetSharedInstance().GetIsIAPByProductID(0));
        Debug.Log("package2 : " + UserInformationManager.GetSharedInstance().GetIsIAPByProductID(1));
        // From three fails on, an unbought package 0 shows IAP popup 0; otherwise an unbought
        // package 1 shows popup 1 when gems are at or below the price; else the half banner.
        // Example: 4 fails, package 0 owned, package 1 not, 10 gems: popup 1; with 11 gems:
        // banner.
        if (stageFailCont >= 3)
        {
            if (!UserInformationManager.GetSharedInstance().GetIsIAPByProductID(0))
            {
                IapPopupController.Instance(this.transform).Init(0);
                _isIAPBanner = true;
            }
            else if (!UserInformationManager.GetSharedInstance().GetIsIAPByProductID(1) && cash <= localprice)
            {
                IapPopupController.Instance(this.transform).Init(1);
                _isIAPBanner = true;
            }
            else
            {
                _admobHalfBanner.Show();
                _isIAPBanner = false;
            }
        }
        else
        {
            _admobHalfBanner.Show();
            _isIAPBanner = false;
        }
    }

    /// <summary>
    /// Routes the end of a match by mode. Stage: a win logs to the server; a loss offers extra
    /// moves while fewer than ten were bought and movefive is true, otherwise the fail popup; the
    /// state then becomes GameResult. PVE: a win logs only when not AI-driven and opens no popup
    /// here; a loss uses the same offer but ignores movefive. PVP goes straight to StageLastPopUp.
    /// Example: stage loss with GetMoveFiveCount() at 10 opens the fail popup.
    /// </summary>
    public void ResultPanelShow(bool isWin, bool movefive=true)
    {



        if (GamePlayManager.Instance.GetGameType() == Common.GameType.GAME_1)
        {
            if (isWin)
            {
                GamePlayManager.Instance.WebServerPlayLog(true);

            }
            else
            {

                if (GamePlayManager.Instance.GetMoveFiveCount() < 10 && movefive)
                {

                    AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/resuseSE/Pmg_e_movepop", 1.0f);
                    GlobalTopGoodController.Instance(this.transform);
                    #region Item Stage Move Five
                    StartCoroutine(DelayBuyMoveFivePopupOpen(false));

                    #endregion
                }
                else
                {
                    // log save
                    GetSharedInstance().StageFailResultPopUp();
                }
            }
            GamePlayManager.Instance.SetGameState(Common.GameState.GameResult);
        }
        else if(GamePlayManager.Instance.GetGameType() == Common.GameType.PVE)
        {
            if (isWin)
            {
                if (!GamePlayManager.Instance._isPlayerAI)
                {

                    GamePlayManager.Instance.WebServerPlayLog(isWin);
                }
            }
            else
            {
                if (GamePlayManager.Instance.GetMoveFiveCount() < 10)
                {
                    AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/resuseSE/Pmg_e_movepop", 1.0f);
                    GlobalTopGoodController.Instance(this.transform);
                    #region Item Stage Move Five
                    StartCoroutine(DelayBuyMoveFivePopupOpen(false));

                    #endregion
                }
                else
                {
                    GetSharedInstance().StageFailResultPopUp();
                }
            }



        }
        else if (GamePlayManager.Instance.GetGameType() == Common.GameType.PVP)
        {
            StageLastPopUp(isWin);
        }

    }

    // StageFail result popup btn
    public void StageFailResultPopUp()
    {

        // Plays the boss-fail sound only in PVE, saves the result as a loss, then opens the fail
        // popup through StageLastPopUp(false).
        if (GamePlayManager.Instance.GetGameType() == Common.GameType.PVE)
        {

            AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_bossfail", 1.0f);
        }

        #region PVE 보상이 있는 경우 버튼을 누르기전에 먼저 저징을 해줘야한다.
        GamePlayManager.Instance.GameResultSave(false);
        #endregion
        StageLastPopUp(false);

    }

    // 별, 데미지 연출 중심점
    private void BounceScaleMiddle(object obj)
    {
        // Callback after a star's 1.2 bounce. It finds the star's index; an object that is no star
        // leaves index 0. Stars 1 and 2 scale back to (1, 1, 0) through the two-argument Vector3,
        // star 0 to Vector3.one, each over 0.1 s.
        int index = 0;
        for (int i = 0; i < _starSprite.Length; i++)
        {
            GameObject target = (GameObject)obj;
            if ((_starSprite[i].gameObject).Equals(target))
            {
                index = i;
                break;
            }
        }

        print("index :" + index);
        if (index == 1)
        {
            TweenManager.GetSharedInstance().ScaleEase((GameObject)obj, TweenManager.EaseType.EaseOutBounce, new Vector3(1f,1f), 0.1f, null);

        }
        else if (index == 2)
        {
            TweenManager.GetSharedInstance().ScaleEase((GameObject)obj, TweenManager.EaseType.EaseOutBounce, new Vector3(1f, 1f), 0.1f, null);

        }else
        {
            TweenManager.GetSharedInstance().ScaleEase((GameObject)obj, TweenManager.EaseType.EaseOutBounce, Vector3.one, 0.1f, null);
        }

    }

    /// <summary>
    /// Scales the given object to half size with a bounce over 0.1 s.
    /// </summary>
    private void PvEBounceScaleMiddle(object obj)
    {
        TweenManager.GetSharedInstance().ScaleEase((GameObject)obj, TweenManager.EaseType.EaseOutBounce, new Vector3(0.5f, 0.5f, 0.5f), 0.1f, null);
    }

    /// <summary>
    /// Does nothing until Init finishes. Stage mode lights stars one at a time as the mission rate
    /// passes StarPoint thresholds and moves the gauge through three bands; at most one star
    /// changes per frame. Non-AI PVE works the other way, turning stars off as the rate falls. PVP
    /// and AI-driven PVE are not touched here.
    /// </summary>
    void Update()
    {
        #region PvE PvP Score bar 1
        if (_isInit == false)
        {
            return;
        }
        if (GamePlayManager.Instance.GetGameType() == Common.GameType.GAME_1)
        {
            float scorePoint = GamePlayManager.Instance.GetMissionRate();
            if (_starCount == 0)
            {

                // Passing the first threshold lights star 0; the bar value is left as it was for
                // this frame.
                if (scorePoint >= GamePlayManager.Instance._stageData.StarPoint[0])
                {
                    _starCount++;
                    EffectManager.GetSharedInstance().StageClearStarPlay(_starSprite[0].transform.position);
                    AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/resuseSE/Pmg_e_playstarget", 1.0f);
                    _starSprite[0].spriteName = "gauge_ingame_star_on";
                    TweenManager.GetSharedInstance().ScaleEase(_starSprite[0].gameObject, TweenManager.EaseType.EaseOutBounce, new Vector3(1.2f, 1.2f), 0.3f, BounceScaleMiddle, _starSprite[0].gameObject);

                }
                else
                {
                    // Example: mission rate 50 gives 50 * 0.00233 + 0.128 = 0.2445.
                    _starbarValue = ((float)scorePoint) * 0.00233f + 0.128f;  // max 0.358
                }
            }
            else if (_starCount == 1)
            {

                if (scorePoint >= GamePlayManager.Instance._stageData.StarPoint[1])
                {
                    EffectManager.GetSharedInstance().StageClearStarPlay(_starSprite[1].transform.position);
                    AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/resuseSE/Pmg_e_playstarget", 1.0f);
                    _starSprite[1].spriteName = "gauge_ingame_star_on";
                    TweenManager.GetSharedInstance().ScaleEase(_starSprite[1].gameObject, TweenManager.EaseType.EaseOutBounce, new Vector3(1.2f, 1.2f), 0.3f, BounceScaleMiddle, _starSprite[1].gameObject);
                    _starCount++;
                }
                else
                {
                    // Progress between the first and second thresholds, in percent. Example with
                    // StarPoint 40 and 70 and rate 55: (55 - 40) / 30 * 100 = 50, giving 50 *
                    // 0.00114 + 0.361 = 0.418.
                    float rateValue = (float)(GamePlayManager.Instance.GetMissionRate() - GamePlayManager.Instance._stageData.StarPoint[0]) / (GamePlayManager.Instance._stageData.StarPoint[1] - GamePlayManager.Instance._stageData.StarPoint[0])  * 100f;
                    _starbarValue = ((float)rateValue) * 0.00114f + 0.361f;  // max 0.361 ~  0.476
                }
            }
            else if (_starCount == 2)
            {

                if (scorePoint >= GamePlayManager.Instance._stageData.StarPoint[2])
                {
                    EffectManager.GetSharedInstance().StageClearStarPlay(_starSprite[2].transform.position);
                    AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/resuseSE/Pmg_e_playstarget", 1.0f);
                    _starSprite[2].spriteName = "gauge_ingame_star_on";
                    TweenManager.GetSharedInstance().ScaleEase(_starSprite[2].gameObject, TweenManager.EaseType.EaseOutBounce, new Vector3(1.2f, 1.2f), 0.3f, BounceScaleMiddle, _starSprite[2].gameObject);
                    _starCount++;

                }
                else
                {
                    // Example with StarPoint[1] = 70, StarPoint[2] = 90 and rate 80: (80 - 70) /
                    // 20 * 100 = 50, giving 0.476 + 0.053 = 0.529.
                    float rateValue = (float)(GamePlayManager.Instance.GetMissionRate() - GamePlayManager.Instance._stageData.StarPoint[1]) / (GamePlayManager.Instance._stageData.StarPoint[2] - GamePlayManager.Instance._stageData.StarPoint[1])  * 100f;
                    _starbarValue =  ((float)rateValue) * 0.00106f + 0.476f; // max 0.795
                }
            }
            else
            {
                // With all three stars lit the gauge is full.
                _starbarValue = 1f;
            }
            // Written every frame, including threshold frames, where it carries the value from the
            // frame before.
            _boardStarSlider.fillAmount = _starbarValue;
        }
        else if (GamePlayManager.Instance.GetGameType() == Common.GameType.PVE && GamePlayManager.Instance._isPlayerAI == false)
        {
            float scorePoint = GamePlayManager.Instance.GetMissionRate();
            // No branch raises _starCount here, so once a star goes out it stays out even if the
            // rate climbs back.
            if (_starCount == 3)
            {

                if (scorePoint < GamePlayManager.Instance._stageData.StarPoint[2])
                {
                    _starCount--;
                    _starSprite[2].spriteName = "gauge_ingame_star";
                    TweenManager.GetSharedInstance().ScaleEase(_starSprite[2].gameObject, TweenManager.EaseType.EaseOutBounce, new Vector3(1.2f, 1.2f), 0.3f, BounceScaleMiddle, _starSprite[2].gameObject);

                }
                else
                {
                    // Example with StarPoint[2] = 90 and rate 95: (100 - 95) / (100 - 90) * 100 =
                    // 50, giving 1 - 0.187 = 0.813.
                    float rateValue = (float)(100 - GamePlayManager.Instance.GetMissionRate()) / (100 - GamePlayManager.Instance._stageData.StarPoint[2])  * 100f;
                    _starbarValue =  1f - ((float)rateValue) * 0.00374f;   // max 1 ~ 0.627
                }
            }
            else if (_starCount == 2)
            {

                if (scorePoint < GamePlayManager.Instance._stageData.StarPoint[1])
                {
                    _starCount--;
                    _starSprite[1].spriteName = "gauge_ingame_star";
                    TweenManager.GetSharedInstance().ScaleEase(_starSprite[1].gameObject, TweenManager.EaseType.EaseOutBounce, new Vector3(1.2f, 1.2f), 0.3f, BounceScaleMiddle, _starSprite[1].gameObject);


                }
                else
                {
                    // Example with StarPoint 70 and 90 and rate 80: (90 - 80) / 20 * 100 = 50,
                    // giving 0.626 - 0.061 = 0.565.
                    float rateValue = (float)( GamePlayManager.Instance._stageData.StarPoint[2] - GamePlayManager.Instance.GetMissionRate()) / (GamePlayManager.Instance._stageData.StarPoint[2] - GamePlayManager.Instance._stageData.StarPoint[1])  * 100f;
                    _starbarValue =  0.626f - ((float)rateValue) * 0.00122f;    // max 0.627 ~ 0.505
                }
            }
            else if (_starCount == 1)
            {

                // At or below the first threshold the gauge empties, but star 0 stays lit and
                // _starCount stays 1.
                if (scorePoint <= GamePlayManager.Instance._stageData.StarPoint[0])
                {
                    _starbarValue = 0f;
                }
                else
                {
                    // Example with StarPoint 40 and 70 and rate 55: (70 - 55) / 30 * 100 = 50,
                    // giving 0.504 - 0.074 = 0.430.
                    float rateValue = (float)( GamePlayManager.Instance._stageData.StarPoint[1] - GamePlayManager.Instance.GetMissionRate()) / (GamePlayManager.Instance._stageData.StarPoint[1] - GamePlayManager.Instance._stageData.StarPoint[0])  * 100f;
                    _starbarValue =  0.504f - ((float)rateValue) * 0.00148f;    // max  0.504 ~ 0.356
                }
            }
            _PveStarGauge.fillAmount = _starbarValue;

        }

        #endregion
    }

    public Transform GetCardTransform()
    {
        return _cardObjectTransform;
    }

    #region PVP Show Number Difference

    /// <summary>
    /// Either side's turn shows the turn object with the turn sound; Wait and any other phase hide
    /// it.
    /// </summary>
    public void PvPTurnArrowShow(Common.Phase phase)
    {
        if (phase == Common.Phase.Wait)
        {
            _TurnGameObject.SetActive(false);
        }
        else if (phase == Common.Phase.MyTurn)
        {
            AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/pvp/Pmg_e_turn1", 1.0f);

            _TurnGameObject.SetActive(true);
        }
        else if (phase == Common.Phase.EnemyTurn)
        {
            _TurnGameObject.SetActive(true);
            AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/pvp/Pmg_e_turn1", 1.0f);
        }
        else
        {
            _TurnGameObject.SetActive(false);
        }
    }

    #endregion
    #region tk2d
    /// <summary>
    /// Shows or hides the dark board; in a tutorial stage its tint is set to alpha 0.8 on both show
    /// and hide, and nothing in this class sets it back.
    /// </summary>
    public void PvPCharacterSpriteDeathSwitch(bool onoff)
    {
        _tkBlackBoard.gameObject.SetActive(onoff);
        if (GamePlayManager.Instance._IsTutorialStage)
        {
            _tkBlackBoard.GetComponent<tk2dSprite>().color = new Color(1, 1, 1, 0.8f);
        }


    }
    /// <summary>
    /// Moves both characters to local (-180, -78, -3) and (180, -78, -3) and enlarges the acting
    /// side: scale 100 for it, 75 for the other. PvPCharacterSkillEnd restores them.
    /// </summary>
    public void PvPCharacterSkillReady(Common.Phase phase)
    {


        this._playerCharacterSprite.transform.localPosition = new Vector3(-180, -78, -3);
        this._enemyCharacterSprite.transform.localPosition = new Vector3(180, -78, -3);

        if (phase == Common.Phase.MyTurn)
        {
            this._playerCharacterSprite.transform.localScale = new Vector3(100, 100, 1);
            this._enemyCharacterSprite.transform.localScale = new Vector3(75, 75, 1);
        }
        else
        {
            this._playerCharacterSprite.transform.localScale = new Vector3(75, 75, 1);
            this._enemyCharacterSprite.transform.localScale = new Vector3(100, 100, 1);


        }
    }
    IEnumerator PvPCharacterSkillReadyCoroutine(Common.Phase phase)
    {
        if (phase == Common.Phase.MyTurn)
        {
            this._playerCharacterSprite.transform.localScale = new Vector3(-1.5f, 1.5f, 1);
            this._enemyCharacterSprite.transform.localScale = new Vector3(1, 1, 1);
        }
        else
        {
            this._playerCharacterSprite.transform.localScale = new Vector3(-1, 1, 1);
            this._enemyCharacterSprite.transform.localScale = new Vector3(1.5f, 1.5f, 1);
        }

        yield return new WaitForSeconds(0.3f);
    }
    /// <summary>
    /// Restores scale 100 and the world positions that Init used.
    /// </summary>
    public void PvPCharacterSkillEnd()
    {
        this._playerCharacterSprite.transform.localScale = new Vector3(100, 100, 1);
        this._playerCharacterSprite.transform.position = new Vector3(-210, 206, -2);
        this._enemyCharacterSprite.transform.localScale = new Vector3(100, 100, 1);
        this._enemyCharacterSprite.transform.position = new Vector3(210, 206, -2);
    }
    #endregion
    #region PvP Skill Ready Effect
    /// <summary>
    /// Records the requested state for the side, then drives its Spine animation; only Idle loops.
    /// AttackReady only turns on the ready effect and plays a sound, leaving the current animation.
    /// isAiTurn is true whenever _isPlayerAI is false, and then the enemy variant of the ready
    /// effect is used. Each emoticon state starts AnimationReset; among them only SAD changes the
    /// animation, to "lose".
    /// </summary>
    public void PvPCharacterAnimation(Common.Phase phase, Common.AnimationState state)
    {
        bool isAiTurn = false;
        if (GamePlayManager.Instance._isPlayerAI == false) isAiTurn = true;
        

        SkeletonAnimation anim = null;
        Transform skeletoantionAnim = null;
        if (phase == Common.Phase.EnemyTurn)
        {

            _EnemyAnimationState = state;
            anim = _enemyCharacterSprite.GetComponent<SkeletonAnimation>();
            skeletoantionAnim = _enemyCharacterSprite.transform;
        }
        else
        {
            _PlayerAnimationState = state;
            skeletoantionAnim = _playerCharacterSprite.transform;
            anim = _playerCharacterSprite.GetComponent<SkeletonAnimation>();

        }
        if (state == Common.AnimationState.Idle)
        {
            anim.loop = true;
        }
        else
        {
            anim.loop = false;
        }

        switch (state)
        {
            case Common.AnimationState.Idle:
                EffectManager.GetSharedInstance().PvPAttackReadyOnOff(skeletoantionAnim, false);
                anim.AnimationName = "idle";
                break;
            case Common.AnimationState.AttackReady:
                // Attack turns off the same ready-effect variant that AttackReady turned on,
                // chosen by the same flag.
                if (isAiTurn)
                {
                    EffectManager.GetSharedInstance().PvPEnemyAttackReadyOnOff(skeletoantionAnim, true);
                }
                else
                {

                    EffectManager.GetSharedInstance().PvPAttackReadyOnOff(skeletoantionAnim, true);
                }
                AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_attackready");
                break;

            case Common.AnimationState.Attack:
                if (isAiTurn)
                {
                    EffectManager.GetSharedInstance().PvPEnemyAttackReadyOnOff(skeletoantionAnim, false);
                }
                else
                {

                    EffectManager.GetSharedInstance().PvPAttackReadyOnOff(skeletoantionAnim, false);
                }
                anim.AnimationName = "attack";

                print(anim.state.GetCurrent(0).endTime);

                break;
            case Common.AnimationState.Damage:
                EffectManager.GetSharedInstance().PvPAttackReadyOnOff(skeletoantionAnim, false);
                anim.AnimationName = "hit";
                break;

            case Common.AnimationState.HI:
                StartCoroutine(AnimationReset(phase));
                break;
            case Common.AnimationState.LIKE:
                StartCoroutine(AnimationReset(phase));
                break;
            case Common.AnimationState.SAD:
                anim.AnimationName = "lose";
                StartCoroutine(AnimationReset(phase));

                break;
            case Common.AnimationState.ANGLY:
                StartCoroutine(AnimationReset(phase));
                break;
            case Common.AnimationState.KID:
                StartCoroutine(AnimationReset(phase));
                break;

        }
    }

    /// <summary>
    /// End-of-match animation: loops the chosen clip; LIKE plays "win", SAD plays "lose", the other
    /// states are only recorded.
    /// </summary>
    public void PvPResultCharacterAnimation(Common.Phase phase, Common.AnimationState state)
    {

        SkeletonAnimation anim = null;
        Transform skeletoantionAnim = null;
        if (phase == Common.Phase.EnemyTurn)
        {

            _EnemyAnimationState = state;
            anim = _enemyCharacterSprite.GetComponent<SkeletonAnimation>();
            skeletoantionAnim = _enemyCharacterSprite.transform;
        }
        else
        {
            _PlayerAnimationState = state;
            skeletoantionAnim = _playerCharacterSprite.transform;
            anim = _playerCharacterSprite.GetComponent<SkeletonAnimation>();

        }
        anim.loop = true;

        switch (state)
        {
            case Common.AnimationState.HI:
                break;
            case Common.AnimationState.LIKE:
                anim.AnimationName = "win";
                break;
            case Common.AnimationState.SAD:
                anim.AnimationName = "lose";
                break;
            case Common.AnimationState.ANGLY:
                break;
            case Common.AnimationState.KID:
                break;

        }
    }

    public void PvPCharacterLightOn()
    {

    }
    /// <summary>
    /// Plays the heal effect on the side whose turn it is; any phase other than MyTurn uses the
    /// enemy character.
    /// </summary>
    public void PveCharacterHealEffect()
    {
        if (GamePlayManager.Instance.GetPvPTurn() == Common.Phase.MyTurn)
        {

            EffectManager.GetSharedInstance().PveHealEffectPlay(_playerCharacterSprite.transform.position);
        }
        else
        {

            EffectManager.GetSharedInstance().PveHealEffectPlay(_enemyCharacterSprite.transform.position);
        }
    }
    #endregion 
    /// <summary>
    /// score is the current HP: the slider shows score divided by max HP and the label the raw
    /// value. Example: 350 of 500 gives slider 0.7 and label "350". Other phases are ignored.
    /// </summary>
    public void ShowScoreLabel(Common.Phase phase, int score)
    {
        if (phase == Common.Phase.MyTurn)
        {
            float sliderValue = ((float)score) / ((float)GamePlayManager.Instance.MyGameInfor._maxhp);
            _plyaerHPSlider.value = sliderValue;
            _playerHPLabel.text = score.ToString();
        }
        else if (phase == Common.Phase.EnemyTurn)
        {

            float sliderValue = ((float)score) / ((float)GamePlayManager.Instance.EnemyGameInfor._maxhp);
            _enemyHPSlider.value = sliderValue;
            _enemyHPLabel.text = score.ToString();
        }
    }

    /// <summary>
    /// Tween callback: fades the overlay in over 0.2 s, then sets the target's final scale from the
    /// last character of its name.
    /// </summary>
    private void SuncheEventEnd(object objs)
    {
        _blackBoardObject.SetActive(true);

        _blackBoardObject.GetComponent<UISprite>().alpha = 0f;
        TweenAlpha.Begin(_blackBoardObject, 0.2f, 1f);


        GameObject target = (GameObject)objs;

        // The target's name must end in a digit or int.Parse throws; "...0" gives scale 0.4,
        // "...1" gives 0.5, any other digit 0.6.
        int num = int.Parse(target.name.Substring(target.name.Length - 1));
        if (num == 0)
        {
            target.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);

        }
        else if (num == 1)
        {
            target.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        }
        else
        {
            target.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
        }


    }


    /// <summary>
    /// For each card type in that side's per-turn damage map, shows the slot's damage number,
    /// hiding it when the value is zero. Only MyTurn and EnemyTurn change anything, and every key
    /// must be one of the five slot types.
    /// </summary>
    public void DamageCard(Common.Phase phase)
    {


        if (phase == Common.Phase.MyTurn)
        {


            foreach (KeyValuePair<Common.CardType, int> pair in GamePlayManager.Instance.MyGameInfor._TurnDamageDic)
            {
                UILabel damageLabel = (_playerScoreLabelList[pair.Key].transform.FindChild("Label_DemageCount")).GetComponent<UILabel>();
                damageLabel.gameObject.SetActive(true);

                if (pair.Value == 0)
                {
                    damageLabel.gameObject.SetActive(false);

                }
                else
                {
                    damageLabel.text = pair.Value.ToString();
                }
            }
        }
        else if (phase == Common.Phase.EnemyTurn)
        {
            foreach (KeyValuePair<Common.CardType, int> pair in GamePlayManager.Instance.EnemyGameInfor._TurnDamageDic)
            {

                UILabel damageLabel = _enemyScoreLabelList[pair.Key].transform.FindChild("Label_DemageCount").GetComponent<UILabel>();
                damageLabel.gameObject.SetActive(true);

                if (pair.Value == 0)
                {
                    damageLabel.gameObject.SetActive(false);

                }
                else
                {
                    damageLabel.text = pair.Value.ToString();

                }
            }
        }
    }

    /// <summary>
    /// Hides all ten damage labels and zeroes both sides' per-turn damage for types 0 to 4, so the
    /// next DamageCard starts from nothing.
    /// </summary>
    public void ResetDamageLabel()
    {
        for (int i = 0; i < 5; i++)
        {
            UILabel damageLabelMy = (_playerScoreLabelList[(Common.CardType)i].transform.FindChild("Label_DemageCount")).GetComponent<UILabel>();
            damageLabelMy.gameObject.SetActive(false);

            UILabel damageLabelEnemy = (_enemyScoreLabelList[(Common.CardType)i].transform.FindChild("Label_DemageCount")).GetComponent<UILabel>();
            damageLabelEnemy.gameObject.SetActive(false);

            GamePlayManager.Instance.MyGameInfor._TurnDamageDic[(Common.CardType)i] = 0;
            GamePlayManager.Instance.EnemyGameInfor._TurnDamageDic[(Common.CardType)i] = 0;
        }

    }

    /// <summary>
    /// Wait hides both turn markers and resets every slot to white; a side's turn shows its marker
    /// and dims the other side's slots to 0.35 grey.
    /// </summary>
    public void ChangeTurnColor(Common.Phase phase)
    {
        GameObject my = _TurnGameObject.transform.FindChild("Turn_1P").gameObject;
        GameObject enemy = _TurnGameObject.transform.FindChild("Turn_2P").gameObject;
        if (phase == Common.Phase.Wait)
        {
            my.SetActive(false);
            enemy.SetActive(false);

            for (int i = 0; i < 5; i++)
            {
                UIWidget[] enemyindex = _enemyScoreLabelList[(Common.CardType)i].GetComponentsInChildren<UIWidget>();
                for (int j = 0; j < enemyindex.Length; j++)
                {

                    enemyindex[j].color = new Color(1, 1, 1);
                }
                UIWidget[] playerindex = _playerScoreLabelList[(Common.CardType)i].GetComponentsInChildren<UIWidget>();
                for (int j = 0; j < playerindex.Length; j++)
                {

                    playerindex[j].color = new Color(1, 1, 1);
                }

            }

        }
        else if (phase == Common.Phase.MyTurn)
        {
            // Only MyTurn activates _TurnGameObject; the EnemyTurn branch changes its children
            // only, so the 2P marker shows only when the parent is already active.
            _TurnGameObject.gameObject.SetActive(true);
            my.SetActive(true);
            enemy.SetActive(false);
            for (int i = 0; i < 5; i++)
            {
                UIWidget[] enemyindex = _enemyScoreLabelList[(Common.CardType)i].GetComponentsInChildren<UIWidget>();
                for (int j = 0; j < enemyindex.Length; j++)
                {

                    enemyindex[j].color = new Color(0.35f, 0.35f, 0.35f);
                }
                UIWidget[] playerindex = _playerScoreLabelList[(Common.CardType)i].GetComponentsInChildren<UIWidget>();
                for (int j = 0; j < playerindex.Length; j++)
                {

                    playerindex[j].color = new Color(1, 1, 1);
                }

            }

        }
        else if (phase == Common.Phase.EnemyTurn)
        {
            my.SetActive(false);
            enemy.SetActive(true);
            for (int i = 0; i < 5; i++)
            {
                UIWidget[] enemyindex = _enemyScoreLabelList[(Common.CardType)i].GetComponentsInChildren<UIWidget>();
                for (int j = 0; j < enemyindex.Length; j++)
                {

                    enemyindex[j].color = new Color(1, 1, 1);
                }
                UIWidget[] playerindex = _playerScoreLabelList[(Common.CardType)i].GetComponentsInChildren<UIWidget>();
                for (int j = 0; j < playerindex.Length; j++)
                {

                    playerindex[j].color = new Color(0.35f, 0.35f, 0.35f);
                }

            }

        }
    }
    /// <summary>
    /// Writes "count/skill count" on each slot of the side and turns on its Fx at a count of 10 or
    /// more, whatever the skill count is. Example: 12 with skill count 15 shows "12/15" with Fx on.
    /// The enemy branch also reactivates each slot.
    /// </summary>
    public void ShowSuncheCard(Common.Phase phase)
    {


        if (phase == Common.Phase.MyTurn)
        {

            foreach (KeyValuePair<Common.CardType, int> pair in GamePlayManager.Instance.MyGameInfor._CardTotalDictionary)
            {

                GameObject playerscore = _playerScoreLabelList[pair.Key];

                playerscore.transform.FindChild("Label_Num").GetComponent<UILabel>().text = pair.Value + "/" + GamePlayManager.Instance.GetSkillCount();

                // The threshold is a fixed 10, not GetSkillCount().
                if (pair.Value >= 10)
                {

                    playerscore.transform.FindChild("Fx").gameObject.SetActive(true);
                }
                else
                {
                    playerscore.transform.FindChild("Fx").gameObject.SetActive(false);
                }

            }

        }
        else if (phase == Common.Phase.EnemyTurn)
        {
            foreach (KeyValuePair<Common.CardType, int> pair in GamePlayManager.Instance.EnemyGameInfor._CardTotalDictionary)
            {
                GameObject enemyscore = _enemyScoreLabelList[pair.Key];
                enemyscore.SetActive(true);
                enemyscore.transform.FindChild("Label_Num").GetComponent<UILabel>().text = pair.Value + "/" + GamePlayManager.Instance.GetSkillCount();

                if (pair.Value >= 10)
                {
                    enemyscore.transform.FindChild("Fx").gameObject.SetActive(true);
                }
                else
                {
                    enemyscore.transform.FindChild("Fx").gameObject.SetActive(false);
                }

            }
        }
    }

    /// <summary>
    /// Shows one goal slot per entry in list order with the check hidden, the goal count as text
    /// and the puzzle icon from GetPuzzleSpriteName. GetMissionUIPosition and SetMissionPlusCount
    /// index slots by position in the stage data's achieveList, so slot i shows entry i.
    /// </summary>
    public void SetStageMission(List<StageAchieve> list)
    {

        for (int i = 0; i < list.Count; i++)
        {
            _StageMissionGameObject[i].SetActive(true);
            UILabel label = _StageMissionGameObject[i].transform.FindChild("Label_Num").GetComponent<UILabel>();
            _StageMissionGameObject[i].transform.FindChild("Sprite_Check").gameObject.SetActive(false);
            label.text = list[i].AimCount.ToString();
            UISprite sprite = _StageMissionGameObject[i].transform.FindChild("Sprite_Puzzle").GetComponent<UISprite>();
            sprite.spriteName = GetPuzzleSpriteName(list[i].CardType);

        }

    }

    public Vector3 GetMissionUIPosition(Common.CardType type)
    {
        // Card types with values 30 to 34 are looked up as FLowerSpade.
        if ((int)type >= 30 && (int)type <= 34) type = Common.CardType.FLowerSpade;

        int index = GamePlayManager.Instance._stageData.achieveList.FindIndex(istype => istype.CardType == type);
        // A type without a goal returns Vector3.zero.
        if (index == -1) return Vector3.zero;
        Vector3 _startPosition = _StageMissionGameObject[index].transform.position;
        return _startPosition;
    }

    /// <summary>
    /// Stays true while the mission sound cools down; MissionGetSound clears it after 0.3 s, so a
    /// burst of counts plays at most one sound per 0.3 s.
    /// </summary>
    bool ismissiongetSounde = false;

    IEnumerator MissionGetSound()
    {
        AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_missionget", 1.0f);
        yield return new WaitForSeconds(0.3f);
        ismissiongetSounde = false;
    }

    /// <summary>
    /// Updates the goal slot of a type; types without a goal do nothing, and this lookup does not
    /// fold types 30 to 34 the way GetMissionUIPosition does. The slot pops to twice its size over
    /// 0.2 s and MissionScoreScaleEnd bounces it back, with a goal effect at its position.
    /// </summary>
    public void SetMissionPlusCount(Common.CardType type)
    {
        int index = GamePlayManager.Instance._stageData.achieveList.FindIndex(istype => istype.CardType == type);
        if (index != -1)
        {
            if (ismissiongetSounde == false)
            {
                ismissiongetSounde = true;
                StartCoroutine(MissionGetSound());
            }
            int misstionCount = GamePlayManager.Instance.GetMissionCount(index);
            int goalcount = GamePlayManager.Instance._stageData.achieveList[index].AimCount;
            // At or above the goal the slot shows "Clear" and its check; the check sound plays
            // only when the check was not already shown. Otherwise the label shows what is left,
            // e.g. goal 20 with 13 done shows "7".
            if (misstionCount >= goalcount)
            {
                if (!_StageMissionGameObject[index].transform.FindChild("Sprite_Check").gameObject.activeSelf)
                {
                    AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_missioncheck", 1.0f);

                }
                _StageMissionGameObject[index].transform.FindChild("Label_Num").GetComponent<UILabel>().text = "Clear";
                _StageMissionGameObject[index].transform.FindChild("Sprite_Check").gameObject.SetActive(true);
            }
            else
            {

                _StageMissionGameObject[index].transform.FindChild("Label_Num").GetComponent<UILabel>().text = (goalcount - (misstionCount)).ToString();
                _StageMissionGameObject[index].transform.FindChild("Sprite_Check").gameObject.SetActive(false);
            }

            GameObject misstionObj = _StageMissionGameObject[index];
            TweenManager.GetSharedInstance().ScaleEase(misstionObj, TweenManager.EaseType.EaseInCubic, new Vector3(2f, 2f), 0.2f, MissionScoreScaleEnd, misstionObj);
            EffectManager.GetSharedInstance().MissionAddGoalPlay(misstionObj.transform.position);
        }
    }
    private void MissionScoreScaleEnd(object obj)
    {
        GameObject target = (GameObject)obj;
        TweenManager.GetSharedInstance().ScaleEase(target, TweenManager.EaseType.EaseOutBounce, new Vector3(1f, 1f), 0.2f, null);
    }
    /// <summary>
    /// True shows the lock over the bonus card, false hides it.
    /// </summary>
    public void SetIsEnableBackCard(bool isOnoff)
    {
        GameObject backCardLockObject = _gameBoardObject.transform.FindChild("Sprite_BonusPuzzle/Sprite_Lock").gameObject;
        backCardLockObject.SetActive(isOnoff);
    }
    /// <summary>
    /// The warning effect turns on at 5 moves or fewer, negative counts included, and negative
    /// counts show as "0". Example: 3 shows "3" with the warning; -2 shows "0" with it.
    /// </summary>
    public void SetMovelabel(int count)
    {
        if (count <= 5)
        {
            EffectManager.GetSharedInstance().MoveWanningEffectOnOff(_MoveLabel.transform.position, true);
        }
        else
        {
            EffectManager.GetSharedInstance().MoveWanningEffectOnOff(_MoveLabel.transform.position, false);
        }
        if (count < 0)
            _MoveLabel.text = "0";
        else
        {
            _MoveLabel.text = count.ToString();
        }
    }
    /// <summary>
    /// Set the move label count.
    /// </summary>
    /// <param name="count">Count.</param>
    public void SetMoveLabelCount(int count)
    {
        SetMovelabel(count);

        // Pops the label to twice its size over 0.2 s; MoveLabelScoreScaleEnd bounces it back to
        // normal.
        TweenManager.GetSharedInstance().ScaleEase(_MoveLabel.gameObject, TweenManager.EaseType.EaseInCubic, new Vector3(2f, 2f), 0.2f, MoveLabelScoreScaleEnd, _MoveLabel.gameObject);
    }

    private void MoveLabelScoreScaleEnd(object obj)
    {
        GameObject target = (GameObject)obj;
        TweenManager.GetSharedInstance().ScaleEase(target, TweenManager.EaseType.EaseOutBounce, Vector3.one, 0.2f, null);
    }
    /// <summary>
    /// The object is activated in both cases so Open or Close runs on an active object.
    /// </summary>
    public void ShufflePopUpOnOff(bool onoff)
    {
        _shufflePopUpController.gameObject.SetActive(true);
        if (onoff)
        {
            _shufflePopUpController.Open();
        }
        else
        {
            _shufflePopUpController.Close();
        }
    }
    /// <summary>
    /// Shakes the whole board object along Y through EffectManager with strength 2.5.
    /// </summary>
    public void ShakeBoard()
    {
        EffectManager.GetSharedInstance().ShakeCamera(_gameBoardObject, 2.5f, Common.CameraShakingType.ONLY_Y);
    }
    
    #region Item Buy
    /// <summary>
    /// Item type of the purchase in progress, set when a buy popup opens and read by ItemBuySuccess
    /// and ServerCofirm to grant the item and label analytics; the three buttons share it.
    /// </summary>
    private int _CurrentselectItemIndex;

    /// <summary>
    /// Acts only in GamePlay state with no card moving. Stage mode and PVE on the player's turn: an
    /// owned item is used, advancing the tutorial when it waits for an item; with none, the buy
    /// popup opens. Both paths set GameItem state, which blocks further item taps until something
    /// returns the state to GamePlay. PVP on the player's turn uses an owned item but offers no
    /// purchase; other cases ignore the tap.
    /// </summary>
    public void IngameItemUse1(GameObject obj)
    {

        int count = 0;
        if (UserInformationManager.GetSharedInstance().GetItems().ContainsKey(4))
        {
            count = UserInformationManager.GetSharedInstance().GetItems()[4];

        }
        if (GamePlayManager.Instance.GetGameState() == Common.GameState.GamePlay && GameCardManager.Instance.GetGameCardMoveState() == Common.GameCardMoveState.NONE)
        {
            if (GamePlayManager.Instance.GetGameType() == Common.GameType.GAME_1
                || (GamePlayManager.Instance.GetGameType() == Common.GameType.PVE && GamePlayManager.Instance.GetPvPTurn() == Common.Phase.MyTurn))
            {
                if (count > 0)
                {
                    if ( GamePlayManager.Instance._IsTutorialStage )
                    {
                        if ( GameTutorialManager.Instance.GetIsTutorialNextTimingType(true, TutorialTimingType.Item) )
                        {
                            GameTutorialManager.Instance.TutorialNext(null);
                        }                        
                    }
                    GamePlayManager.Instance.SetGameState(Common.GameState.GameItem);
                    GameItemManager.Instance.UseItem(Common.ItemType.ONEBLOCK);
                }
                else
                { // 구매 팝업 생성 
                    // On this path ItemBuySuccess later returns the state to GamePlay, turns the
                    // camera effect back on and closes the top goods bar.
                    GamePlayManager.Instance.SetGameState(Common.GameState.GameItem);
                    _CurrentselectItemIndex = (int)Common.ItemType.ONEBLOCK;
                    EffectManager.GetSharedInstance().EffectCameraOnOff(false);
                    if (GlobalTopGoodController.GetInstance() == null)
                    {
                        GlobalTopGoodController.Instance(UICamera.mainCamera.transform);
                    }

                    // 머니 팝업 생성 
                    GlobalItemBuyController.Instance(this.transform, Common.ItemType.ONEBLOCK, ItemBuySuccess);

                }
            }
            else if (GamePlayManager.Instance.GetGameType() == Common.GameType.PVP && GamePlayManager.Instance.GetPvPTurn() == Common.Phase.MyTurn)
            {
                if (count != 0)
                {
                    GamePlayManager.Instance.SetGameState(Common.GameState.GameItem);
                    GameItemManager.Instance.UseItem(Common.ItemType.ONEBLOCK);
                }
            }

        }
    }
    /// <summary>
    /// Same flow as IngameItemUse1 for the one-line item, counted under key 5.
    /// </summary>
    public void IngameItemUse2(GameObject obj)
    {
        int count = 0;
        if (UserInformationManager.GetSharedInstance().GetItems().ContainsKey(5))
        {
            count = UserInformationManager.GetSharedInstance().GetItems()[5];

        }

        if (GamePlayManager.Instance.GetGameState() == Common.GameState.GamePlay && GameCardManager.Instance.GetGameCardMoveState() == Common.GameCardMoveState.NONE)
        {
            if (GamePlayManager.Instance.GetGameType() == Common.GameType.GAME_1
                || (GamePlayManager.Instance.GetGameType() == Common.GameType.PVE && GamePlayManager.Instance.GetPvPTurn() == Common.Phase.MyTurn))
            {
                if (count > 0)
                {
                    if ( GamePlayManager.Instance._IsTutorialStage )
                    {
                        if ( GameTutorialManager.Instance.GetIsTutorialNextTimingType(true, TutorialTimingType.Item) )
                        {
                            GameTutorialManager.Instance.TutorialNext(null);
                        }                        
                    }
                    GamePlayManager.Instance.SetGameState(Common.GameState.GameItem);
                    GameItemManager.Instance.UseItem(Common.ItemType.ONELINE);
                }
                else
                { // 구매 팝업 생성 
                    GamePlayManager.Instance.SetGameState(Common.GameState.GameItem);
                    _CurrentselectItemIndex = (int)Common.ItemType.ONELINE;
                    EffectManager.GetSharedInstance().EffectCameraOnOff(false);
                    if (GlobalTopGoodController.GetInstance() == null)
                    {
                        GlobalTopGoodController.Instance(UICamera.mainCamera.transform);
                    }
                    // 머니 팝업 생성 
                    GlobalItemBuyController.Instance(this.transform, Common.ItemType.ONELINE, ItemBuySuccess);

                }
            }
            else if (GamePlayManager.Instance.GetGameType() == Common.GameType.PVP && GamePlayManager.Instance.GetPvPTurn() == Common.Phase.MyTurn)
            {
                if (count != 0)
                {
                    GamePlayManager.Instance.SetGameState(Common.GameState.GameItem);
                    GameItemManager.Instance.UseItem(Common.ItemType.ONELINE);
                }
            }
        }
    }

    /// <summary>
    /// The third slot depends on mode: stage mode uses the card-plus item under key 6 and advances
    /// a tutorial without checking its timing; PVE uses HP recovery under key 7 and ignores the tap
    /// during a tutorial; PVP heals and then disables the button after any tap, even with none
    /// owned.
    /// </summary>
    public void IngameItemUse3(GameObject obj)
    {

        if (GamePlayManager.Instance.GetGameState() == Common.GameState.GamePlay && GameCardManager.Instance.GetGameCardMoveState() == Common.GameCardMoveState.NONE)
        {
            if (GamePlayManager.Instance.GetGameType() == Common.GameType.GAME_1)
            {
                int count = 0;
                if (UserInformationManager.GetSharedInstance().GetItems().ContainsKey(6))
                {
                    count = UserInformationManager.GetSharedInstance().GetItems()[6];

                }

                if (count > 0)
                {
                    if ( GamePlayManager.Instance._IsTutorialStage )
                    {
                        GameTutorialManager.Instance.TutorialNext(null);                        
                    }
                    GamePlayManager.Instance.SetGameState(Common.GameState.GameItem);
                    GameItemManager.Instance.UseItem(Common.ItemType.CARD1PLUS);
                }
                else
                { // 구매 팝업 생성 
                    GamePlayManager.Instance.SetGameState(Common.GameState.GameItem);
                    _CurrentselectItemIndex = (int)Common.ItemType.CARD1PLUS;
                    EffectManager.GetSharedInstance().EffectCameraOnOff(false);
                    if (GlobalTopGoodController.GetInstance() == null)
                    {
                        GlobalTopGoodController.Instance(UICamera.mainCamera.transform);
                    }
                    // 머니 팝업 생성 
                    GlobalItemBuyController.Instance(this.transform, Common.ItemType.CARD1PLUS, ItemBuySuccess);

                }

            }
            else if (GamePlayManager.Instance.GetGameType() == Common.GameType.PVE && GamePlayManager.Instance.GetPvPTurn() == Common.Phase.MyTurn)
            {
                // In a tutorial stage the PVE HP recovery slot neither uses nor sells the item.
                if ( GamePlayManager.Instance._IsTutorialStage)
                {
                    return;
                }
                int count = 0;
                if (UserInformationManager.GetSharedInstance().GetItems().ContainsKey(7))
                {
                    count = UserInformationManager.GetSharedInstance().GetItems()[7];
                }
                if (count > 0)
                {
                    GamePlayManager.Instance.SetGameState(Common.GameState.GameItem);
                    GameItemManager.Instance.UseItem(Common.ItemType.HPRecover);
                }
                else
                { // 구매 팝업 생성 
                    GamePlayManager.Instance.SetGameState(Common.GameState.GameItem);
                    EffectManager.GetSharedInstance().EffectCameraOnOff(false);
                    _CurrentselectItemIndex = (int)Common.ItemType.HPRecover;
                    if (GlobalTopGoodController.GetInstance() == null)
                    {
                        GlobalTopGoodController.Instance(UICamera.mainCamera.transform);
                    }
                    // 머니 팝업 생성 
                    GlobalItemBuyController.Instance(this.transform, Common.ItemType.HPRecover, ItemBuySuccess);

                }
            }
            else if (GamePlayManager.Instance.GetGameType() == Common.GameType.PVP && GamePlayManager.Instance.GetPvPTurn() == Common.Phase.MyTurn)
            {
                int count = 0;
                if (UserInformationManager.GetSharedInstance().GetItems().ContainsKey(7))
                {
                    count = UserInformationManager.GetSharedInstance().GetItems()[7];

                }

                if (count != 0)
                {
                    GamePlayManager.Instance.SetGameState(Common.GameState.GameItem);
                    // The PvP heal is applied before the item is spent through GameItemManager.
                    PvPGameCardManager.Instance.PvPHPRecover();
                    GameItemManager.Instance.UseItem(Common.ItemType.HPRecover);
                }
                // Runs whether or not an item was used, so each PvP tap disables this button.
                obj.GetComponent<UIButton>().isEnabled = false;
            }

        }
    }

    #region Server Confirm

    //서버에 구매 아이템 확정 메세지 전송하는 함수입니다
    private void ServerCofirm(int itemType)
    {
        // Sends a BuyItem request with the item index and item type 0. Code 0 sends analytics,
        // refreshes the slot badges and saves items and wallet locally. Other codes go to
        // WebProtocolErrorManager, and an unknown-error popup opens when it reports the code as
        // unhandled. When AsyncProcess refuses the request, nothing further happens.
        WebServerManagerInstance manager = WebServerManagerInstance.Instance();
        WebServerManagerInstance.RequstDelegate requstDelegate = delegate ()
        {
            WebProtocol.ToServer.BuyItem tosend = new WebProtocol.ToServer.BuyItem();
            tosend._itemIndex = itemType;
            tosend._itemType = 0;
            return tosend;
        };

        WebServerManagerInstance.ResponseDelegate response = delegate (WebProtocol.Response res)
        {
            WebProtocol.ToClient.BuyItem toData = res as WebProtocol.ToClient.BuyItem;

            if (toData.code == 0)
            {
                #region GA
                if (GamePlayManager.Instance.GetGameType() == Common.GameType.PVE)
                {
                    Debug.Log("item Buy : PvE Item Buy - " + ((Common.ItemType)_CurrentselectItemIndex).ToString());
                    UnityEngine.Analytics.Analytics.CustomEvent("item Buy", new Dictionary<string, object> { { "PvE Item Buy", ((Common.ItemType)_CurrentselectItemIndex).ToString() } });
                }
                else
                {
                    Debug.Log("item Buy : Stage Item Buy - " + ((Common.ItemType)_CurrentselectItemIndex).ToString());
                    UnityEngine.Analytics.Analytics.CustomEvent("item Buy", new Dictionary<string, object> { { "Stage Item Buy", ((Common.ItemType)_CurrentselectItemIndex).ToString() } });
                }
                #endregion
                GameItemSetting();
                UserSaveDataManager.Instance.SaveItem();                //아이템 개수 로컬에 저장하는 함수 호출
                UserSaveDataManager.Instance.SaveWallet();              //가격만큼 캐쉬 차감해서 로컬에 저장하는 함수 호출
            }
            else if (!WebProtocolErrorManager.ManagingWebWebProtocolError(base.transform.parent, toData.code))
            {
                PopUpController.InstanceUnknownError(base.transform.parent);//모르는 문제가 발생했다는 팝업 띄우기
            }
        };
        //요청 실패한 경우
        if (!manager.AsyncProcess(requstDelegate, response))
        {

        }

    }

    #region CallButton
    //팝업에서 아이템 획득 완료되었을때 실행되는 콜백함수
    private void ItemBuySuccess(bool isdone)
    {
        //아이템 획득 완료
        if (isdone)
        {
            // Guests receive the items (three, per the comment below) and save items and wallet
            // locally; members go through ServerCofirm. On both paths, and on cancel, the state
            // returns to GamePlay, the camera effect comes back and the top goods bar closes at
            // once, for members before the server has answered.
            if (UserInformationManager.GetSharedInstance().GetIsGuestMode())
            { // 비회원
                UserInformationManager.GetSharedInstance().AddItems(_CurrentselectItemIndex, 3);   //3은 3개 구매 3개x1캐쉬
                GameItemSetting();                                                                  //구매 완료한 아이템 개수 다시 셋해줌
                UserSaveDataManager.Instance.SaveWallet();                                          //가격만큼 캐쉬 차감하고 로컬에 저장하는 함수 호출
                UserSaveDataManager.Instance.SaveItem();                                            //아이템 개수 로컬에 저장하는 함수 호출
                #region GA
                if (GamePlayManager.Instance.GetGameType() == Common.GameType.PVE)
                {
                    Debug.Log("item Buy : PvE Item Buy - " + ((Common.ItemType)_CurrentselectItemIndex).ToString());
                    UnityEngine.Analytics.Analytics.CustomEvent("item Buy", new Dictionary<string, object> { { "PvE Item Buy", ((Common.ItemType)_CurrentselectItemIndex).ToString() } });
                }
                else
                {
                    Debug.Log("item Buy : Stage Item Buy - " + ((Common.ItemType)_CurrentselectItemIndex).ToString());
                    UnityEngine.Analytics.Analytics.CustomEvent("item Buy", new Dictionary<string, object> { { "Stage Item Buy", ((Common.ItemType)_CurrentselectItemIndex).ToString() } });
                }
                #endregion

            }
            else
            {// 회원
                ServerCofirm(_CurrentselectItemIndex);               //회원이면 서버에 자신이 획득할 아이템과 타입 정보 전송하게끔 하기(유저아이템 서버 업데이트)                           
            }

        }
        else
        {
            //구매안하고 팝업 끄기
        }
        GamePlayManager.Instance.SetGameState(Common.GameState.GamePlay);
        EffectManager.GetSharedInstance().EffectCameraOnOff(true);


        if (GlobalTopGoodController.GetInstance() != null)
            GlobalTopGoodController.GetInstance().Close();
    }
    #endregion
    #endregion

    #endregion

    #region Item Stage Move Five
    /// <summary>
    /// Second callback given to GlobalItemBuyController with the extra-moves offer: true hides the
    /// half banner; false shows it again unless an IAP popup took its place, as recorded in
    /// _isIAPBanner.
    /// </summary>
    void OnExtra5ToShop(bool isDone)
    {
        if(isDone)
        {
            _admobHalfBanner.Hide();
        }
        else if(!_isIAPBanner)
        {
            _admobHalfBanner.Show();
        }
    }




    /// <summary>
    /// Answer to the extra-moves offer. After the yes or no branch, an open IAP popup is closed and
    /// the half banner hidden in every case.
    /// </summary>
    void ProcessItemBuy(bool isdone)
    {
        if (isdone)  // yes  or no
        {

            int moveFiveCount = GamePlayManager.Instance.GetMoveFiveCount();
            // GlobalItemBuyController has checked the 10 gems and taken them from the local wallet
            // (or opened the gem shop instead). Guests get the moves and save that wallet. Members
            // are charged through the server, whose answer sets the wallet and grants the moves.
            if (UserInformationManager.GetSharedInstance().GetIsGuestMode() == true)
            {
                //회원 비회원이 아이템 획득하는 함수를 다르게 하고한다
                //비회원은 로컬에 저장 회원은 서버에 저장
                ItemBuy5Sucess(true);

                // The top goods bar, when present, refreshes its money display before the wallet
                // is saved locally.
                if (GlobalTopGoodController.GetInstance() != null)
                    GlobalTopGoodController.GetInstance().UpdateMoney();    // 재화 변경
                UserSaveDataManager.Instance.SaveWallet();  // 로컬에 저장
            }
            else
            {
                SendWebServerUseItem();
            }


        }
        else
        {

            #region 안하고 그냥 게임 오버

            // Declining turns the camera effect back on, plays the button sound and opens the fail
            // popup, which saves the loss first.
            EffectManager.GetSharedInstance().EffectCameraOnOff(true); //메인 카메라 점선 이펙트  true

            AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/resuseSE/Pmg_e_btn", 1.0f);
            EffectManager.GetSharedInstance().EffectCameraOnOff(true);
            GetSharedInstance().StageFailResultPopUp();

            #endregion

        }
        // Instance(null) is used as a lookup here; the popup is closed only when it returns one.
        if (IapPopupController.Instance(null) != null)
        {
            IapPopupController.Instance(null).Close();
        }
        _admobHalfBanner.Hide();
    }

    /// <summary>
    /// Yes goes to the server purchase; no reopens the extra-moves offer.
    /// </summary>
    private void YesNoBuy(bool isto)
    {
        if (isto)
        {
            SendWebServerUseItem();
        }
        else
        {
            BuyMoveFivePopupOpen();
        }
    }

    /// <summary>
    /// The purchase sound plays on each attempt, retries included. Code 0 sets _useGameItem and
    /// grants the moves through ItemBuy5Sucess; other codes go to WebProtocolErrorManager with
    /// RetrySendWebServerUseItem as retry, and an unhandled code opens the unknown-error popup.
    /// </summary>
    void SendWebServerUseItem()//결제기능 구현 
    {

        AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/resuseSE/Pmg_e_itempurchase", 1.0f);
        WebServerManagerInstance manager = WebServerManagerInstance.Instance();

        WebServerManagerInstance.RequstDelegate requstDelegate = delegate ()
        {
            WebProtocol.ToServer.UseMoveFiveItem tosend = new WebProtocol.ToServer.UseMoveFiveItem();
            tosend.requestCount = 0;

            return tosend;
        };

        WebServerManagerInstance.ResponseDelegate response = delegate (WebProtocol.Response res)
        {

            WebProtocol.ToClient.UseMoveFiveItem toData = res as WebProtocol.ToClient.UseMoveFiveItem;

            // The moves are granted only after the server answers with code 0.
            if (toData.code == 0)
            {
                GamePlayManager.Instance._useGameItem = true;
                ItemBuy5Sucess(true);
            }
            // Common wrong code message window confirmation
            else if (!WebProtocolErrorManager.ManagingWebWebProtocolError(base.transform.parent, toData.code, RetrySendWebServerUseItem))
            {
                PopUpController.InstanceUnknownError(base.transform.parent);
            }

        };

        //요청 실패한 경우
        if (!manager.AsyncProcess(requstDelegate, response))
        {

            // When the request cannot be sent, a popup built from text indices 67 and 66 offers
            // the same retry callback.
            PopUpController.Instance(this.transform.parent, StageTextScirptController.Instance.GetTextIndex(67), StageTextScirptController.Instance.GetTextIndex(66),
            false, RetrySendWebServerUseItem);
        }
    }

    /// <summary>
    /// Grants the extra moves: hides the half banner, turns the camera effect back on, counts one
    /// more extra-moves purchase and adds five moves, then returns to GamePlay. In PVE it also
    /// hands the turn back to the player and re-enables the cards; the top goods bar closes, and
    /// both a use and a buy event go to analytics.
    /// </summary>
    private void ItemBuy5Sucess(bool isdone)
    {
        _admobHalfBanner.Hide();
        EffectManager.GetSharedInstance().EffectCameraOnOff(true); //메인 카메라 점선 이펙트  true
        // This counter is what ResultPanelShow compares against 10 before making another offer.
        GamePlayManager.Instance.PlusMoveFiveAddCount();
        GamePlayManager.Instance.PlusMoveCount(5);
        GamePlayManager.Instance.SetGameState(Common.GameState.GamePlay);
        if (GamePlayManager.Instance.GetGameType() == Common.GameType.PVE)
        {
            GamePlayManager.Instance.ChangeTurn(Common.Phase.MyTurn);
            GamePlayManager.Instance.GetGameCardManager().SetEnableAllCards(true);
            GamePlayManager.Instance.GetGameCardManager().SetCardMoveState(Common.GameCardMoveState.NONE);
        }
        if (GlobalTopGoodController.GetInstance() != null)
            GlobalTopGoodController.GetInstance().Close();

        #region GA - Item 사용
        Debug.Log("item Use : Stage Fail Item Use");
        UnityEngine.Analytics.Analytics.CustomEvent("item Use", new Dictionary<string, object> { { "Stage Fail Item Use", Common.ItemType.MOVE5PLUS.ToString() } });

        Debug.Log("item Buy : Stage Fail Item Buy");
        UnityEngine.Analytics.Analytics.CustomEvent("item Buy", new Dictionary<string, object> { { "Stage Fail Item Buy", Common.ItemType.MOVE5PLUS.ToString() } });
        #endregion

    }

    /// <summary>
    /// Retry callback: ignores its flag and sends the request again.
    /// </summary>
    void RetrySendWebServerUseItem(bool isBool)
    {
        SendWebServerUseItem();
    }
    #endregion
    #region Stage Result

    /// <summary>
    /// Set by StageWinStartRabbitAnimtaion; nothing in this class sets it back.
    /// </summary>
    private bool IsRabbitAppear = false;
    public bool IsWinRabbitAppear()
    {
        return IsRabbitAppear;
        
    }
    /// <summary>
    /// The win dance runs in four calls that callers must make in order: start plays once, mid
    /// loops, end plays once, last hides the rabbit.
    /// </summary>
    public void StageWinStartRabbitAnimtaion()
    {

        _playerCharacterSprite.SetActive(true);
        IsRabbitAppear = true;
        SkeletonAnimation anim = _playerCharacterSprite.GetComponent<SkeletonAnimation>();
        anim.loop = false;
        anim.AnimationName = "dance_start";
    }
    public void StageWinMidRabbitAnimtaion()
    {

        SkeletonAnimation anim = _playerCharacterSprite.GetComponent<SkeletonAnimation>();
        anim.loop = true;
        anim.AnimationName = "dance_loop";
    }
    public void StageWinEndRabbitAnimtaion()
    {
        SkeletonAnimation anim = _playerCharacterSprite.GetComponent<SkeletonAnimation>();
        anim.loop = false;
        anim.AnimationName = "dance_finish";
    }
    public void StageWinLastRabbitAnimtaion()
    {
        _playerCharacterSprite.SetActive(false);

    }
    #endregion
    #region PvE
    /// <summary>
    ///  PvE 이펙트 PLay 
    ///  1. DemageNumber
    ///  2. CardGive
    ///  3. AttackAction
    ///  4. BossDead
    /// </summary>
    /// 


    #region 카드 뿌리기
    public void PvEGiveCard()
    {
        StartCoroutine(DelayFxGiveCard());
    }
    IEnumerator DelayFxGiveCard()
    {
        yield return new WaitForSeconds(1f);
    }
    #endregion
    #region PvE Boss Dead

    /// <summary>
    /// Knocks the loser away: a win throws the enemy 450 units right and 150 up from its local
    /// position, a loss throws the player 450 left and 150 up, each over 0.1 s with EaseInExpo;
    /// then the boss-dead effect plays.
    /// </summary>
    public void PvEBossDeadPlay(bool isWin = false)
    {
        if (isWin == true)
        {
            TweenManager.GetSharedInstance().PositionEase(_enemyCharacterSprite, TweenManager.EaseType.EaseInExpo, new Vector3(_enemyCharacterSprite.transform.localPosition.x + 450, _enemyCharacterSprite.transform.localPosition.y + 150), 0.1f, true);

        }
        else
        {

            TweenManager.GetSharedInstance().PositionEase(_playerCharacterSprite, TweenManager.EaseType.EaseInExpo, new Vector3(_playerCharacterSprite.transform.localPosition.x - 450, _playerCharacterSprite.transform.localPosition.y + 150), 0.1f, true);
        }
        EffectManager.GetSharedInstance().PvPBossDeadEffectPlay(isWin);
    }

    #endregion

    #region PvE Star Gauge
    /// <summary>
    /// Scales the percentage into 80 % of the ring: 0.5 gives fill 0.4, and 1 fills it to 0.8.
    /// </summary>
    public void PvPStarGauge(float percent)
    {
        _PveStarGauge.fillAmount = percent * 0.8f;

    }
    #endregion

    #region SkillCard Setting
    /// <summary>
    /// Shows the skill symbol and skill sprite on the slot keyed by type; other slots only lose
    /// their symbol and keep their sprite name, so a slot marked by an earlier call keeps the skill
    /// sprite.
    /// </summary>
    private void SetPvESkillCardSetting(Common.Phase turn, Common.CardType type)
    {
        if (turn == Common.Phase.MyTurn)
        {
            foreach (KeyValuePair<Common.CardType, GameObject> pair in _playerScoreLabelList)
            {
                if (pair.Key == type)
                {
                    pair.Value.transform.FindChild("Skill_Symbol").gameObject.SetActive(true);
                    pair.Value.GetComponent<UISprite>().spriteName = "img_pvp_slotskill";
                }
                else
                {
                    pair.Value.transform.FindChild("Skill_Symbol").gameObject.SetActive(false);
                }
            }

        }
        else
        {
            foreach (KeyValuePair<Common.CardType, GameObject> pair in _enemyScoreLabelList)
            {
                if (pair.Key == type)
                {
                    pair.Value.transform.FindChild("Skill_Symbol").gameObject.SetActive(true);
                    pair.Value.GetComponent<UISprite>().spriteName = "img_pvp_slotskill";
                }
                else
                {
                    pair.Value.transform.FindChild("Skill_Symbol").gameObject.SetActive(false);
                }
            }
        }

    }
    #endregion
    /// <summary>
    /// After 2 s returns the side to idle only when its last state is still an emoticon state, so
    /// an attack or hit started in the meantime is not cut off. Phases other than MyTurn and
    /// EnemyTurn do nothing.
    /// </summary>
    IEnumerator AnimationReset(Common.Phase user)
    {
        yield return new WaitForSeconds(2.0f);
        if (user == Common.Phase.MyTurn)
        {
            if (_PlayerAnimationState == Common.AnimationState.HI ||
                _PlayerAnimationState == Common.AnimationState.KID ||
                _PlayerAnimationState == Common.AnimationState.LIKE ||
                _PlayerAnimationState == Common.AnimationState.SAD ||
                _PlayerAnimationState == Common.AnimationState.ANGLY)
            {
                PvPCharacterAnimation(user, Common.AnimationState.Idle);
            }
        }
        else if (user == Common.Phase.EnemyTurn)
        {

            if (_EnemyAnimationState == Common.AnimationState.HI ||
                _EnemyAnimationState == Common.AnimationState.KID ||
                _EnemyAnimationState == Common.AnimationState.LIKE ||
                _EnemyAnimationState == Common.AnimationState.SAD ||
                _EnemyAnimationState == Common.AnimationState.ANGLY)
            {
                PvPCharacterAnimation(user, Common.AnimationState.Idle);
            }

        }
    }


    /// <summary>
    /// Removes the finished popup and adds i * 10 to the widget depths of each remaining one; the
    /// amounts add to the depths already there. Example: with two left, the first gains 0 and the
    /// second 10.
    /// </summary>
    public void PvPEmoticonEnd(PvPEmoticon emoticon)
    {
        if (emoticon.turn == Common.Phase.MyTurn)
        {
            _MyemoticonList.Remove(emoticon.gameObject);
            for (int i = 0; i < _MyemoticonList.Count; i++)
            {
                UIWidget[] widgets = _MyemoticonList[i].GetComponentsInChildren<UIWidget>();
                for (int j = 0; j < widgets.Length; j++)
                {
                    widgets[j].depth += (i * 10);
                }

            }
        }
        else
        {
            _EnemyemoticonList.Remove(emoticon.gameObject);
            for (int i = 0; i < _EnemyemoticonList.Count; i++)
            {
                UIWidget[] widgets = _EnemyemoticonList[i].GetComponentsInChildren<UIWidget>();
                for (int j = 0; j < widgets.Length; j++)
                {
                    widgets[j].depth += (i * 10);
                }
            }
        }
    }

    /// <summary>
    /// Plays an emoticon popup next to a side's character and starts the matching character
    /// animation; a type missing from the switch leaves Idle.
    /// </summary>
    public void PvPEmoticonPlay(Common.Phase user, Common.PvPEmoticonType types)
    {

        // The inner if is the whole body of the outer one: the player side is capped at three
        // popups, and a fourth request returns before anything is created, while the enemy side
        // has no cap here.
        if (user == Common.Phase.MyTurn)
            if (_MyemoticonList.Count > 2)
            {
                return;
            }
        GameObject Picture = (GameObject)Instantiate(Resources.Load("Prefabs/0_UI/PVP/PvPEmoticon"));
        PvPEmoticon em = Picture.AddComponent<PvPEmoticon>();
        Picture.transform.parent = this.transform;
        Picture.transform.localScale = Vector3.one;

        if (user == Common.Phase.MyTurn)
        {
            _MyemoticonList.Add(Picture);

        }
        else
        {
            _EnemyemoticonList.Add(Picture);
        }
        Common.AnimationState state = Common.AnimationState.Idle;
        switch (types)
        {
            case Common.PvPEmoticonType.HI:
                state = Common.AnimationState.HI;
                break;
            case Common.PvPEmoticonType.ANGLY:
                state = Common.AnimationState.ANGLY;
                break;
            case Common.PvPEmoticonType.KID:
                state = Common.AnimationState.KID;
                break;
            case Common.PvPEmoticonType.LIKE:
                state = Common.AnimationState.LIKE;
                break;
            case Common.PvPEmoticonType.SAD:
                state = Common.AnimationState.SAD;
                break;
        }

        PvPCharacterAnimation(user, state);
        UIWidget[] widgets = Picture.GetComponentsInChildren<UIWidget>();
        if (user == Common.Phase.MyTurn)
        {
            // The count is taken after adding, so the first popup gains depth 10, the second 20.
            for (int i = 0; i < widgets.Length; i++)
            {
                widgets[i].depth += (_MyemoticonList.Count * 10);
            }

            // The player's popup sits 120 to 140 units right of the character and 80 to 120 above
            // it; the enemy's mirrors this to the left.
            Picture.transform.localPosition = new Vector3(_playerCharacterSprite.transform.localPosition.x + 100f + UnityEngine.Random.Range(20f, 40f), _playerCharacterSprite.transform.localPosition.y + UnityEngine.Random.Range(80f, 120f));
        }
        else
        {
            for (int i = 0; i < widgets.Length; i++)
            {
                widgets[i].depth += (_EnemyemoticonList.Count * 10);
            }

            Picture.transform.localPosition = new Vector3(_enemyCharacterSprite.transform.localPosition.x - 100f - UnityEngine.Random.Range(20f, 40f), _enemyCharacterSprite.transform.localPosition.y + UnityEngine.Random.Range(80f, 120f));
        }
        em.SetType(user, types);
    }
    #region 타이머

    /// <summary>
    /// Stopping the timer fills the ring to 1.
    /// </summary>
    public void PvPTimerStartStop(bool istoggle)
    {
        print("Timer Toggle: " + istoggle);
        if (istoggle == true)
        {
        }
        else
        {
            _PveStarGauge.fillAmount = 1F;

        }
    }
    /// <summary>
    /// Ring shows the fraction of turn time used: with a max of 30, time 12 gives 0.4; at 30 or
    /// more the ring drops to 0.
    /// </summary>
    public void PvPTimeRing(float time)
    {
        if (time >= GamePlayManager.Instance._pvpMaxTurnTime)
        {
            _PveStarGauge.fillAmount = 0;
        }
        else
        {
            _PveStarGauge.fillAmount = time / GamePlayManager.Instance._pvpMaxTurnTime;
        }
    }
    #endregion



    #region test
    /// <summary>
    /// 91 and above gives Img_StageBg_03, 61 to 90 gives Img_StageBg_02, anything lower
    /// Img_StageBg_01. Examples: 66 gives _02, 250 gives _03; Init may replace the result by stage
    /// range afterwards.
    /// </summary>
    private void SetStageBackGround(int stageNum)
    {

        if (stageNum >= 241)
        {
            _stageBg.GetComponent<tk2dSprite>().SetSprite("Img_StageBg_03");
        }
        else if (stageNum >= 91)
        {
            _stageBg.GetComponent<tk2dSprite>().SetSprite("Img_StageBg_03");
        }
        else if (stageNum >= 61)
        {
            _stageBg.GetComponent<tk2dSprite>().SetSprite("Img_StageBg_02");
        }
        else
        {
            _stageBg.GetComponent<tk2dSprite>().SetSprite("Img_StageBg_01");
        }
    }

    public void BonusTimeEffectIsPlayStop( bool toggle)
    {
        if(toggle)
        {
        }
        else
        {
        }

    }
    #endregion
    #endregion

    /// <summary>
    /// MyTurn writes the 1P rank from the user's PVP info: grade 1 shows the ranking through the
    /// PVP_RANK_FORMAT text, other grades show the grade number followed by text index 239.
    /// EnemyTurn does the same for the opponent found in PvPPlayManager's list. Any other phase,
    /// such as the Neutral that Init passes, changes nothing.
    /// </summary>
    public void SetRankDisplay(Common.Phase phase)
    {
        // 넘어오는 페이즈가 0일경우 1P(플레이어)
        if(phase == Common.Phase.MyTurn)
        {
            UILabel myRankLabel = _gameBoardObject.transform.FindChild("1P_Player/Rank_Grade").GetComponent<UILabel>();
            
            // 1등급일경우 1등급몇등 출력, 아닐경우 몇등급
            if(UserInformationManager.GetSharedInstance().GetPvpInfo().GetGrade() == 1)
            {
                myRankLabel.text = string.Format(TextManager.Instance.GetText("PVP_RANK_FORMAT"), UserInformationManager.GetSharedInstance().GetPvpInfo().Ranking);
            }
            else
            {
                myRankLabel.text = UserInformationManager.GetSharedInstance().GetPvpInfo().GetGrade() + StageTextScirptController.Instance.GetTextIndex(239);
            }
        }
        // 상대 턴일땐 상대 랭킹
        else if(phase == Common.Phase.EnemyTurn)
        {
            UILabel enemyRankLabel = _gameBoardObject.transform.FindChild("2P_Player/Rank_Grade").GetComponent<UILabel>();

            // 상대방 객체 찾아옴
            PvPUserInfo tempInfo = PvPPlayManager.Instance.userinfo.info.Find( t => t._idx.ToString() != UserInformationManager.GetSharedInstance().GetUserIndex() );

            if(tempInfo == null) return; // 그래도 갖고오지 못할 가능성 있기 때문에 강제 return ...

            // 찾아온 상대방의 grade (등급)을 검색하여 출력
            if (tempInfo._grade == 1)
            {
                enemyRankLabel.text = string.Format(TextManager.Instance.GetText("PVP_RANK_FORMAT"), tempInfo._Rank);
            }
            else
            {
                enemyRankLabel.text = tempInfo._grade + StageTextScirptController.Instance.GetTextIndex(239);
            }
        }else
        {
            // 혹시모를 예외처리 , , 
        }    
    }

    /// <summary>
    /// Maps a card type to its icon sprite; types not listed return string.Empty.
    /// </summary>
    public string GetPuzzleSpriteName(Common.CardType type)
    {
        switch (type)
        {
            case Common.CardType.Spade:
                return ("img_puzzle_card_type_0");

            case Common.CardType.Crown:
                return ("img_puzzle_card_type_1");

            case Common.CardType.Clover:
                return ("img_puzzle_card_type_2");

            case Common.CardType.Diamond:
                return ("img_puzzle_card_type_3");

            case Common.CardType.Heart:
                return ("img_puzzle_card_type_4");

            case Common.CardType.Brick:
                return ("Img_ComponentA_01");

            case Common.CardType.BirdEgg:
                return ("Img_ComponentB_03");

            case Common.CardType.FireCup:
                return ("Img_ComponentC_01_Normal");

            case Common.CardType.JangSueng:
                return ("Img_ComponentD_01");

            case Common.CardType.Lamp:
                return ("Img_ComponentE_02");

            case Common.CardType.Bomb:
                return ("Img_ComponentF_01");

            // All five FLower types share Img_ComponentG, while FLowerAll uses Img_ComponentH.
            case Common.CardType.FLowerSpade:
                return ("Img_ComponentG");

            case Common.CardType.FLowerCrown:
                return ("Img_ComponentG");

            case Common.CardType.FLowerDiamond:
                return ("Img_ComponentG");

            case Common.CardType.FLowerClover:
                return ("Img_ComponentG");

            case Common.CardType.FLowerHeart:
                return ("Img_ComponentG");

            case Common.CardType.FLowerAll:
                return ("Img_ComponentH");

            default:
                return string.Empty;

        }
    }

    /// <summary>
    /// Shows the effect, sets each direct child to layer 8, then reads the ring's rotation as angle
    /// and axis and turns it to that angle plus 72 degrees about z over 0.5 s. Example: 144 becomes
    /// 216. The coroutine started at the end hides the effect two seconds later.
    /// </summary>
    public void BackCardEffectStart()
    {
        _BackCardEffect.SetActive(true);
        for (int i = 0; i < _BackCardEffect.transform.childCount; i++)
        {
            _BackCardEffect.transform.GetChild(i).gameObject.layer = 8;
        }
        float angle = 0;
        Vector3 forward = Vector3.zero;
        _BackCardBoardObject.transform.rotation.ToAngleAxis(out angle,out forward);
        print("angle : "+angle + "  Fo :"+forward);
        AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_bonuscard0");
        // Five calls of 72 degrees add up to a full 360-degree turn.
        TweenManager.GetSharedInstance().RotationEase(_BackCardBoardObject, TweenManager.EaseType.EaseOutBack, Quaternion.AngleAxis(angle+72f,Vector3.forward), 0.5f);
        StartCoroutine(DelayBackCardEffectEnd());

    }
    IEnumerator DelayBackCardEffectEnd()
    {

        // The symbol fades out over 1 s and back in over the next second; the effect is hidden
        // once both waits are over.
        GameObject symbole = _gameBoardObject.transform.FindChild("Sprite_BonusPuzzle/Sprite_Symbol").gameObject;
        TweenAlpha.Begin(symbole,1f , 0);

        yield return new WaitForSeconds(1f);
        TweenAlpha.Begin(symbole,1f, 1);
        yield return new WaitForSeconds(1f);
        _BackCardEffect.SetActive(false);
        _BackCardEffect.layer = 8;
    }

    /// <summary>
    /// Switches to the result layout: shows the result backdrop, hides the whole game board and
    /// moves both characters to (-158, -84, -2) and (158, -84, -2); both characters must exist.
    /// </summary>
    public void PvPResultVisualSetting()
    {

        _tkPvPResultBoard.SetActive(true);
        _gameBoardObject.SetActive(false);
        _playerCharacterSprite.transform.SetPosition(-158f, -84f, -2f);
        _enemyCharacterSprite.transform.SetPosition(158f, -84f, -2f);
    }


    // 넣은 Position 값에 해당하는 tk2dPosition 값을 리턴
    public Vector3 GetTk2dPositionFromNGUIPosition(Vector3 nguiposition)
    {
        // The NGUI world position goes to screen space through the UI camera and back to world
        // space through the tk2d camera; the screen point's z, its distance in front of the UI
        // camera, is the depth ScreenToWorldPoint uses.
        return _tk2dCamera.ScreenToWorldPoint(UICamera.mainCamera.WorldToScreenPoint(nguiposition));
    }
}
