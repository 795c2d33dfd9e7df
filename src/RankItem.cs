/*
 * Drives one row of a friends ranking list: rank number and medal, profile picture, score, and a
 * button that sends a heart to that friend. Awake caches child widgets and hooks up the heart
 * button. Init sets the row's data after creation, and Start then loads the picture and score.
 * RefreshRank repeats all of that for a row that is reused. The local user's own row hides the
 * heart button. Friend rows look the friend up in the game friends list by user index, and sending
 * a heart disables the button at once before the server call.
 */
using UnityEngine;

public class RankItem : MonoBehaviour
{
    /// <summary>
    /// Set only for friend rows; the web request and response delegates read it to build requests
    /// and store results.
    /// </summary>
    private Friend _friend;
    private UITexture _texture;
    private UILabel _scoreLabel;
    private UIButton _heartButton;
    private UILabel _rankLabel;
    private UISprite _rankSprite;
    /// <summary>
    /// Sprite name of the normal rank badge as laid out in the prefab. It is captured in Awake,
    /// before any rank changes it, so RefreshRank can restore it for ranks above 3.
    /// </summary>
    private string _normalSpriteName;
    private int _rank;
    private GameObject _medal;
    private GameObject _normalMedal;
    private GameObject _checkMark;
    private StageRank _rankInfo;
    BoxCollider _boxCollider;
    private bool _IsMyRank;
    /// <summary>
    /// Takes a zero-based rank and stores it one-based. It uses _heartButton and _checkMark, so it
    /// relies on Awake having run first. Rank 1 uses the medal badge and hides the normal one;
    /// ranks 2 and 3 use the normal badge with their own sprites.
    /// </summary>
    public void Init(int rank, StageRank rankInfo)
    {
        _rank = rank + 1;
        if (rankInfo.GetUserIndex() == UserInformationManager.GetSharedInstance().GetUserIndex())
        {
            _IsMyRank = true;
        }
        else
        {
            _friend = UserInformationManager.GetSharedInstance().GetGameFriendsList().Find(istype => istype.user_idx == rankInfo.GetUserIndex());
            // A friend already marked as sent keeps the button disabled with the check mark shown.
            if (_friend.isSendHeart == true)
            {
                _heartButton.isEnabled = false;
                _checkMark.SetActive(true);
            }
            else 
            {
                _checkMark.SetActive(false);
            }
        }


        if (_rank == 1)
        {
            transform.FindChild("Sprite_Rank_Normal").gameObject.SetActive(false);
            _rankLabel = transform.FindChild("Sprite_Rank_Medal/Label_Rank").GetComponent<UILabel>();
            _rankSprite = transform.FindChild("Sprite_Rank_Medal").GetComponent<UISprite>();
        }
        else 
        {
            transform.FindChild("Sprite_Rank_Medal").gameObject.SetActive(false);
            _rankLabel = transform.FindChild("Sprite_Rank_Normal/Label_Rank").GetComponent<UILabel>();
            _rankSprite = transform.FindChild("Sprite_Rank_Normal").GetComponent<UISprite>();
            if (_rank == 2)
            {
                _rankSprite.spriteName = "img_ready_medal3";
            }
            else if (_rank == 3)
            {
                _rankSprite.spriteName = "img_ready_medal2";
            }

        }


        _rankLabel.text = _rank.ToString();


        _rankInfo = rankInfo;

    }

