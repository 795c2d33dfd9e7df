/*
 * Shows the PvP matchmaking screen: the player's own panel is filled in Start, while the opponent
 * panel waits off to the side until a match is reported. Instance builds the screen from a prefab
 * when none exists, and Awake parents it under the UI root and caches its widgets, so every later
 * method relies on those cached references. While waiting, FixedUpdate counts down the wallet's
 * heart refill timer and rotates tips, and the cancel button or back key cancels the search and
 * destroys the screen. EnemySearchingComplete fills the opponent panel, spends a heart, locks out
 * cancelling and runs the coroutine that plays the versus effect, slides the opponent in and loads
 * the play scene.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections;
using System.Collections.Generic;


public class PvPGameLoadingContoller : MonoBehaviour
{
    /// <summary>
    /// Set only by the Instance getter. After Destroy, Unity's overloaded null check makes it
    /// compare equal to null, so the next Instance call builds a fresh screen.
    /// </summary>
    private static PvPGameLoadingContoller _instance;

    private UISprite _myCharacterSprite;
    private UISprite _enemySprite;
    private GameObject _myCharacterInforObject;
    private GameObject _enemyInforObject;
    private float _myCharacterOriginPosx;
    /// <summary>
    /// The opponent panel's prefab x, saved before Awake pushes the panel to x 800, so
    /// DelayGameLoadingComplete can ease it back to this spot.
    /// </summary>
    private float _enemyCharacterOriginPosx;
    private GameObject _blackBoard;
    private GameObject _SearchingTextObject;
    private GameObject _CancelButtonObject;
    private GameObject _vsGameObject;
    private GameObject _questionObject;

    private UILabel _pvpTipLabel;
    /// <summary>
    /// Seconds accumulated since the last tip change; a tip switches once this passes _tipMaxTime.
    /// </summary>
    private float _tiptimer;
    private int _tipcurrentIndex;
    private float _tipMaxTime = 3.0f;
    /// <summary>
    /// Filled by TextManager in Awake and read by index straight away, so it must hold at least one
    /// tip.
    /// </summary>
    private List<string> textList = new List<string>();

    
    // for Heart
    private UILabel _ticketcountlabel;
    private UILabel _ticketTimeLabel;
    
    public static PvPGameLoadingContoller Instance
    {
        get
        {
            if (_instance == null)
            {
                // On an active object, AddComponent runs Awake at once, so the widget lookups are
                // done before Instance returns.
                GameObject go =
                    Instantiate(Resources.Load("Prefabs/02_UI_PVP/UI_PVP_Loading")) as GameObject;
                _instance = go.AddComponent<PvPGameLoadingContoller>();
            }

            return _instance;
        }
    }
    
    /// <summary>
    /// Returns the current screen or null and never creates one, so callers can check for the
    /// screen without spawning it.
    /// </summary>
    public static PvPGameLoadingContoller GetSharedInstance()
    {
        return _instance;
    }

    void Awake()
    {
        // Setting the parent keeps the world transform and changes the relative scale, so
        // localScale is set back to one on the next line. A GameObject named "UI Root" must exist
        // in the scene.
        transform.parent = GameObject.Find("UI Root").transform;

        transform.localScale = Vector3.one;
        _myCharacterInforObject = transform.FindChild("Player_01_Info").gameObject;
        _enemyInforObject = transform.FindChild("Player_02_Info").gameObject;
        
        _myCharacterSprite = _myCharacterInforObject.transform.FindChild("Player_01").GetComponent<UISprite>();
        _enemySprite = _enemyInforObject.transform.FindChild("Player_02").GetComponent<UISprite>();
        
        _myCharacterOriginPosx = _myCharacterInforObject.transform.localPosition.x;
        _enemyCharacterOriginPosx = _enemyInforObject.transform.localPosition.x;
        
        // Runs after the origin x is captured; capturing it afterwards would store 800 and make
        // the later slide-in move nowhere.
        _enemyInforObject.transform.SetLocalPositionX(800.0f);

        _blackBoard = transform.FindChild("BlackBoard").gameObject;
        
        _SearchingTextObject = transform.FindChild("Label_Searching").gameObject;
        _CancelButtonObject = transform.FindChild("Button_Cancel").gameObject;
        _questionObject = transform.FindChild("Questionmark").gameObject;
        // The cancel click and the back key both end in OnWaitCancel.
        UIEventListener.Get(_CancelButtonObject).onClick += OnWaitCancel;

        _vsGameObject = transform.FindChild("fx_Versus").gameObject;
        
        // Tip
        TextManager.Instance.GetPvpTipList(ref textList);
        // Random.Range with int bounds excludes the upper bound, so with 4 tips the first tip
        // shown is index 0, 1, 2 or 3.
        _tipcurrentIndex = Random.Range(0, textList.Count);
        _pvpTipLabel = transform.FindChild("Pvp_Tip/Label").GetComponent<UILabel>();
        _pvpTipLabel.text = textList[_tipcurrentIndex];
        
        _ticketcountlabel = transform.FindChild("Top_Goods/Sprite_HeartBg/Sprite_Heart/Label").GetComponent<UILabel>();
        _ticketTimeLabel = transform.FindChild("Top_Goods/Sprite_HeartBg/Label_HeartTime").GetComponent<UILabel>();
        _ticketcountlabel.text = UserInformationManager.GetSharedInstance().GetWallet().GetHeart().ToString();

        // With a gold ticket, the heart sprite is swapped for a gold-ticket sprite moved to x -77,
        // and the refill countdown label is hidden.
        if(UserInformationManager.GetSharedInstance().GetPvpInfo().PVPTicketType == PvPTicketType.GOLD)
        {
            UISprite ticketSprite = transform.FindChild("Top_Goods/PvpTicket/TicketSprite").GetComponent<UISprite>();
            ticketSprite.spriteName = "img_goldticket_small";
            ticketSprite.MakePixelPerfect();
            ticketSprite.transform.SetLocalPositionX(-77.0f);
            _ticketcountlabel.text = UserInformationManager.GetSharedInstance().GetWallet().GetHeart().ToString();
            _ticketTimeLabel.gameObject.SetActive(false);
        }
        
    }

	// Use this for initialization
	void Start ()
    {
        // Fades the black backdrop to full alpha over 0.5 seconds while the player's own panel is
        // filled.
        TweenAlpha.Begin(_blackBoard, 0.5f, 1.0f);
        WaitBattlePeople();
        
        // Registers the back key. OnWaitCancel removes it again, and EnemySearchingComplete clears
        // all back events once cancelling is no longer allowed.
        AndroidBackButtonManager.GetSharedInstance().SetBackButtonEvent(BackButtonEvent);               
    }
	
	/// <summary>
	/// Inside FixedUpdate, Time.deltaTime returns the fixed timestep, so the countdown moves by
	/// that step on each physics tick. The timer value lives in the wallet, so it keeps its value
	/// when this screen is destroyed.
	/// </summary>
	void FixedUpdate ()
    {
        // Heart
        float a = UserInformationManager.GetSharedInstance().GetWallet().GetHeartTimer();
        
        // The wallet timer runs only below five hearts. At five, nothing here changes and the
        // label keeps its last text.
        if (UserInformationManager.GetSharedInstance().GetWallet().GetHeart() < 5)            
        {
            if (a > 0.0f)
            {
                a -=  Time.deltaTime;
                UserInformationManager.GetSharedInstance().GetWallet().SetHeartTimer(a);
                // Formats seconds as mm:ss from whole minutes and the remainder: a = 125.4 gives 2
                // and 5, shown as "02:05".
                _ticketTimeLabel.text = string.Format("{0:D2}:{1:D2}", (int)(a / 60), (int)(a % 60));                
            }
            else
            {
                // A timer at or below zero grants one heart.
                UserInformationManager.GetSharedInstance().GetWallet().AddHeart();
                _ticketcountlabel.text = UserInformationManager.GetSharedInstance().GetWallet().GetHeart().ToString();
                
                if(UserInformationManager.GetSharedInstance().GetWallet().GetHeart() == 5)
                {
                    _ticketTimeLabel.text = "FULL";
                }
                else 
                {
                    // Restarts the countdown at 1800 seconds minus this tick, so the label shows
                    // "29:59" at once.
                    a = (1800.0f - Time.deltaTime);
                    UserInformationManager.GetSharedInstance().GetWallet().SetHeartTimer(a);
                    _ticketTimeLabel.text = string.Format("{0:D2}:{1:D2}", (int)(a / 60), (int)(a % 60));                
                }
            }
        }

        _tiptimer += Time.deltaTime;
        // Uses a strict greater-than on 3 seconds. Resetting to zero drops whatever fraction ran
        // past 3.
        if (_tiptimer > _tipMaxTime)
        {
            _tiptimer = 0.0f;

            _tipcurrentIndex++;
            // Wraps from the last tip back to the first.
            if (_tipcurrentIndex >= textList.Count)
            {
                _tipcurrentIndex = 0;
            }
            _pvpTipLabel.text = textList[_tipcurrentIndex];
        }

    }
    
    /// <summary>
    /// go is not used, so BackButtonEvent can pass null. The cancel request goes to
    /// GlobalPvPItemReadyController only when one exists. The back handler is removed before
    /// Destroy so the back key does not call into a destroyed screen.
    /// </summary>
    public void OnWaitCancel(GameObject go)
    {
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
        if (GlobalPvPItemReadyController.GetInstance() != null)
        {
            GlobalPvPItemReadyController.GetInstance().CancelPvPGame();
        }
        AndroidBackButtonManager.GetSharedInstance().RemoveBackButtonEvent(BackButtonEvent);
        Destroy(gameObject);
    }

    private void BackButtonEvent() {
        this.OnWaitCancel(null);
    }

    /// <summary>
    /// Starts the loading coroutine on its own, without SetCharacterInfo and without hiding the
    /// cancel controls.
    /// </summary>
    void LoadStage()
    {
        StartCoroutine(DelayGameLoadingComplete());
        
    }

    /// <summary>
    /// With the tutorial branch, the scene load starts 2 + 0.3 + 2 = 4.3 seconds after this begins;
    /// without it, 2.3 seconds.
    /// </summary>
    private IEnumerator DelayGameLoadingComplete()
    {
        // The define value is cast to string. Any value that does not contain "PVPTUTORIAL_NO"
        // plays the heart-use effect and adds a 2-second wait first.
        if(!((string)DefineManager.Instance().GetDefine(DefineType.PVPINGAMETUTORIAL)).Contains("PVPTUTORIAL_NO"))
        {
            GameObject effect = Instantiate(Resources.Load("Prefabs/00_UI_New/UI_UseHeart")) as GameObject;
            // Parenting the effect under this screen means it goes away when the screen is
            // destroyed.
            effect.transform.parent = transform;
            effect.transform.localScale = Vector3.one;
    		
            if (UserInformationManager.GetSharedInstance().GetPvpInfo().PVPTicketType == PvPTicketType.HEART)
            {
                yield return new WaitForSeconds(2.0f);
            }
            else
            {
                // For non-heart tickets, the ticket display is hidden before the same 2-second
                // wait.
                transform.FindChild("Top_Goods/PvpTicket").gameObject.SetActive(false);
                yield return new WaitForSeconds(2.0f);
            }
        }

        _vsGameObject.GetComponent<Animation>().Play("fx_vs_matching");
        AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/pvp/Pmg_e_matching", 1.0f);
        // A short pause lets the versus effect start before the opponent panel moves.
        yield return new WaitForSeconds(0.3f);

        // Eases the opponent panel from x 800 back to its saved origin x, at y -83, over 0.5
        // seconds.
        TweenManager.GetSharedInstance().PositionEase(_enemyInforObject,
                                                      TweenManager.EaseType.EaseOutQuad,
                                                      new Vector3(_enemyCharacterOriginPosx, -83.0f, 0.0f),
                                                      0.5f,
                                                      true, null);
        yield return new WaitForSeconds(2.0f);

        // Re-enables the main menu's TkUIManager just before the play scene load is requested.
        GlobalMainMenuManager.GetInstance().SetEnableTkUIManager(true);

        LoadingSceneManager.GetSharedInstance().LoadingScene (SceneType.Play, SceneType.Title);
        
        Debug.Log("Heart Use : Heart Use - PvP");
        // Records a PvP heart use in analytics after the load request.
        Analytics.CustomEvent("Heart Use",
            new Dictionary<string, object>
            {
                { "Heart", "PvP" },
            });  
    }

    /// <summary>
    /// Fills the player's own panel from UserInformationManager. SetCharacterInfo later applies the
    /// same badge, grade and rank rules to the opponent using the match data.
    /// </summary>
    void WaitBattlePeople()
    {
        // The selected costume index picks the CostumeInfo whose name is used directly as the
        // character sprite name.
        CostumeInfo costume = UserInformationManager.GetSharedInstance().GetCostumesInfo()[UserInformationManager.GetSharedInstance().GetSelectCostume()];
        _myCharacterSprite.spriteName = costume.GetName ();
        UILabel userName = _myCharacterInforObject.transform.FindChild("Sprite_Photo/User_Id").GetComponent<UILabel>();
        userName.text = UserInformationManager.GetSharedInstance().GetNickName();
        
        UISprite badge = _myCharacterInforObject.transform.FindChild("Badge").GetComponent<UISprite>();
        badge.spriteName = GetGradeSpriteName(UserInformationManager.GetSharedInstance().GetPvpInfo().GetGrade());
        // The 0.6 scale is applied after MakePixelPerfect, so the badge ends at 60% of the size
        // that call sets.
        badge.MakePixelPerfect();
        badge.transform.localScale = new Vector3(0.6f, 0.6f, 1.0f);
        
        UILabel garadeNum = _myCharacterInforObject.transform.FindChild("Sprite_Photo/Num").GetComponent<UILabel>();
        garadeNum.text = UserInformationManager.GetSharedInstance().GetPvpInfo().GetGrade().ToString();
        _myCharacterSprite.MakePixelPerfect();
        
        UILabel winCount = _myCharacterInforObject.transform.FindChild("Badge/Label").GetComponent<UILabel>();
        // The TEXT_LIST_203 text is used as a format string, with {0} receiving the win count.
        winCount.text = string.Format(TextManager.Instance.GetText("TEXT_LIST_203"), UserInformationManager.GetSharedInstance().GetPvpInfo().WinCount.ToString());

        UITexture my = _myCharacterInforObject.transform.FindChild("Sprite_Photo/Texture").GetComponent<UITexture>();

        // An empty URL disables the photo texture. A non-empty one enables it and hands it to
        // WebPicController to load.
        if (UserInformationManager.GetSharedInstance().GetProfileImageUrl().Length > 0)
        {
            my.enabled = true;
            WebPicController.GetSharedInstance().GetWebPic(UserInformationManager.GetSharedInstance().GetProfileImageUrl(), my);
        }
        else
        {
            my.enabled = false;
        }
        
        UILabel userRank = _myCharacterInforObject.transform.FindChild("Sprite_Photo/User_Rank").GetComponent<UILabel>();

        // A rank is shown only at grade 1 with a non-zero Ranking. Every other case shows the
        // PVP_NO_RANK text and hides the trophy.
        if(UserInformationManager.GetSharedInstance().GetPvpInfo().GetGrade() == 1 && UserInformationManager.GetSharedInstance().GetPvpInfo().Ranking != 0)
        {
            userRank.text = string.Format (TextManager.Instance.GetText("PVP_RANK_FORMAT"),UserInformationManager.GetSharedInstance().GetPvpInfo().Ranking);
            // Ranks above 100 are white with no trophy; ranks 1 to 100 are yellow.
            if(UserInformationManager.GetSharedInstance().GetPvpInfo().Ranking > 100)
            {
                userRank.color = Color.white;
                _myCharacterInforObject.transform.FindChild("Sprite_Photo/Sprite_Throphy").gameObject.SetActive(false);
                
            }
            else
            {
                userRank.color = Color.yellow;
                
                // Ranks 1 to 3 get a trophy sprite named by rank: Ranking 2 gives
                // "img_rank_pvp_2".
                if(UserInformationManager.GetSharedInstance().GetPvpInfo().Ranking < 4)
                {
                    UISprite trophy = _myCharacterInforObject.transform.FindChild("Sprite_Photo/Sprite_Throphy").GetComponent<UISprite>();
                    trophy.gameObject.SetActive(true);
                    trophy.spriteName = "img_rank_pvp_" + UserInformationManager.GetSharedInstance().GetPvpInfo().Ranking;
                    trophy.MakePixelPerfect();
                    trophy.transform.localScale = new Vector3(0.7f,0.8f,0.7f);
                }
                else
                {
                    _myCharacterInforObject.transform.FindChild("Sprite_Photo/Sprite_Throphy").gameObject.SetActive(false);
                }
            }
        }
        else
        {
            userRank.text = TextManager.Instance.GetText("PVP_NO_RANK");    
            _myCharacterInforObject.transform.FindChild("Sprite_Photo/Sprite_Throphy").gameObject.SetActive(false);                
        }
    }

    /// <summary>
    /// Reads the match list from PvPPlayManager and fills the opponent panel from every entry whose
    /// index differs from the player's. Each such entry overwrites the same widgets and spends a
    /// heart, so a list with one opponent spends exactly one.
    /// </summary>
    void SetCharacterInfo()
    {
        List<PvPUserInfo> infolist = PvPPlayManager.Instance.userinfo.info;

        print("infolist Count : " + infolist.Count);
        for (int i = 0; i < infolist.Count; i++)
        {
            PvPUserInfo info = infolist[i];
            // _idx is turned into a string to compare with the user index, and the entry matching
            // the player is skipped.
            if(info._idx.ToString() == UserInformationManager.GetSharedInstance().GetUserIndex())
            {
                continue;
            }

            // The opponent's costume value indexes the player's own costume table, so it must be a
            // valid index there.
            CostumeInfo costume = UserInformationManager.GetSharedInstance().GetCostumesInfo()[(int)info._costume];
            string character = "Costume " + costume.GetCostumeIndex();
            Debug.Log("Character : Selected Character - " + character);
            // Sends an analytics event naming the opponent's costume index.
            Analytics.CustomEvent("Character",
                new Dictionary<string, object>
                {
                    { "Selected Character", character },
                });
            _enemySprite.spriteName = costume.GetName ();
            UILabel userName = _enemyInforObject.transform.FindChild("Sprite_Photo/User_Id").GetComponent<UILabel>();
            userName.text = info._nickname;

            UISprite badge = _enemyInforObject.transform.FindChild("Badge").GetComponent<UISprite>();
            badge.spriteName = GetGradeSpriteName(info._grade);
            badge.MakePixelPerfect();
            badge.transform.localScale = new Vector3(0.6f, 0.6f, 1.0f);

            UILabel garadeNum = _enemyInforObject.transform.FindChild("Sprite_Photo/Num").GetComponent<UILabel>();
            garadeNum.text = info._grade.ToString();

            UITexture enemy = _enemyInforObject.transform.FindChild("Sprite_Photo/Texture").GetComponent<UITexture>();

            UILabel winCount = _enemyInforObject.transform.FindChild("Badge/Label").GetComponent<UILabel>();
            winCount.text = string.Format(TextManager.Instance.GetText("TEXT_LIST_203"), info._winCount.ToString());
                       
            // Spends a ticket as every heart spend does: the refill timer restarts only from five hearts.
            UserInformationManager.GetSharedInstance().GetWallet().UseHeart();
            _ticketcountlabel.text = UserInformationManager.GetSharedInstance().GetWallet().GetHeart().ToString();
            
            Debug.Log("info._kakaoPicUrl : " + info._kakaoPicUrl);
            // The picture URL is used only when it is non-empty and contains neither "???" nor
            // "false"; otherwise the photo texture is disabled.
            if (info._kakaoPicUrl.Length > 0 && !info._kakaoPicUrl.Contains("???") && !info._kakaoPicUrl.Contains("false"))
            {
                enemy.enabled = true;
                WebPicController.GetSharedInstance().GetWebPic(info._kakaoPicUrl, enemy);
            }
            else
            {
                enemy.enabled = false;
            }
            
            UILabel userRank = _enemyInforObject.transform.FindChild("Sprite_Photo/User_Rank").GetComponent<UILabel>();
            // Same rank rules as the player's panel: grade 1 with a non-zero rank shows the rank,
            // over 100 in white, 1 to 100 in yellow, 1 to 3 with a trophy.
            if(info._grade == 1 && info._Rank != 0)
            {
                userRank.text = string.Format (TextManager.Instance.GetText("PVP_RANK_FORMAT"),info._Rank);
                if(info._Rank > 100)
                {
                    userRank.color = Color.white;
                    _enemyInforObject.transform.FindChild("Sprite_Photo/Sprite_Throphy").gameObject.SetActive(false);
                    
                }
                else
                {
                    userRank.color = Color.yellow;
                    if(info._Rank == 0)
                    {
                        _enemyInforObject.transform.FindChild("Sprite_Photo/Sprite_Throphy").gameObject.SetActive(false);
                        userRank.gameObject.SetActive(false);
                    }
                    else if(info._Rank < 4)
                    {
                        UISprite trophy = _enemyInforObject.transform.FindChild("Sprite_Photo/Sprite_Throphy").GetComponent<UISprite>();
                        trophy.gameObject.SetActive(true);
                        trophy.spriteName = "img_rank_pvp_" + info._Rank;
                        trophy.MakePixelPerfect();
                        trophy.transform.localScale = new Vector3(0.7f,0.8f,0.7f);
                    }
                    else
                    {
                        _enemyInforObject.transform.FindChild("Sprite_Photo/Sprite_Throphy").gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                userRank.text = TextManager.Instance.GetText("PVP_NO_RANK");                
                _enemyInforObject.transform.FindChild("Sprite_Photo/Sprite_Throphy").gameObject.SetActive(false);                
            }
        }

        // The question mark is hidden once this runs, even when the list held no opponent entry.
        _questionObject.SetActive (false);
        _enemySprite.MakePixelPerfect ();
    }

    /// <summary>
    /// Gets the badge sprite name for a grade.
    /// </summary>
    /// <returns>The badge sprite name.</returns>
    /// <param name="rank">Grade.</param>
    private string GetGradeSpriteName(int  rank)
    {    
        // Grade 8–10 gives green, 6–7 bronze, 4–5 silver and 2–3 gold, so grade 5 gives
        // "img_badge_silver". Every other value, including 1, 0 and anything above 10, falls
        // through to the ranker badge.
        if (rank >= 8 && rank <= 10)
        {
            return "img_badge_green";
        }
        else if (rank >= 6 && rank <= 7)
        {
            return "img_badge_bronze";
        }
        else if (rank >= 4 && rank <= 5)
        {
            return "img_badge_silver";
        }
        else if (rank >= 2 && rank <= 3)
        {
            return "img_badge_gold";
        }
        
        return "img_badge_ranker";
    }

    #region Public Methods
    public void Show()
    {
    }      
    
    /// <summary>
    /// Called when the opponent is found. The opponent panel is filled and the heart spent first.
    /// Then the cancel controls are hidden and all back events cleared, so the match can no longer
    /// be cancelled, and then the loading coroutine starts.
    /// </summary>
    public void EnemySearchingComplete()
    {
        print("EnemySearching Complete");
        SetCharacterInfo();
        _SearchingTextObject.SetActive (false);
        _CancelButtonObject.SetActive (false);
        AndroidBackButtonManager.GetSharedInstance().ClearBackButtonEvent();
        StartCoroutine(DelayGameLoadingComplete());
    }
    #endregion
}
