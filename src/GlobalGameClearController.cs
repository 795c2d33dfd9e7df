/*
 * Shows the stage-clear popup, grants the clear reward and saves the result. Instance builds the
 * popup from a prefab, adds this component and stores the stage number before Start runs. Awake
 * wires the buttons and parks the panel off-screen. Start then pays out either the first-clear or
 * the replay reward, writes the clear rate and score, and slides the panel in. It also starts two
 * coroutines that light the earned stars and count the score up on the label. The Next, Close and
 * Android back buttons all leave for the main scene.
 */
using UnityEngine;
using System.Collections;
using System;
using Common;
using SimpleJSON;
using System.Collections.Generic;

public class GlobalGameClearController : SceneBehaviour
{
    private const string _prefabPath = "Prefabs/02_UI_InGame/UI_Clear";
    private const string _starEffectPath = "Prefabs/Effects/Effect_StageClearStar";
    private const string _starEffectPath2 = "Prefabs/Effects/Effect_StageClearStar2";

    private CallBuySuccess _callBuySuccess;

    private UIButton _closeButton;
    private UIButton _startButton;
    private UIButton _facebookButton;

    private UILabel _scoreNumLabel;
    private UILabel _bestScoreNumLabel;
    private UILabel _stageNumLabel;
    private UILabel _rewardLabel;
    private UISprite _backgroundSprte;
    private GameObject _tweenObject;

    private GameObject _bonusHeart;
    private GameObject _bonusCoin;

    /// <summary>
    /// One-based stage number. Clear infos are keyed zero-based, so stage 3 is looked up as key 2.
    /// </summary>
    private int _stageIndex;
    private int _score;

    private StagePlayResult _result;
    /// <summary>
    /// The left, centre and right stars. StarCoroutine lights the first GetClearRate() of them, so
    /// the clear rate must stay within 0 to 3.
    /// </summary>
    private UISprite[] _clearStarSprite = new UISprite[3];

    /// <summary>
    /// The most recently created popup, returned by GetSharedInstance.
    /// </summary>
    private static GlobalGameClearController _instance = null;

    /// <summary>
    /// Both formats group thousands, so a score of 12345 shows as 12,345; the score string also
    /// carries NGUI colour tags.
    /// </summary>
    private const string best_score_format_str = "Best Score {0:##,##}";
    private const string score_format_str = "[3d331d]Score [f82d12]{0:##,##}";

    public delegate void CallBuySuccess();

    /// <summary>
    /// AddComponent runs Awake at once, but Start only runs later. The stage index set here is
    /// therefore in place when Start reads it. A null parent creates nothing and returns null.
    /// </summary>
    public static GlobalGameClearController Instance(Transform t, int stageindex)
    {
        if (t == null)
        {
            return null;
        }

        GameObject obj = SceneBehaviour.AddStaticChild(t, _prefabPath);
        GlobalGameClearController controller = obj.AddComponent<GlobalGameClearController>();

        _instance = controller;
        _instance.SetStageIndex(stageindex);

        return controller;
    }

    public static GlobalGameClearController GetSharedInstance()
    {
        return _instance;
    }

