/*
 * Drives one entry in a friend list used for gifting: Awake caches the child widgets, and Init
 * either fills them from a Friend or hides them to make an empty slot. SetCheckedItem shows or
 * hides the check mark and records the choice, which the caller reads back through GetIsChecked
 * and GetFriend.
 */
using UnityEngine;

public class GiftFriendItem : MonoBehaviour {
	private UILabel _nameLabel;
	private UISprite _checkSprite;
	private UISprite _defaultSprite;
	private UITexture _firendTexture;
	private Friend _friend;

	private bool _isChecked;

	/// <summary>
	/// Children are found by path, so renaming them in the prefab breaks these lookups; Init and
	/// SetCheckedItem rely on the cached references.
	/// </summary>
	void Awake()
	{
		this._nameLabel = transform.FindChild("Label").GetComponent<UILabel>();
		this._checkSprite = transform.FindChild("Button_Check/Sprite").GetComponent<UISprite>();
		this._defaultSprite = transform.FindChild("Sprite").GetComponent<UISprite>();
		this._firendTexture = transform.FindChild("Texture_Mask").GetComponent<UITexture>();
	}

	/// <summary>
	/// When isFriend is false the friend argument is never read and _friend keeps its default, so
	/// GetFriend returns null for such a slot.
	/// </summary>
	public void Init(bool isFriend, Friend friend)
	{
		if(isFriend == true)
		{
			this._isChecked = false;
			this._friend = friend;
			_nameLabel.text = _friend.friendNickName;
			_checkSprite.gameObject.SetActive(false);

			// friendProfileImageUrl must be non-null here; an empty string skips the download and
			// hides the texture by setting its alpha to zero.
			if(_friend.friendProfileImageUrl.Length > 0)
			{
				WebPicController.GetSharedInstance().GetWebPic(_friend.friendProfileImageUrl, _firendTexture);
				_defaultSprite.spriteName = "img_frame_dot";
				_defaultSprite.MakePixelPerfect();
				_defaultSprite.width = 128;
				_defaultSprite.height = 158;
			}else{
				_firendTexture.alpha = 0f;
			}
		}else{
			_nameLabel.gameObject.SetActive(false);
			transform.FindChild("Button_Check").gameObject.SetActive(false);
			transform.FindChild("Sprite_Frame").gameObject.SetActive(false);
			transform.FindChild("Texture_Mask").gameObject.SetActive(false);
			transform.FindChild("Texture_Mask").GetComponent<UITexture>().enabled = false;
			transform.FindChild("Sprite").GetComponent<UISprite>().spriteName = "img_invisible_dot";
			transform.FindChild("Sprite").GetComponent<UISprite>().MakePixelPerfect();
		}
	}

	public void SetCheckedItem(bool isBool)
	{
		this._isChecked = isBool;

		if(this._isChecked == true)
		{
			this._checkSprite.gameObject.SetActive(true);
		}
		else
		{
			this._checkSprite.gameObject.SetActive(false);
		}
	}

	public Friend GetFriend()
	{
		return this._friend;
	}

	public bool GetIsChecked()
	{
		return this._isChecked;
	}
}