    void Awake()
    {
        _texture = transform.FindChild("Sprite_Frame/Texture").GetComponent<UITexture>();
        _scoreLabel = transform.FindChild("Label_Score").GetComponent<UILabel>();
        _heartButton = transform.FindChild("Button_Send").GetComponent<UIButton>();
        _checkMark = transform.FindChild("Button_Send/Sprite_Check").gameObject;
        _normalSpriteName = transform.FindChild("Sprite_Rank_Normal").GetComponent<UISprite>().spriteName;

        _boxCollider = transform.GetComponent<BoxCollider>();
        // Sets the hit area in code to 210 by 80, with its centre moved 60 units along x.
        _boxCollider.center = new Vector3(60, 0, 0);
        _boxCollider.size = new Vector3(210, 80, 0);


        UIEventListener.Get(_heartButton.gameObject).onClick += ProcessSendheart;
    }
    /// <summary>
    /// Picture and score are set here rather than in Init, using the data Init stored. An empty URL
    /// hides the picture instead of requesting it.
    /// </summary>
    void Start()
    {
        if (_IsMyRank)
        {
            _heartButton.gameObject.SetActive(false);
            if (UserInformationManager.GetSharedInstance().GetProfileImageUrl().Length > 0)
            {
                WebPicController.GetSharedInstance().GetWebPic(UserInformationManager.GetSharedInstance().GetProfileImageUrl(), _texture);
            }
            else
            {
                _texture.gameObject.SetActive(false);
            }
        }
        else 
        {
            if (_friend.profileImgUrl.Length > 0)
            {
                WebPicController.GetSharedInstance().GetWebPic(_friend.profileImgUrl, _texture);
            }
            else
            {
                _texture.gameObject.SetActive(false);
            }
        }

        // The "##,##" format prints nothing for zero, so zero is written explicitly. For example,
        // 12345 shows as "12,345".
        if (_rankInfo.GetScore() == 0) 
        {
            _scoreLabel.text = "0";
        }
        else
        {
            _scoreLabel.text = string.Format("{0:##,##}", _rankInfo.GetScore());
        }
        
    }
    /// <summary>
    /// A reused row does not run Start again. This method first re-enables every widget a previous
    /// rank may have hidden or disabled, then redoes the work of both Init and Start for the new
    /// rank.
    /// </summary>
    public void RefreshRank(int rank, StageRank rankInfo)
    {
        _IsMyRank = false;

        _heartButton.gameObject.SetActive(true);
        _texture.gameObject.SetActive(true);
        _heartButton.isEnabled = true;
        _rankSprite.gameObject.SetActive(true);
        _rankLabel.gameObject.SetActive(true);

        _rank = rank + 1;
        Transform normalRank = transform.FindChild("Sprite_Rank_Normal");
        Transform medalRank = transform.FindChild("Sprite_Rank_Medal");
        // Only one of the two badges stays active. The label and sprite references are taken again
        // from that badge, since the previous rank may have pointed them at the other one.
        normalRank.gameObject.SetActive(_rank != 1);
        medalRank.gameObject.SetActive(_rank == 1);
        _rankLabel = (_rank == 1 ? medalRank : normalRank).FindChild("Label_Rank").GetComponent<UILabel>();
        _rankSprite = (_rank == 1 ? medalRank : normalRank).GetComponent<UISprite>();
        if (_rank == 2)
        {
            _rankSprite.spriteName = "img_ready_medal3";
        }
        else if (_rank == 3)
        {
            _rankSprite.spriteName = "img_ready_medal2";
        }
        else if (_rank > 3)
        {
            // A reused row may still carry the sprite for rank 2 or 3, so lower ranks get back the
            // prefab's normal sprite.
            _rankSprite.spriteName = _normalSpriteName;
        }
        _rankLabel.text = _rank.ToString();
        if (rankInfo.GetUserIndex() == UserInformationManager.GetSharedInstance().GetUserIndex())
        {
            _IsMyRank = true;
        }
        else
        {
            _friend = UserInformationManager.GetSharedInstance().GetGameFriendsList().Find(istype => istype.user_idx == rankInfo.GetUserIndex());
            _heartButton.isEnabled = !_friend.isSendHeart;
            _checkMark.SetActive(_friend.isSendHeart);
        }

        _rankInfo = rankInfo;

        if (_IsMyRank)
        {
            _heartButton.gameObject.SetActive(false);
            if (UserInformationManager.GetSharedInstance().GetProfileImageUrl().Length > 0)
            {
                WebPicController.GetSharedInstance().GetWebPic(UserInformationManager.GetSharedInstance().GetProfileImageUrl(), _texture);
            }
            else
            {
                _texture.gameObject.SetActive(false);
            }
        }
        else
        {
            if (_friend.profileImgUrl.Length > 0)
            {
                WebPicController.GetSharedInstance().GetWebPic(_friend.profileImgUrl, _texture);
            }
            else
            {
                _texture.gameObject.SetActive(false);
            }
        }

        if (_rankInfo.GetScore() == 0)
        {
            _scoreLabel.text = "0";
        }
        else
        {
            _scoreLabel.text = string.Format("{0:##,##}", _rankInfo.GetScore());
        }

    }

    /// <summary>
    /// The button is disabled before the server answers, so another click cannot start a second
    /// request while this one is pending.
    /// </summary>
    private void ProcessSendheart(GameObject obj)
    {
        _heartButton.isEnabled = false;
        _checkMark.SetActive(true);

        ProcessSendWebServer(true);




    }

