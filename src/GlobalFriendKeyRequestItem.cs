/*
 * Shows one friend row of the key request list: the name, a checkbox and a profile picture loaded
 * after a delay based on the row's position. The list sets the friend with SetFriend before Start
 * and reads the check state and IDs back. After a successful request it calls SetDoneRequest,
 * which marks the shared Friend as already asked for a key. Unlike the heart rows, toggling the
 * checkbox affects only this row.
 */
using UnityEngine;
using System.Collections;
public class GlobalFriendKeyRequestItem : MonoBehaviour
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

	/// <summary>
	/// With isrefresh the row redraws immediately; otherwise Start draws it, so the friend must be
	/// set before then.
	/// </summary>
	public void SetFriend(Friend friend, int index, bool isrefresh = false)
	{
		_friend = friend;
		_scrollIndex = index;

		if (isrefresh)
		{
			InitFriendSetting();
		}
	}

	public string GetFriendUserIdx()
	{
		return _friend.user_idx;
	}

	public bool GetIsFriendCheck()
	{
		return _isFriendCheck;
	}

	public string GetFriendUserID()
	{
		return _friend.friendUserID;
	}

	public void SetCheck(bool istoggle)
	{
		_isFriendCheck = istoggle;
		CheckBoxSetting(_isFriendCheck);
	}

	public void Refresh()
	{
		// 이미지랑 텍스크 갱신

		InitFriendSetting();

	}

	void Awake()
	{
		_profilePicture = transform.FindChild("Sprite_UserPicture/Texture").GetComponent<UITexture>();
		_checkSprite = transform.FindChild("Button_Check").GetComponent<UISprite>();
		_profileNameLabel = transform.FindChild("Label_UserName").GetComponent<UILabel>();

		CheckbeforeColor = Utill.GetRGBColorUIColor(178f, 93f, 25f, 255f);

		CehckafterColor = Utill.GetRGBColorUIColor(245f, 243f, 105f, 255f);

		UIEventListener.Get(_checkSprite.gameObject).onClick += new UIEventListener.VoidDelegate(ProcessFriendCheck);
	}

	void Start()
	{
		CheckBoxSetting(_isFriendCheck);
		InitFriendSetting();
	}


	void Update()
	{

	}

	public void Delete()
	{
		Destroy(gameObject);
	}


	void ProcessFriendCheck(GameObject sender)
	{
		_isFriendCheck = !_isFriendCheck;

		CheckBoxSetting(_isFriendCheck);
	}

	void CheckBoxSetting(bool isToggle)
	{
		// 체크 안됨
		if (!isToggle)
		{
			_checkSprite.spriteName = string.Format("ic_checkbox_off");
		}
		else
		{
			_checkSprite.spriteName = string.Format("ic_checkbox_on");
		}
	}

	/// <summary>
	/// Cancels any picture load still pending for a previous friend before drawing. profileImgUrl
	/// must not be null, since its length is read.
	/// </summary>
	void InitFriendSetting()
	{
		//  친구 사진과 이름을 세팅해주기
		

		StopAllCoroutines();

		_profileNameLabel.color = CheckbeforeColor;
		_profileNameLabel.text = _friend.friendFriendNickName;

		if (_friend.profileImgUrl.Length > 0)
		{
			StartCoroutine(PictureLoad());
		}
		else
		{
			_profilePicture.alpha = 0;
		}
	}

	public void SetDoneRequest()
	{
		_friend.isRequestKey = true;
	}

	IEnumerator PictureLoad()
	{
		// Row 3 waits 3 × 0.2 = 0.6 seconds, which spreads the downloads across the list.
		yield return new WaitForSeconds(_scrollIndex * 0.2f);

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
			// Failed or empty downloads and any UnityException leave the picture unchanged. A good
			// download is faded in over 0.5 seconds and cached for the other rows.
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
}
