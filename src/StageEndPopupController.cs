/*
 * End-of-stage popup for a win or a loss. Open fades the backdrop, pauses the background music for
 * the current mode and sets the header to a localized stage label. It picks the character sprite,
 * message and jingle by outcome, sends the play log and slides the panel in from x = -800. Update
 * then waits at least 2 s and leaves to the main scene once the play manager reports the end-game
 * server exchange complete. Until that report arrives, the popup stays.
 */
using UnityEngine;

public class StageEndPopupController : MonoBehaviour
{
	private GameObject _blackBoard;
	private GameObject _PopupObject;
	private UISprite _characterSprite;

	private bool isPopup;
	private float _PopupDuration;

	void Awake()
	{
		_blackBoard		= transform.FindChild("Sprite (Black)").gameObject;
		_PopupObject	= transform.FindChild("PopUpObject").gameObject;
		_characterSprite = _PopupObject.transform.FindChild("Popup/Sprite (Character)").GetComponent<UISprite>();
	}
	
	public void Open(bool isWin)
	{
		TweenAlpha.Begin(_blackBoard, 0.2f, 0.62f);
		
		// Stage mode pauses the stage scene's track; every other game type is treated as the PVE
		// scene.
		if(GamePlayManager.Instance.GetGameType() == Common.GameType.Stage)
			UISoundManager.GetShardInstance().PauseBackgroundMusic(UISoundManager.BGMType.StageScene);
		else
			UISoundManager.GetShardInstance().PauseBackgroundMusic(UISoundManager.BGMType.PVEScene);
		
		_PopupObject.transform.SetLocalPositionX(-800f);
		_PopupObject.transform.SetLocalPositionY(-90f);
		int stage = (int)DefineManager.Instance().GetDefine(DefineType.CURRENT_STAGE);
		
		// The header reads localized text 221 followed by a space and the stage number, for
		// example stage 12 gives that text plus " 12".
		_PopupObject.transform.FindChild("Popup/Sprite (Hearder)/Label_Stage").GetComponent<UILabel>().text = StageTextScirptController.Instance.GetTextIndex(221) + " " + stage.ToString();

		if(isWin)
		{
			_characterSprite.spriteName = "Character_Girl01_Costume01";
			_PopupObject.transform.FindChild("Popup/Label (Txt)").GetComponent<UILabel>().text = StageTextScirptController.Instance.GetTextIndex(219);
			
			if(GamePlayManager.Instance.GetGameType() == Common.GameType.Stage)
				AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/pmg_e_jinglestageclear", 1.0f);
			else
				AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_bosswin", 1.0f);

			// The play log receives the outcome: true here, false in the loss branch.
			GamePlayManager.Instance.WebServerPlayLog(true);
		}
		else
		{
			_characterSprite.spriteName = "Character_Girl01_Fail";
			_PopupObject.transform.FindChild("Popup/Label (Txt)").GetComponent<UILabel>().text = StageTextScirptController.Instance.GetTextIndex(220);
			
			if(GamePlayManager.Instance.GetGameType() == Common.GameType.Stage)
				AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_jinglestagefail", 1.0f);
			else
				AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_jinglebossfail", 1.0f);
			
			GamePlayManager.Instance.WebServerPlayLog(false);
		}
		
		// Both outcomes share the same 0.8 scale for the character sprite.
		_characterSprite.transform.localScale = new Vector3(0.8f, 0.8f);
			
		TweenManager.GetSharedInstance().PositionEase(_PopupObject, TweenManager.EaseType.EaseOutBack, new Vector3(0f, -90f, 0f), 0.3f);
		isPopup = true;
		EffectManager.GetSharedInstance().EffectCameraOnOff(false);
	}

	void Update()
	{
		if(isPopup)
		{
			_PopupDuration += Time.deltaTime;
			// Two seconds is a minimum display time. After that the server check is polled every
			// frame, and _PopupDuration keeps growing until it passes.
			if(_PopupDuration > 2f)
			{
				if(GamePlayManager.Instance.GetIsGameEndServerComplete())
				{
					isPopup = false;
					GamePlayManager.Instance.GameOut(SceneType.Main);
				}
			}
		}
	}
}
