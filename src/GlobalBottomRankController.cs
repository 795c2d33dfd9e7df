/*
 * Shows a stage ranking panel that slides up and fills with one item per ranking entry fetched
 * from the server for a stage. Instance creates the panel once and calls Init. Init requests the
 * ranking only for signed-in users who have a game friend with a non-empty user_idx. Start eases
 * the panel to its visible position. A successful response rebuilds the items and records the
 * player's own row. Close eases the panel out and destroys it when the tween ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlobalBottomRankController : SceneBehaviour
{
    const string _rootPrefabPath = "Prefabs/00_UI_New/UI_Rank";
    const string _scrollItemName = "Prefabs/01_UI_Item/Item_Rank";

    static GlobalBottomRankController _instance = null;

    /// <summary>
    /// Awake and Init place the panel at _outPosition. Start eases it to _inPosition in 0.3 s, and
    /// Close eases it back before destroying it.
    /// </summary>
    Vector3 _outPosition = new Vector3(0, -643, 0);
    Vector3 _inPosition = new Vector3(0, -456, 0);

    UIButton _toggleButton;
    UILabel _toggleButtonLabel;

    List<RankItem> _rankItemList = new List<RankItem>();
    List<StageRank> RankInfolist = new List<StageRank>();

    /// <summary>
    /// Toggle state for ProcessRankToggle; _MyIndex is set by InitRank to the player's row, or -1
    /// when the player is not listed.
    /// </summary>
    bool _isMyRank = true;
    int _MyIndex;
    int _stageIndex;


    /// <summary>
    /// A null parent returns null, not the current instance. Init runs only when the panel is
    /// created, so a later call with another stage index returns the old panel unchanged;
    /// RefreshRank changes the stage instead.
    /// </summary>
    public static GlobalBottomRankController Instance(Transform t, int stageIndex)
    {

        if (t == null)
            return null;

        if (_instance == null)
        {
            GameObject go = AddStaticChild(t, _rootPrefabPath);
            _instance = go.AddComponent<GlobalBottomRankController>();

            _instance.Init(stageIndex);
        }
        return _instance;
    }

    public static GlobalBottomRankController GetInstance()
    {
        return _instance;
    }


    void Awake()
    {
        transform.localPosition = _outPosition;
    }

    void Init(int stageIndex)
    {
        transform.localPosition = new Vector3(0, -643, 0);

        //한번 클릭된 스테이지는 불변
        _stageIndex = stageIndex;
        Debug.Log("StageIndex : " + _stageIndex);

        if (!UserInformationManager.GetSharedInstance().GetIsGuestMode())
        {
            RefreshRank(_stageIndex);
        }

    }

    void Start()
    {
        TweenManager.GetSharedInstance().PositionEase(gameObject, TweenManager.EaseType.EaseOutBack, _inPosition, 0.3f, true,
            null, null);

        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Popup);
    }

    /// <summary>
    /// _stageIndex is updated even when no request is sent, so later retries use this stage. The
    /// request needs a signed-in user and at least one game friend with a non-empty user_idx.
    /// </summary>
    public void RefreshRank(int stageIndex)
    {
        _stageIndex = stageIndex;

        if (!UserInformationManager.GetSharedInstance().GetIsGuestMode())
        {
            if (UserInformationManager.GetSharedInstance().GetGameFriendsList().Count > 0)
            {
                List<Friend> friend_list = UserInformationManager.GetSharedInstance().GetGameFriendsList();
                if (friend_list.FindAll(delegate (Friend f) { return !string.IsNullOrEmpty(f.user_idx); }).Count != 0)
                {
                    GetStageRank(_stageIndex);
                }
            }
        }
    }

    /// <summary>
    /// If the list is null, the old items stay on screen but RankInfolist becomes null, so
    /// GetRankList returns null. Items are placed 215 apart from x = -260: item 0 at -260, item 1
    /// at -45, item 2 at 170.
    /// </summary>
    void InitRank(List<StageRank> list)
    {
        // The previous items are removed and a fresh item is added for each entry on each call.
        int tmpStageIndex = _stageIndex - 1;

        RankInfolist = list;

        if (RankInfolist == null)
        {
            return;
        }

        foreach (RankItem oldItem in _rankItemList)
        {
            if (oldItem != null)
                Destroy(oldItem.gameObject);
        }
        _rankItemList.Clear();

        for (int i = 0; i < RankInfolist.Count; i++)
        {


            GameObject tmpRankItem = AddChild(_scrollItemName, transform.FindChild("Scroll View"), null);
            RankItem tmpRankItemController = tmpRankItem.AddComponent<RankItem>();

            tmpRankItemController.Init(i, RankInfolist[i]);

            Debug.Log(RankInfolist[i].GetScore());

            _rankItemList.Add(tmpRankItemController);

            tmpRankItem.transform.localPosition = new Vector3(-260 + i * 215, 0, 0);
        }

        List<Friend> tmpFriendList = UserInformationManager.GetSharedInstance().GetGameFriendsList();

        // FindIndex gives -1 when the user's index is not in the list, which makes
        // ProcessRankToggle return without doing anything.
        _MyIndex = RankInfolist.FindIndex(delegate (StageRank istype) { return istype.GetUserIndex() == UserInformationManager.GetSharedInstance().GetUserIndex(); });

        int showCount = Mathf.Min(3, list.Count);

        ((UIScrollView)transform.FindChild("Scroll View").GetComponent<UIScrollView>()).enabled = true;
        transform.FindChild("Scroll View").GetComponent<UIPanel>().SetRect(8, -3, 628, 106);
    }

    /// <summary>
    /// Does nothing while the player has no valid row. Otherwise it flips _isMyRank and sets the
    /// label to script text 214 or 215.
    /// </summary>
    void ProcessRankToggle(GameObject go)
    {
        //점수 유효값이 아닐때
        if (_MyIndex == -1)
            return;

        //나
        if (_isMyRank)
        {
            _isMyRank = false;
            _toggleButtonLabel.text = StageTextScirptController.Instance.GetTextIndex(214);

            List<Friend> tmpFriendList = UserInformationManager.GetSharedInstance().GetGameFriendsList();

            int showCount = Mathf.Min(3, RankInfolist.Count);
        }
        //셋중 탑
        else
        {
            _isMyRank = true;
            _toggleButtonLabel.text = StageTextScirptController.Instance.GetTextIndex(215);

            List<Friend> tmpFriendList = UserInformationManager.GetSharedInstance().GetGameFriendsList();

            int showCount = Mathf.Min(3, RankInfolist.Count);
        }
    }

    public void Close()
    {
        TweenManager.GetSharedInstance().PositionEase(gameObject, TweenManager.EaseType.EaseInBack, _outPosition, 0.3f, true, EndCloseTween, null);
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Popup);
    }

    void EndCloseTween(System.Object sender)
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Destroys the panel immediately, without the closing tween.
    /// </summary>
    void CallCloseEnd()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// The request lambda captures the stageIndex parameter, not the field. RetryRankList is passed
    /// to the error manager and to the network-failure popup, so both can request the ranking
    /// again.
    /// </summary>
    void GetStageRank(int stageIndex)
    {
        WebServerManagerInstance subIns = WebServerManagerInstance.Instance();

        WebServerManagerInstance.RequstDelegate requestDel = () =>
        {
            return new WebProtocol.ToServer.GetStageRank()
            {
                _stageIndex = stageIndex
            };
        };

        WebServerManagerInstance.ResponseDelegate responseDel = (WebProtocol.Response res) =>
        {
            WebProtocol.ToClient.GetStageRank response = res as WebProtocol.ToClient.GetStageRank;

            if (response.code == (int)eWebErrorCode.SUCCESS)
            {
                InitRank(response._rank);
            }
            else
            {
                if (WebProtocolErrorManager.ManagingWebWebProtocolError(transform.parent, response.code, RetryRankList) == true)
                {
                    //nothing..
                }
                else
                {
                    PopUpController.InstanceUnknownError(transform.parent);
                }
            }
        };

        if (subIns.AsyncProcess(requestDel, responseDel) == false)
        {
            ProtocolProgressManager.GetSharedInstance(transform.parent).End();

            PopUpController.Instance(transform.parent,
                TextManager.Instance.GetText("ERR_POP_TITLE_NETWORK_ERROR"),
                StageTextScirptController.Instance.GetTextIndex(66),
                false, RetryRankList);

        }
    }

    /// <summary>
    /// Ignores its argument and requests the current _stageIndex again, only for signed-in users.
    /// </summary>
    void RetryRankList(bool isBool)
    {

        if (!UserInformationManager.GetSharedInstance().GetIsGuestMode())
        {
            GetStageRank(_stageIndex);
        }
    }

    /// <summary>
    /// Returns the list held by the panel, which is null after InitRank received a null list.
    /// </summary>
    public List<StageRank> GetRankList()
    {
        return RankInfolist;
    }
}
