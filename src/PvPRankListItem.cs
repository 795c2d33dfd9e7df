/*
 * Shows one row of a PvP ranking list. Init caches the row's child widgets by path: the ticket
 * widgets for the "friend" type, or the default picture sprite for any other type. SetRankData
 * then fills rank, name, star count, costume and picture from a PvPRankItem. Init must run before
 * SetRankData, and SetRankData must run before MyRank or SetFriend, because those read the cached
 * widgets and _dataItem. For friend rows, the send-ticket button first asks the server whether the
 * friend blocks tickets and then sends one. A success starts an eight-hour cooldown that Update
 * counts down on the time label.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using WebProtocol;

public class PvPRankListItem : MonoBehaviour
{
    /// <summary>
    /// Profile picture addresses that count as "no picture": SetRankData shows the default sprite
    /// instead of loading either of them.
    /// </summary>
    private string _defaultwoman = "https://scontent.xx.fbcdn.net/hprofile-xla1/v/t1.0-1/c15.0.50.50/p50x50/1379841_10150004552801901_469209496895221757_n.jpg?oh=51e6f1bd7574103726e424ad3c1d8a43&oe=57A02933";
    private string _defaultmen = "https://scontent.xx.fbcdn.net/hprofile-xfa1/v/t1.0-1/c15.0.50.50/p50x50/10354686_10150004552801856_220367501106153455_n.jpg?oh=1b2f428689c126f80a083e30205ef68b&oe=57AD5F2F";

	private UISprite _rankSprite;
	private UILabel _rankLabel;

	private UITexture _texture;
    private UILabel _nameLabel;

	private UILabel _starCountLabel;
    private UILabel _gradeLabel;

    private UISprite _costumeSprite;
	private UISprite _defaultSprite;

    /// <summary>
    /// Row data stored by SetRankData and read later by PictureLoad, WWWCallback, MyRank and
    /// SetFriend, so those need SetRankData to have run first.
    /// </summary>
    private PvPRankItem _dataItem;

    private UIButton _sendTicketButton;
    private GameObject _TicketblockObject;
    private GameObject _TicketTimeLeftObject;
    private UILabel _TimeLabel;

    private string _userindex;
    private Friend _Friend;

    /// <summary>
    /// End of the eight-hour send cooldown, recomputed from the friend's send time by
    /// FriendRankRefresh and on every Update.
    /// </summary>
    private DateTime _sendtickettime;
    private bool _isMyRank;

    private UILabel _winCommentLabel;
    /// <summary>
    /// Row type passed to Init; "friend" decides which child widgets exist and how the picture is
    /// loaded, so fields from the other branch stay null.
    /// </summary>
    private string _type;

   /// <summary>
   /// Builder shared by SetRankData and SetRank; each use clears it with Remove(0, Length) first,
   /// so text from an earlier call never carries over.
   /// </summary>
   private StringBuilder sb = new StringBuilder();

    void Awake()
    {

    }

    /// <summary>
    /// FindChild returns null for a missing path and GetComponent on that throws, so the prefab
    /// must contain every path used for the given type.
    /// </summary>
    public void Init(string type)
    {
        //rank
        _rankSprite = transform.FindChild("Sprite_RankTrophy").GetComponent<UISprite>();
        _rankLabel = transform.FindChild("Label_Rank").GetComponent<UILabel>();

        //info
        _texture = transform.FindChild("Sprite_UserPicture/Texture").GetComponent<UITexture>();
        _nameLabel = transform.FindChild("Label_UserName").GetComponent<UILabel>();

        //star
        _starCountLabel = transform.FindChild("Label_KeyNum").GetComponent<UILabel>();

        _costumeSprite = transform.FindChild("Sprite_Character").GetComponent<UISprite>();

        // Only friend rows look up the grade label and ticket widgets; other rows look up the
        // default picture sprite instead, which is why later code checks _type before touching
        // either set.
        if (type == "friend")
        {
            _gradeLabel = transform.FindChild("Sprite_Grade/Label_Num").GetComponent<UILabel>();
            _sendTicketButton = transform.FindChild("Button_SendTicket").GetComponent<UIButton>();
            _TicketblockObject = transform.FindChild("Sprite_TicketBlock").gameObject;
            _TicketTimeLeftObject = transform.FindChild("Sprite_TicketTime").gameObject;
            _TimeLabel = transform.FindChild("Sprite_TicketTime/Label_Time").GetComponent<UILabel>();
        }
        else
        {
            _defaultSprite = transform.FindChild("Sprite_UserPicture/Sprite_Default").GetComponent<UISprite>();

        }
        _type = type;

    }

    void Start()
    {

    }

    public void SetUserindex(string index)
    {
        _userindex = index;
    }

	public void SetRankData(PvPRankItem item)
	{
		_dataItem = item;
		
		//rank
		SetRank(_dataItem._rank);

        // The "false" name is replaced on the item itself, not only on the label, so anything else
        // holding this item sees "???" too.
        if (item._name == "false")
            item._name = "???";
        // Names longer than 20 characters are cut to their first 20 plus "...", e.g. a
        // 25-character name shows 20 characters and the ellipsis; 20 or fewer show unchanged.
        if (item._name.Length > 20)
        {
            _nameLabel.text = item._name.Substring(0, 20) + "...";
        }
        else
        {
            _nameLabel.text = item._name;
        }

        //star
        sb.Remove(0, sb.Length);
        // Star label reads "x" plus the count, e.g. a count of 12 shows "x12".
        sb.Append("x");
        sb.Append(item._starCount);
        _starCountLabel.text = sb.ToString();

        sb.Remove(0, sb.Length);
        sb.Append("img_costume_");
        sb.Append(item._costumeType);
        List<CostumeInfo> costumelist = UserInformationManager.GetSharedInstance().GetCostumesInfo();
        // The sprite name comes from the CostumeInfo whose index equals the item's costume type,
        // so every costume type sent in an item is expected to match an entry in the list.
        CostumeInfo info = costumelist.Find(istype => istype.GetCostumeIndex() == item._costumeType);
        _costumeSprite.spriteName = info.GetName();
        _costumeSprite.MakePixelPerfect();
		// MakePixelPerfect first resets the sprite to its native size, and the scale then shrinks
		// it to 40 percent of that.
		_costumeSprite.transform.localScale = new Vector3(0.4f,0.4f,1);

        if (_type == "friend")
        {
            _gradeLabel.text = item._grade.ToString();
        }
        if (item._picUrl != null)
        {
            // A picture is loaded only for a non-empty URL that contains neither "???" nor "false"
            // and is not one of the two default addresses; e.g. an empty string or "false" falls
            // through to the default-picture branch.
            if (item._picUrl.Length > 0 && item._picUrl.Contains("???") == false && item._picUrl.Contains("false") == false && item._picUrl!=_defaultmen && item._picUrl!=_defaultwoman)
            {
                _texture.enabled = true;
                // Non-friend rows go through PictureLoad, with its delay and shared cache; friend
                // rows hand the URL and the texture to WebPicController.
                if (_type != "friend")
                {
                    StartCoroutine(PictureLoad());
                }
                else
                {
                    WebPicController.GetSharedInstance().GetWebPic(item._picUrl, _texture);
                }
            }
            else
            {
                // The default sprite is turned on only for non-friend rows, since friend rows
                // never looked it up in Init.
                _texture.enabled = false;
                if (_type != "friend")
                {
                    _defaultSprite.gameObject.SetActive(true);
                }
            }
        }
        else
        {
            _texture.enabled = false;
            if (_type != "friend")
            {
                _defaultSprite.gameObject.SetActive(true);
            }
        }
	}

    /// <summary>
    /// After a 0.3-second wait, takes the texture from WebPicController's global cache when the URL
    /// is stored there; otherwise it downloads the URL and finishes in WWWCallback. Either path
    /// fades the texture in from alpha 0 to 1 over 0.5 seconds.
    /// </summary>
    IEnumerator PictureLoad()
    {
        yield return new WaitForSeconds(0.3f);

        // A cache hit skips the download entirely; a miss is filled by WWWCallback, so later rows
        // with the same URL take this cached path.
        if (!WebPicController.GetSharedInstance().IsGlobalLocalPic(_dataItem._picUrl))
		{
            StartCoroutine(WWWRequest.RequestUrl(_dataItem._picUrl, null, null, WWWCallback));
        }
		else
		{
			_texture.enabled = true;
			_texture.mainTexture = WebPicController.GetSharedInstance().GetGlobalPicurl(_dataItem._picUrl);
			_texture.alpha = 0.0f;
			TweenAlpha.Begin(_texture.gameObject, 0.5f, 1);
		}
    }

    /// <summary>
    /// Ignores a null response, a missing texture or an empty body, leaving the texture as it was.
    /// Otherwise it shows the downloaded texture with the same fade and stores it in the global
    /// cache under the item's URL. A UnityException during this is swallowed, so the row simply
    /// keeps its current picture.
    /// </summary>
    void WWWCallback(WWW www)
    {
        try
        {
            if (www == null || www.texture == null || www.bytes.Length == 0)
            {
                return;
            }

            if (0 < www.url.Length)
            {
                _texture.enabled = true;
                _texture.mainTexture = www.texture;
                _texture.alpha = 0.0f;
                TweenAlpha.Begin(_texture.gameObject, 0.5f, 1);

                WebPicController.GetSharedInstance().GlobalAddPicURL(_dataItem._picUrl, www.texture);
            }
        }
        catch (UnityException)
        {

        }
    }
    /// <summary>
    /// Ranks 1 to 3 show a trophy sprite named "img_rank_pvp_" plus the rank, and higher ranks show
    /// the formatted text. The builder is cleared before the formatted text is appended.
    /// </summary>
    void SetRank(int rank)
	{
        // The formatted rank text is built first even for ranks 1 to 3, where the builder is
        // cleared again and reused for the sprite name.
        sb.Remove(0, sb.Length);
        sb.Append(string.Format(TextManager.Instance.GetText("PVP_RANK_FORMAT"), rank));

		// Any rank below 4, including zero or negatives, takes the trophy branch; e.g. rank 5
		// instead shows PVP_RANK_FORMAT with 5 in place of its first argument.
		if (rank < 4)
		{
            sb.Remove(0, sb.Length);
            sb.Append("img_rank_pvp_");
            sb.Append(rank);
            _rankSprite.spriteName = sb.ToString();
			_rankLabel.gameObject.SetActive(false);
		}
		else
		{
			_rankSprite.gameObject.SetActive(false);
            _rankLabel.text = sb.ToString();
		}
	}

    /// <summary>
    /// Tints the name, star count and rank labels the same brown to mark the player's own row in
    /// the all-ranks list, whereas MyRank tints only name and rank and also sets the grade badge.
    /// </summary>
    public void AllRankMyRank()
    {
        transform.FindChild("Label_UserName").GetComponent<UILabel>().color = new Color(0.36f, 0.23f, 0.12f);
        transform.FindChild("Label_KeyNum").GetComponent<UILabel>().color = new Color(0.36f, 0.23f, 0.12f);
        transform.FindChild("Label_Rank").GetComponent<UILabel>().color = new Color(0.36f, 0.23f, 0.12f);

        _isMyRank = true;
    }

    /// <summary>
    /// Needs _dataItem from SetRankData for the grade, and a "Sprite_Grade" child on the row.
    /// </summary>
    public void MyRank()
    {
        UISprite badgeSprite = transform.FindChild("Sprite_Grade").GetComponent<UISprite>();
        badgeSprite.spriteName = GetBadgeName(_dataItem._grade);

        transform.FindChild("Label_UserName").GetComponent<UILabel>().color = new Color(0.36f, 0.23f, 0.12f);
        transform.FindChild("Label_Rank").GetComponent<UILabel>().color = new Color(0.36f, 0.23f, 0.12f);

        _isMyRank = true;
    }

    /// <summary>
    /// Sets the grade badge, keeps the friend and hooks the send button. The player's own row
    /// returns before the block check, so its ticket widgets stay as the prefab set them. Other
    /// rows are locked when the friend does not accept hearts or has messages blocked.
    /// </summary>
    public void SetFriend(Friend friend)
    {
        UISprite badgeSprite = transform.FindChild("Sprite_Grade").GetComponent<UISprite>();
        badgeSprite.spriteName = GetBadgeName(_dataItem._grade);

        _Friend = friend;
        // Each call adds one more click handler, so SetFriend is meant to be called once per row.
        UIEventListener.Get(_sendTicketButton.gameObject).onClick += SendTicket;

        if (_Friend.user_idx == UserInformationManager.GetSharedInstance().GetUserIndex())
        {
            return;
        }

        if (_Friend.isReceiveBlockHeart == false || _Friend.friendMessageBlocked == true)
        {
            BlockUser();
        }
    }
    /// <summary>
    /// Grade bands: 8 to 10 give green, 6 to 7 bronze, 4 to 5 silver and 2 to 3 gold. Every other
    /// value, including 1, 0 and anything above 10, gives the ranker badge.
    /// PvPRankUpController.SetGrade uses the same bands.
    /// </summary>
    private string GetBadgeName(int grade)
    {
        if (8 <= grade && grade <= 10)
        {
            return "img_badge_green";
        }
        else if (6 <= grade && grade <= 7)
        {
            return "img_badge_bronze";
        }
        else if (4 <= grade && grade <= 5)
        {
            return "img_badge_silver";
        }
        else if (2 <= grade && grade <= 3)
        {
            return "img_badge_gold";
        }
        else
        {
            return "img_badge_ranker";
        }
    }
    

    void UserProfileOpen(GameObject obj)
    {
    }

    void SendTicket(GameObject obj)
    {
        // The button stays disabled while the confirmation popup is open, so repeated clicks
        // cannot stack requests; SendTicketOk receives the popup's answer.
        _sendTicketButton.isEnabled = false;
        PopUpController.Instance(UICamera.mainCamera.transform, TextManager.Instance.GetText("PVPNOTICE_TITLE"), _Friend.friendFriendNickName + StageTextScirptController.Instance.GetTextIndex(171),
            true, SendTicketOk, false);
    }

    /// <summary>
    /// A declined confirmation re-enables the button. On agreement, it asks the server with
    /// CheckBlockedMessage whether the friend can receive a ticket. The progress indicator begins
    /// in the request delegate and ends in the response delegate, both on the row's parent
    /// transform.
    /// </summary>
    void SendTicketOk(bool isBool)
    {
        if (isBool == false)
        {
            _sendTicketButton.isEnabled = true;
            return;
        }
        //webserver
        WebServerManagerInstance webServerMgrInstance = WebServerManagerInstance.Instance();

        WebServerManagerInstance.RequstDelegate requestDelegate = delegate ()
        {
            ProtocolProgressManager.GetSharedInstance(this.gameObject.transform.parent).Begin();

            return new WebProtocol.ToServer.CheckBlockedMessage()
            {
                friendsID = _Friend.friendUserID
            };
        };

        WebServerManagerInstance.ResponseDelegate responseDelegate = delegate (WebProtocol.Response res)
        {
            ProtocolProgressManager.GetSharedInstance(this.gameObject.transform.parent).End();
            WebProtocol.ToClient.CheckBlockedMessage castingData = (WebProtocol.ToClient.CheckBlockedMessage)res;

            if (castingData.code == 0)
            {
                // A dropped user only gets notice 86; the ticket is not sent and the button stays
                // disabled.
                if (castingData.isDropUser == true)
                {
                    PopUpController.Instance(UICamera.mainCamera.transform, TextManager.Instance.GetText("PVPNOTICE_TITLE"), StageTextScirptController.Instance.GetTextIndex(86),
                    false, null, false);
                }
                else
                {
                    // The server's isBlock value is stored into isReceiveBlockHeart, and only a
                    // true value goes on to send the ticket; false shows notice 63 and locks the
                    // row like SetFriend does.
                    _Friend.isReceiveBlockHeart = castingData.isBlock;

                    if (_Friend.isReceiveBlockHeart == true)
                    {
                        ProcessSendWebServer(true);
                    }
                    else
                    {
                        PopUpController.Instance(UICamera.mainCamera.transform, TextManager.Instance.GetText("PVPNOTICE_TITLE"), StageTextScirptController.Instance.GetTextIndex(63),
                            false, null, false);
                        BlockUser();
                    }
                }
            }
            else
            {
                // For a nonzero code the button is re-enabled and SendTicketOk is handed to the
                // error manager as the retry callback.
                _sendTicketButton.isEnabled = true;
                // 웹-웹 프로토콜 처리 관리 클래스에 위임한다.
                if (WebProtocolErrorManager.ManagingWebWebProtocolError(UICamera.mainCamera.transform, castingData.code, SendTicketOk) == false)
                {
                    // 처리하지 못했다면, 에러 처리를 한다.
                    PopUpController.InstanceUnknownError(UICamera.mainCamera.transform);
                }
            }
        };

        // When AsyncProcess refuses the call, the network-error popup passes its answer to
        // SendTicketOk, so confirming retries the check and declining re-enables the button.
        if (!webServerMgrInstance.AsyncProcess(requestDelegate, responseDelegate))
        {
            ProtocolProgressManager.GetSharedInstance(UICamera.mainCamera.transform).End();
            // popup
            PopUpController.Instance(UICamera.mainCamera.transform, TextManager.Instance.GetText("ERR_POP_TITLE_NETWORK_ERROR"), StageTextScirptController.Instance.GetTextIndex(66),
                false, SendTicketOk, false);
        }
    }


    /// <summary>
    /// Sends SendToRequestTicket for the friend's user index. Code 0 ends the progress indicator
    /// and runs SendComplete. Code 16 shows notice 172. Any other code goes to the error manager
    /// with this method as the retry callback. The bool parameter only matches the callback form
    /// that the popups and the error manager use.
    /// </summary>
    void ProcessSendWebServer(bool isBool)
    {
        //webserver
        WebServerManagerInstance webServerMgrInstance = WebServerManagerInstance.Instance();

        WebServerManagerInstance.RequstDelegate requestDelegate = delegate ()
        {
            ProtocolProgressManager.GetSharedInstance(this.gameObject.transform.parent).Begin();

            return new WebProtocol.ToServer.SendToRequestTicket()
            {
                target_idx = _Friend.user_idx,
            };
        };

        WebServerManagerInstance.ResponseDelegate responseDelegate = delegate (WebProtocol.Response res)
        {
            WebProtocol.ToClient.SendToRequestTicket castingData = (WebProtocol.ToClient.SendToRequestTicket)res;

            if (castingData.code == 0)
            {
                ProtocolProgressManager.GetSharedInstance(this.gameObject.transform.parent).End();
                SendComplete();
            }
            else if (castingData.code == 16)
            {
                ProtocolProgressManager.GetSharedInstance(this.gameObject.transform.parent).End();
                // 일일 횟수 초과: 16
                PopUpController.Instance(UICamera.mainCamera.transform, TextManager.Instance.GetText("PVPNOTICE_TITLE"), StageTextScirptController.Instance.GetTextIndex(172),
                                        false, null, false);

            }
            else // 에러 처리
            {
                ProtocolProgressManager.GetSharedInstance(this.gameObject.transform.parent).End();
                // 웹-웹 프로토콜 처리 관리 클래스에 위임한다.
                if (WebProtocolErrorManager.ManagingWebWebProtocolError(UICamera.mainCamera.transform, castingData.code, ProcessSendWebServer) == false)
                {
                    // 처리하지 못했다면, 에러 처리를 한다.
                    PopUpController.InstanceUnknownError(UICamera.mainCamera.transform);
                }
            }

        };

        // A refused call shows the network-error popup with this method as its callback, so the
        // popup's answer re-sends the ticket request.
        if (!webServerMgrInstance.AsyncProcess(requestDelegate, responseDelegate))
        {
            ProtocolProgressManager.GetSharedInstance(UICamera.mainCamera.transform).End();
            // popup
            PopUpController.Instance(UICamera.mainCamera.transform, TextManager.Instance.GetText("ERR_POP_TITLE_NETWORK_ERROR"), StageTextScirptController.Instance.GetTextIndex(66),
                false, ProcessSendWebServer, false);
        }
    }

    /// <summary>
    /// Handles the result of a messaging call after ending the progress indicator. A non-200 HTTP
    /// status goes to the messaging error manager and falls back to the unknown-error popup. With
    /// status 200, zero shows notice 173, an inactive connection shows notice 86, and an invalid or
    /// send-blocked receiver shows notice 63 and locks the row. Any other code goes to the error
    /// manager.
    /// </summary>
    private void ProcessSendKakaoMessage(int httpStatus, int kakaoStatus)
    {
        ProtocolProgressManager.GetSharedInstance(this.transform.parent).End();
        if (httpStatus != 200)
        {
            if (KakaoProtocolErrorManager.ManagingKakaoProtocolError(UICamera.mainCamera.transform, kakaoStatus))
            {
                Debug.Log(kakaoStatus);
            }
            else
            {
                // httpStatus가 200이 아니란 건 연결 오류.
                PopUpController.InstanceUnknownError(UICamera.mainCamera.transform);
            }
        }
        else
        {
            if (kakaoStatus != 0)
            {
                if (kakaoStatus == (int)Protocols.KakaoErrCode.MSG_BLOCK_CONNECTION_INACTIVE)
                {
                    //PVP Heart Receive Block
                    // 당신과 대전한 친구가 차단 중이오니다.
                    PopUpController.Instance(UICamera.mainCamera.transform, TextManager.Instance.GetText("PVPNOTICE_TITLE"), StageTextScirptController.Instance.GetTextIndex(86),
                        false, null, false);
                }
                else if (kakaoStatus == (int)Protocols.KakaoErrCode.MSG_BLOCK_INVALID_RECEIVER ||
                            kakaoStatus == (int)Protocols.KakaoErrCode.MSG_BLOCK_SEND_BLOCKED)
                {
                    // 당신과 친구가 서로 차단중이오니다.
                    PopUpController.Instance(UICamera.mainCamera.transform, TextManager.Instance.GetText("PVPNOTICE_TITLE"), StageTextScirptController.Instance.GetTextIndex(63),
                       false, null, false);
                    _TicketblockObject.SetActive(true);
                    _TicketTimeLeftObject.SetActive(false);
                    _sendTicketButton.gameObject.SetActive(false);
                }
                else
                {
                    // 카카오톡-카카오톡 프로토콜 처리 관리 클래스에 위임한다.
                    if (KakaoProtocolErrorManager.ManagingKakaoProtocolError(UICamera.mainCamera.transform, kakaoStatus))
                    {
                        Debug.Log(kakaoStatus);
                    }
                    else
                    {
                        // 처리하지 못했다면, 에러 처리를 한다.
                        PopUpController.InstanceUnknownError(UICamera.mainCamera.transform);
                    }
                }
            }
            else
            {
                PopUpController.Instance(UICamera.mainCamera.transform, TextManager.Instance.GetText("PVPNOTICE_TITLE"), StageTextScirptController.Instance.GetTextIndex(173),
                    false, null, false);
            }
        }
    }

    public void SendComplete()
    {
        // Send state is written to the Friend object itself, which Update and FriendRankRefresh
        // read to drive the countdown.
        _Friend.isSendTicket = true;
        _Friend.sendTicketTime = DateTime.Now;

        _TicketblockObject.SetActive(false);
        _TicketTimeLeftObject.SetActive(true);
        _sendTicketButton.gameObject.SetActive(false);
        // After this row switches to the countdown, PvPRankListController is asked to refresh its
        // friend rows.
        PvPRankListController.Instances.FriendRefresh();
    }

    /// <summary>
    /// Puts the ticket widgets in one of three states: locked when the friend does not accept
    /// hearts or blocks messages, the send button when nothing was sent, or the countdown when a
    /// ticket was sent. The countdown end is the send time plus eight hours, e.g. a send at 10:00
    /// ends at 18:00.
    /// </summary>
    public void FriendRankRefresh()
    {
        if (_Friend.isReceiveBlockHeart == false || _Friend.friendMessageBlocked == true)
        {
            _TicketblockObject.SetActive(true);
            _TicketTimeLeftObject.SetActive(false);
            _sendTicketButton.gameObject.SetActive(false);

        }
        else
        {
            if (_Friend.isSendTicket == false)
            {
                _TicketblockObject.SetActive(false);
                _TicketTimeLeftObject.SetActive(false);
                _sendTicketButton.gameObject.SetActive(true);

            }
            else
            {
                _sendtickettime = _Friend.sendTicketTime.AddHours(8f);

                _TicketblockObject.SetActive(false);
                _TicketTimeLeftObject.SetActive(true);
                _sendTicketButton.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Same widget state as the locked branch of FriendRankRefresh: block sprite on, countdown and
    /// send button hidden.
    /// </summary>
    private void BlockUser()
    {
        _TicketblockObject.SetActive(true);
        _TicketTimeLeftObject.SetActive(false);
        _sendTicketButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs every frame, but only rows given a Friend by SetFriend do anything. While a ticket is
    /// on cooldown it shows the time left as hours, then minutes and seconds padded to two digits;
    /// e.g. 1 hour 5 minutes 9 seconds shows "1:05:09". Once the eight hours pass, it clears
    /// isSendTicket and shows the send button again.
    /// </summary>
    void Update()
    {
        if (_Friend != null)
        {
            if (_Friend.isSendTicket == true)
            {

                _sendtickettime = _Friend.sendTicketTime.AddHours(8);
                if (_sendtickettime > DateTime.Now)
                {
					TimeSpan time = _sendtickettime - DateTime.Now;
					_TimeLabel.text = time.Hours + ":" + string.Format("{0:0#}", time.Minutes) + ":" + string.Format("{0:0#}", time.Seconds);
                }
                else
                {
                    _Friend.isSendTicket = false;
                    _TicketblockObject.SetActive(false);
                    _TicketTimeLeftObject.SetActive(false);
                    _sendTicketButton.gameObject.SetActive(true);
                }

            }
        }
    }
}
