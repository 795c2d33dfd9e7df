/*
 * Modal pause popup. Open dims the screen, freezes game time with Time.timeScale = 0, marks the
 * game as paused and turns off the effect camera. Continue and the close button undo each of these
 * and resume play. Exit and Retry restore the time scale and leave to the main scene, and Retry
 * first stores a fresh result for the current stage. Awake finds the buttons by child path, so the
 * hierarchy names must match.
 */
using UnityEngine;

public class PausePanelController : MonoBehaviour {

	UIButton _exitPlayButton;
	UIButton _retryButton;
	UIButton _continueButton;	

	GameObject _blackBoard;

	void Awake()
	{
		_blackBoard = transform.FindChild("Sprite (BlackBg)").gameObject;
		_exitPlayButton	= transform.FindChild("Sprite (Popup)/Button (Out)").GetComponent<UIButton>();
		_retryButton	= transform.FindChild("Sprite (Popup)/Button (Retry)").GetComponent<UIButton>();
		_continueButton	= transform.FindChild("Sprite (Popup)/Button (Continue)").GetComponent<UIButton>();
		
		UIEventListener.Get(transform.FindChild("Sprite (Popup)/Button (Closed)").gameObject).onClick	+= ProcessContinuePlayButton;
		UIEventListener.Get(_exitPlayButton.gameObject).onClick	+= ProcessExitPlayButton;
		UIEventListener.Get(_retryButton.gameObject).onClick	+= ProcessRetryButton;
		UIEventListener.Get(_continueButton.gameObject).onClick	+= ProcessContinuePlayButton;
		
	}

	public void Open()
	{
		_blackBoard.SetActive(true);
		// Fades the backdrop toward alpha 0.62 over 0.2 s.
		TweenAlpha.Begin(_blackBoard, 0.2f, 0.62f);
		
		Time.timeScale = 0f;

		gameObject.SetActive(true);
		
		GamePlayManager.Instance.SetGameState(Common.GameState.GamePause);
		EffectManager.GetSharedInstance().EffectCameraOnOff(false);
		
		// In PVP the Retry button is hidden and Continue moves into its place, so only Exit and
		// Continue remain.
		if (GamePlayManager.Instance.GetGameType() == Common.GameType.PVP)
		{
			_retryButton.gameObject.SetActive(false);
			_continueButton.transform.localPosition = _retryButton.transform.localPosition;
		}
	}

	void ProcessSoundButton(object sender)
	{
		
	}

	void ProcessFXButton(object sender)
	{
		
	}

	void ProcessContinuePlayButton(object sender)
	{
		_blackBoard.SetActive(false);
		// Resetting alpha to 0 makes the next Open fade in from transparent.
		_blackBoard.GetComponent<UISprite>().alpha = 0f;
		
		Time.timeScale = 1f;
		
		gameObject.SetActive(false);

		GamePlayManager.Instance.SetGameState(Common.GameState.GamePlay);
		
		AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/TalnofenStyle/e_bttn", 1.0f);
		EffectManager.GetSharedInstance().EffectCameraOnOff(true);
	}

	void ProcessExitPlayButton(object sender)
	{
		// Time is restored to normal speed before leaving, because Open left it at 0.
		Time.timeScale = 1f;
		GamePlayManager.Instance.GameOut(SceneType.Main);
		AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/TalnofenStyle/e_bttn", 1.0f);
	}

	void ProcessRetryButton(object sender)
	{
		// Restores normal speed, stores a fresh result for the current stage, then leaves, in the
		// same way as the pause button's retry path.
		Time.timeScale = 1f;
		UserInformationManager.GetSharedInstance().SetStagePlayResult(new StagePlayResult((int)DefineManager.Instance().GetDefine(DefineType.CURRENT_STAGE)));		
		GamePlayManager.Instance.GameOut(SceneType.Main);
		AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/TalnofenStyle/e_bttn", 1.0f);
	}
}
