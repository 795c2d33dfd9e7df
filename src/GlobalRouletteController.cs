/*
 * Runs a popup roulette that shows eight reward slots, spins, and pays out the first entry of the
 * reward lists held by UserInformationManager. Instance builds it from a prefab and leaves it
 * hidden. PopBossRoulette then spins at once, while PopAdsRoulette loads the list, from the server
 * or generated and kept in PlayerPrefs for guests, and waits for a watched ad before spinning. A
 * spin runs through PlayRouletteAnimation, OnRouletteAnimationEnd, PopupResult and PopoutResult,
 * which credits the wallet, clears the lists and, in ads mode, starts a 30-minute cooldown that
 * FixedUpdate counts down. Closing tweens the panel away and then destroys it, which lets Instance
 * create a new one.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using SimpleJSON;

public class GlobalRouletteController : SceneBehaviour
{
    /// <summary>
    /// Prefab path passed to SceneBehaviour.AddStaticChild in Instance.
    /// </summary>
    private const string _prefabPath = "Prefabs/00_UI_NEW/UI_Roulette";
    private const string _tweenObjectPath = "TweenObject";
    private const string _closeButtonPath = "TweenObject/Button_Close";
    private const string _rouletteObjectPath = "TweenObject/Roulette";
    private const string _rouletteAnimationName = "Anim_Roulett_Rotation";
    /// <summary>
    /// Slot paths are prefixes. SetRouletteItemObjects appends 1 to 8, giving for example
    /// TweenObject/Roulette/Sprite_Item_01 up to Sprite_Item_08.
    /// </summary>
    private const string _rouletteItemSpritePath = "TweenObject/Roulette/Sprite_Item_0";
    private const string _rouletteItemLabelPath = "TweenObject/Roulette/Label_Num_0";
    private const string _lockObjectPath = "TweenObject/Sprite_Roulette_Off";
    private const string _adsButtonPath = "TweenObject/Sprite_RouletteCenter_02";
    private const string _resultEffectPath = "TweenObject/Sprite_Effect";
    private const string _lightAEffectPath = "TweenObject/Light_A";
    private const string _lightBEffectPath = "TweenObject/Light_B";
    private const string _descriptionPath = "TweenObject/Txt_01";
    private const string _adsDescriptionPath = "TweenObject/Txt_02";
    private const string _bossDescriptionPath = "TweenObject/Txt_03";
    /// <summary>
    /// PlayerPrefs keys used only in guest mode. The first holds the generated reward list as JSON
    /// until a result is shown. The second holds the UTC end of the cooldown as a DateTime string.
    /// </summary>
    private const string _guestRouletteListkey = "GUSET_ROULETTE_LIST";
    private const string _guestRouletteCoolkey = "GUSET_ROULETTE_COOL";
    /// <summary>
    /// Also reused as the delay before the result popup and before reopening once a cooldown ends.
    /// </summary>
    private const float _closeTweenDuration = 0.3f;
    private const float _spinDuration = 5f;
    /// <summary>
    /// Must match the length of the two slot arrays below and of the reward lists, since every slot
    /// loop runs to this count and indexes the lists with it.
    /// </summary>
    private const int _rouletteItemCount = 8;
    private const float _twinkleTick = 0.25f;

    /// <summary>
    /// Local position the tween object eases to when closing, moving the panel 1000 units up.
    /// </summary>
    private Vector3 _closeTweenTargetPos = new Vector3(0.0f, 1000f, 0.0f);
    private GameObject _tweenObject;
    private GameObject _lockObject;
    private GameObject _rouletteObject;
    private UILabel _titleLabel;
    private GameObject _adsButton;
    private GameObject _resultEffect;
    private GameObject _lightAEffect;
    private GameObject _lightBEffect;
    private UISprite[] _rouletteItemSprites = new UISprite[8];
    private UILabel[] _rouletteItemLebel = new UILabel[8];
    private GameObject _description;
    private GameObject _adsDescription;
    private GameObject _bossDescription;
    private UIButton _closeButton;
    /// <summary>
    /// Slot that received reward entry 0 in the last layout; SwapRouletteItems swaps it into slot
    /// 0.
    /// </summary>
    private int _shuffleRouletteItemIndex;
    /// <summary>
    /// Cooldown seconds left; any value above zero makes FixedUpdate count down and show it on the
    /// lock label.
    /// </summary>
    private float _remainTime;
    /// <summary>
    /// Set by PopAdsRoulette. It chooses the ads or boss texts in PopupResult and decides whether
    /// PopoutResult starts a cooldown.
    /// </summary>
    private bool _isAdsMode;
    /// <summary>
    /// Invoked by OnCloseButton as soon as closing starts, before the close tween ends.
    /// </summary>
    private CallBackClose _callback;

    /// <summary>
    /// Returns null when no parent is given or a live instance already exists. A destroyed instance
    /// compares as false in Unity, so a new one can be made after Close.
    /// </summary>
    public static GlobalRouletteController Instance(Transform parent)
    {
        if (parent == null || _instance) return null;
        _instance = SceneBehaviour.AddStaticChild(parent, _prefabPath).AddComponent<GlobalRouletteController>();
        _instance.Init();
        return _instance;
    }

    private static GlobalRouletteController _instance = null;
    public static GlobalRouletteController GetSharedInstance()
    {
        return _instance;
    }


    /// <summary>
    /// Every child is looked up by a fixed path, so a renamed prefab child makes FindChild return
    /// null and the following member access throws. The panel is left inactive, and one of the Pop
    /// methods must activate it.
    /// </summary>
    private void Init()
    {
        if (GlobalMainMenuManager.GetInstance() != null)
            GlobalMainMenuManager.GetInstance().SetEnableTkUIManager(false);
        SetTweenObject(transform.FindChild(_tweenObjectPath).gameObject);
        SetRoulette(transform.FindChild(_rouletteObjectPath).gameObject);
        SetRouletteItemObjects();
        SetLockObject(transform.FindChild(_lockObjectPath).gameObject);
        SetAdsButton(transform.FindChild(_adsButtonPath).gameObject);
        SetResultEffect(transform.FindChild(_resultEffectPath).gameObject);
        SetLightAEffect(transform.FindChild(_lightAEffectPath).gameObject);
        SetLightBEffect(transform.FindChild(_lightBEffectPath).gameObject);
        SetDescription(transform.FindChild(_descriptionPath).gameObject);
        SetAdsDescription(transform.FindChild(_adsDescriptionPath).gameObject);
        SetCloseButton(transform.FindChild(_closeButtonPath).GetComponent<UIButton>());
        _bossDescription = transform.FindChild(_bossDescriptionPath).gameObject;
        // The Pop methods later switch this title between the boss and ads text keys.
        _titleLabel = _tweenObject.transform.FindChild("Popup/Label_Title").GetComponent<UILabel>();

        // Handlers are registered once here; OnAdsButton removes its own and only a skip adds it
        // back.
        UIEventListener.Get(GetAdsButton()).onClick += OnAdsButton;
        UIEventListener.Get(GetCloseButton().gameObject).onClick += OnCloseButton;

        gameObject.SetActive(false);

        // Runs the subtracting pass of ProccessReward, which takes a still-pending first reward
        // back out of a signed-in user's wallet.
        ProccessReward();

        Debug.Log("Add Backbutton Event");
        AndroidBackButtonManager.GetSharedInstance().SetBackButtonEvent(BackButtonEvent);
    }

    /// <summary>
    /// Applies only entry 0 of the reward lists to the wallet. With after false it subtracts and is
    /// skipped for guests; with after true it adds, guests included. For example, a pending COIN
    /// entry of 200 makes Init subtract 200 for a signed-in user and PopoutResult add 200. Types
    /// other than COIN, GEM and HEART leave the wallet unchanged, but the wallet is still saved and
    /// the top display refreshed. Empty lists return before anything is saved.
    /// </summary>
    private void ProccessReward(bool after = false)
    {
        if (UserInformationManager.GetSharedInstance().GetRouletteRewardType().Count == 0) return;
        if (!after && UserInformationManager.GetSharedInstance().GetIsGuestMode()) return;

        var mul = after ? 1 : -1;
        var type = UserInformationManager.GetSharedInstance().GetRouletteRewardType()[0];
        var count = UserInformationManager.GetSharedInstance().GetRouletteRewardAmount()[0];
        if (type == UserItemType.COIN)
        {
            UserInformationManager.GetSharedInstance().GetWallet().AddCoin(count * mul);
        }
        else if (type == UserItemType.GEM)
        {
            UserInformationManager.GetSharedInstance().GetWallet().AddGem(count * mul);
        }
        else if (type == UserItemType.HEART)
        {
            UserInformationManager.GetSharedInstance().GetWallet().AddHeart(count * mul);
        }
        UserSaveDataManager.Instance.SaveWallet();
        GlobalTopGoodController.GetInstance().UpdateMoney();
    }

    /// <summary>
    /// Spins right away without an ad. The close and back buttons stay disabled until PopupResult
    /// turns them back on, and the slots are hidden while being filled. No shuffle is passed, so
    /// entry 0 already sits in slot 0.
    /// </summary>
    public void PopBossRoulette()
    {
        _titleLabel.text = TextManager.Instance.GetText("ROULETTE_BOSS_TITLE");
        _bossDescription.SetActive(true);
        GetCloseButton().gameObject.SetActive(false);
        AndroidBackButtonManager.GetSharedInstance()._isEnabled = false;

        gameObject.SetActive(true);
        GetDescription().SetActive(false);
        HideAllItems(true);
        SetRouletteItems();
        HideAllItems(false);

        StartCoroutine(PlayRouletteAnimation());
    }

    /// <summary>
    /// Inside FixedUpdate, Time.deltaTime gives the fixed step. The clamp to zero lets the equality
    /// test below match exactly once, after which the outer test fails and no further coroutine
    /// starts. Example: 125.7 seconds shows as 2:05.
    /// </summary>
    private void FixedUpdate()
    {
        if (GetRemainTime() > 0)
        {
            SetRemainTime(GetRemainTime() - Time.deltaTime);
            if (GetRemainTime() <= 0) SetRemainTime(0);
            SetLockTimeLabelText(string.Format("{0}:{1:D2}", ((int)GetRemainTime()) / 60, ((int)GetRemainTime()) % 60));
            if (GetRemainTime() == 0)
            {
                // Reopens through PopAdsRoulette after a short delay, which reloads the list and
                // now finds the cooldown over.
                StartCoroutine(DelayPopAdsRoulette());
            }
        }
    }

    /// <summary>
    /// Picks the list source by guest mode. Both paths activate the panel and show either the lock
    /// with its countdown or the filled slots with the ad button.
    /// </summary>
    public void PopAdsRoulette()
    {
        _titleLabel.text = TextManager.Instance.GetText("MAINMAP_ROULETTE");
        _bossDescription.SetActive(false);
        HideAllItems(true);

        if (!UserInformationManager.GetSharedInstance().GetIsGuestMode())
        {
            GetAsyncRouletteList();
        }
        else
        {
            GetGuestRouletteList();
        }

        SetIsAdsMode(true);
    }

    /// <summary>
    /// Appends the array in order. It is also used for the count list, where the values are amounts
    /// rather than weights.
    /// </summary>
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
    /// Walks the cumulative weights and returns the first index whose running sum reaches the seed,
    /// or 0 if none does. With the weights in SetRouletteList, seed 17 sums 8, 16, 24 and returns
    /// 2; seed 99 first reaches 99 at index 23.
    /// </summary>
    private int GetIndexFromChanceList(int seed, List<float> chances)
    {
        float seek = 0;
        for (int i = 0; i < chances.Count; i++)
        {
            seek += chances[i];
            if (seek >= seed)
                return i;
        }
        return 0;
    }

    /// <summary>
    /// Builds the guest reward list. A list saved in PlayerPrefs is reused unchanged, so the same
    /// eight slots appear until PopupResult deletes the key.
    /// </summary>
    private void SetRouletteList()
    {
        if (PlayerPrefs.HasKey(_guestRouletteListkey))
        {
            UserInformationManager.GetSharedInstance().SetRouletteReward(JSON.Parse(PlayerPrefs.GetString(_guestRouletteListkey)), 1);
            return;
        }

        System.DateTime time = System.DateTime.UtcNow;
        // Seeds Unity's shared generator with the current millisecond, 0 to 999.
        UnityEngine.Random.seed = time.Millisecond;

        // Weights are percentages. The four arrays sum to 85.5, 8, 2 and 4.5, together 100.
        float[]
            goldA = { 8, 8, 8, 8, 8, 8, 7, 7, 5.5f, 5.5f, 4.5f, 3, 3, 2 },
            ruby234 = { 3, 2, 1, 1, 1 },
            heart5 = { 2 },
            heartPakage = { 2, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f };

        int[] heartPakageType = { 303, 301, 304, 305, 302, 306 };

        // chanceList, rewardIndexList and countList are parallel, each with 26 entries, so one
        // drawn index gives a weight, a reward code and an amount.
        List<float> chanceList = new List<float>();
        AddChanceArrayForList(chanceList, goldA);
        AddChanceArrayForList(chanceList, ruby234);
        AddChanceArrayForList(chanceList, heart5);
        AddChanceArrayForList(chanceList, heartPakage);

        List<int> rewardIndexList = new List<int>();
        AddIntArrayForList(rewardIndexList, goldA.Length, 101);
        AddIntArrayForList(rewardIndexList, ruby234.Length, 201);
        AddIntArrayForList(rewardIndexList, heart5.Length, 501);
        for (int i = 0; i < heartPakageType.Length; i++)
        {
            rewardIndexList.Add(heartPakageType[i]);
        }

        List<float> countList = new List<float>();

        float[] goldCount = { 20, 30, 50, 100, 150, 200, 250, 300, 350, 400, 450, 500, 700, 1000 };
        float[] rubyCount = { 1, 2, 3, 4, 5 };
        AddChanceArrayForList(countList, goldCount);
        AddChanceArrayForList(countList, rubyCount);

        // Seven amounts of 1 cover the heart5 entry and the six heartPakage entries.
        for (int i = 0; i < heartPakageType.Length + 1; i++)
        {
            countList.Add(1);
        }

        // Counts how often each reward code was drawn, keyed by code rather than by list index.
        Dictionary<int, int> selectedIndexList = new Dictionary<int, int>();

        JSONClass json = new JSONClass();
        for (int i = 0; i < _rouletteItemCount; i++)
        {
            // Range with int arguments excludes the upper bound, so the seed runs from 1 to 99.
            int seed = UnityEngine.Random.Range(1, 100);
            int selectIndex = GetIndexFromChanceList(seed, chanceList);

            int selectReward = rewardIndexList[selectIndex];
            int selectCount = (int)countList[selectIndex];

            // A code already drawn twice is rejected and the same slot is drawn again, so no code
            // fills more than two of the eight slots. All fourteen goldA entries share one code
            // and count together.
            if (selectedIndexList.ContainsKey(selectReward) && selectedIndexList[selectReward] == 2)
            {
                --i;
                continue;
            }
            else
            {
                if (!selectedIndexList.ContainsKey(selectReward))
                {
                    selectedIndexList[selectReward] = 1;
                }
                else
                {
                    ++selectedIndexList[selectReward];
                }
            }

            // Each slot becomes an object with string type and count fields, the same form that is
            // stored and later parsed back from PlayerPrefs.
            JSONClass couponData = new JSONClass();
            couponData["type"] = selectReward.ToString();
            couponData["count"] = selectCount.ToString();

            json.Add(couponData);
        }

        UserInformationManager.GetSharedInstance().SetRouletteReward(json, 1);
        // Saved so that reopening before a spin shows the same list.
        PlayerPrefs.SetString(_guestRouletteListkey, json.ToString());
    }

    /// <summary>
    /// Guest counterpart of GetAsyncRouletteList: the cooldown comes from the saved UTC end time
    /// instead of the server.
    /// </summary>
    private void GetGuestRouletteList()
    {
        AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_roulletin", 1.0f);

        gameObject.SetActive(true);

        if (PlayerPrefs.HasKey(_guestRouletteCoolkey))
        {
            DateTime coolTime = DateTime.Parse(PlayerPrefs.GetString(_guestRouletteCoolkey));

            if (coolTime > DateTime.UtcNow)
            {
                GetDescription().SetActive(true);
                GetLockObject().SetActive(true);

                TimeSpan span = coolTime - DateTime.UtcNow;

                // Only the minutes and seconds parts of the span are used; 12 minutes 30 seconds
                // left gives 750.
                SetRemainTime(span.Minutes * 60 + span.Seconds);
            }
            else
            {
                // Both branches that show the slots build the list first, so SetRouletteItems has
                // eight entries to read.
                SetRouletteList();

                SetRouletteItems(true);
                GetDescription().SetActive(false);
                GetAdsDescription().SetActive(true);
                GetLockObject().SetActive(false);
                GetAdsButton().SetActive(true);
            }
        }
        else
        {
            SetRouletteList();

            SetRouletteItems(true);
            GetDescription().SetActive(false);
            GetAdsDescription().SetActive(true);
            GetLockObject().SetActive(false);
            GetAdsButton().SetActive(true);
        }

        HideAllItems(false);
    }

    /// <summary>
    /// The response arrives later through the callback, and the panel stays inactive until then.
    /// </summary>
    private void GetAsyncRouletteList()
    {
        WebServerManagerInstance.Instance().AsyncProcess(
            () =>
            {
                var request = new WebProtocol.ToServer.GetAdsRoulette();
                return request;
            },
            (WebProtocol.Response res) =>
            {
                var response = res as WebProtocol.ToClient.GetAdsRoulette;
                OnGotRouletteList(response);
            });
    }

    /// <summary>
    /// Any code other than SUCCESS leaves the panel hidden. A cool of zero or more shows the lock
    /// with that many seconds; a negative value shows the slots and the ad button.
    /// </summary>
    private void OnGotRouletteList(WebProtocol.ToClient.GetAdsRoulette response)
    {
        if (response.code == WebErrorCode.SUCCESS)
        {
            AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_roulletin", 1.0f);

            gameObject.SetActive(true);

            if (response.cool >= 0)
            {
                GetDescription().SetActive(true);
                GetLockObject().SetActive(true);

                SetRemainTime(response.cool);
            }
            else
            {
                SetRouletteItems(true);
                GetDescription().SetActive(false);
                GetAdsDescription().SetActive(true);
                GetLockObject().SetActive(false);
                GetAdsButton().SetActive(true);
            }

            HideAllItems(false);
        }
    }

    private IEnumerator DelayPopAdsRoulette()
    {
        yield return new WaitForSeconds(_closeTweenDuration);
        PopAdsRoulette();
    }

    private void OnRouletteAnimationEnd()
    {
        GetResultEffect().SetActive(true);

        StartCoroutine(PopupResult());
    }

    /// <summary>
    /// Waits, then reads entry 0 of the reward lists, the same entry ProccessReward pays when
    /// PopoutResult runs.
    /// </summary>
    private IEnumerator PopupResult()
    {
        yield return new WaitForSeconds(_closeTweenDuration);

        UserItemType type = UserInformationManager.GetSharedInstance().GetRouletteRewardType()[0];
        int count = UserInformationManager.GetSharedInstance().GetRouletteRewardAmount()[0];
        // Generic name kept for any type not matched below.
        string itemTypeName = TextManager.Instance.GetText("ITEM_NAME", type.ToString());
        if (type == UserItemType.COIN)
        {
            itemTypeName = TextManager.Instance.GetText("ITEM_NAME_COIN");
        }
        else if (type == UserItemType.GEM)
        {
            itemTypeName = TextManager.Instance.GetText("ITEM_NAME_GEM");
        }
        else if (type == UserItemType.HEART)
        {
            itemTypeName = TextManager.Instance.GetText("ITEM_NAME_HEART");
        }
        else if (type == UserItemType.MOVE3)
        {
            itemTypeName = TextManager.Instance.GetText("ITEM_NAME_MOVE3");
        }
        else if (type == UserItemType.BAT)
        {
            itemTypeName = TextManager.Instance.GetText("ITEM_NAME_BAT");
        }
        else if (type == UserItemType.HAND)
        {
            itemTypeName = TextManager.Instance.GetText("ITEM_NAME_HAND");
        }
        else if (type == UserItemType.PIG)
        {
            itemTypeName = TextManager.Instance.GetText("ITEM_NAME_PIG");
        }
        else if (type == UserItemType.WIND)
        {
            itemTypeName = TextManager.Instance.GetText("ITEM_NAME_WIND");
        }
        else if (type == UserItemType.ALLSTACK)
        {
            itemTypeName = TextManager.Instance.GetText("ITEM_NAME_ALLSTACK");
        }
        
        // Both branches open the same result popup with PopoutResult as its callback; only the
        // title and body text keys differ.
        if (GetIsAdsMode())
        {
            var body = string.Format(TextManager.Instance.GetText("ROULETTE_GET_GIFT"), itemTypeName);
            PopUpController.RouletteInstance(UICamera.mainCamera.transform, TextManager.Instance.GetText("POP_ROULETTE"), body,
                count.ToString(), GetRouletteSpriteName(type),
                PopoutResult);
        }
        else
        {
            var body = string.Format(TextManager.Instance.GetText("INGAME_BOSS_REWARD_TEXT"), itemTypeName);
            PopUpController.RouletteInstance(UICamera.mainCamera.transform, TextManager.Instance.GetText("INGAME_BOSS_REWARD_TITLE"), body,
                count.ToString(), GetRouletteSpriteName(type),
                PopoutResult);
        }

        // Guests lose the saved list so the next open draws a new one. Item rewards are added to
        // the local inventory here, while COIN, GEM and HEART are left to ProccessReward.
        if (UserInformationManager.GetSharedInstance().GetIsGuestMode())
        {
            PlayerPrefs.DeleteKey(_guestRouletteListkey);
            if (type == UserItemType.MOVE3 ||
                type == UserItemType.BAT ||
                type == UserItemType.HAND ||
                type == UserItemType.PIG ||
                type == UserItemType.WIND ||
                type == UserItemType.ALLSTACK)
            {
                // The item codes start at 300. The offset is mapped to the guest's key: code 301
                // (Bat) becomes 2, 302 (3 Line) 3 and 303 (Move+3) 1, as the Ready popup reads them.
                int itemIndex = (int)type - 300;
                if (itemIndex == 1)
                {
                    itemIndex = 2;
                }
                else if (itemIndex == 2)
                {
                    itemIndex = 3;
                }
                else if (itemIndex == 3)
                {
                    itemIndex = 1;
                }
                UserInformationManager.GetSharedInstance().AddItems(itemIndex, count);
                UserSaveDataManager.Instance.SaveItem();
            }
        }

        // Turned back on only once the result popup is open.
        GetCloseButton().gameObject.SetActive(true);
        AndroidBackButtonManager.GetSharedInstance()._isEnabled = true;
    }

    /// <summary>
    /// Credits entry 0, then clears both lists so a later Init finds nothing pending. In ads mode
    /// it locks the roulette for 1800 seconds, 30 minutes, in local state, in PlayerPrefs for
    /// guests and in a local notification. The notification uses local time, while the stored
    /// cooldowns use UTC.
    /// </summary>
    private void PopoutResult(bool isDone)
    {
        ProccessReward(true);

        UserInformationManager.GetSharedInstance().GetRouletteRewardType().Clear();
        UserInformationManager.GetSharedInstance().GetRouletteRewardAmount().Clear();

        if (GetIsAdsMode())
        {
            GetDescription().SetActive(true);
            GetAdsDescription().SetActive(false);
            GetLockObject().SetActive(true);
            SetRemainTime(1800);
            if (UserInformationManager.GetSharedInstance().GetIsGuestMode())
                PlayerPrefs.SetString(_guestRouletteCoolkey, System.DateTime.UtcNow.AddMinutes(30).ToString());

            UserInformationManager.GetSharedInstance().SetAdsRouletteCool(System.DateTime.UtcNow.AddMinutes(30));
            LocalNotificationManager.GetSharedInstance().RegistRoulleteRechargeNotification(System.DateTime.Now.AddMinutes(30));
        }

        GlobalMainMenuManager.GetInstance().SetEnableTkUIManager(false);
    }

    /// <summary>
    /// With hide true, all eight sprites and labels are deactivated; with false, they are shown.
    /// </summary>
    private void HideAllItems(bool hide)
    {
        for (int i = 0; i < _rouletteItemCount; ++i)
        {
            GetRouletteItemSprite(i).gameObject.SetActive(!hide);
            GetRouletteItemLabel(i).gameObject.SetActive(!hide);
        }
    }

    /// <summary>
    /// The sound, animation and light twinkle start together, and the result effect and popup
    /// follow after 5 seconds. In ads mode, SwapRouletteItems is started alongside and rearranges
    /// the slots at 2.5 seconds, mid-spin.
    /// </summary>
    private IEnumerator PlayRouletteAnimation()
    {
        AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_roulletroll_long", 1.0f);
        GetRoultte().GetComponent<Animation>().Play(_rouletteAnimationName);
        StartCoroutine(TwinkleLight());
        yield return new WaitForSeconds(_spinDuration);
        AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_roulletlucky", 1.0f);
        OnRouletteAnimationEnd();
    }

    /// <summary>
    /// Restarts itself every 0.25 seconds with no end condition, so it runs until the object is
    /// destroyed. Both lights flip together, so they alternate only if they start in opposite
    /// states.
    /// </summary>
    private IEnumerator TwinkleLight()
    {
        yield return new WaitForSeconds(_twinkleTick);
        GetLightAEffect().SetActive(!GetLightAEffect().activeSelf);
        GetLightBEffect().SetActive(!GetLightBEffect().activeSelf);
        StartCoroutine(TwinkleLight());
    }

    /// <summary>
    /// Writes reward entry i into slot (beginIndex + i) mod 8. The generator is seeded with the UTC
    /// day of the month, so the shuffled start slot stays the same all day. Example: beginIndex 5
    /// puts entry 0 in slot 5 and entry 3 in slot 0. Both reward lists need at least eight entries.
    /// </summary>
    private void SetRouletteItems(bool shuffle = false)
    {
        UnityEngine.Random.seed = System.DateTime.UtcNow.Day;
        int beginIndex = 0;
        if (shuffle)
            beginIndex = UnityEngine.Random.Range(0, _rouletteItemCount);

        for (int i = 0; i < _rouletteItemCount; ++i)
        {
            int idx = beginIndex + i;
            if (idx >= _rouletteItemCount)
                idx -= _rouletteItemCount;

            UserItemType type = UserInformationManager.GetSharedInstance().GetRouletteRewardType()[i];
            int count = UserInformationManager.GetSharedInstance().GetRouletteRewardAmount()[i];
            GetRouletteItemSprite(idx).spriteName = GetRouletteSpriteName(type);
            GetRouletteItemSprite(idx).MakePixelPerfect();
            GetRouletteItemLabel(idx).text = count.ToString();
        }

        SetSuffleRouletteIndex(beginIndex);
    }

    /// <summary>
    /// After 2.5 seconds, swaps the sprite and count of the slot holding entry 0 with those of slot
    /// 0, so entry 0, the one paid out, ends in slot 0. With beginIndex 0 the swap changes nothing.
    /// Signed-in users then send AcceptAdsRoulette and ignore the reply.
    /// </summary>
    private IEnumerator SwapRouletteItems()
    {
        yield return new WaitForSeconds(2.5f);
        int beginIndex = GetShuffleRouletteIndex();
        string tmpSpriteName = GetRouletteItemSprite(beginIndex).spriteName;
        string tmpCountText = GetRouletteItemLabel(beginIndex).text;
        GetRouletteItemSprite(beginIndex).spriteName = GetRouletteItemSprite(0).spriteName;
        GetRouletteItemSprite(beginIndex).MakePixelPerfect();
        GetRouletteItemLabel(beginIndex).text = GetRouletteItemLabel(0).text;
        GetRouletteItemSprite(0).spriteName = tmpSpriteName;
        GetRouletteItemSprite(0).MakePixelPerfect();
        GetRouletteItemLabel(0).text = tmpCountText;

        if (!UserInformationManager.GetSharedInstance().GetIsGuestMode())
        {
            WebServerManagerInstance.Instance().AsyncProcess(
                () =>
                {
                    var request = new WebProtocol.ToServer.AcceptAdsRoulette();
                    return request;
                },
                (WebProtocol.Response res) =>
                {
                });
        }
    }

    /// <summary>
    /// Types not listed map to an empty sprite name.
    /// </summary>
    private string GetRouletteSpriteName(UserItemType type)
    {
        switch (type)
        {
            case UserItemType.COIN:
                return "ic_gold";
            case UserItemType.GEM:
                return "ic_ruby";
            case UserItemType.HEART:
                return "ic_heart_m";
            case UserItemType.BAT:
                return "img_ready_item_2_bat";
            case UserItemType.WIND:
                return "img_ready_item_3_3line";
            case UserItemType.MOVE3:
                return "img_ready_item_1_select";
            case UserItemType.HAND:
                return "img_ingame_item_tiger";
            case UserItemType.PIG:
                return "img_ingame_item_pig";
            case UserItemType.ALLSTACK:
                return "img_ingame_item_stackplus";
        }

        return string.Empty;
    }

    /// <summary>
    /// Removes its own click handler first, so a second tap cannot start another ad. The close and
    /// back buttons stay disabled until the spin result, a skip, or confirmation of the error
    /// popup.
    /// </summary>
    private void OnAdsButton(GameObject go)
    {
        UIEventListener.Get(GetAdsButton()).onClick -= OnAdsButton;
        GetCloseButton().gameObject.SetActive(false);
        AndroidBackButtonManager.GetSharedInstance()._isEnabled = false;

        // Show ads
        if (Advertisement.IsReady())
        {
            ShowOptions options = new ShowOptions();
            // Finished counts the view and starts the spin with the mid-spin slot swap. A failure
            // shows the error popup, and a skip restores the buttons and the ad handler.
            options.resultCallback = (ShowResult result) =>
            {
                switch (result)
                {
                    case ShowResult.Finished:
                        Singleton<AchieveMgr>.Instance.AddADView();
                        StartCoroutine(PlayRouletteAnimation());
                        StartCoroutine(SwapRouletteItems());
                        break;
                    case ShowResult.Failed:
                        OnAdsError();
                        break;
                    case ShowResult.Skipped:
                        OnAdsSkipped();
                        break;
                }
            };
            Advertisement.Show(null, options);
        }
        else
        {
            OnAdsError();
        }
    }

    private void OnAdsError()
    {
        PopUpController.Instance(UICamera.mainCamera.transform, TextManager.Instance.GetText("NO_MORE_ADS_TITLE"),
            TextManager.Instance.GetText("NO_MORE_ADS_MESSAGE"), false, OnErrorConfirm, false);
    }

    private void OnAdsSkipped()
    {
        UIEventListener.Get(GetAdsButton()).onClick += OnAdsButton;
        GetCloseButton().gameObject.SetActive(true);
        AndroidBackButtonManager.GetSharedInstance()._isEnabled = true;
    }

    /// <summary>
    /// Restores the close and back buttons but not the ad button's click handler.
    /// </summary>
    private void OnErrorConfirm(bool isDone)
    {
        GetCloseButton().gameObject.SetActive(true);
        AndroidBackButtonManager.GetSharedInstance()._isEnabled = true;
    }

    /// <summary>
    /// Disables the pressed button so repeated taps cannot start closing twice. The panel is
    /// tweened up for 0.3 seconds, and Close destroys it at the end. The reward lists are cleared
    /// and the callback runs immediately, before the tween finishes.
    /// </summary>
    private void OnCloseButton(GameObject go)
    {
        if (go != null)
            go.GetComponent<UIButton>().enabled = false;

        AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_roulletin", 1.0f);
        StopCoroutine(TwinkleLight());
        TweenManager.GetSharedInstance().PositionEase(GetTweenObject(), TweenManager.EaseType.EaseOutBack, _closeTweenTargetPos, _closeTweenDuration, true, Close, null);

        if (GlobalMainMenuManager.GetInstance() != null)
            GlobalMainMenuManager.GetInstance().SetEnableTkUIManager(true);

        UserInformationManager.GetSharedInstance().GetRouletteRewardType().Clear();
        UserInformationManager.GetSharedInstance().GetRouletteRewardAmount().Clear();

        AndroidBackButtonManager.GetSharedInstance().RemoveBackButtonEvent(BackButtonEvent);

        if (_callback != null) _callback();
    }

    /// <summary>
    /// Sends the Android back button down the same path as the close button, which also unregisters
    /// this handler.
    /// </summary>
    private void BackButtonEvent()
    {
        OnCloseButton(GetCloseButton().gameObject);
    }

    public delegate void CallBackClose();
    public void SetCallBackClose(CallBackClose func)
    {
        _callback = func;
    }

    /// <summary>
    /// Called when the close tween ends. Destroying the object makes the static reference compare
    /// as null, so Instance can build again.
    /// </summary>
    private void Close(object obj)
    {
        if (GlobalMainMenuManager.GetInstance() != null)
            GlobalMainMenuManager.GetInstance().SetEnableTkUIManager(true);
        Destroy(gameObject);
    }

    private void SetCloseButton(UIButton button)
    {
        _closeButton = button;
    }
    private UIButton GetCloseButton()
    {
        return _closeButton;
    }
    private void SetIsAdsMode(bool isAdsMode)
    {
        _isAdsMode = isAdsMode;
    }
    private bool GetIsAdsMode()
    {
        return _isAdsMode;
    }
    private void SetRemainTime(float time)
    {
        _remainTime = time;
    }
    private float GetRemainTime()
    {
        return _remainTime;
    }
    private void SetSuffleRouletteIndex(int idx)
    {
        _shuffleRouletteItemIndex = idx;
    }
    private int GetShuffleRouletteIndex()
    {
        return _shuffleRouletteItemIndex;
    }

    /// <summary>
    /// Fills both slot arrays by path, so the prefab must contain all eight sprite and label
    /// children.
    /// </summary>
    private void SetRouletteItemObjects()
    {
        for (int i = 0; i < _rouletteItemCount; ++i)
        {
            _rouletteItemSprites[i] = transform.FindChild(string.Format("{0}{1}", _rouletteItemSpritePath, i + 1)).GetComponent<UISprite>();
            _rouletteItemLebel[i] = transform.FindChild(string.Format("{0}{1}", _rouletteItemLabelPath, i + 1)).GetComponent<UILabel>();
        }
    }
    private void SetRoulette(GameObject go)
    {
        _rouletteObject = go;
    }
    private GameObject GetRoultte()
    {
        return _rouletteObject;
    }
    private void SetDescription(GameObject go)
    {
        _description = go;
    }
    private GameObject GetDescription()
    {
        return _description;
    }
    private void SetAdsDescription(GameObject go)
    {
        _adsDescription = go;
    }
    private GameObject GetAdsDescription()
    {
        return _adsDescription;
    }
    private void SetLightAEffect(GameObject go)
    {
        _lightAEffect = go;
    }
    private GameObject GetLightAEffect()
    {
        return _lightAEffect;
    }
    private void SetLightBEffect(GameObject go)
    {
        _lightBEffect = go;
    }
    private GameObject GetLightBEffect()
    {
        return _lightBEffect;
    }
    private void SetResultEffect(GameObject go)
    {
        _resultEffect = go;
    }
    private GameObject GetResultEffect()
    {
        return _resultEffect;
    }
    private void SetAdsButton(GameObject go)
    {
        _adsButton = go;
    }
    private GameObject GetAdsButton()
    {
        return _adsButton;
    }
    private UISprite GetRouletteItemSprite(int index)
    {
        return _rouletteItemSprites[index];
    }
    private UILabel GetRouletteItemLabel(int index)
    {
        return _rouletteItemLebel[index];
    }
    private void SetTweenObject(GameObject go)
    {
        _tweenObject = go;
    }
    private GameObject GetTweenObject()
    {
        return _tweenObject;
    }
    private void SetLockObject(GameObject go)
    {
        _lockObject = go;
    }
    private GameObject GetLockObject()
    {
        return _lockObject;
    }
    /// <summary>
    /// Writes to the first UILabel found under the lock object.
    /// </summary>
    private void SetLockTimeLabelText(string txt)
    {
        GetLockObject().transform.GetComponentInChildren<UILabel>().text = txt;
    }
}
