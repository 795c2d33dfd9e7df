/*
 * Shows one mail entry. The owner passes the Mail in through SetMail, then Start picks the icon
 * from the mail's item type and, for two types, restyles the accept button. AcceptMail slides the
 * row out and destroys it when the slide ends, and GetMail hands the stored mail back to whoever
 * handles the accept.
 */
using UnityEngine;

public class MailItem : MonoBehaviour {
	private Mail _mail;
	private UISprite _itemSprite;
	private UILabel _messageLabel;
	private GameObject _dateObject;
	private UILabel _dateLabel;
	private UIButton _acceptButton;

	/// <summary>
	/// Caches child widgets by path; Start and AcceptMail depend on each of these lookups
	/// succeeding.
	/// </summary>
	void Awake()
	{
		this._itemSprite = transform.FindChild("Sprite_Frame").GetComponent<UISprite>();
		this._messageLabel = transform.FindChild("Label_Script").GetComponent<UILabel>();
		this._dateObject = transform.FindChild("Sprite").gameObject;
		this._dateLabel = transform.FindChild("Sprite/Label").GetComponent<UILabel>();
		this._acceptButton = transform.FindChild("Button_Accept").GetComponent<UIButton>();
	}

	/// <summary>
	/// Must be called before Start runs, because Start reads the item type from _mail straight
	/// away.
	/// </summary>
	public void SetMail(Mail mail)
	{
		this._mail = mail;
	}

	/// <summary>
	/// GetItemType is called again for each branch tested. All four costume types share one icon,
	/// and any type not listed keeps the sprite and button set in the prefab.
	/// </summary>
	void Start()
	{
		//item 타입에 따라 스프라이트 구분
		if(this._mail.GetItemType() == UserItemType.COIN)
		{
			this._itemSprite.spriteName = "img_cs_photo_coin";
		}else if(this._mail.GetItemType() == UserItemType.GEM){
			this._itemSprite.spriteName = "img_cs_gem";
		}else if(this._mail.GetItemType() == UserItemType.BAT){
			this._itemSprite.spriteName = "img_cs_photo_bat";
		}else if(this._mail.GetItemType() == UserItemType.WIND){
			this._itemSprite.spriteName = "img_cs_photo_wind";
		}else if(this._mail.GetItemType() == UserItemType.MOVE3){
			this._itemSprite.spriteName = "img_cs_photo_move3";
		}else if(this._mail.GetItemType() == UserItemType.HAND){
			this._itemSprite.spriteName = "img_cs_photo_hand";
		}else if(this._mail.GetItemType() == UserItemType.PIG){
			this._itemSprite.spriteName = "img_cs_photo_pig";
		}else if(this._mail.GetItemType() == UserItemType.ALLSTACK){
			this._itemSprite.spriteName = "img_cs_photo_allstack";
		}else if(this._mail.GetItemType() == UserItemType.HEALTH){
			this._itemSprite.spriteName = "img_cs_photo_health";
		}else if(this._mail.GetItemType() == UserItemType.COSTUME_1){
			this._itemSprite.spriteName = "img_cs_photo_costume";
		}else if(this._mail.GetItemType() == UserItemType.COSTUME_2){
			this._itemSprite.spriteName = "img_cs_photo_costume";
		}else if(this._mail.GetItemType() == UserItemType.COSTUME_3){
			this._itemSprite.spriteName = "img_cs_photo_costume";
		}else if(this._mail.GetItemType() == UserItemType.COSTUME_4){
			this._itemSprite.spriteName = "img_cs_photo_costume";
		}else if(this._mail.GetItemType() == UserItemType.HEART){
			this._itemSprite.spriteName = "img_cs_heart";
		}else if(this._mail.GetItemType() == UserItemType.GATE){
			this._itemSprite.spriteName = "img_cs_photo_KeySend";
			// Only GATE and REQUEST_HEART change the accept button, swapping its normal sprite and
			// its label text; every other type keeps the button's prefab look.
			this._acceptButton.normalSprite = "bt_buy_blue";
			this._acceptButton.transform.FindChild("Label").GetComponent<UILabel>().text = "도움주기";
		}else if(this._mail.GetItemType() == UserItemType.REQUEST_HEART){
			this._itemSprite.spriteName = "img_cs_heart";
			this._acceptButton.normalSprite = "bt_buy_blue";
			this._acceptButton.transform.FindChild("Label").GetComponent<UILabel>().text = "도움주기";
		}else if(this._mail.GetItemType() == UserItemType.KEY){
			this._itemSprite.spriteName = "img_cs_photo_KeyRequest";
		}
	}

	public void AcceptMail()
	{
		// Eases the row to local x 400 over 0.3 seconds while keeping y and z. DestroyObject is
		// passed as the completion callback, so the row is removed only after the motion ends.
		TweenManager.GetSharedInstance().PositionEase(this.gameObject, TweenManager.EaseType.EaseInBack, new Vector3(400f, this.transform.localPosition.y, this.transform.localPosition.z), 0.3f,true, DestroyObject);
	}

	/// <summary>
	/// The sender argument is ignored; the whole row GameObject is destroyed.
	/// </summary>
	private void DestroyObject(object sender)
	{
		Destroy(this.gameObject);
	}

	public Mail GetMail()
	{
		return this._mail;
	}
}
