/*
 * Drives the results screen shown after a PvP or AI match, from the server round trip through the
 * animated grade and key display to the exit and key-recovery buttons. Open snapshots the player's
 * grade, key count, win rate, win count and ranking, then either refreshes PvP info directly or
 * first posts the AI match result and then refreshes. When the refresh succeeds, RealOpen fills
 * the badge, stars and rewards and starts one of two coroutines. Each coroutine compares the
 * snapshot with the refreshed info to light or dim one key slot, or hands off to the rank-up
 * screen. A lost key can be bought back through a cost popup and a server call, which refreshes
 * again and plays a recovery effect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using SimpleJSON;
using WebProtocol.ToServer;
using WebProtocol.ToClient;
using UnityEngine.Analytics;

/// <summary>
/// Lives on the result prefab's root; Awake caches children by fixed hierarchy paths, so renaming a
/// prefab child breaks the matching lookup.
/// </summary>
public class PvPResultPanelController : MonoBehaviour {

    /// <summary>
    /// Backing field for the lazily created singleton; stays null until Instance is first read.
    /// </summary>
    private static PvPResultPanelController _instance;

    private GameObject _blackBoard = null;

    // 하단 버튼
    private UIButton _confirmButton = null;
    private UIButton _readyButton = null;
    private UIButton _starRecoverButton = null;

    //유저 정보
    //뱃지
    private UISprite _badgeSprite = null;
    private UILabel _gradeLabel = null;
    private UILabel _winCountLabel = null;
    private UILabel _winPercentLabel = null;
    /// <summary>
    /// Five key slots; SetRankUp and SetGrade lay out and hide them by grade, and the coroutines
    /// address them by zero-based key index.
    /// </summary>
    private UISprite[] _starSprite = null;

    //키 플로우
    private GameObject _player1Object = null;
    private GameObject _player2Object = null;
    private UISprite _player1Sprite = null;
    private UISprite _player2Sprite = null;
    private GameObject _bottomButtonObject = null;

    /// <summary>
    /// Win and lose banners start hidden and are revealed together by the coroutines, which then
    /// hide the sprite that does not match the result.
    /// </summary>
    private GameObject _winLabel = null;
    private GameObject _LoseLabel = null;
    private UILabel _NextRankLabel = null;

    // 보상
    private UILabel _coinRewardLabel = null;

    // 승패 여부
    private bool _isWin = false;

    // fx
    private GameObject _fxStarUpObject = null;
    private GameObject _fxRankUpObject = null;
    private GameObject _fxGetKeyObject = null;
    private GameObject _fxGetKey3object = null;
    private GameObject _1stGradeObject = null;
    private GameObject _fxRecoverKeyObject = null;

    /// <summary>
    /// Scratch builder reused in Awake to compose the key slot paths; it is cleared at the start of
    /// each loop pass.
    /// </summary>
    private StringBuilder sb = new StringBuilder();

    //키체인지 전 레이팅
    private PvPInfo _originInfo = new PvPInfo();

    private Dictionary<string, int> _dlcDic = new Dictionary<string, int>();
    /// <summary>
    /// Runs when the component is added in Instance, so every cached reference is ready before Open
    /// is called on it.
    /// </summary>
    void Awake()
    {
        _blackBoard = transform.FindChild("Bg").gameObject;

        _bottomButtonObject = transform.FindChild("ALLButton").gameObject;
        _confirmButton = transform.FindChild("ALLButton/Button_Ok").GetComponent<UIButton>();
        _readyButton = transform.FindChild("ALLButton/Button_Ready").GetComponent<UIButton>();
        _starRecoverButton = transform.FindChild("ALLButton/Button_Recovery").GetComponent<UIButton>();

        //유저 정보 - 뱃지
        _badgeSprite = transform.FindChild("Top_UserInfo/Badge").GetComponent<UISprite>();
        _gradeLabel = transform.FindChild("Top_UserInfo/Badge/Label_Num").GetComponent<UILabel>();
        _winCountLabel = transform.FindChild("Top_UserInfo/Badge/Label_Win").GetComponent<UILabel>();
        _winPercentLabel = transform.FindChild("Top_UserInfo/Badge/Label_Percent").GetComponent<UILabel>();
        _NextRankLabel = transform.FindChild("Top_UserInfo/NextGrade_Key/Label").GetComponent<UILabel>();
        // Starts the button bar off screen; LevelUpFlow later eases it to local zero so it slides
        // in once the key animation ends.
        _bottomButtonObject.transform.SetLocalPositionY(-250);

        _starSprite = new UISprite[5];
        // Builds "Top_UserInfo/Grade_Info/Key_01" through "Key_05"; i + 1 yields the one-based
        // suffix.
        for (int i = 0; i < 5; ++i)
        {
            sb.Remove(0, sb.Length);
            sb.Append("Top_UserInfo/Grade_Info/Key_0");
            sb.Append((i + 1).ToString());
            _starSprite[i] = transform.FindChild(sb.ToString()).GetComponent<UISprite>();
        }

        //키체인지 후 유저 정보 더미
        _player1Object = transform.FindChild("Player_01_Info").gameObject;
        _player2Object = transform.FindChild("Player_02_Info").gameObject;
        _player1Sprite = _player1Object.transform.FindChild("Player_01").GetComponent<UISprite>();
        // Both character sprites start hidden; RealOpen hides them again each time the panel
        // opens.
        _player1Sprite.gameObject.SetActive(false);
        _player2Sprite = _player2Object.transform.FindChild("Player_02").GetComponent<UISprite>();
        _player2Sprite.gameObject.SetActive(false);

        _winLabel = transform.FindChild("Text_1P").gameObject;
        _winLabel.SetActive(false);
        _LoseLabel = transform.FindChild("Text_2P").gameObject;
        _LoseLabel.SetActive(false);

        // 보상
        _coinRewardLabel = transform.FindChild("Sprite_Reward/Label_Gold").GetComponent<UILabel>();
        // The heart and gold reward elements start hidden; RealOpen shows the gold pair on every
        // result and the heart pair only on a win.
        _coinRewardLabel.transform.parent.FindChild("Sprite_Heart").gameObject.SetActive(false);
        _coinRewardLabel.transform.parent.FindChild("Label_Heart").gameObject.SetActive(false);
        _coinRewardLabel.transform.parent.FindChild("Sprite_Gold").gameObject.SetActive(false);
        _coinRewardLabel.gameObject.SetActive(false);

        // fx
        _fxStarUpObject = transform.FindChild("fx_GradeStarUp").gameObject;
        _fxRankUpObject = transform.FindChild("fx_GradeUp_Light").gameObject;
        _fxGetKeyObject = transform.FindChild("fx_Get_Key").gameObject;
        // Key effect objects stay inactive until LevelUpFlow or RankUpFlow moves them onto a slot
        // and enables them.
        _fxGetKeyObject.SetActive(false);
        _fxGetKey3object = transform.FindChild("fx_Get_3Key/fx_Get_Key").gameObject;
        _fxGetKey3object.SetActive(false);

        _1stGradeObject = transform.FindChild("Top_UserInfo/Rank_Info").gameObject;
        _1stGradeObject.SetActive(false);
        _fxRecoverKeyObject = transform.FindChild("fx_recover_key").gameObject;
        _fxRecoverKeyObject.SetActive(false);

        // Button wiring: Ready opens item preparation, OK leaves the PvP scene, Recovery starts
        // the key buy-back popup.
        UIEventListener.Get(_readyButton.gameObject).onClick += ProcessReadyButton;
        UIEventListener.Get(_confirmButton.gameObject).onClick += ProcessCloseStagePlay;
        UIEventListener.Get(_starRecoverButton.gameObject).onClick += ProcessStarRecoverButton;

        transform.localPosition = new Vector3(0f, 0f, 0f);

        // 유저 정보 세팅
        UITexture user1PhotoTexture = _player1Object.transform.FindChild("Sprite_Photo/Texture").GetComponent<UITexture>();               // 유저1 사진 텍스쳐
        UITexture user2PhotoTexture = _player2Object.transform.FindChild("Sprite_Photo/Texture").GetComponent<UITexture>();               // 유저2 사진 텍스쳐


        // Walks the match's user list; the entry whose index equals the local user's index fills
        // the left card and any other entry fills the right card.
        List<PvPUserInfo> tempUserIndexList = PvPPlayManager.Instance.userinfo.info;
		for (int tempI = 0; tempI < tempUserIndexList.Count; ++tempI)
		{
			PvPUserInfo userInfo = tempUserIndexList[tempI];
			
			// The server index is compared as a string because GetUserIndex is compared against
			// ToString of the entry's index.
			if (userInfo._idx.ToString() == UserInformationManager.GetSharedInstance().GetUserIndex())
			{
				// 유저1 정보
				// 유저 사진
				if (0 < UserInformationManager.GetSharedInstance().GetProfileImageUrl().Length)
				{
					user1PhotoTexture.enabled = true;
					WebPicController.GetSharedInstance().GetWebPic(UserInformationManager.GetSharedInstance().GetProfileImageUrl(), user1PhotoTexture);
				}
				else
				{
					user1PhotoTexture.enabled = false;
				}
				
				_player1Object.transform.FindChild("Sprite_Photo/User_Id").GetComponent<UILabel>().text = userInfo._nickname;
                UILabel user1RankLabel = _player1Object.transform.FindChild("Sprite_Photo/User_Rank").GetComponent<UILabel>();
                // A numeric rank is shown only for grade 1 with a nonzero rank; every other case
                // gets the no-rank text. Example: grade 1, rank 37 gives the formatted rank text
                // with "37".
                if (userInfo._grade == 1 && userInfo._Rank != 0)
                {
                    user1RankLabel.text = string.Format(TextManager.Instance.GetText("PVP_RANK_FORMAT"), userInfo._Rank.ToString());
                }
                else
                {
                    user1RankLabel.text = TextManager.Instance.GetText("PVP_NO_RANK");
                }
				
                string user1Comment = UserInformationManager.GetSharedInstance().GetPvPWinComment();
				
			}
			else
			{
				// 유저2 정보
				// 유저 사진
				
				if (0 < userInfo._kakaoPicUrl.Length && userInfo._kakaoPicUrl.Contains("???") == false && userInfo._kakaoPicUrl.Contains("false") == false)
				{
					// The opponent photo loads only when the URL is non-empty and contains neither
					// "???" nor "false"; otherwise the texture is turned off.
					user2PhotoTexture.enabled = true;
					WebPicController.GetSharedInstance().GetWebPic(userInfo._kakaoPicUrl, user2PhotoTexture);
				}
				else
				{
					user2PhotoTexture.enabled = false;
				}
				
				_player2Object.transform.FindChild("Sprite_Photo/User_Id").GetComponent<UILabel>().text = userInfo._nickname;
                UILabel user2RankLabel = _player2Object.transform.FindChild("Sprite_Photo/User_Rank").GetComponent<UILabel>();
                if (userInfo._grade == 1 && userInfo._Rank != 0)
                {
                    user2RankLabel.text = string.Format(TextManager.Instance.GetText("PVP_RANK_FORMAT"), userInfo._Rank.ToString());
                }
                else
                {
                    user2RankLabel.text = TextManager.Instance.GetText("PVP_NO_RANK");
                }
                string user2Comment = userInfo._comment;
			}
		}
	}

    void Start () {
    }

    void Update () {
	}

    /// <summary>
    /// Lazily instantiates the result prefab under the stage UI root with unit scale and zero
    /// position, then adds this component to it, which runs Awake.
    /// </summary>
    public static PvPResultPanelController Instance
    {
        get
        {
            if (_instance == null)
            {
                // The instantiated prefab is not assigned to any stored field, so _instance is the
                // only handle kept to it.
                var instance = Instantiate(Resources.Load("Prefabs/02_UI_PVP/UI_PVP_Result")) as GameObject;
                
				instance.transform.parent = StageUIManager.GetSharedInstance().transform;
                instance.transform.localScale = Vector3.one;
                instance.transform.localPosition = Vector3.zero;
                
                _instance = instance.AddComponent<PvPResultPanelController>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Unlike Instance, this never creates the panel and returns null until Instance has been read
    /// once.
    /// </summary>
    public static PvPResultPanelController GetSharedInstance()
    {
        return _instance;
    }

    /// <summary>
    /// Entry point after a match; the panel stays inactive until the server refresh succeeds and
    /// RealOpen activates it.
    /// </summary>
    public void Open(bool isWin)
    {
        // Keeps the panel hidden while the network calls are in flight.
        gameObject.SetActive(false);

        // Snapshot the grade, keys, win rate, win count and rank before the server refresh overwrites
        // the shared PvP info. Rank-up and key-loss animations compare against this snapshot.
        _originInfo.InitData(UserInformationManager.GetSharedInstance().GetPvpInfo().GetGrade(), UserInformationManager.GetSharedInstance().GetPvpInfo().GetGradeStar());
        _originInfo.Percent = UserInformationManager.GetSharedInstance().GetPvpInfo().Percent;
        _originInfo.WinCount = UserInformationManager.GetSharedInstance().GetPvpInfo().WinCount;
        _originInfo.Ranking = UserInformationManager.GetSharedInstance().GetPvpInfo().Ranking;

        // Stored for RealOpen, the coroutines and the AI result request, all of which run after
        // the asynchronous responses arrive.
        _isWin = isWin;

        // The win/loss is counted for achievements in both PVE and PVP modes.
        if (GamePlayManager.Instance.GetGameType() == Common.GameType.PVE || GamePlayManager.Instance.GetGameType() == Common.GameType.PVP)
        {
            Singleton<AchieveMgr>.Instance.AddPVPResult(isWin);
        }

        // PVP refreshes info directly; any other mode first posts the match result in
        // GetPvPAIResult, whose success then calls GetPvPInfo.
        if (GamePlayManager.Instance.GetGameType() == Common.GameType.PVP)
        {
            GetPvPInfo();
        }
        else
        {
            GetPvPAIResult();
        }
    }

    /// <summary>
    /// Called from the GetPvPInfo response with the shared PvP info already refreshed, so comparing
    /// it with _originInfo reveals what this match changed.
    /// </summary>
    private void RealOpen()
    {
        gameObject.SetActive(true);

        // Fades the background board's alpha to 0 over 0.2 seconds.
        TweenAlpha.Begin(_blackBoard, 0.2f, 0f);

        //전체화면 더럽히고 OPEN
        StageUIManager.GetSharedInstance().PvPResultVisualSetting();

        int selectCostumeIndex = UserInformationManager.GetSharedInstance().GetSelectCostume();

        CostumeInfo costumeInfo = UserInformationManager.GetSharedInstance().GetCostumesInfo().Find(
                                                (CostumeInfo istype) =>
                                                {
                                                    return istype.GetCostumeIndex() == UserInformationManager.GetSharedInstance().GetSelectCostume();
                                                }
            );


        // Resets both character sprites so a reopened panel starts without leftover visibility.
        _player1Sprite.gameObject.SetActive(false);
        _player2Sprite.gameObject.SetActive(false);

        string str = "PVP";

        if (GamePlayManager.Instance.GetGameType() == Common.GameType.PVE)
        {
            str = "PVE";
        }

        // With the coin buff on, the event badge shows the buff as a percentage, such as "+20%"
        // for a percent of 20.
        if (UserInformationManager.GetSharedInstance().GetPvpInfo().IsCoinBuff == true)
        {
            transform.FindChild("Reward_Info/Event").gameObject.SetActive(true);
            transform.FindChild("Reward_Info/Event/Label_EventNum").GetComponent<UILabel>().text = "+" + UserInformationManager.GetSharedInstance().GetPvpInfo().CoinBuffPercent +"%";
        }

        // Win: the local character plays the happy animation and the opponent the sad one; the
        // Ready button is offered and recovery is hidden.
        if (_isWin == true)
        {
            StageUIManager.GetSharedInstance().PvPResultCharacterAnimation(Common.Phase.MyTurn, Common.AnimationState.LIKE);
            StageUIManager.GetSharedInstance().PvPResultCharacterAnimation(Common.Phase.EnemyTurn, Common.AnimationState.SAD);

            _coinRewardLabel.transform.parent.FindChild("Sprite_Heart").gameObject.SetActive(true);
            _coinRewardLabel.transform.parent.FindChild("Label_Heart").gameObject.SetActive(true);
            _coinRewardLabel.transform.parent.FindChild("Sprite_Gold").gameObject.SetActive(true);
            _coinRewardLabel.gameObject.SetActive(true);

            _readyButton.gameObject.SetActive(true);
            _starRecoverButton.gameObject.SetActive(false);

            if (UserInformationManager.GetSharedInstance().GetPvpInfo().IsCoinBuff == true)
            {
                _coinRewardLabel.text = "+" + (150 + (int)(150 * (UserInformationManager.GetSharedInstance().GetPvpInfo().CoinBuffPercent / 100f)));
            }
            
            _coinRewardLabel.text = "+100";
        }
        else
        {
            StageUIManager.GetSharedInstance().PvPResultCharacterAnimation(Common.Phase.MyTurn, Common.AnimationState.SAD);
            StageUIManager.GetSharedInstance().PvPResultCharacterAnimation(Common.Phase.EnemyTurn, Common.AnimationState.LIKE);

            // On a loss, recovery is offered only if the player held at least one key before the
            // match; with none, nothing can be bought back and Ready is shown instead.
            if (_originInfo.GetGradeStar() == 0)
            {
                _readyButton.gameObject.SetActive(true);
                _starRecoverButton.gameObject.SetActive(false);
            }
            else
            {
                _readyButton.gameObject.SetActive(false);
                _starRecoverButton.gameObject.SetActive(true);
            }
            // Loss shows only the gold icon and label, and both are shifted left because the heart
            // elements stay hidden.
            _coinRewardLabel.transform.parent.FindChild("Sprite_Gold").gameObject.SetActive(true);
            _coinRewardLabel.gameObject.SetActive(true);

            if (UserInformationManager.GetSharedInstance().GetPvpInfo().IsCoinBuff == true)
            {
                _coinRewardLabel.text = "+" + (50 + (int)(50 * (UserInformationManager.GetSharedInstance().GetPvpInfo().CoinBuffPercent / 100f)));
            }
            else
            {
                _coinRewardLabel.text = "+50";
            }
            _coinRewardLabel.text = "+20";

            _coinRewardLabel.transform.parent.FindChild("Sprite_Gold").localPosition = new Vector3(-50, -3, 0);
            _coinRewardLabel.transform.localPosition = new Vector3(-10, 0, 0);
        }

        PvPInfo tempPvpInfo = UserInformationManager.GetSharedInstance().GetPvpInfo();
        // At season end the popup's callback goes straight to SeasonEnd, which leaves the scene
        // and skips every grade animation.
        if (tempPvpInfo.IsSeasonEnd)
        {
            PopUpController.Instance(transform.parent, TextManager.Instance.GetText("ERR_POP_TITLE_PVP_MAINTENANCE"), TextManager.Instance.GetText("ERR_POP_TEXT_PVP_MAINTENANCE"), false, SeasonEnd, false);
        }
        else
        {
            // A smaller grade number is a higher rank, so the snapshot grade exceeding the
            // refreshed grade means a promotion. Example: snapshot 5, refreshed 4 takes the
            // rank-up path.
            if (_originInfo.GetGrade() > tempPvpInfo.GetGrade()) // 승급했을때
            {
                SetRankUp();
                StartCoroutine(RankUpFlow());
            }
            else
            {
                // Only the non-promotion path creates the top currency bar here.
                GlobalTopGoodController.Instance(StageUIManager.GetSharedInstance().transform);

                SetGrade(_isWin);

                StartCoroutine(LevelUpFlow());
            }
        }
    }

    /// <summary>
    /// Popup callback for the season-end notice; the flag is ignored and the scene is left as if OK
    /// were pressed.
    /// </summary>
    private void SeasonEnd(bool ison)
    {
        ProcessCloseStagePlay(null);
    }

    /// <summary>
    /// Animates a match without promotion. SetGrade has already drawn the pre-change state, so this
    /// adds or removes exactly one key, or updates the grade 1 counter.
    /// </summary>
    private IEnumerator LevelUpFlow()
    {
        // Each half-second wait staggers the banners and then the key effect.
        yield return new WaitForSeconds(0.5f);
        //판정 및 카드등장
        _LoseLabel.gameObject.SetActive(true);
        _winLabel.gameObject.SetActive(true);

        // Both banners were just shown, so the sprite that contradicts the result is hidden on
        // each.
        if (_isWin == true)
        {
            _winLabel.transform.FindChild("Sprite_Lose").gameObject.SetActive(false);
            _LoseLabel.transform.FindChild("Sprite_Win").gameObject.SetActive(false);
        }
        else
        {
            _LoseLabel.transform.FindChild("Sprite_Lose").gameObject.SetActive(false);
            _winLabel.transform.FindChild("Sprite_Win").gameObject.SetActive(false);
        }

        yield return new WaitForSeconds(0.5f);

        // Win branch reads the refreshed info, where the key count already includes the key just
        // earned.
        if (_isWin == true)
        {
            PvPInfo tempPvPInfo = UserInformationManager.GetSharedInstance().GetPvpInfo();

            // Below grade 1 the earned key is a star slot; grade 1 uses the rank panel counter
            // instead.
            if (tempPvPInfo.GetGrade() != 1)
            {
                // Slot index is the refreshed key count minus one, which is the newest key and
                // requires a count of at least 1. Example: 2 keys after the win moves the effect
                // to slot 1.
                _fxGetKeyObject.transform.SetLocalPositionX(_starSprite[tempPvPInfo.GetGradeStar() - 1].transform.localPosition.x);
                _fxGetKeyObject.SetActive(true);
                yield return new WaitForSeconds(2.8f);
                AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/pvp/Pmg_e_keyget", 1.0f);
                _fxStarUpObject.transform.SetLocalPositionX(_starSprite[tempPvPInfo.GetGradeStar() - 1].transform.localPosition.x);
                _fxStarUpObject.SetActive(true);
                // The slot is lit only after the 2.8 second fly-in; SetGrade left exactly this
                // slot dark on a win.
                _starSprite[tempPvPInfo.GetGradeStar() - 1].spriteName = "img_grade_star_01";

                // The spawned Fx_KeyAdd object is not destroyed here.
                GameObject fx = Instantiate(Resources.Load("Prefabs/03_FX/Fx_KeyAdd")) as GameObject;
                fx.transform.position = _starSprite[tempPvPInfo.GetGradeStar() - 1].transform.position;

                yield return new WaitForSeconds(1.2f);
                _fxStarUpObject.SetActive(false);
            }
            else
            {
                // At grade 1 the effect depends on the ticket type: NONE flies one key, GOLD plays
                // the three-key animation; any other type skips both the effect and its wait.
                if (UserInformationManager.GetSharedInstance().GetPvpInfo().PVPTicketType == PvPTicketType.NONE)
                {
                    _fxGetKeyObject.transform.SetLocalPositionX(0);
                    _fxGetKeyObject.SetActive(true);
                    yield return new WaitForSeconds(2.8f);
                }
                else if (UserInformationManager.GetSharedInstance().GetPvpInfo().PVPTicketType == PvPTicketType.GOLD)
                {
                    _fxGetKey3object.SetActive(true);
                    _fxGetKey3object.transform.SetLocalPositionX(0);
                    _fxGetKey3object.GetComponent<Animation>().Play("fx_get_3key");
                    yield return new WaitForSeconds(3.1f);
                }

                AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/pvp/Pmg_e_keyget", 1.0f);
                GameObject fx = Instantiate(Resources.Load("Prefabs/03_FX/Fx_KeyAdd")) as GameObject;
                // The counter and rank labels are overwritten with the refreshed values only after
                // the effect, replacing the snapshot values SetGrade showed.
                fx.transform.position = _1stGradeObject.transform.FindChild("Label_Num").transform.position;

                _1stGradeObject.transform.FindChild("Label_RankNum").GetComponent<UILabel>().text = tempPvPInfo.Ranking.ToString();
                _1stGradeObject.transform.FindChild("Label_Num").GetComponent<UILabel>().text = "x" + tempPvPInfo.GetGradeStar();
                AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/resuseSE/Pmg_e_playstarget", 1.0f);
            }
        }
        else
        {
            // Loss below grade 1 with keys held before the match dims one slot; with no keys held,
            // nothing changes.
            if (_originInfo.GetGrade() != 1 && _originInfo.GetGradeStar() != 0)
            {
                PvPInfo tempPvPInfo = UserInformationManager.GetSharedInstance().GetPvpInfo();

                // The refreshed count is the zero-based index of the key that was lost. Example: 3
                // keys before, 2 after, so slot 2 is dimmed.
                _fxStarUpObject.transform.SetLocalPositionX(_starSprite[tempPvPInfo.GetGradeStar()].transform.localPosition.x);
                _fxStarUpObject.SetActive(true);

                _starSprite[tempPvPInfo.GetGradeStar()].spriteName = "img_grade_star_02";
                _fxStarUpObject.transform.FindChild("Star").GetComponent<Animation>().Play("fx_GradeStarDown");

                AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/pmg_e_missionplus", 1.0f);

                yield return new WaitForSeconds(1.4f);
                _fxStarUpObject.SetActive(false);
            }
            else if (_originInfo.GetGrade() == 1)
            {
                // Grade 1 loss: the rank panel shows the refreshed ranking and key count straight
                // away.
                PvPInfo tempPvPInfo = UserInformationManager.GetSharedInstance().GetPvpInfo();

                _1stGradeObject.transform.FindChild("Label_RankNum").GetComponent<UILabel>().text = tempPvPInfo.Ranking.ToString();
                _1stGradeObject.transform.FindChild("Label_Num").GetComponent<UILabel>().text = "x" + tempPvPInfo.GetGradeStar();

                GameObject fx = Instantiate(Resources.Load("Prefabs/03_FX/Fx_KeyAdd")) as GameObject;
                fx.transform.position = _1stGradeObject.transform.FindChild("Label_Num").transform.position;

                // A floating count label appears only if keys were held before; it reads "-1" for
                // ticket type NONE and "-3" for GOLD.
                if (_originInfo.GetGradeStar() != 0)
                {
                    GameObject coutlabel = Instantiate(Resources.Load("Prefabs/03_FX/PvPCountLabel")) as GameObject;
                    coutlabel.transform.parent = _1stGradeObject.transform.FindChild("Label_Num").transform;
                    coutlabel.transform.localScale = Vector3.one;
                    coutlabel.transform.position = Vector3.zero;
                    if (UserInformationManager.GetSharedInstance().GetPvpInfo().PVPTicketType == PvPTicketType.NONE)
                    {
                        coutlabel.GetComponent<UILabel>().text = "-1";
                    }
                    else if (UserInformationManager.GetSharedInstance().GetPvpInfo().PVPTicketType == PvPTicketType.GOLD)
                    {
                        coutlabel.GetComponent<UILabel>().text = "-3";
                    }
                }
                AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/pmg_e_missionplus", 1.0f);
            }
        }

        // The final step of both branches: the bottom bar eases from its Awake offset to local
        // zero in 0.3 seconds, making the buttons reachable.
        TweenManager.GetSharedInstance().PositionEase(_bottomButtonObject, TweenManager.EaseType.EaseOutCubic, Vector3.zero, 0.3f);
    }

    /// <summary>
    /// Promotion path: SetRankUp drew the old grade with all but its last slot lit, this coroutine
    /// fills that last slot, plays the rank-up light and then opens the rank-up screen.
    /// </summary>
    private IEnumerator RankUpFlow()
    {
        yield return new WaitForSeconds(0.5f);
        //판정 및 카드등장
        _LoseLabel.gameObject.SetActive(true);
        _winLabel.gameObject.SetActive(true);

        if (_isWin == true)
        {
            _winLabel.transform.FindChild("Sprite_Lose").gameObject.SetActive(false);
            _LoseLabel.transform.FindChild("Sprite_Win").gameObject.SetActive(false);
        }
        else
        {
            _LoseLabel.transform.FindChild("Sprite_Lose").gameObject.SetActive(false);
            _winLabel.transform.FindChild("Sprite_Win").gameObject.SetActive(false);
        }

        yield return new WaitForSeconds(0.5f);

        // The slot index is the snapshot key count, the first slot SetRankUp left dark. Example:
        // old grade had 3 slots and 2 keys, so slot 2 fills.
        _fxGetKeyObject.transform.SetLocalPositionX(_starSprite[_originInfo.GetGradeStar()].transform.localPosition.x);
        _fxGetKeyObject.SetActive(true);
        yield return new WaitForSeconds(2.8f);
        AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/pvp/Pmg_e_keyget", 1.0f);
        _fxStarUpObject.transform.SetLocalPositionX(_starSprite[_originInfo.GetGradeStar()].transform.localPosition.x);
        _fxStarUpObject.SetActive(true);
        _starSprite[_originInfo.GetGradeStar()].spriteName = "img_grade_star_01";

        GameObject fx = Instantiate(Resources.Load("Prefabs/03_FX/Fx_KeyAdd")) as GameObject;
        fx.transform.position = _starSprite[_originInfo.GetGradeStar()].transform.position;

        yield return new WaitForSeconds(1.2f);
        _fxStarUpObject.SetActive(false);

        // The rank-up light runs 1.7 seconds plus a further 0.3 before the separate rank-up screen
        // opens; the bottom bar is not tweened on this path.
        _fxRankUpObject.SetActive(true);
        yield return new WaitForSeconds(1.7f);

        yield return new WaitForSeconds(0.3f);

        PvPRankUpController.Instance.OpenRankUp();
    }

    /// <summary>
    /// Refreshes shared PvP info from the server. The flag chooses the follow-up: true opens the
    /// panel through RealOpen, false plays the recovered-key effect after a buy-back.
    /// </summary>
    private void GetPvPInfo(bool open = true)
    {
        WebServerManagerInstance serverManger = WebServerManagerInstance.Instance();

        // The request carries no fields; the response is only checked for its code here.
        WebServerManagerInstance.RequstDelegate requstDelegateRequst = delegate ()
        {
            WebProtocol.ToServer.GetPvPInfo request = new WebProtocol.ToServer.GetPvPInfo();
            return request;
        };

        WebServerManagerInstance.ResponseDelegate responseDelegateRequst = delegate (WebProtocol.Response _response)
        {
            WebProtocol.ToClient.GetPvPInfo response = _response as WebProtocol.ToClient.GetPvPInfo;

            // Code 0 is success; any other code goes to the shared error manager.
            if (response.code == 0)
            {
                if (open == true)
                {
                    RealOpen();
                }
                else
                {
                    LoseSaveConfirm(true);
                }
            }
            else
            {
                // The retry callback captures the same flag, so a retried refresh still ends in
                // the same follow-up.
                if (!WebProtocolErrorManager.ManagingWebWebProtocolError(transform.parent, response.code, (bool isBool) => GetPvPInfo(open)))
                {
                    PopUpController.InstanceUnknownError(transform.parent);
                }
            }
        };

        // AsyncProcess returns false when the request could not be queued; the progress indicator
        // is then closed and a network error popup offers the same retry.
        bool successRequst = serverManger.AsyncProcess(requstDelegateRequst, responseDelegateRequst);

        if (successRequst == false)
        {
            // 작업 비였음
            ProtocolProgressManager.GetSharedInstance(transform.parent).End();

            PopUpController.Instance(transform.parent, TextManager.Instance.GetText("ERR_POP_TITLE_NETWORK_ERROR"),
                                        StageTextScirptController.Instance.GetTextIndex(66), false, (bool isBool) => GetPvPInfo(open));
        }
    }

    /// <summary>
    /// Posts an AI match's outcome and play stats; only after the server accepts it is PvP info
    /// refreshed and the panel opened.
    /// </summary>
    private void GetPvPAIResult()
    {
        WebServerManagerInstance serverManger = WebServerManagerInstance.Instance();

        WebServerManagerInstance.RequstDelegate requstDelegateRequst = delegate ()
        {
            WebProtocol.ToServer.PvPAIResult request = new WebProtocol.ToServer.PvPAIResult();
            // Win is sent as 1 and loss as 2.
            request.winlose = _isWin == true? 1: 2;
            request.userSkillCount = GamePlayManager.Instance._userSkillCount;
            request.aiSkillCount = GamePlayManager.Instance._aiSkillCount;
            request.turnCount = GamePlayManager.Instance._TotalTurnCount;
            request.maxdamage = GamePlayManager.Instance._highMyDamage;
            return request;
        };

        WebServerManagerInstance.ResponseDelegate responseDelegateRequst = delegate (WebProtocol.Response _response)
        {
            WebProtocol.ToClient.PvPAIResult response = _response as WebProtocol.ToClient.PvPAIResult;

            if (response.code == 0)
            {
                // Calls GetPvPInfo with its default, so the panel opens after the result is
                // stored.
                GetPvPInfo();
            }
            else
            {
                // Failures retry through RetryAIConnect, which resends the whole result.
                if (!WebProtocolErrorManager.ManagingWebWebProtocolError(transform.parent, response.code, RetryAIConnect))
                {
                    PopUpController.InstanceUnknownError(transform.parent);
                }
            }
        };

        bool successRequst = serverManger.AsyncProcess(requstDelegateRequst, responseDelegateRequst);

        if (successRequst == false)
        {
            // 작업 비였음
            ProtocolProgressManager.GetSharedInstance(transform.parent).End();

            PopUpController.Instance(transform.parent, TextManager.Instance.GetText("ERR_POP_TITLE_NETWORK_ERROR"),
                                        StageTextScirptController.Instance.GetTextIndex(66), false, RetryAIConnect);
        }
    }
    /// <summary>
    /// Adapter that matches the popup callback signature; the flag is ignored.
    /// </summary>
    private void RetryAIConnect(bool isBool)
    {
        GetPvPAIResult();
    }

    /// <summary>
    /// Picks the badge by the first matching range: 8–10 green, 6–7 bronze, 4–5 silver, 2–3 gold,
    /// and every other grade, including 1, the ranker badge.
    /// </summary>
    private void BadgeSpriteSetting(int grade)
    {
        if (grade >= 8 && grade <= 10)
        {
            _badgeSprite.spriteName = "img_badge_green";
        }
        else if (grade >= 6 && grade <= 7)
        {
            _badgeSprite.spriteName = "img_badge_bronze";
        }
        else if (grade >= 4 && grade <= 5)
        {
            _badgeSprite.spriteName = "img_badge_silver";
        }
        else if (grade >= 2 && grade <= 4)
        {
            _badgeSprite.spriteName = "img_badge_gold";
        }
        else
        {
            _badgeSprite.spriteName = "img_badge_ranker";
        }
    }

    /// <summary>
    /// Draws the pre-promotion state from the snapshot: grade, win count, win rate, badge and
    /// slots, with the last slot left dark for RankUpFlow to fill.
    /// </summary>
    private void SetRankUp()
    {
        // Snapshot values are used so the labels show the old grade while the promotion animation
        // plays.
        _gradeLabel.text = _originInfo.GetGrade().ToString();
        _winCountLabel.text = string.Format(TextManager.Instance.GetText("TEXT_LIST_203"), _originInfo.WinCount.ToString());
        _winPercentLabel.text = string.Format(TextManager.Instance.GetText("TEXT_LIST_204"), _originInfo.Percent.ToString());

        BadgeSpriteSetting(_originInfo.GetGrade());

        // Slot count shrinks as the grade number drops toward 8–10; positions center the visible
        // slots, with 80 spacing for two or three and 60 for four or five.
        if (_originInfo.GetGrade() >= 10)
        {
            _starSprite[0].transform.SetLocalPositionX(0);
        }
        else if (_originInfo.GetGrade() >= 8 && _originInfo.GetGrade() <= 9)
        {
            _starSprite[0].transform.SetLocalPositionX(-40);
            _starSprite[1].transform.SetLocalPositionX(40);
        }
        else if (_originInfo.GetGrade() >= 6 && _originInfo.GetGrade() <= 7)
        {
            _starSprite[0].transform.SetLocalPositionX(-80);
            _starSprite[1].transform.SetLocalPositionX(0);
            _starSprite[2].transform.SetLocalPositionX(80);
        }
        else if (_originInfo.GetGrade() >= 4 && _originInfo.GetGrade() <= 5)
        {
            _starSprite[0].transform.SetLocalPositionX(-90);
            _starSprite[1].transform.SetLocalPositionX(-30);
            _starSprite[2].transform.SetLocalPositionX(30);
            _starSprite[3].transform.SetLocalPositionX(90);
        }
        else
        {
            _starSprite[0].transform.SetLocalPositionX(-115);
            _starSprite[1].transform.SetLocalPositionX(-55);
            _starSprite[2].transform.SetLocalPositionX(5);
            _starSprite[3].transform.SetLocalPositionX(65);
            _starSprite[4].transform.SetLocalPositionX(125);
        }

        // Lights GetStarCount minus one slots. Example: old grade 6 has 3 slots, so slots 0 and 1
        // are lit and slot 2 waits for the animation.
        for (int i = 0; i < GetStarCount(_originInfo.GetGrade()) - 1; ++i)
        {
            _starSprite[i].spriteName = "img_grade_star_01";
        }

        // Hides slots at or past the old grade's slot count; a grade of 4 or 5 hides only slot 4.
        for (int i = 0; i < 5; ++i)
        {
            if (i > GetStarCount(_originInfo.GetGrade()) - 1)
            {
                _starSprite[i].gameObject.SetActive(false);
            }
        }

        _NextRankLabel.gameObject.SetActive(false);

        //다음 키 보상
        PvPInfo tempData = UserInformationManager.GetSharedInstance().GetPvpInfo();

        // Reward data is parsed from the PvPScript text asset on each call.
        JSONNode rewardNode = JSON.Parse((Resources.Load("StageData/PvPScript") as TextAsset).ToString());

        // The reward row is indexed by the refreshed grade minus one. Example: refreshed grade 4
        // reads row 3.
        JSONNode nextRewardNode = rewardNode["PvPReward"][tempData.GetGrade() - 1];
        SetNextGradeSprite(nextRewardNode["item"].AsString);

        UILabel rewardCount = transform.FindChild("Top_UserInfo/Grade_Info/Grade_Reward/Label").GetComponent<UILabel>();
        rewardCount.text = "x" + nextRewardNode["count"].AsInt;
    }

    /// <summary>
    /// Draws the non-promotion state before LevelUpFlow animates it; the flag is the match result,
    /// and the lit slots leave room for the one key that flow changes.
    /// </summary>
    private void SetGrade(bool isStarUp)
    {
        PvPInfo tempData = UserInformationManager.GetSharedInstance().GetPvpInfo();

        // Labels and badge use the refreshed info, since the grade is unchanged on this path.
        _gradeLabel.text = tempData.GetGrade().ToString();
        _winCountLabel.text = string.Format(TextManager.Instance.GetText("TEXT_LIST_203"), tempData.WinCount.ToString());
        _winPercentLabel.text = string.Format(TextManager.Instance.GetText("TEXT_LIST_204"), tempData.Percent.ToString());

        BadgeSpriteSetting(tempData.GetGrade());

        // Same centered layout table as SetRankUp, chosen here by the refreshed grade.
        if (tempData.GetGrade() >= 10)
        {
            _starSprite[0].transform.SetLocalPositionX(0);
        }
        else if (tempData.GetGrade() >= 8 && tempData.GetGrade() <= 9)
        {
            _starSprite[0].transform.SetLocalPositionX(-40);
            _starSprite[1].transform.SetLocalPositionX(40);
        }
        else if (tempData.GetGrade() >= 6 && tempData.GetGrade() <= 7)
        {
            _starSprite[0].transform.SetLocalPositionX(-80);
            _starSprite[1].transform.SetLocalPositionX(0);
            _starSprite[2].transform.SetLocalPositionX(80);
        }
        else if (tempData.GetGrade() >= 4 && tempData.GetGrade() <= 5)
        {
            _starSprite[0].transform.SetLocalPositionX(-90);
            _starSprite[1].transform.SetLocalPositionX(-30);
            _starSprite[2].transform.SetLocalPositionX(30);
            _starSprite[3].transform.SetLocalPositionX(90);
        }
        else
        {
            _starSprite[0].transform.SetLocalPositionX(-115);
            _starSprite[1].transform.SetLocalPositionX(-55);
            _starSprite[2].transform.SetLocalPositionX(5);
            _starSprite[3].transform.SetLocalPositionX(65);
            _starSprite[4].transform.SetLocalPositionX(125);
        }

        for (int i = 0; i < 5; ++i)
        {
            if (i > GetStarCount(_originInfo.GetGrade()) - 1)
            {
                _starSprite[i].gameObject.SetActive(false);
            }
        }

        // Below grade 1 the star slots and next-reward row are used; grade 1 swaps them for the
        // rank panel.
        if (tempData.GetGrade() != 1)
        {
            // Win: lights the refreshed count minus one, so the newest key stays dark for
            // LevelUpFlow. Example: 3 keys now lights slots 0 and 1.
            if (isStarUp == true)
            {
                for (int i = 0; i < tempData.GetGradeStar() - 1; ++i)
                {
                    _starSprite[i].spriteName = "img_grade_star_01";
                }
            }
            else if (_originInfo.GetGradeStar() != 0)
            {
                // Loss with keys held: lights the snapshot count, including the key that
                // LevelUpFlow will dim.
                for (int i = 0; i < _originInfo.GetGradeStar(); ++i)
                {
                    _starSprite[i].spriteName = "img_grade_star_01";
                }
            }
            else
            {
                // Loss with no keys held: every slot is dimmed.
                for (int i = 0; i < _starSprite.Length; ++i)
                {
                    _starSprite[i].spriteName = "img_grade_star_02";
                }
            }

            //다음 키 보상
            JSONNode rewardNode = JSON.Parse((Resources.Load("StageData/PvPScript") as TextAsset).ToString());

            // This path reads the reward row at refreshed grade minus two, one row later than
            // SetRankUp. Example: grade 5 reads row 3.
            JSONNode nextRewardNode = rewardNode["PvPReward"][tempData.GetGrade() - 2];
            SetNextGradeSprite(nextRewardNode["item"].AsString);

            UILabel rewardCount = transform.FindChild("Top_UserInfo/Grade_Info/Grade_Reward/Label").GetComponent<UILabel>();
            rewardCount.text = "x" + nextRewardNode["count"].AsInt;
        }
        else
        {
            // Grade 1 hides the reward row, all slots, the win count and the next-rank label, and
            // shows the rank panel.
            transform.FindChild("Top_UserInfo/Grade_Info/Grade_Reward").gameObject.SetActive(false);

            for (int i = 0; i < _starSprite.Length; ++i)
            {
                _starSprite[i].gameObject.SetActive(false);
            }

            _winCountLabel.gameObject.SetActive(false);
            _NextRankLabel.gameObject.SetActive(false);


            _1stGradeObject.SetActive(true);

            // On a win, a smaller (better) ranking than before shows the old ranking first so
            // LevelUpFlow can replace it; otherwise the refreshed ranking shows at once.
            if (isStarUp == true)
            {
                if (tempData.Ranking < _originInfo.Ranking)
                {
                    _1stGradeObject.transform.FindChild("Label_RankNum").GetComponent<UILabel>().text = _originInfo.Ranking.ToString();
                }
                else
                {
                    _1stGradeObject.transform.FindChild("Label_RankNum").GetComponent<UILabel>().text = tempData.Ranking.ToString();
                }
            }
            else
            {
                _1stGradeObject.transform.FindChild("Label_RankNum").GetComponent<UILabel>().text = _originInfo.Ranking.ToString();
            }
            // The counter starts at the snapshot key count; LevelUpFlow overwrites it with the
            // refreshed count.
            _1stGradeObject.transform.FindChild("Label_Num").GetComponent<UILabel>().text = "x" + _originInfo.GetGradeStar();
        }
    }

    /// <summary>
    /// Maps the reward item type string to its icon; an unmatched type keeps the sprite already
    /// set, which is then resized as well.
    /// </summary>
    private void SetNextGradeSprite(string type)
    {
        // 다음단계 보상
        UISprite test = transform.FindChild("Top_UserInfo/Grade_Info/Grade_Reward/Reward_Type").GetComponent<UISprite>();
        switch (type)
        {
            case "gem":
                test.spriteName = "ic_ruby";
                break;
            case "coin":
                test.spriteName = "ic_gold";
                break;
            case "pig":
                test.spriteName = "img_ingame_item_pig";
                break;
            case "tiger":
                test.spriteName = "img_ingame_item_tiger";
                break;
            case "galbi":
                test.spriteName = "img_ingame_item_meat";
                break;
            case "heart":
                test.spriteName = "ic_heart";
                break;
        }
        // Resets to the sprite's native size, then scales to 70 percent, so icons of different
        // sizes are drawn in proportion.
        test.MakePixelPerfect();
        test.transform.localScale = new Vector3(0.7f, 0.7f);
    }

    /// <summary>
    /// Opens item preparation for another match under the stage UI root.
    /// </summary>
    void ProcessReadyButton(GameObject go)
    {
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);

        GlobalPvPItemReadyController.Instance(StageUIManager.GetSharedInstance().transform);
    }

    /// <summary>
    /// Opens item preparation under this panel's parent.
    /// </summary>
    private void TicketZeroPopUpConfirm()
    {
        GlobalPvPItemReadyController.Instance(transform.parent);
    }

    /// <summary>
    /// Handles the OK button and the season-end popup; sender may be null.
    /// </summary>
    void ProcessCloseStagePlay(GameObject sender)
    {
        // An active recovery button at exit means the player left without buying the key back,
        // which is logged as a "Key Recover" false event.
        if (_starRecoverButton.gameObject.activeInHierarchy == true)
        {
            Debug.Log("PvP : Key Recover - false");
            Analytics.CustomEvent("PvP", new Dictionary<string, object>{
                { "Key Recover", false},
            });
        }

        // Leaves to the PvP scene; the button sound is played after this call.
        GamePlayManager.Instance.GameOut(SceneType.Pvp);

        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
    }

    /// <summary>
    /// Recovery button: plays the click sound and shows the cost popup.
    /// </summary>
    void ProcessStarRecoverButton(GameObject go)
    {
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
        RetryLoseSavePopUP();
    }

    /// <summary>
    /// Shows the buy-back cost popup; grades 8 and above pay in coins, lower grades pay in gems.
    /// YesNoBuy receives the answer.
    /// </summary>
    void RetryLoseSavePopUP()
    {
        PvPInfo tempData = UserInformationManager.GetSharedInstance().GetPvpInfo();
        int gemRequire = 0;

        // Cost table: grade 8 and above 1000 coins, grade 1 five gems, grades 2–5 three gems,
        // grades 6–7 one gem. Other grades fall through with a cost of 0.
        if (tempData.GetGrade() >= 8)
        {
            gemRequire = 1000;
            PopUpController.BuyInstance(transform.parent, 4, TextManager.Instance.GetText("PVP_RESULT_REGAIN_TITLE"),
                                    TextManager.Instance.GetText("PVP_RESULT_REGAIN_BODY"), GlobalTopGoodController.GoodsType.Coin, gemRequire, YesNoBuy);
        }
        else
        {
            if (tempData.GetGrade() == 1)
            {
                gemRequire = 5;
            }
            else if (tempData.GetGrade() > 1 && tempData.GetGrade() < 6)
            {
                gemRequire = 3;
            }
            else if (tempData.GetGrade() > 5 && tempData.GetGrade() < 8)
            {
                gemRequire = 1;
            }
            PopUpController.BuyInstance(transform.parent, 4, TextManager.Instance.GetText("PVP_RESULT_REGAIN_TITLE"),
                                  TextManager.Instance.GetText("PVP_RESULT_REGAIN_BODY"), GlobalTopGoodController.GoodsType.Gem, gemRequire, YesNoBuy);
        }
    }

    /// <summary>
    /// Proceeds only when the popup returns true; a refusal leaves the recovery button available.
    /// </summary>
    private void YesNoBuy(bool isto)
    {
        if (isto)
        {
            LoseSaveComplete();
        }
    }

    /// <summary>
    /// Rechecks the wallet against the same cost table as RetryLoseSavePopUP before sending the
    /// buy-back request.
    /// </summary>
    private void LoseSaveComplete()
    {
        PvPInfo tempdata = UserInformationManager.GetSharedInstance().GetPvpInfo();

        int tempgem = UserInformationManager.GetSharedInstance().GetWallet().GetGem();
        // The result code selects the action: 0 sends the request, 1 opens the gem shop, 2 opens
        // the coin shop.
        int whatType = 0; //0은 잼충분 1은 잼부족 2은 코인부족

        // Coin path for grade 8 and above. Example: 999 coins gives 2, 1000 coins gives 0.
        if (tempdata.GetGrade() >= 8)
        {
            if (UserInformationManager.GetSharedInstance().GetWallet().GetCoin() >= 1000)
            {
                whatType = 0;
            }
            else
            {
                whatType = 2;
            }
        }
        else
        {
            string temp = StageTextScirptController.Instance.GetTextIndex(148);
            if (tempdata.GetGrade() == 1)
            {
                if (tempgem >= 5)
                {
                    whatType = 0;
                }
                else
                {
                    whatType = 1;
                }
            }
            else if (tempdata.GetGrade() > 1 && tempdata.GetGrade() < 6)
            {
                if (tempgem >= 3)
                {
                    whatType = 0;
                }
                else
                {
                    whatType = 1;
                }
            }
            else if (tempdata.GetGrade() > 5 && tempdata.GetGrade() < 8)
            {
                if (tempgem >= 1)
                {
                    whatType = 0;
                }
                else
                {
                    whatType = 1;
                }
            }
        }

        // Grades outside every listed range leave the code at 0 and go straight to the request.
        if (whatType == 0)
        {
            RegainStar();
        }
        else if (whatType == 1)
        {
            // Short funds open the matching shop tab instead of a request, so the player must
            // press Recovery again after buying.
            GlobalGoodShopController temp = GlobalGoodShopController.Instance(transform.parent, GlobalGoodShopController.GlobalGoodShopType.Gem, 0);
        }
        else if (whatType == 2)
        {
            GlobalGoodShopController.Instance(transform.parent, GlobalGoodShopController.GlobalGoodShopType.Coin, 0);
        }

    }

    /// <summary>
    /// Asks the server to restore the lost key; on success it swaps the buttons, locks both,
    /// refreshes PvP info and plays the recovery effect.
    /// </summary>
    private void RegainStar()
    {
        WebServerManagerInstance serverManger = WebServerManagerInstance.Instance();

        WebServerManagerInstance.RequstDelegate requstDelegateRequst = delegate ()
        {
            WebProtocol.ToServer.PvPRegainStar request = new WebProtocol.ToServer.PvPRegainStar();
            return request;
        };

        WebServerManagerInstance.ResponseDelegate responseDelegateRequst = delegate (WebProtocol.Response _response)
        {
            WebProtocol.ToClient.PvPRegainStar response = _response as WebProtocol.ToClient.PvPRegainStar;

            if (response.code == 0)
            {
                // Recovery is done, so Ready replaces the recovery button; the rest of the effect
                // runs after the next refresh.
                _readyButton.gameObject.SetActive(true);
                _starRecoverButton.gameObject.SetActive(false);
                // Both buttons stay disabled until SaveKeyEffect finishes, so the panel cannot be
                // left mid-animation.
                _readyButton.isEnabled = false;
                _confirmButton.isEnabled = false;

				Debug.Log("PvP : Key Recover - true");
				Analytics.CustomEvent("PvP", new Dictionary<string, object>{
					{ "Key Recover", true},
				});
				
                // The false flag makes the refresh response call LoseSaveConfirm(true), which
                // starts SaveKeyEffect with the restored key count.
                GetPvPInfo(false);

                if (GlobalTopGoodController.GetInstance() != null)
                {
                    GlobalTopGoodController.GetInstance().UpdateMoney();
                }
            }
            else
            {
                // Failures retry the buy-back through RetryRegainStarConnect.
                if (!WebProtocolErrorManager.ManagingWebWebProtocolError(transform.parent, response.code, RetryRegainStarConnect))
                {
                    PopUpController.InstanceUnknownError(transform.parent);
                }
            }
        };

        bool successRequst = serverManger.AsyncProcess(requstDelegateRequst, responseDelegateRequst);

        if (successRequst == false)
        {
            // 작업 비였음
            ProtocolProgressManager.GetSharedInstance(transform.parent).End();

            PopUpController.Instance(transform.parent, TextManager.Instance.GetText("ERR_POP_TITLE_NETWORK_ERROR"),
                                        StageTextScirptController.Instance.GetTextIndex(66), false, RetryRegainStarConnect);
        }
    }
    /// <summary>
    /// Adapter that matches the popup callback signature and resends the buy-back request.
    /// </summary>
    private void RetryRegainStarConnect(bool isBool)
    {
        RegainStar();
    }

    /// <summary>
    /// Takes a result code; 0 marks success, and any other code goes to the shared error manager.
    /// </summary>
    private void LoseSaveEventEnd(int issuccess)
    {
        Debug.Log("LoseCancle Code: " + issuccess);

        // On success the buttons swap and the wallet is charged locally with the same cost table
        // as the popup.
        if (issuccess == 0)
        {
            _readyButton.gameObject.SetActive(true);
            _starRecoverButton.gameObject.SetActive(false);
            // 코인(그램) 소모

            PvPInfo tempdata = UserInformationManager.GetSharedInstance().GetPvpInfo();
            // Amounts are passed negative so AddGoods subtracts them: 1000 coins, or 5, 3 or 1
            // gems by grade.
            if (tempdata.GetGrade() >= 8)
            {
                UserInformationManager.GetSharedInstance().GetWallet().AddGoods(Common.WalletItemType.Coin, -1000);
            }
            else if (tempdata.GetGrade() == 1)
            {

                UserInformationManager.GetSharedInstance().GetWallet().AddGoods(Common.WalletItemType.Gem, -5);
            }
            else if (tempdata.GetGrade() > 1 && tempdata.GetGrade() < 6)
            {

                UserInformationManager.GetSharedInstance().GetWallet().AddGoods(Common.WalletItemType.Gem, -3);
            }
            else if (tempdata.GetGrade() > 5 && tempdata.GetGrade() < 8)
            {

                UserInformationManager.GetSharedInstance().GetWallet().AddGoods(Common.WalletItemType.Gem, -1);
            }

            // The notice popup's confirm leads to LoseSaveConfirm and the key effect.
            PopUpController.Instance(transform.parent, TextManager.Instance.GetText("PVPNOTICE_TITLE"),
                            StageTextScirptController.Instance.GetTextIndex(152), false, LoseSaveConfirm);
            if (GlobalTopGoodController.GetInstance() != null)
            {
                GlobalTopGoodController.GetInstance().UpdateMoney();
            }
        }
        else
        {
            // Error retries go through RetryPayLoseCancle, which reruns the wallet check.
            if (!WebProtocolErrorManager.ManagingWebWebProtocolError(transform.parent, issuccess, RetryPayLoseCancle))
            {
                PopUpController.InstanceUnknownError(transform.parent);
            }
        }
    }

    /// <summary>
    /// Starts the recovery effect only on a true answer.
    /// </summary>
    private void LoseSaveConfirm(bool isto)
    {
        if (isto)
        {
            StartCoroutine(SaveKeyEffect());
        }
    }

    /// <summary>
    /// Plays the key recovery effect on the restored key's position after a one-second pause,
    /// updates the display, then unlocks the buttons.
    /// </summary>
    private IEnumerator SaveKeyEffect()
    {
        yield return new  WaitForSeconds(1f);

        PvPInfo tempData = UserInformationManager.GetSharedInstance().GetPvpInfo();

        // Below grade 1 the effect targets the slot at the refreshed count minus one, the restored
        // key; grade 1 targets the rank panel's key icon.
        if (tempData.GetGrade() != 1)
        {
            _fxRecoverKeyObject.transform.position = _starSprite[tempData.GetGradeStar() - 1].transform.position;
        }
        else
        {
            _fxRecoverKeyObject.transform.position = _1stGradeObject.transform.FindChild("Sprite_Key").transform.position;
        }
        _fxRecoverKeyObject.SetActive(true);

        // Waits 3 seconds for the effect before lighting the slot.
        yield return new WaitForSeconds(3f);

        AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/pvp/Pmg_e_keyget", 1.0f);
        _fxRecoverKeyObject.SetActive(false);

        if (tempData.GetGrade() != 1)
        {
            // Relights the restored slot and updates the next-rank text for the refreshed count.
            _starSprite[tempData.GetGradeStar() - 1].spriteName = "img_grade_star_01";
            _NextRankLabel.text = GetNextStarString(tempData.GetGrade(), tempData.GetGradeStar());
        }
        else
        {
            _1stGradeObject.transform.FindChild("Label_Num").GetComponent<UILabel>().text = "x" + tempData.GetGradeStar();
        }

        // Re-enables both buttons disabled in RegainStar.
        _readyButton.isEnabled = true;
        _confirmButton.isEnabled = true;
    }

    private void RetryPayLoseCancle(bool isk)
    {
        LoseSaveComplete();
    }

    /// <summary>
    /// Returns the next-grade hint text for a grade and current key count; the text index drops by
    /// one per key held until it reaches 198. Example: grade 6 with 1 key gives index 199.
    /// </summary>
    public string GetNextStarString(int grade, int count)
    {
        string starText = string.Empty;

        // Grades 10 and above always use index 198 regardless of count.
        if (grade >= 10)
        {
            starText = StageTextScirptController.Instance.GetTextIndex(198);
        }
        else if (grade >= 8 && grade <= 9)
        {
            if (count == 0)
            {
                starText = StageTextScirptController.Instance.GetTextIndex(199);
            }
            else
            {
                starText = StageTextScirptController.Instance.GetTextIndex(198);
            }
        }
        else if (grade >= 6 && grade <= 7)
        {
            if (count == 0)
            {
                starText = StageTextScirptController.Instance.GetTextIndex(200);
            }
            else if (count == 1)
            {
                starText = StageTextScirptController.Instance.GetTextIndex(199);
            }
            else
            {
                starText = StageTextScirptController.Instance.GetTextIndex(198);
            }
        }
        else if (grade >= 4 && grade <= 5)
        {
            if (count == 0)
            {
                starText = StageTextScirptController.Instance.GetTextIndex(201);
            }
            else if (count == 1)
            {
                starText = StageTextScirptController.Instance.GetTextIndex(200);
            }
            else if (count == 2)
            {
                starText = StageTextScirptController.Instance.GetTextIndex(199);
            }
            else
            {
                starText = StageTextScirptController.Instance.GetTextIndex(198);
            }
        }
        else if (grade >= 2 && grade <= 3)
        {
            // Grades 2–3 start at index 234 with no keys, then 201, 200, 199, and 198 for four or
            // more.
            if (count == 0)
            {
                starText = StageTextScirptController.Instance.GetTextIndex(234);
            }
            else if (count == 1)
            {
                starText = StageTextScirptController.Instance.GetTextIndex(201);
            }
            else if (count == 2)
            {
                starText = StageTextScirptController.Instance.GetTextIndex(200);
            }
            else if (count == 3)
            {
                starText = StageTextScirptController.Instance.GetTextIndex(199);
            }
            else
            {
                starText = StageTextScirptController.Instance.GetTextIndex(198);
            }
        }
        // Grade 1 and grades below 2 match no branch and return an empty string.
        return starText;
    }

    /// <summary>
    /// Slots per grade: 10 and above have 1, 8–9 have 2, 6–7 have 3, 4–5 have 4, and everything
    /// else, including 1–3, has 5.
    /// </summary>
    public int GetStarCount(int grade)
    {
        int tempCount = 0;

        // The ranges match the slot layouts in SetRankUp and SetGrade, which place exactly this
        // many slots.
        if (grade >= 10)
        {
            tempCount = 1;
        }
        else if (grade >= 8 && grade <= 9)
        {
            tempCount = 2;
        }
        else if (grade >= 6 && grade <= 7)
        {
            tempCount = 3;
        }
        else if (grade >= 4 && grade <= 5)
        {
            tempCount = 4;
        }
        else
        {
            tempCount = 5;
        }

        return tempCount;
    }
}
