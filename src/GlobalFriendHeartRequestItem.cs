/*
 * Shows one friend row in a heart request, heart send or invite list, with a checkbox, the
 * friend's name and a profile picture loaded after a delay based on the row's position. The owning
 * list calls SetFriend, and Init for heart rows, before Start. It then reads the check state and
 * IDs back, and after a successful send calls SetDoneRequest to flag the shared Friend object.
 * Unchecking a row also clears the list controller's all-checked box.
 */
using UnityEngine;
using System.Collections;

public class GlobalFriendHeartRequestItem : MonoBehaviour
{
	private Friend _friend;

	private UITexture _profilePicture;
	//체크할 곳
	private UISprite _checkSprite;
	private UILabel _profileNameLabel;


	Color CheckbeforeColor;
	Color CehckafterColor;

	private bool _isFriendCheck;

	private int _scrollIndex;

	private bool _isInvite;
	/// <summary>
	/// Either "request" or "send"; SetDoneRequest uses it to choose which flag of the friend to
	/// set, and any other value sets none.
	/// </summary>
	private string _type;

	void Awake()
	{
		_profilePicture = transform.FindChild("Sprite_UserPicture/Texture").GetComponent<UITexture>();

		_checkSprite = transform.FindChild("Button_Check").GetComponent<UISprite>();
		_profileNameLabel = transform.FindChild("Label_UserName").GetComponent<UILabel>();

		UIEventListener.Get(_checkSprite.gameObject).onClick += new UIEventListener.VoidDelegate(ProcessFriendCheck);
		CheckbeforeColor = Utill.GetRGBColorUIColor(101f, 80f, 57f, 255f);
	}

	public void Init(string type)
	{
		_type = type;
	}

	void Start()
	{
		CheckBoxSetting(_isFriendCheck);
		InitFriendSetting();

	}

    void InitFriendSetting()
	{
		// Stops a picture load still pending from an earlier friend, so a refreshed row does not
		// receive the old picture.
		StopAllCoroutines();

		_profileNameLabel.color = CheckbeforeColor;

		_profileNameLabel.text = _friend.friendFriendNickName;

		// profileImgUrl must not be null, since its length is read; an empty URL hides the picture
		// through its alpha.
		if (_friend.profileImgUrl.Length > 0)
		{
			StartCoroutine(PictureLoad());
		}
		else
		{
			_profilePicture.alpha = 0;
		}
	}

	// 보여줄 친구 정보를 입력하는 함수
	public void SetFriend(Friend friend, int index, bool isrefresh = false, bool isinvite = false)
	{
        _friend = friend;
		_scrollIndex = index;
		_isInvite = isinvite;

		// With isrefresh the row redraws at once; otherwise Start draws it, so the friend must be
		// set before the row's first frame.
		if (isrefresh)
		{
			InitFriendSetting();
		}
    }

    public bool GetIsFriendCheck()
	{
        return _isFriendCheck;
    }

    public string GetFriendUserID()
	{
        return _friend.friendUserID;
    }

    public void SetDoneRequest()
    {
		if(_type == "request")
			_friend.isRequestHeart = true;
		else if(_type == "send")
			_friend.isSendHeart = true;
    }

	public string GetFriendUserIdx()
	{
		return _friend.user_idx;
	}

	public int GetScrollIndex()
	{
		return _scrollIndex;
	}

    public void SetCheck(bool istoggle)
	{
        _isFriendCheck = istoggle;
        CheckBoxSetting(_isFriendCheck);
    }

	public void Refresh()
	{
		InitFriendSetting();
	}

	void ProcessFriendCheck(GameObject obj)
	{
		_isFriendCheck = !_isFriendCheck;
		CheckBoxSetting(_isFriendCheck);

		// 하트 요청일 경우
		if (!_isInvite)
		{
			// Unchecking one row while the all box is on turns the all box off; checking a row
			// never turns it back on. _isInvite picks the invite controller instead of the heart
			// controller.
			if (GlobalHeartRequestController.Instance(null).GetIsAllCheckBox() && !_isFriendCheck)
			{
				GlobalHeartRequestController.Instance(null).UnAllCheckBox();
			}
		}
		// 초대일 경우
		else
		{
			if (GlobalFriendInviteController.Instance(null).GetIsAllCheckBox() && !_isFriendCheck)
			{
				GlobalFriendInviteController.Instance(null).UnAllCheckBox();
			}
		}
	}

	void Update()
	{

	}

	void CheckBoxSetting(bool isToggle)
	{
        // 체크 안됨
        if (!isToggle)
		{
            _checkSprite.spriteName = "ic_checkbox_off";
        }
        else
		{
			_checkSprite.spriteName = "ic_checkbox_on";
        }
    }

	IEnumerator PictureLoad()
	{
		// Rows load one after another: row 0 starts at once, and row 5 after 5 × 0.2 = 1.0 second.
		yield return new WaitForSeconds(_scrollIndex * 0.2f);

		// Pictures already cached in WebPicController are reused; the others are downloaded and
		// then cached in WWWCallback.
		if (!WebPicController.GetSharedInstance().IsGlobalLocalPic(_friend.profileImgUrl))
		{
			StartCoroutine(WWWRequest.RequestUrl(_friend.profileImgUrl, null, null, WWWCallback));
		}
		else
		{
			_profilePicture.enabled = true;
			_profilePicture.mainTexture = WebPicController.GetSharedInstance().GetGlobalPicurl(_friend.profileImgUrl);
			_profilePicture.alpha = 0;
			TweenAlpha.Begin(_profilePicture.gameObject, 0.5f, 1);
		}
	}

	void WWWCallback(WWW www)
	{
		try
		{
			// Null or empty responses leave the picture as it was, and a UnityException from these
			// steps is ignored the same way.
			if (www == null || www.texture == null || www.bytes.Length == 0) return;
			if (www.url.Length > 0)
			{
				_profilePicture.enabled = true;
				_profilePicture.mainTexture = www.texture;
				_profilePicture.alpha = 0;
				TweenAlpha.Begin(_profilePicture.gameObject, 0.5f, 1);
				WebPicController.GetSharedInstance().GlobalAddPicURL(_friend.profileImgUrl, www.texture);
			}
		}
		catch (UnityException)
		{
		}
	}

	public void Delete()
	{
		Destroy(gameObject);
	}
}
