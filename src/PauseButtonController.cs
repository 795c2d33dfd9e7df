/*
 * Drives an expandable pause button. Open toggles between an opened and a closed state, plays the
 * matching animation on this object and swaps the pause sprite. Update then grows or shrinks the
 * background sprite's height each frame until it reaches its limit. _isOnOff marks that a resize
 * is in progress, while _isOpenOff records which direction was last requested. A mouse release
 * while the panel is fully open and no retry or exit choice is pending calls GamePause, which
 * closes it again. GameRetry and GameExit only record a choice in selectType, which DelayGameEnd
 * reads before leaving to the main scene.
 */
using UnityEngine;
using System.Collections;

public class PauseButtonController : MonoBehaviour
{
	/// <summary>
	/// Awake sets this to the most recently awakened instance, so Instance returns null before any
	/// Awake has run.
	/// </summary>
	private static PauseButtonController _instance;
	private UISprite		_spriteBg;
	private GameObject		_pauseObject;
	private UISprite		_pauseSprite;
	private GameObject		_retryObject;
	private UISprite		_retrySprite;
	private GameObject		_exitObject;
	private UISprite		_exitSprite;

	private bool			_isOnOff = false;
	private bool			_isOpenOff = false;
	private float			_tempTime;
	
	private float			_Maxheight = 298f;
	private float			_MinHeight = 111f;
	private float			_openSpeed = 7f;	
	
	string pauseOnAnimName = "fx_pause_on";
	string pauseOffAnimName = "fx_pause_off";

	string button_Reaction = "Button_Reaction";
	string button_guide = "Button_Guide";

	string pauseSpritename = "bt_paused_pause";
	string playSpritename = "bt_paused_resume";


	private bool isGameEnd = false;
	private int selectType = 0;  //0 아무것도 선택안함 1 retry 2 exit
	
	public static PauseButtonController Instance
	{
		get { return _instance; }
	}
	
	void Awake()
	{
		_instance = this;
	}
	
	/// <summary>
	/// Each call flips _isOpenOff, so two calls in a row open and then close the panel. Setting
	/// _isOnOff hands the height animation to Update.
	/// </summary>
	public void Open()
	{
		_isOnOff = true;
		if(!_isOpenOff)
		{
			_isOpenOff = true;
			GetComponent<Animation>().Play(pauseOnAnimName);
			_pauseSprite.spriteName = playSpritename;
		}
		else
		{
			_isOpenOff = false;
			GetComponent<Animation>().Play(pauseOffAnimName);
			_pauseSprite.spriteName = pauseSpritename;
		}
		_pauseSprite.MakePixelPerfect();
	}
	
	void Update()
	{
		if(_isOnOff)
		{
			if(_isOpenOff)
			{
				_tempTime += Time.deltaTime;
				
				// Opening grows linearly by 15 units per frame. From 111 it passes 298 after 13
				// frames (111 + 13×15 = 306), and the height is then clamped to 298.
				_spriteBg.height += 15;
				_tempTime = 0f;
				
				if(_spriteBg.height >= (int)_Maxheight)
				{
					_isOnOff = false;
					_spriteBg.height = (int)_Maxheight;
					_pauseObject.GetComponent<Animation>().Play(button_guide);
					_pauseSprite.spriteName = playSpritename;
				}
			}
			else
			{
				// Closing eases toward _MinHeight, and the int cast truncates each step. The
				// resize stops at or below 116 (111 × 1.05 = 116.55, truncated) and snaps to 111.
				_spriteBg.height = (int)Mathf.Lerp(_spriteBg.height, _MinHeight, Time.deltaTime * _openSpeed);
				if(_spriteBg.height <= (int)(_MinHeight*1.05f))
				{
					_isOnOff = false;
					_spriteBg.height = (int)_MinHeight;
					_pauseObject.GetComponent<Animation>().Stop(button_guide);
					_pauseSprite.spriteName = pauseSpritename;
				}
			}
		}

		if (Input.GetMouseButtonUp(0))
		{
			// A click closes the panel only when it is fully opened and no choice is pending.
			// Clicks during a resize or after Retry or Exit are ignored.
			if(_isOpenOff && !_isOnOff && selectType == 0)
			{
				GamePause(null);
			}
		}

	}

	void GamePause(GameObject obj)
	{
		// Once the game state is GameEnd, or isGameEnd is set, the button no longer reacts.
		if(GamePlayManager.Instance.GetGameState() != Common.GameState.GameEnd)
		{
			if(isGameEnd == false)
			{
				// Rewinding to 0 first restarts the reaction animation from its beginning, even if
				// it is still playing.
				_pauseObject.GetComponent<Animation>()[button_Reaction].time = 0f;
				_pauseObject.GetComponent<Animation>().Play(button_Reaction);
				
				ClickSoundPlay();
				
				Open();
			}
		}
	}

	void GameRetry(GameObject obj)
	{
		// A choice is recorded only while the panel is in its opened state.
		if(!_isOpenOff)	return;

		ClickSoundPlay();
			
		selectType = 1;

	}

	void GameExit(GameObject obj)
	{
		if(!_isOpenOff)	return;
		
		ClickSoundPlay();

		selectType = 2;	

	}

	void CanelPopUp()
	{
		StartCoroutine(DelayCancel());
	}

	/// <summary>
	/// For 0.3 s after CanelPopUp, selectType stays non-zero, so a mouse release in that window
	/// does not reach GamePause through Update. WaitForSeconds runs on scaled time.
	/// </summary>
	IEnumerator DelayCancel()
	{
		yield return new WaitForSeconds(0.3f);
		
		selectType = 0;
	}

	void ClickSoundPlay()
	{
		AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/resuseSE/Pmg_e_btn", 1.0f);
	}

	/// <summary>
	/// A retry choice first stores a fresh StagePlayResult for the current stage. Retry, exit and
	/// no choice all then leave to the main scene.
	/// </summary>
	void DelayGameEnd()
	{
		if(selectType == 1)
		{
			UserInformationManager.GetSharedInstance().SetStagePlayResult(new StagePlayResult((int)DefineManager.Instance().GetDefine(DefineType.CURRENT_STAGE)));
			
		}
		else if(selectType == 2)
		{
		}

		GamePlayManager.Instance.GameOut(SceneType.Main);
	}
	
}
