/*
 * Runs the PvP ranking popup. Instance loads the popup prefab under a parent transform and
 * attaches this component. Awake binds the child widgets and fills the season labels. Start
 * requests the overall ranking from the web server and slides the panel into view. When the
 * overall response succeeds, the friend ranking is requested only if the cached game-friend list
 * holds an entry with a non-empty user_idx. The tab buttons swap two scroll views, each filled
 * from its own response. Closing tweens the panel down and then destroys it. The static _instance
 * is replaced on every Instance call, and the overall response handler reads the callback through
 * it.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;
using SimpleJSON;
 
public class PvPRankListController : SceneBehaviour
{
    #region Constant
    /// <summary>
    /// Resource path handed to AddStaticChild when the popup is created.
    /// </summary>
    private const string _rootPrefabPath = "Prefabs/02_UI_PVP/UI_PVP_Ranking";
	#endregion

    #region Delegate
    public delegate void CallRankListProtocolEnd();
    #endregion

	#region Callback
	/// <summary>
	/// Called from the overall rank response handler before the response code is checked, so it
	/// fires on an error code too. It does not fire when AsyncProcess refuses the request.
	/// </summary>
	public CallRankListProtocolEnd _callback;
	#endregion

	#region Variable
	/// <summary>
	/// Holds the most recently created popup. The rank response delegate reads _callback through
	/// this field rather than through the closure's own object.
	/// </summary>
	private static PvPRankListController _instance = null;

    private UIScrollView _rankerscrollView;
    private UIScrollView _friendscrollView;

    private UIButton _closeButton;
    private UIButton _rankerButton;
    private UIButton _friendButton;

    private UISprite _blackBoardsprite;

    /// <summary>
    /// Set only when a myRank field arrives. It stays -1 unless the server rank is above 100.
    /// </summary>
    private int _AllMyRank;
    /// <summary>
    /// The user's position in the friend ranking. It falls back to 1 when the user's own row is not
    /// in the friend data.
    /// </summary>
    private int _FriendMyRank;

	private GameObject _1stItemAll;
	private GameObject _1stItem;

    private GameObject _tapInfo_All_Object;
    private GameObject _tapInfo_Friend_Object;

    /// <summary>
    /// Holds only the rows for other friends, not the user's own row, so FriendRefresh never
    /// touches the user's row.
    /// </summary>
    private List<PvPRankListItem> _friendrankItemList = new List<PvPRankListItem>();

    private UIButton _RewardButton;

    private GameObject myrankOjbect;

    UILabel _myRankLabel;
    UILabel _myWinPrecentLabel;
    UILabel _myKeyCountLabel;

    UILabel _startseasonLabel;
    UILabel _endseasonLabel;

    UILabel _allButtonLabel;
    UILabel _friendButtonLabel;

    /// <summary>
    /// Set when the friend rank array is present but empty. Nothing in this class clears it again.
    /// </summary>
    bool _isFriendRankEmpty = false;

    private StringBuilder sb = new StringBuilder();
    #endregion

    #region GetMethod
    /// <summary>
    /// Returns null without creating anything when t is null. Otherwise a new popup is built each
    /// call and replaces _instance.
    /// </summary>
    public static PvPRankListController Instance(Transform t, CallRankListProtocolEnd callback = null)
    {
        if (t == null)
        {
            return null;
        }

        _instance = AddStaticChild(t, _rootPrefabPath).AddComponent<PvPRankListController>();
        _instance._callback = callback;
        return _instance;
    }

    public static PvPRankListController Instances
    {
        get
        {
            return _instance;
        }
    }
    #endregion

    #region Unity Method
    void Awake()
    {
        // Starts the panel off-screen below. Start eases it to the origin.
        transform.localPosition = new Vector3(0,-1800,0);

        _rankerscrollView = transform.FindChild("TweenObject/RankerScrollView").GetComponent<UIScrollView>();
        _friendscrollView = transform.FindChild("TweenObject/FriendScrollView").GetComponent<UIScrollView>();
        
        _closeButton = transform.FindChild("TweenObject/Button_Close").GetComponent<UIButton>();
        _rankerButton = transform.FindChild("TweenObject/Button_1Grade").GetComponent<UIButton>();
        _friendButton = transform.FindChild("TweenObject/Button_Friends").GetComponent<UIButton>();

        _blackBoardsprite = transform.FindChild("Background").GetComponent<UISprite>();
        _RewardButton = transform.FindChild("TweenObject/Button_Reward_Info").GetComponent<UIButton>();
        
        _allButtonLabel = transform.FindChild("TweenObject/Button_1Grade/Label").GetComponent<UILabel>();
        _friendButtonLabel = transform.FindChild("TweenObject/Button_Friends/Label").GetComponent<UILabel>();


        _myRankLabel = transform.FindChild("TweenObject/MyRank/Label_MyRank").GetComponent<UILabel>();   
        _myWinPrecentLabel = transform.FindChild("TweenObject/MyRank/Percent").GetComponent<UILabel>();
        _myKeyCountLabel = transform.FindChild("TweenObject/MyRank/keyCount").GetComponent<UILabel>();


        UIEventListener.Get(_closeButton.gameObject).onClick += CloseButton;
        UIEventListener.Get(_rankerButton.gameObject).onClick += RankerButton;
        UIEventListener.Get(_friendButton.gameObject).onClick += FriendButton;
        UIEventListener.Get(_RewardButton.gameObject).onClick += RewardButton;

        // Must run after the two tab buttons and their labels are looked up above, because
        // TabSetting writes to them.
        TabSetting(true);

        // The backdrop starts transparent, and Start fades it to full alpha over 0.3 seconds.
        _blackBoardsprite.alpha = 0.0f;

        _tapInfo_All_Object = transform.FindChild("TweenObject/Tap_Info_All").gameObject;
        _tapInfo_Friend_Object = transform.FindChild("TweenObject/Tap_Info_Friends").gameObject;

        _tapInfo_All_Object.SetActive(true);
        _tapInfo_Friend_Object.SetActive(false);

        myrankOjbect = transform.FindChild("TweenObject/MyRank").gameObject;

        _startseasonLabel = transform.FindChild("TweenObject/Notice/Label_SeasonStart_Day").GetComponent<UILabel>();
        _endseasonLabel = transform.FindChild("TweenObject/Notice/Label_SeasonEnd_Day").GetComponent<UILabel>();

        if (UserInformationManager.GetSharedInstance().GetPvpInfo().IsSeasonEnd == false)
        {
            _startseasonLabel.text = UserInformationManager.GetSharedInstance().GetPvpInfo().GetSeasonStartTimeToString();

            // Shows the largest non-zero unit left. With 2 days 5 hours remaining the label reads
            // "2 Day". With 3 hours 20 minutes it reads "3 Hour". Below one hour only the minutes
            // are shown.
            System.TimeSpan diff = UserInformationManager.GetSharedInstance().GetPvpInfo().GetSeasonEnd() - System.DateTime.UtcNow;
            if (diff.Days > 0)
            {
                _endseasonLabel.text = string.Format("{0} Day", diff.Days);
            }
            else if (diff.Hours > 0)
            {
                _endseasonLabel.text = string.Format("{0} Hour", diff.Hours);
            }
            else
            {
                _endseasonLabel.text = string.Format("{0} Minutes", diff.Minutes);
            }
        }
        else
        {
            _startseasonLabel.text = "End";
            _endseasonLabel.text = "End";
        }

    }

    void Start()
    {
        // Only starts the asynchronous request. The rows are built later in the response delegate,
        // so SetMyRank runs before any rank data has arrived.
        GetWebserverRank();

        SetMyRank();

        // The overall list stays hidden during the slide-in. PopUpEnd shows it again and resets
        // its scroll. Rows from the response are parented into it even while it is inactive.
        _rankerscrollView.gameObject.SetActive(false);

        _blackBoardsprite.gameObject.SetActive(true);
        TweenAlpha.Begin(_blackBoardsprite.gameObject, 0.3f, 1.0f);
        TweenManager.GetSharedInstance().PositionEase(gameObject, TweenManager.EaseType.EaseOutBack, new Vector3(0, 0), 0.3f, true, PopUpEnd);
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Popup);
        AndroidBackButtonManager.GetSharedInstance().SetBackButtonEvent(BackButtonEvent);
    }

    /// <summary>
    /// Fills the overall view with 30 placeholder rows, spaced 105 units apart from y 265 downward.
    /// Ranks run 1 to 30, star counts run 50 down to 21, and costumes are random from 0 to 4.
    /// </summary>
    void Test()
    {
        for (int i = 0; i < 30; i++)
        {
            GameObject item = Instantiate(Resources.Load("Prefabs/01_UI_Item/Item_PVP_Rank")) as GameObject;
            item.transform.parent = _rankerscrollView.transform;
            item.transform.localScale = Vector3.one;

            PvPRankItem rankItem = new PvPRankItem();
            rankItem._rank = i+1;
            rankItem._name = "Test";
            rankItem._starCount = 50 - i;
            rankItem._picUrl = null;
            rankItem._costumeType = UnityEngine.Random.Range(0,5);
            rankItem._comment = "Test";

            PvPRankListItem rankListItem = item.AddComponent<PvPRankListItem>();
            rankListItem.SetUserindex(i.ToString());
            rankListItem.SetRankData(rankItem);

            item.transform.SetLocalPosition(0, 265 - 105 *i, 0);
        }
    }


    void Update()
    {

    }
    #endregion

    #region Method
    /// <summary>
    /// True highlights the overall tab and false highlights the friend tab. The sprite names are
    /// swapped, and the inactive label gets the dark color built from 61, 51 and 29.
    /// </summary>
    private void TabSetting(bool ison)
    {
        if (ison)
        {
            _rankerButton.normalSprite = "btn_bg_shop_on";
            _friendButton.normalSprite = "btn_bg_shop_off";

            _allButtonLabel.color = Color.white;

            _friendButtonLabel.color = Utill.GetRGBColorUIColor(61f, 51f, 29f, 255f);
        }
        else
        {
            _rankerButton.normalSprite = "btn_bg_shop_off";
            _friendButton.normalSprite = "btn_bg_shop_on";

            _friendButtonLabel.color = Color.white;

            _allButtonLabel.color = Utill.GetRGBColorUIColor(61f, 51f, 29f, 255f);
        }
    }

    /// <summary>
    /// Shows the overall list and the my-rank panel, and hides the friend list. ResetPosition
    /// scrolls the newly shown view back to its start.
    /// </summary>
    private void RankerButton(GameObject go)
    {
        print("RankerButton");

        TabSetting(true);

        _friendscrollView.gameObject.SetActive(false);
        _rankerscrollView.gameObject.SetActive(true);

        _rankerscrollView.ResetPosition();

        _tapInfo_All_Object.SetActive(true);
        _tapInfo_Friend_Object.SetActive(false);

        myrankOjbect.SetActive(true);
    }

    /// <summary>
    /// Mirrors RankerButton for friends and also hides the my-rank panel, which only describes the
    /// overall ranking. If the friend request never ran, the friend view is shown with no rows.
    /// </summary>
    private void FriendButton(GameObject go)
    {
        print("FriendButton");

        TabSetting(false);

        _friendscrollView.gameObject.SetActive(true);
        _rankerscrollView.gameObject.SetActive(false);

        _friendscrollView.ResetPosition();

        _tapInfo_All_Object.SetActive(false);
        _tapInfo_Friend_Object.SetActive(true);

        myrankOjbect.SetActive(false);
    }

    private void RewardButton(GameObject go)
    {
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);

        // The reward popup is created under this popup's parent, so it becomes a sibling rather
        // than a child.
        PvPRewardInfoController.Instance(this.transform.parent);
    }

    /// <summary>
    /// Sender is null when the Android back button triggers the close. The clicked close button is
    /// disabled so it can't start a second close tween.
    /// </summary>
    private void CloseButton(GameObject sender)
    {
        if (sender != null)
        {
            sender.GetComponent<UIButton>().isEnabled = false;
        }

        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
        // Eases the panel down to y -1000 over 0.3 seconds, and then EndCloseTween destroys the
        // whole object. The back-button handler is removed so the back key can't close it again
        // mid-tween.
        TweenManager.GetSharedInstance().PositionEase(gameObject, TweenManager.EaseType.EaseInBack, new Vector3(0, -1000, 0), 0.3f, true, EndCloseTween);
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Popup);
        AndroidBackButtonManager.GetSharedInstance().RemoveBackButtonEvent(BackButtonEvent);
    }

    private void EndCloseTween(object sender)
    {
        Destroy(gameObject);
    }

    private void BackButtonEvent()
    {
        CloseButton(null);
    }

    private void PopUpEnd(object sender)
    {
        // Runs when the slide-in tween ends and reveals the overall list that Start hid.
        _rankerscrollView.gameObject.SetActive(true);
        _rankerscrollView.ResetPosition();
    }
    #endregion
 
    /// <summary>
    /// The request delegate starts the progress indicator while building the GetPvPRank message,
    /// and the response delegate ends it. If AsyncProcess returns false, the indicator is ended
    /// here and a network-error popup is shown instead.
    /// </summary>
    private void GetWebserverRank()
    {
        WebServerManagerInstance instance = WebServerManagerInstance.Instance();


        WebServerManagerInstance.RequstDelegate requstDelegate = delegate
        {
            ProtocolProgressManager.GetSharedInstance(this.transform.parent).Begin();

            WebProtocol.ToServer.GetPvPRank getPvPRank = new WebProtocol.ToServer.GetPvPRank();
            return getPvPRank;
        };

        WebServerManagerInstance.ResponseDelegate responseDeletate = delegate(WebProtocol.Response res)
        {
            ProtocolProgressManager.GetSharedInstance(this.transform.parent).End();

            if (_instance._callback != null)
            {
                _instance._callback();
            }

            // A response code of 0 means success, and only then are rows built and the friend
            // request considered.
            WebProtocol.ToClient.GetPvPRank getRankPvp = res as WebProtocol.ToClient.GetPvPRank;
            if (getRankPvp.code == 0)
            {
                RankDataSetting(getRankPvp.data);

                // Skips the friend request when no cached friend has a user_idx, because friends
                // without one could never be matched against the server rows in
                // FriendRankDataSetting.
                if (UserInformationManager.GetSharedInstance().GetGameFriendsList().Count > 0)
                {
                    List<Friend> frientList = UserInformationManager.GetSharedInstance().GetGameFriendsList();

                    List<Friend> list = frientList.FindAll(f => string.IsNullOrEmpty(f.user_idx) == false);

                    if (list.Count > 0)
                    {
                        GetWebserverFriendRank();
                    }
                }
            }
            else
            {
                // The error manager receives the code and RetrySetUserComment as the retry
                // handler, and that handler's body is empty. When the manager does not handle the
                // code, a generic unknown-error popup appears.
                if (!WebProtocolErrorManager.ManagingWebWebProtocolError(this.transform.parent, getRankPvp.code, RetrySetUserComment))
                {
                    PopUpController.InstanceUnknownError(this.transform.parent);
                }
            }
        };

        if (instance.AsyncProcess(requstDelegate, responseDeletate) == false)
        {
            ProtocolProgressManager.GetSharedInstance(this.transform.parent).End();

            PopUpController.Instance(this.transform.parent,
                                     TextManager.Instance.GetText("ERR_POP_TITLE_NETWORK_ERROR"),
                                     StageTextScirptController.Instance.GetTextIndex(66), false, RetrySetUserComment);
        }
    }

    /// <summary>
    /// Follows the same request, progress and error pattern as GetWebserverRank, but with the
    /// friend protocol and without the creation callback.
    /// </summary>
    private void GetWebserverFriendRank()
    {
        WebServerManagerInstance instance = WebServerManagerInstance.Instance();


        WebServerManagerInstance.RequstDelegate requstDelegate = delegate
        {
            ProtocolProgressManager.GetSharedInstance(this.transform.parent).Begin();

            WebProtocol.ToServer.GetPvPFriendRank ToServerFriendRank = new WebProtocol.ToServer.GetPvPFriendRank();
            return ToServerFriendRank;
        };

        WebServerManagerInstance.ResponseDelegate responseDeletate = delegate(WebProtocol.Response res)
        {
            ProtocolProgressManager.GetSharedInstance(this.transform.parent).End();

            WebProtocol.ToClient.GetPvPFriendRank FriendRank = res as WebProtocol.ToClient.GetPvPFriendRank;
            if (FriendRank.code == 0)
            {
                Debug.Log("Friend Rank Complete");

                FriendRankDataSetting(FriendRank.data);
            }
            else
            {
                if (!WebProtocolErrorManager.ManagingWebWebProtocolError(this.transform.parent, FriendRank.code, RetrySetUserComment))
                {
                    PopUpController.InstanceUnknownError(this.transform.parent);
                }
            }
        };

        if (instance.AsyncProcess(requstDelegate, responseDeletate) == false)
        {
            ProtocolProgressManager.GetSharedInstance(this.transform.parent).End();

            PopUpController.Instance(this.transform.parent,
                                     TextManager.Instance.GetText("ERR_POP_TITLE_NETWORK_ERROR"),
                                     StageTextScirptController.Instance.GetTextIndex(66), false, RetrySetUserComment);
        }
    }

    /// <summary>
    /// Builds one overall row per entry in data["rank"] inside the ranker scroll view.
    /// </summary>
    void RankDataSetting(JSONNode data)
    {
        int my_all_Rank = -1;

        if (data["rank"] != null)
        {
            // For users whose grade is not 1, the top slot at y 265 is taken by a row that shows
            // only its join-info child. Every real row then shifts down one 115-unit slot.
            if (UserInformationManager.GetSharedInstance().GetPvpInfo().GetGrade() != 1)
            {
                GameObject FirstItem = Instantiate(Resources.Load("Prefabs/01_UI_Item/Item_PVP_Rank")) as GameObject;
                FirstItem.transform.parent = _rankerscrollView.transform;
                FirstItem.transform.localScale = Vector3.one;
                FirstItem.transform.SetLocalPosition(0, 265, 0);

				for(int i = 0; i < FirstItem.transform.childCount; ++i)
				{
					FirstItem.transform.GetChild(i).gameObject.SetActive(false);
				}
				FirstItem.transform.FindChild( "PVP_Ranking_Join_Info"  ).gameObject.SetActive(true);
            }

            for (int i = 0; i < data["rank"].Count; ++i)
            {
                string my_useridx = data["rank"][i]["user_idx"].AsString;

                GameObject item = Instantiate(Resources.Load("Prefabs/01_UI_Item/Item_PVP_Rank")) as GameObject;
                item.transform.parent = _rankerscrollView.transform;
                item.transform.localScale = Vector3.one;

                PvPRankItem rankItem = new PvPRankItem();
                rankItem._rank = data["rank"][i]["rank"].AsInt;
                rankItem._name = data["rank"][i]["extern_name"].AsString;
                rankItem._starCount = data["rank"][i]["score"].AsInt;
                rankItem._picUrl = data["rank"][i]["extern_pic"].AsString;
                rankItem._costumeType = data["rank"][i]["selected_costume"].AsInt;
                rankItem._comment = data["rank"][i]["comment"].AsString;

                PvPRankListItem rankListItem = item.AddComponent<PvPRankListItem>();
                rankListItem.Init("all");
                rankListItem.SetUserindex(my_useridx);
                rankListItem.SetRankData(rankItem);

                // The row whose user_idx matches the signed-in user is marked through
                // AllRankMyRank.
                if (my_useridx == UserInformationManager.GetSharedInstance().GetUserIndex())
                {
                    rankListItem.AllRankMyRank();
                }


                if (UserInformationManager.GetSharedInstance().GetPvpInfo().GetGrade() != 1)
                {
                    // Worked example for a grade other than 1: i = 0 goes to y 150 and i = 1 goes
                    // to y 35. For grade 1, i = 0 sits at the top slot, y 265.
                    item.transform.SetLocalPosition(0, 265 - 115 * (i + 1), 0);
                }
                else
                {
                    item.transform.SetLocalPosition(0, 265 - 115 * (i), 0);
                }
            }
        }

        int rank = 0;
        // The myRank value only reaches _AllMyRank above 100. A myRank of 57 leaves -1, while 250
        // stores 250. Without the field, _AllMyRank keeps its prior value.
        if (data["myRank"] != null)
        {
            rank = data["myRank"].AsInt;

            _AllMyRank = my_all_Rank;

            if (rank > 100)
            {
                _AllMyRank = rank;
            }
        }
    }

    /// <summary>
    /// Activates the friend view while rows are parented into it, then hides it again at the end so
    /// it only appears through FriendButton.
    /// </summary>
    void FriendRankDataSetting(JSONNode data)
    {
        int my_friend_Rank = -1;

        _friendscrollView.gameObject.SetActive(true);

        if (data["rank"] != null)
        {
            if (data["rank"].Count == 0)
            {
                _isFriendRankEmpty = true;
            }

            for (int i = 0; i < data["rank"].Count; ++i)
            {
                string idx = data["rank"][i]["user_idx"].AsString;


                // The user's own row takes only its rank from the server. Name, picture, costume,
                // grade, stars and comment come from the locally cached user info.
                if (idx == UserInformationManager.GetSharedInstance().GetUserIndex())
                {
                    my_friend_Rank = data["rank"][i]["rank"].AsInt;


                    GameObject item = Instantiate(Resources.Load("Prefabs/01_UI_Item/Item_PVP_RankFriend")) as GameObject;
                    item.transform.parent = _friendscrollView.transform;
                    item.transform.localScale = Vector3.one;

                    PvPRankItem addmyrankItem = new PvPRankItem();

                    addmyrankItem._rank = data["rank"][i]["rank"].AsInt;
                    addmyrankItem._grade = UserInformationManager.GetSharedInstance().GetPvpInfo().GetGrade();
                    addmyrankItem._name = UserInformationManager.GetSharedInstance().GetNickName();
                    addmyrankItem._picUrl = UserInformationManager.GetSharedInstance().GetProfileImageUrl();
                    addmyrankItem._costumeType = UserInformationManager.GetSharedInstance().GetSelectCostume();
                    addmyrankItem._starCount = UserInformationManager.GetSharedInstance().GetPvpInfo().GetGradeStar();
                    addmyrankItem._comment = UserInformationManager.GetSharedInstance().GetPvPWinComment();

                    PvPRankListItem friendItem = item.AddComponent<PvPRankListItem>();
                    friendItem.Init("friend");
                    friendItem.SetRankData(addmyrankItem);
                    friendItem.MyRank();

                    // Positions use the server array index, so any friend skipped below leaves a
                    // gap. If index 1 is skipped, the rows sit at y 50 and y -180.
                    item.transform.SetLocalPosition(0, 50 - 115 * (i), 0);
                }
                else // Friend Rank
                {
                    // Server rows for users missing from the cached game-friend list are dropped
                    // entirely.
                    Friend friend = UserInformationManager.GetSharedInstance().GetGameFriendsList().Find(istype => istype.user_idx == idx);

                    if (friend == null)
                    {
                        continue;
                    }

                    GameObject item = Instantiate(Resources.Load("Prefabs/01_UI_Item/Item_PVP_RankFriend")) as GameObject;
                    item.transform.parent = _friendscrollView.transform;
                    item.transform.localScale = Vector3.one;

                    PvPRankItem rankItem = new PvPRankItem();
                    
                    rankItem._rank = data["rank"][i]["rank"].AsInt;
                    rankItem._name = friend.friendFriendNickName;
                    rankItem._picUrl = friend.profileImgUrl;
                    rankItem._costumeType = friend.costume_idx;
                    // Friend rows take stars, grade and comment from the server, but name, picture
                    // and costume from the cached Friend record.
                    rankItem._starCount = data["rank"][i]["grade_star"].AsInt;
                    rankItem._grade = data["rank"][i]["grade"].AsInt;
                    rankItem._comment = data["rank"][i]["comment"].AsString;

                    PvPRankListItem rankListItem = item.AddComponent<PvPRankListItem>();
                    rankListItem.Init("friend");
                    rankListItem.SetRankData(rankItem);
                    rankListItem.SetFriend(friend);

                    item.transform.SetLocalPosition(0, 50 - 115 * (i), 0);

                    _friendrankItemList.Add(rankListItem);

                    Debug.Log(rankItem._name + rankItem._picUrl);
                }
            }
        }

        // If the user's own row was not found, or no rank array arrived, the friend rank defaults
        // to 1.
        int rank = my_friend_Rank;

        if (my_friend_Rank == -1)
        {
            rank = 1;
        }

        _FriendMyRank = rank;


        _friendscrollView.gameObject.SetActive(false);
    }

    /// <summary>
    /// Fills the my-rank panel from the cached PvP info rather than from either server response, so
    /// it reflects whatever was cached when Start ran.
    /// </summary>
    private void SetMyRank()
    {
        UILabel myrank_Rank = myrankOjbect.transform.FindChild("Rank").GetComponent<UILabel>();
        UILabel myrank_win = myrankOjbect.transform.FindChild("Win").GetComponent<UILabel>();
        UILabel myrank_percent = myrankOjbect.transform.FindChild("Percent").GetComponent<UILabel>();      
        UILabel myrank_keyCount = myrankOjbect.transform.FindChild("keyCount").GetComponent<UILabel>();

        PvPInfo _myInfo = UserInformationManager.GetSharedInstance().GetPvpInfo();

        //If rank is 0. Rank Info is -.
        if (_myInfo.Ranking == 0)
        {
            myrank_Rank.text = "- ";
        }
        else
        {
            myrank_Rank.text = _myInfo.Ranking.ToString(); 
        }

        myrank_win.text = string.Format(TextManager.Instance.GetText("PVP_RANKING_WIN_COUNT"), _myInfo.WinCount);
        myrank_percent.text = string.Format(TextManager.Instance.GetText("PVP_RANKING_RANK_PERCENT"), _myInfo.Percent);
        // For example, a grade star count of 12 shows "x12".
        myrank_keyCount.text = "x" + _myInfo.GetGradeStar();
    }

    private void RetrySetUserComment(bool isonoff)
    {

    }

    private void FirstRank(bool isall)
    {
        if (isall)
        {
        }
        else
        {
        }
    }

    /// <summary>
    /// Asks each friend row built by FriendRankDataSetting to refresh itself. The user's own row is
    /// not in the list and is skipped.
    /// </summary>
    public void FriendRefresh()
    {
        for (int i = 0; i < _friendrankItemList.Count; ++i)
        {
            _friendrankItemList[i].FriendRankRefresh();
        }
    }
}