    private void Awake()
    {
        // Every lookup below expects this exact child layout of the UI_Clear prefab; a missing
        // child throws here.
        _tweenObject = base.transform.FindChild("TweenObject").gameObject;
        _backgroundSprte = base.transform.FindChild("Background").GetComponent<UISprite>();
        _closeButton = _tweenObject.transform.FindChild("Button_Close").GetComponent<UIButton>();
        _startButton = _tweenObject.transform.FindChild("Button_Next").GetComponent<UIButton>();

        _scoreNumLabel = _tweenObject.transform.FindChild("Popup/Sprite_ScoreBg/Label_ScoreTxt").GetComponent<UILabel>();
        _bestScoreNumLabel = _tweenObject.transform.FindChild("Popup/Sprite_ScoreBg/Label_BestTxt").GetComponent<UILabel>();
        _stageNumLabel = _tweenObject.transform.FindChild("Popup/Label_Title").GetComponent<UILabel>();

        _bonusHeart = _tweenObject.transform.FindChild("Popup/Sprite_RewardBg/Sprite_Reward_01").gameObject;
        _bonusCoin = _tweenObject.transform.FindChild("Popup/Sprite_RewardBg/Sprite_Reward_02").gameObject;

        _clearStarSprite[0] = _tweenObject.transform.FindChild("Popup/Sprite_Star_L").GetComponent<UISprite>();
        _clearStarSprite[1] = _tweenObject.transform.FindChild("Popup/Sprite_Star_C").GetComponent<UISprite>();
        _clearStarSprite[2] = _tweenObject.transform.FindChild("Popup/Sprite_Star_R").GetComponent<UISprite>();

        // All stars start dark, and StarCoroutine switches on only the earned ones.
        for (int i = 0; i < 3; i ++)
        {
            _clearStarSprite[i].spriteName = "star_rank_s_off";
        }

        UIEventListener.Get(_closeButton.gameObject).onClick += ProcessCloseButton;
        UIEventListener.Get(_startButton.gameObject).onClick += ProcessNextButton;

        // The panel starts 1000 units above the centre so the tween in Start can ease it down to
        // zero.
        _tweenObject.transform.localPosition = new Vector3(0f, 1000f, 0f);
        _scoreNumLabel.text = "0";
        _bestScoreNumLabel.text = "0";

		// Members log the successful play to the web server; guests skip it.
		if(!UserInformationManager.GetSharedInstance().GetIsGuestMode())
			GamePlayManager.Instance.WebServerPlayLog(true);
    }

    // Use this for initialization
    private void Start()
    {
        // The score comes from the same play result that is saved at the end of Start.
        _score = UserInformationManager.GetSharedInstance().GetStagePlayResult().GetScore();
        
        // current stage is 1, stage data holds only the uncleared entry 0, play first, first clear bonus
        bool firstPlay = false;
        // On stage 1, an entry 0 with clear rate 0 (a guest's save, or the placeholder a member
        // with no clears gets from GetUserInfo) counts as a first play. This holds even though
        // the entry exists, so the first-clear branch below still pays out.
        if (_stageIndex == 1 && UserInformationManager.GetSharedInstance().GetStageClearInfos().ContainsKey(_stageIndex - 1) &&
            UserInformationManager.GetSharedInstance().GetStageClearInfos()[0].GetClearRate() == 0)
        {
            firstPlay = true;
        }

        GuestHeartManager.GetSharedInstance().LoadHeart();

        // A replay is a stage that already has a clear entry and is not the stage-1 first-play
        // case. It shows the higher of the new and previous score as best, hides the heart reward,
        // shifts the coin icon to fill the gap and pays 15 coins.
        if (UserInformationManager.GetSharedInstance().GetStageClearInfos().ContainsKey(_stageIndex - 1) && (firstPlay == false))
        {
            int _prevScore = UserInformationManager.GetSharedInstance().GetStageClearInfos()[_stageIndex - 1].GetClearScore();

            if (_score > _prevScore)
            {
                _bestScoreNumLabel.text = string.Format(best_score_format_str, _score);
            }
            else
            {
                _bestScoreNumLabel.text = string.Format(best_score_format_str, _prevScore);
            }

            _bonusHeart.SetActive(false);
            _bonusCoin.transform.localPosition = new Vector3(-20f, 0f, 0f);
            _bonusCoin.transform.GetComponentInChildren<UILabel>().text = "x15";
            // The one coin grant of a replay; ResultCoroutine only shows it on the top bar.
            UserInformationManager.GetSharedInstance().GetWallet().AddCoin(15);
			UserSaveDataManager.Instance.SaveWallet();
        }
        else
        {
            // First clear: the new score is the best. The player gets 1 heart and 100 coins, and
            // the wallet is saved at once.
            _bestScoreNumLabel.text = string.Format(best_score_format_str, _score);
            _bonusCoin.transform.GetComponentInChildren<UILabel>().text = "x100";
            UserInformationManager.GetSharedInstance().GetWallet().AddGoods(WalletItemType.Heart, 1);
            UserInformationManager.GetSharedInstance().GetWallet().AddCoin(100);
			UserSaveDataManager.Instance.SaveWallet(); 
            Debug.Log(UserInformationManager.GetSharedInstance().GetWallet().GetHeart());

            // Only guests, and only on every fifteenth stage (15, 30, 45…), get a roulette reward
            // rolled here.
            if (UserInformationManager.GetSharedInstance().GetIsGuestMode() && _stageIndex % 15 == 0)
            {
                SetRouletteTypes(_stageIndex);
            }
        }

        // The heart count is loaded before the reward branches and saved after them, so the heart
        // added on a first clear reaches the guest heart store.
        GuestHeartManager.GetSharedInstance().SaveHeart();

        _result = UserInformationManager.GetSharedInstance().GetStagePlayResult();
        // The result is written to the in-memory clear table (by one-based stage) and to save data
        // (by zero-based key). The game is then saved.
        UserInformationManager.GetSharedInstance().SetGlobalStageClearInfoData(_stageIndex, _result.GetClearRate(), _result.GetScore());
		UserSaveDataManager.Instance.SaveStageClear(_stageIndex - 1, _result.GetClearRate(), _result.GetScore());
		UserSaveDataManager.Instance.SaveGame(); 

        // Slides the panel from its parked position in Awake to the centre over 0.3 seconds.
        TweenManager.GetSharedInstance().PositionEase(_tweenObject, TweenManager.EaseType.EaseOutBack, Vector3.zero, 0.3f, true, null);

        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Popup);

