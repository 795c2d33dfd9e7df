/*
 * Drives one roulette card: it shows a table item face up, flips face down with a sprite sequence
 * and a hop to the center, and flips back to reveal whatever item it holds. SetItemType deals a
 * visible item, while SetItem only stores type, count and rarity for FrontCardCoroutine to draw
 * later. _isTouch gates taps: BackCardCoroutine turns it on at its end, and the controller's
 * SelectCard turns it off on every card once one is picked.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PvPRoulletItem : MonoBehaviour {

	//Objects/Components==============================================//
	UISprite _backgroundSprite;
	UISprite _itemSprite;
	GameObject _FxObject;
	UILabel _quantityLabel;
	
	bool _isTouch;
	
	Vector3 _originPosition;

	UserItemType _itemType;
	int _itemCount;
	bool _isRare;

	void Awake () {

		_backgroundSprite = this.transform.FindChild("Sprite_bg").GetComponent<UISprite>();
		_itemSprite = transform.FindChild("Sprite_Item").GetComponent<UISprite>();
		_quantityLabel = transform.FindChild("Label").GetComponent<UILabel>();
		_FxObject = transform.FindChild("fx_card").gameObject;
		
		_FxObject.SetActive(false);

		UIEventListener.Get(_backgroundSprite.gameObject).onClick += ItemTouch;
		
		// Captured in Awake before any tween runs. This is the rest spot that BackCardCoroutine
		// returns the card to after its hop to the center.
		_originPosition = new Vector3 ( this.transform.localPosition.x, this.transform.localPosition.y, this.transform.localPosition.z);
	}


	public void InitBackCard()
	{
		_itemSprite.enabled = false;
		_quantityLabel.enabled = false;
		_backgroundSprite.spriteName = "img_gacha_card_front_back";
	}
	
	/// <summary>
	/// Stores data only, and the face-down sprites stay until FrontCard draws them. Coins are rare
	/// at a count of at least 10000, other types at least 100. So 50000 coins or 100 of another
	/// type is rare, while 20 is not.
	/// </summary>
	public void SetItem(UserItemType type,int count)
	{
			_itemType = type;
			_itemCount =count;
			_quantityLabel.text = "x"+count.ToString();

			
			if (_itemType == UserItemType.COIN)
			{
					if (count >= 10000)
					{
							_isRare = true;
					}
					else
					{
							_isRare = false;
					}
					
			}
			else 
			{
					if (count >= 100)
					{
						_isRare = true;
					}
					else
					{
						_isRare = false;
					}
			}

	}

	
	/// <summary>
	/// Draws the card face up at once, and types without a case keep the previous item sprite. A
	/// rare card gets the rare frame and its effect, using the same thresholds as SetItem.
	/// </summary>
	public void SetItemType(UserItemType type,int count)
	{

		_backgroundSprite.spriteName = "img_gacha_card_front_basic";

		_itemCount =count;

		_itemType = type;

		_quantityLabel.text = "x"+count.ToString();

		_FxObject.SetActive(false);
		
		switch(type) 
		{
			case UserItemType.COIN: 
				_itemSprite.spriteName = "img_gradereward_info_coin";
				break;

			case UserItemType.GEM: 
				_itemSprite.spriteName = "img_gradereward_info_gem";
				break;

			case UserItemType.TICKET: 
				_itemSprite.spriteName = "img_gradereward_info_ticket";
				break;

			case UserItemType.HAND: 
				_itemSprite.spriteName = "img_gradereward_info_hand";
				break;

			case UserItemType.PIG: 
				_itemSprite.spriteName = "img_gradereward_info_pig";
				break;
			
			case UserItemType.HEALTH: 
				_itemSprite.spriteName = "img_gradereward_info_health";
				break;
				
			case UserItemType.HEART: 
				_itemSprite.spriteName = "img_gradereward_info_heart";
				break;
			
			case UserItemType.GOLDTICKET: 
				_itemSprite.spriteName = "img_gradereward_info_goldticket";
				break;
	
					
		}
		_itemSprite.MakePixelPerfect();


		if (_itemType == UserItemType.COIN)
		{
				if (count >= 10000)
				{
						_isRare = true;
				}
				else
				{
						_isRare = false;
				}
				
		}
		else 
		{
				if (count >= 100)
				{
					_isRare = true;
				}
				else
				{
					_isRare = false;
				}
		}

		if (_isRare)
		{
			_backgroundSprite.spriteName = "img_gacha_card_front_rare";

			_FxObject.SetActive(true);
		}
	}

	public void BackCard()
	{
			StartCoroutine(BackCardCoroutine());
	}
	
	/// <summary>
	/// Three frames 0.05 seconds apart flip the card face down, starting from the rare or basic
	/// edge frame. The card then moves to the center over 0.1 seconds, waits 0.5, and moves back.
	/// After another 0.1 seconds it becomes tappable and reports TouchReady. The two sounds play
	/// only for a card whose count is 5.
	/// </summary>
	IEnumerator BackCardCoroutine()
	{
			_itemSprite.enabled = false;
			_quantityLabel.enabled = false;
			_FxObject.SetActive(false);

			if (_isRare)
			{
				_backgroundSprite.spriteName = "img_gacha_card_front_sq_r0";
			}
			else
			{
				_backgroundSprite.spriteName = "img_gacha_card_front_sq_0";
			}
			_backgroundSprite.MakePixelPerfect();
			yield return new WaitForSeconds(0.05f);
			
			_backgroundSprite.spriteName = "img_gacha_card_front_sq_1";
			_backgroundSprite.MakePixelPerfect();
			yield return new WaitForSeconds(0.05f);
			
			_backgroundSprite.spriteName = "img_gacha_card_front_back";
			_backgroundSprite.MakePixelPerfect();
			yield return new WaitForSeconds(0.05f);
		
			if (_itemCount == 5)
			{
				AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/pvp/Pmg_e_freecard2",1f);
			}

			TweenManager.GetSharedInstance().PositionEase(this.gameObject, TweenManager.EaseType.Linear, Vector3.zero, 0.1f, true, null, null);

			yield return new WaitForSeconds(0.5f);

			if (_itemCount == 5)
			{
				AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/pvp/Pmg_e_freecard3",1f);
			}

			TweenManager.GetSharedInstance().PositionEase(this.gameObject, TweenManager.EaseType.Linear, _originPosition, 0.1f, true, null, null);
		
			yield return new WaitForSeconds(0.1f);
			_isTouch = true;

			if (PvPRoulletController.GetSharedInstance() != null)
			{
					PvPRoulletController.GetSharedInstance().TouchReady();
			}
	}

	public void FrontCard()
	{
			StartCoroutine(FrontCardCoroutine());
	}
	/// <summary>
	/// Reverse of the back flip. _isRare and _itemType are read only after the first yields. So
	/// when a tap starts this just before SelectCard assigns the prize, the card still reveals the
	/// prize.
	/// </summary>
	IEnumerator FrontCardCoroutine()
	{
			_isTouch = false;

			_backgroundSprite.spriteName = "img_gacha_card_front_back";
			_backgroundSprite.MakePixelPerfect();
			yield return new WaitForSeconds(0.05f);

			_backgroundSprite.spriteName = "img_gacha_card_front_sq_1";
			_backgroundSprite.MakePixelPerfect();
			yield return new WaitForSeconds(0.05f);

			if (_isRare)
			{
				_backgroundSprite.spriteName = "img_gacha_card_front_sq_r0";
			}
			else
			{
				_backgroundSprite.spriteName = "img_gacha_card_front_sq_0";
			}

			_backgroundSprite.MakePixelPerfect();
			yield return new WaitForSeconds(0.05f);
			
			_itemSprite.enabled = true;
			_quantityLabel.enabled = true;


			_FxObject.SetActive(false);
		
			switch(_itemType) 
			{
				case UserItemType.COIN: 
					_itemSprite.spriteName = "img_gradereward_info_coin";
					break;

				case UserItemType.GEM: 
					_itemSprite.spriteName = "img_gradereward_info_gem";
					break;

				case UserItemType.TICKET: 
					_itemSprite.spriteName = "img_gradereward_info_ticket";
					break;

				case UserItemType.HAND: 
					_itemSprite.spriteName = "img_gradereward_info_hand";
					break;

				case UserItemType.PIG: 
					_itemSprite.spriteName = "img_gradereward_info_pig";
					break;
				
				
				case UserItemType.HEALTH: 
					_itemSprite.spriteName = "img_gradereward_info_health";
					break;
				
				
				case UserItemType.HEART: 
					_itemSprite.spriteName = "img_gradereward_info_heart";
					break;
				
				case UserItemType.GOLDTICKET: 
					_itemSprite.spriteName = "img_gradereward_info_goldticket";
					break;
					
			}

			if (_isRare)
			{
				_backgroundSprite.spriteName = "img_gacha_card_front_rare";
				_FxObject.SetActive(true);
			}
			else
			{
				_backgroundSprite.spriteName = "img_gacha_card_front_basic";
			}
			_itemSprite.MakePixelPerfect();
	}

	public void SetIsTouch(bool onoff)
	{
			_isTouch = onoff;
	}
	/// <summary>
	/// Order matters. FrontCard runs first and clears _isTouch at once. SelectCard then assigns
	/// items and disables every card. SelectEnd follows 0.3 seconds later, so the other cards flip
	/// after this one has started.
	/// </summary>
	void ItemTouch(GameObject obj)
	{
			if(_isTouch)
			{
					FrontCard();
					if (PvPRoulletController.GetSharedInstance() != null)
					{
							PvPRoulletController.GetSharedInstance().SelectCard(this);
							
							//카드를 뒤집는 딜레이 시간
							StartCoroutine(delaySelecEnd());
					}
			}
	}

	IEnumerator delaySelecEnd()
	{
			yield return new WaitForSeconds(0.3f);
			
			if (PvPRoulletController.GetSharedInstance() != null)
			{
					PvPRoulletController.GetSharedInstance().SelectEnd(this);
			}
	}
}