    /// <summary>
    /// With true, asks the server whether this friend blocks hearts and stores the answer on the
    /// friend entry. A blocked answer leads to ProcessSendWebServer; otherwise the button stays
    /// disabled with the check mark. With false, the button and check mark are reset so the heart
    /// can be sent again.
    /// </summary>
    private void ProcesSucess(bool isBool)
    {
        if (isBool)
        {
            WebServerManagerInstance.RequstDelegate requsetMessage =
            delegate()
            {
                WebProtocol.ToServer.CheckBlockedMessage requestmessage = new WebProtocol.ToServer.CheckBlockedMessage();
                requestmessage.friendsID = _friend.friendUserID;
                return requestmessage;
            };

            WebServerManagerInstance.ResponseDelegate responseMessage = delegate(WebProtocol.Response res)
            {
                WebProtocol.ToClient.CheckBlockedMessage message = res as WebProtocol.ToClient.CheckBlockedMessage;

                if (message.code == 0)
                {
                    _friend.isReceiveBlockHeart = message.isBlock;
                    if (_friend.isReceiveBlockHeart == true)
                    {
                        ProcessSendWebServer(true);
                    }
                    else
                    {
                        _heartButton.isEnabled = false;
                        _checkMark.SetActive(true);
                    }
                }
                else
                {
                    _heartButton.isEnabled = true;
                    // The popup parent is the row's ancestor three levels up. If the error manager
                    // does not handle the code, a generic unknown-error popup is shown there
                    // instead.
                    if (WebProtocolErrorManager.ManagingWebWebProtocolError(transform.parent.parent.parent, message.code,
                        ProcesSucess))
                    {
                        return;
                    }
                    PopUpController.InstanceUnknownError(transform.parent.parent.parent);
                }
            };

            WebServerManagerInstance instance = WebServerManagerInstance.Instance();
            instance.AsyncProcess(requsetMessage, responseMessage);
        }
        else
        {
            _heartButton.isEnabled = true;
            _checkMark.SetActive(false);
        }
    }

    /// <summary>
    /// The bool parameter gives this method the callback shape that ManagingWebWebProtocolError
    /// accepts, so the method itself is passed there when an error occurs.
    /// </summary>
    private void ProcessSendWebServer(bool isBool)
    {
        WebServerManagerInstance.RequstDelegate requsetMessage =
        delegate()
        {
            WebProtocol.ToServer.SendHeartToFriend requestmessage = new WebProtocol.ToServer.SendHeartToFriend();
            // The heart request targets the friend by user_idx, while the block check in
            // ProcesSucess sends friendUserID.
            requestmessage.target_idx = _friend.user_idx;
            return requestmessage;
        };

        WebServerManagerInstance.ResponseDelegate responseMessage = delegate(WebProtocol.Response res)
        {
            WebProtocol.ToClient.SendHeartToFriend message = res as WebProtocol.ToClient.SendHeartToFriend;

            if (message.code == 0)
            {
                SendHeartSucess();
            }
            else
            {
                // 상대방이 오늘 보낸 하트 한계량 초과.
                if (message.code == 16)
                {
                    // Returning here leaves the button disabled and the check mark shown from
                    // ProcessSendheart, and no error popup appears.
                    return;
                }
                if (WebProtocolErrorManager.ManagingWebWebProtocolError(transform.parent.parent.parent, message.code,
                    ProcessSendWebServer))
                {
                    return;
                }
                PopUpController.InstanceUnknownError(transform.parent.parent.parent);
            }
        };

        WebServerManagerInstance instance = WebServerManagerInstance.Instance();
        instance.AsyncProcess(requsetMessage, responseMessage);
    }

    private void SendHeartSucess()
    {
        // Looks the friend up again in the game friends list by friendUserID before setting the
        // sent flag and the local send time.
        _friend = UserInformationManager.GetSharedInstance().GetGameFriendsList().Find(istype => istype.friendUserID == _friend.friendUserID);
        _friend.isSendHeart = true;
        _friend.sendHeartTime = System.DateTime.Now;

        if (_friend.isSendHeart == true)
        {
            _heartButton.isEnabled = false;
            _checkMark.SetActive(true);
        }
        
    }


	void Update () 
	{
	
	}
}