        _stageNumLabel.text = "STAGE " + _stageIndex;
        // Both coroutines wait 0.3 seconds, matching the slide-in, then run side by side.
        StartCoroutine(StarCoroutine());
        StartCoroutine(ResultCoroutine());

        AndroidBackButtonManager.GetSharedInstance().SetBackButtonEvent(BackButtonEvent);
        Debug.Log("Add Android Back Button Event");
    }

    /// <summary>
    /// Rolls eight roulette entries and stores them as roulette reward slot 1. The four weight
    /// arrays hold 26 weights that add up to exactly 100, so each weight is a percent chance. The
    /// types and counts lists are built to the same 26 entries, so one rolled index picks a
    /// matching weight, type and count.
    /// </summary>
    private void SetRouletteTypes(int stageIndex)
    {
        // Define chances
        float[] gold10ChanceArray = new float[] { 7f, 7f, 7f, 7f, 7f, 7f, 5.5f, 5.5f, 4f, 4f, 3f, 3f, 3f, 2f };
        // Weights 14 to 18 share type 201, weight 19 is type 501, and weights 20 to 25 take their
        // types one by one from mixType.
        float[] item30ChanceArray = new float[] { 3f, 3f, 2f, 2f, 2f };
        float[] life5ChanceArray = new float[] { 3f };
        float[] item1200ChanceArray = new float[] { 3f, 2f, 2f, 2f, 2f, 2f };
        // These are type codes kept as floats and cast back to int when added to types.
        float[] mixType = new float[] { 303, 301, 304, 305, 302, 306 };

        System.DateTime today = System.DateTime.UtcNow;
        // Reseeds Unity's shared generator with the current millisecond, 0 to 999.
        UnityEngine.Random.seed = today.Millisecond;

        List<float> chances = new List<float>();
        AddChanceArrayForList(chances, gold10ChanceArray);
        AddChanceArrayForList(chances, item30ChanceArray);
        AddChanceArrayForList(chances, life5ChanceArray);
        AddChanceArrayForList(chances, item1200ChanceArray);

        // Define types
        List<int> types = new List<int>();
        // This gives 14 entries of type 101, 5 of type 201 and 1 of type 501, followed by the 6
        // mixType codes: 26 types in all.
        AddIntArrayForList(types, gold10ChanceArray.Length, 101);
        AddIntArrayForList(types, item30ChanceArray.Length, 201);
        AddIntArrayForList(types, life5ChanceArray.Length, 501);
        for (int i = 0; i < mixType.Length; i++)
        {
            types.Add((int)mixType[i]);
        }

        // Define counts
        List<float> counts = new List<float>();
        // Every thirtieth stage uses the first count table, other multiples of 15 use the second.
        // For example, stage 30 pays gold from 150 to 2000, while stage 15 or 45 pays from 300 to
        // 3000.
        if (stageIndex % 30 == 0)
        {
            float[] gold10Counts = new float[] { 150, 200, 250, 300, 350, 400, 450, 500, 700, 750, 900, 1000, 1500, 2000 };
            float[] item30Counts = new float[] { 2, 3, 5, 7, 10 };

            AddChanceArrayForList(counts, gold10Counts);
            AddChanceArrayForList(counts, item30Counts);
            // The seven entries for the single life type and the six mix types all get a count of
            // 1, bringing the count list to 26.
            for (int i = 0; i < mixType.Length + 1; i++)
            {
                counts.Add(1f);
            }
        }
        else
        {
            float[] gold10Counts = new float[] { 300, 350, 400, 450, 500, 550, 700, 800, 900, 1000, 1500, 2000, 2500, 3000 };
            float[] item30Counts = new float[] { 3, 5, 7, 8, 10 };

            AddChanceArrayForList(counts, gold10Counts);
            AddChanceArrayForList(counts, item30Counts);
            for (int i = 0; i < mixType.Length + 1; i++)
            {
                counts.Add(1f);
            }
        }

        // Selection
        Dictionary<int, int> selectedTypeCount = new Dictionary<int, int>();
        JSONClass slot1 = new JSONClass();

        // Each type may appear at most twice. A roll that would make a third copy is discarded and
        // i is stepped back so the slot is rolled again. With nine distinct types the eight slots
        // can always be filled.
        for (int i = 0; i < 8; i++)
        {
            // The int overload excludes the upper bound, so seed is 1 to 99.
            int seed = UnityEngine.Random.Range(1, 100);
            int selected = GetIndexFromChanceList(seed, chances);

            int selectedType = types[selected];
            int selectedCount = (int)counts[selected];

            if (selectedTypeCount.ContainsKey(selectedType) && selectedTypeCount[selectedType] == 2)
            {
                i--;
                continue;
            }
            else
            {
                if (!selectedTypeCount.ContainsKey(selectedType))
                {
                    selectedTypeCount[selectedType] = 1;
                }
                else
                {
                    selectedTypeCount[selectedType]++;
                }

                JSONClass data = new JSONClass();
                data["type"] = selectedType.ToString();
                data["count"] = selectedCount.ToString();

                // Each accepted roll is appended as a {type, count} object, both values as
                // strings.
                slot1.Add(data);
            }
        }

        UserInformationManager.GetSharedInstance().SetRouletteReward(slot1, 1);
    }

    private void AddChanceArrayForList(List<float> chances, float[] chance)
    {
        for (int i = 0; i < chance.Length; i++)
        {
            chances.Add(chance[i]);
        }
    }

    private void AddIntArrayForList(List<int> list, int count, int type)
    {
        for (int i = 0; i < count; i++)
        {
            list.Add(type);
        }
    }

    /// <summary>
    /// Walks the cumulative weights and returns the first index whose running total reaches seed.
    /// For seed 45, indices 0 to 5 add up to 42 and index 6 brings the total to 47.5, so it returns
    /// 6: type 101 with 450 or 700 gold. If the weights never reach seed it falls back to index 0.
    /// </summary>
    private int GetIndexFromChanceList(int seed, List<float> chances)
    {
        float percentage = 0f;
        for (int i = 0; i < chances.Count; i++)
        {
            percentage += chances[i];
            if (percentage >= seed)
            {
                return i;
            }
        }

        return 0;
    }

    public void SetStageIndex(int index)
    {
        _stageIndex = index;
    }

    IEnumerator ResultCoroutine()
    {
        // Waits for the panel slide-in before refreshing the top bar and counting the score.
        yield return new WaitForSeconds(0.3f);

        // The coins were granted and saved in Start; the top bar only shows the wallet.
        if(GlobalTopGoodController.GetInstance() != null)
        {
            GlobalTopGoodController.GetInstance().UpdateMoney();
        }

        print("Score :" + _score);
        // Counting finishes before the final 0.2-second wait, so this coroutine ends last.
        yield return StartCoroutine(CountScore(_score, _scoreNumLabel, score_format_str));

        yield return new WaitForSeconds(0.2f);
    }

    IEnumerator StarCoroutine()
    {

        yield return new WaitForSeconds(0.3f);

        // Lights one star per clear-rate point, each with two effects and a sound, half a second
        // apart.
        for (int i = 0; i < _result.GetClearRate(); i++)
        {
            _clearStarSprite[i].spriteName = "star_rank_s";
            AddChild(_starEffectPath, _clearStarSprite[i].transform);
            AddChild(_starEffectPath2, _clearStarSprite[i].transform);
			AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/resuseSE/Pmg_e_playstarget",1.0f);
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Counts the label up from 0 in steps of about one hundredth of the score, one step per frame.
    /// For example, 2550 rises by 25 per frame, and 50 rises by 1. Any key press stops the count
    /// early. The label is then set to the exact score, which also corrects a last step that
    /// overshoots. A score of 0 skips the loop.
    /// </summary>
    IEnumerator CountScore(int score, UILabel scoreLabel, string fontScoreString = "")
    {
        int count = 0;
        int deltaScorePerFrame = (score / 100 == 0) ? 1 : score / 100;

        while (count < score)
        {
            if (Input.anyKeyDown)
            {
                break;
            }

            count += deltaScorePerFrame;
            scoreLabel.text = string.Format(fontScoreString, count);

            yield return null;
        }

        scoreLabel.text = string.Format(fontScoreString, score);

        yield return new WaitForSeconds(0.3f);
    }

    // Update is called once per frame
    private void Update()
    {

    }

    /// <summary>
    /// Pauses the background music that belongs to the current game type, then returns to the main
    /// scene. Unlike Close, it leaves the Android back button event registered.
    /// </summary>
    private void ProcessNextButton(GameObject obj)
    {
        if (GamePlayManager.Instance.GetGameType() == GameType.Stage)
			UISoundManager.GetShardInstance().PauseBackgroundMusic(UISoundManager.BGMType.StageClear);
		else if (GamePlayManager.Instance.GetGameType() == GameType.PVE)
			UISoundManager.GetShardInstance().PauseBackgroundMusic(UISoundManager.BGMType.PVEScene);
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
        GamePlayManager.Instance.GameOut(SceneType.Main);
    }

    private void ProcessCloseButton(GameObject obj)
    {
        if (GamePlayManager.Instance.GetGameType() == GameType.Stage)
			UISoundManager.GetShardInstance().PauseBackgroundMusic(UISoundManager.BGMType.StageClear);
		else if (GamePlayManager.Instance.GetGameType() == GameType.PVE)
			UISoundManager.GetShardInstance().PauseBackgroundMusic(UISoundManager.BGMType.PVEScene);
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
        // The back button event registered in Start is cleared before leaving the scene.
        AndroidBackButtonManager.GetSharedInstance().ClearBackButtonEvent();
        GamePlayManager.Instance.GameOut(SceneType.Main);
    }

    /// <summary>
    /// The Android back button behaves like the Close button.
    /// </summary>
    void BackButtonEvent()
    {
        ProcessCloseButton(null);
    }

    private void ProcessFaceBookButton(GameObject obj)
    {
    }
}
