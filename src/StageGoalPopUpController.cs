/*
 * Shows the stage's mission goals as a bouncing panel over a dimmed background, then dismisses it
 * and notifies the caller. Awake gathers five goal slots. Open fills and lays them out from the
 * current stage's mission list and scales the panel in. When that scale-in ends, OpenTweenEnd
 * either starts an auto-close countdown run by Update, or plays a tutorial that later calls
 * PopupEnd. Either close path shrinks the panel and fades the background, and CloseTweenEnd then
 * deactivates the object and runs the handler passed to Open.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class StageGoalPopUpController : MonoBehaviour {

	private static StageGoalPopUpController _instance;
	
	private GameObject _blackBoard;
	private GameObject _PopupObject;

	/// <summary>
	/// Goal slots in display order. Awake fills exactly five, so MissionBoxGoalSetting needs the
	/// stage to have at most five missions.
	/// </summary>
	List<GameObject> _MissionObjectList = new List<GameObject>();
	private Common.NVoidEventHandler _hdr;

	StringBuilder sb = new StringBuilder();

	/// <summary>
	/// True while the auto-close countdown runs; Update adds time and watches for clicks only while
	/// it is set.
	/// </summary>
	private bool isDelay = false;
	private float _fDelayDurationTime;

	public static StageGoalPopUpController Instance {

		get {

			return _instance;
		}

	}
	 
	void Awake() {
		_instance = this;

		_blackBoard = transform.FindChild("Background").gameObject;
		_PopupObject = transform.FindChild("TweenObject").gameObject;

		_blackBoard.GetComponent<UISprite>().alpha = 0.0f;

		// Builds the child names Popup/Sprite_Goal_01 to Popup/Sprite_Goal_05. The builder is
		// cleared each pass because it is reused here and in MissionBoxGoalSetting.
		for(int i=1;i<6;i++) {
			sb.Remove(0,sb.Length);
			sb.Append("Popup/Sprite_Goal_0");
			sb.Append(i);

			GameObject ga = _PopupObject.transform.FindChild(sb.ToString()).gameObject;
			ga.SetActive(false);
			_MissionObjectList.Add(ga);
		}
	}



	public void Open(Common.NVoidEventHandler hdr) {
		AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_missionpop",1f);

		TweenAlpha.Begin(_blackBoard,0.2f,0.82f);

		// Scale is reset to zero so the bounce grows from nothing to full size.
		_PopupObject.transform.localScale = Vector3.zero;
		TweenManager.GetSharedInstance().ScaleEase(_PopupObject,TweenManager.EaseType.EaseOutBounce,Vector3.one,0.5f,OpenTweenEnd);

		_hdr = hdr;
		MissionBoxGoalSetting();
	}

	void OpenTweenEnd(System.Object obj) {
		// Outside tutorials, or in a tutorial stage whose current step is not the mission popup,
		// the panel closes on its own. Otherwise the tutorial is played and the panel waits for
		// PopupEnd.
		if(!GamePlayManager.Instance._IsTutorialStage) {
			isDelay = true;
		}else if(!GameTutorialManager.Instance.IsTimingTutorial(TutorialTimingType.MissionPopup)) {
			isDelay = true;
		}else{
			isDelay = false;
			GameTutorialManager.Instance.TutorialPlay();
		}
	}

	public void PopupEnd() {
		isDelay = false;
		_fDelayDurationTime = 0f;
		TweenManager.GetSharedInstance().ScaleEase(_PopupObject,TweenManager.EaseType.EaseOutExpo,Vector3.zero,0.3f,CloseTweenEnd);
		TweenAlpha.Begin(_blackBoard,0.2f,0f);
	}

	void Update() {
		if(isDelay) {
			_fDelayDurationTime += Time.deltaTime;

			// The panel closes after more than three seconds of summed frame time, or on a left
			// click. Both branches reset the timer so the next countdown starts from zero.
			if(_fDelayDurationTime > 3f) {
				isDelay = false;
				_fDelayDurationTime = 0f;
				TweenManager.GetSharedInstance().ScaleEase(_PopupObject,TweenManager.EaseType.EaseOutExpo,Vector3.zero,0.3f,CloseTweenEnd);
				TweenAlpha.Begin(_blackBoard,0.2f,0f);
			}
			if(Input.GetMouseButtonDown(0)) {
				isDelay = false;
				_fDelayDurationTime = 0f;
				TweenManager.GetSharedInstance().ScaleEase(_PopupObject,TweenManager.EaseType.EaseOutExpo,Vector3.zero,0.3f,CloseTweenEnd);
				TweenAlpha.Begin(_blackBoard,0.2f,0f);
			}
		}
	}

	/// <summary>
	/// Runs when the shrink finishes, so the handler fires only after the panel is fully gone.
	/// </summary>
	void CloseTweenEnd(System.Object obj) {
		gameObject.SetActive(false);

		if(_hdr != null) {
			_hdr();
		}
	}

	void MissionBoxGoalSetting() {

		// Each mission lights one slot, gives it the card type's sprite, and writes the target
		// count into the slot's number label.
		for(int i=0;i<GamePlayManager.Instance._stageData.achieveList.Count;i++) {
			StageAchieve tmp = GamePlayManager.Instance._stageData.achieveList[i];

			_MissionObjectList[i].SetActive(true);
			_MissionObjectList[i].GetComponent<UISprite>().spriteName = StageUIManager.GetSharedInstance().GetPuzzleSpriteName(tmp.CardType);

			sb.Remove(0,sb.Length);
			sb.Append("Sprite_NumBg/Label");

			_MissionObjectList[i].transform.FindChild(sb.ToString()).GetComponent<UILabel>().text = tmp.AimCount.ToString();

		}

		// Slots are centred on x=0 at y=-10, with spacing chosen by the mission count. For
		// example, three missions sit at -120, 0 and 120, and five sit at -180, -90, 0, 90 and
		// 180.
		if(GamePlayManager.Instance._stageData.achieveList.Count == 1) {
			_MissionObjectList[0].transform.localPosition = new Vector3(0,-10);
		}else if(GamePlayManager.Instance._stageData.achieveList.Count == 2) {
			_MissionObjectList[0].transform.localPosition = new Vector3(-60,-10);
			_MissionObjectList[1].transform.localPosition = new Vector3(60,-10);
		}else if(GamePlayManager.Instance._stageData.achieveList.Count == 3) {
			_MissionObjectList[0].transform.localPosition = new Vector3(-120,-10);
			_MissionObjectList[1].transform.localPosition = new Vector3(0,-10);
			_MissionObjectList[2].transform.localPosition = new Vector3(120,-10);
		}else if(GamePlayManager.Instance._stageData.achieveList.Count == 4) {
			_MissionObjectList[0].transform.localPosition = new Vector3(-1.76f*100f,-10);
			_MissionObjectList[1].transform.localPosition = new Vector3(-58,-10);
			_MissionObjectList[2].transform.localPosition = new Vector3(58,-10);
			_MissionObjectList[3].transform.localPosition = new Vector3(1.76f*100f,-10);
		}else if(GamePlayManager.Instance._stageData.achieveList.Count == 5) {
			_MissionObjectList[0].transform.localPosition = new Vector3(-1.8f*100f,-10);
			_MissionObjectList[1].transform.localPosition = new Vector3(-90,-10);
			_MissionObjectList[2].transform.localPosition = new Vector3(0,-10);
			_MissionObjectList[3].transform.localPosition = new Vector3(90,-10);
			_MissionObjectList[4].transform.localPosition = new Vector3(1.8f*100f,-10);

		}
	}


}
