/*
 * Stage-failure result popup. Awake wires the Retry and Closed buttons and pre-creates five hidden
 * mission-goal items under the text box. Open fades the backdrop, shows the current stage number
 * and slides the popup in from x = -800. In Stage mode it also fills the goal items from the
 * stage's achieve list and the play manager's mission counts. Both buttons leave to the main scene
 * and set IS_CONTINUE; Retry sets it to 1 and lowers LAST_STAGE by one, while Closed sets 0.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class ResultFailedPanelController : MonoBehaviour {
	
	private GameObject _blackBoard;
	private GameObject _PopupObject;
	private GameObject _MissionBoxObject;
	
	StringBuilder sb = new StringBuilder();
	
	private List<GameObject> _MissionObjectList = new List<GameObject>();
	
	void Awake()
	{
		_blackBoard					= transform.FindChild("Sprite (BlackBg)").gameObject;
		_PopupObject				= transform.FindChild("Sprite (Popup)").gameObject;
		_MissionBoxObject			= _PopupObject.transform.FindChild("Sprite (TextBox)").gameObject;
		GameObject Closepopup		= _PopupObject.transform.FindChild("Button (Retry)").gameObject;
		GameObject CloseStageButton	= _PopupObject.transform.FindChild("Button (Closed)").gameObject;
		
		UIEventListener.Get(Closepopup).onClick				+= ProcessRetry;
		UIEventListener.Get(CloseStageButton).onClick		+= ProcessCloseStagePlay;
		
		// These five slots are the only goal items, and MissionBoxGoalSetting indexes them
		// directly, so it relies on at most five goals.
		for(int i=0; i<5; i++)
		{
			GameObject Prefab_temp = Instantiate(Resources.Load("Prefabs/UI/Stage/ClearFailMissionGoal")) as GameObject;
			Prefab_temp.transform.parent = _MissionBoxObject.transform;
			Prefab_temp.transform.localScale = Vector3.one;
			Prefab_temp.SetActive(false);
			_MissionObjectList.Add(Prefab_temp);
		}
	}
	
	public void Open()
	{
		TweenAlpha.Begin(_blackBoard, 0.2f, 0.62f);
		
		int stage = (int)DefineManager.Instance().GetDefine(DefineType.CURRENT_STAGE);
		
		_PopupObject.transform.FindChild("Sprite (Header)/Label (LevelNum)").GetComponent<UILabel>().text = stage.ToString();
		_PopupObject.transform.SetLocalPositionX(-800f);
		TweenManager.GetSharedInstance().PositionEase(_PopupObject, TweenManager.EaseType.EaseOutBack, Vector3.zero, 0.3f);

		
		if(GamePlayManager.Instance.GetGameType() == Common.GameType.Stage)
		{
			MissionBoxGoalSetting();
		}
	}
	
	void MissionBoxGoalSetting()
	{
		// Goal i pairs with _missionCount[i] by index. Items beyond the list's count stay hidden.
		for(int i = 0; i < GamePlayManager.Instance._stageData.achieveList.Count; i++)
		{
			StageAchieve ach = GamePlayManager.Instance._stageData.achieveList[i];
			
			_MissionObjectList[i].SetActive(true);
			_MissionObjectList[i].transform.FindChild ("Sprite (Goal01)").GetComponent<UISprite>().spriteName = StageUIManager.GetSharedInstance().GetPuzzleSpriteName(ach.CardType);
		    _MissionObjectList[i].transform.FindChild ("Sprite (Goal01)").GetComponent<UISprite>().MakePixelPerfect();
			
			// A goal counts as met when its count reaches the aim. For example, 12 of 10 gets a
			// check mark and green labels, while 8 of 10 gets the X mark and keeps the labels'
			// current color.
			if(GamePlayManager.Instance._missionCount[i] >= ach.AimCount)
			{
				_MissionObjectList[i].transform.FindChild ("Sprite (Check)").GetComponent<UISprite>().spriteName = "Img_Check";
				_MissionObjectList[i].transform.FindChild ("Sprite (GoalBg)/Label (GoalNum)").GetComponent<UILabel>().color = Color.green;
				_MissionObjectList[i].transform.FindChild ("Sprite (GoalBg)/Label (MyNum)").GetComponent<UILabel>().color = Color.green;
				_MissionObjectList[i].transform.FindChild ("Sprite (GoalBg)/Label (Slash)").GetComponent<UILabel>().color = Color.green;
			}
			else
			{
				_MissionObjectList[i].transform.FindChild ("Sprite (Check)").GetComponent<UISprite>().spriteName = "Img_X";
			}
			_MissionObjectList[i].transform.FindChild ("Sprite (GoalBg)/Label (GoalNum)").GetComponent<UILabel>().text = ach.AimCount.ToString();
			_MissionObjectList[i].transform.FindChild ("Sprite (GoalBg)/Label (MyNum)").GetComponent<UILabel>().text = GamePlayManager.Instance._missionCount[i].ToString();
		}
		
		// Items are centered in a row spaced 120 apart, or 118 apart for four goals. With no goals
		// or more than five, positions are left unchanged.
		if(GamePlayManager.Instance._stageData.achieveList.Count == 1)
		{
			_MissionObjectList[0].transform.localPosition = Vector3.zero;
		}
		else if(GamePlayManager.Instance._stageData.achieveList.Count == 2)
		{
			_MissionObjectList[0].transform.localPosition = new Vector3(-60f,0f);
			_MissionObjectList[1].transform.localPosition = new Vector3(60f,0f);
		}
		else if(GamePlayManager.Instance._stageData.achieveList.Count == 3)
		{
			_MissionObjectList[0].transform.localPosition = new Vector3(-120f,0f);
			_MissionObjectList[1].transform.localPosition = new Vector3(0f,0f);
			_MissionObjectList[2].transform.localPosition = new Vector3(120f,0f);
		}
		else if(GamePlayManager.Instance._stageData.achieveList.Count == 4)
		{
			_MissionObjectList[0].transform.localPosition = new Vector3(-176f,0f);
			_MissionObjectList[1].transform.localPosition = new Vector3(-58f,0f);
			_MissionObjectList[2].transform.localPosition = new Vector3(58f,0f);
			_MissionObjectList[3].transform.localPosition = new Vector3(176f,0f);
		}
		else if(GamePlayManager.Instance._stageData.achieveList.Count == 5)
		{
			_MissionObjectList[0].transform.localPosition = new Vector3(-240f,0f);
			_MissionObjectList[1].transform.localPosition = new Vector3(-120f,0f);
			_MissionObjectList[2].transform.localPosition = new Vector3(0f,0f);
			_MissionObjectList[3].transform.localPosition = new Vector3(120f,0f);
			_MissionObjectList[4].transform.localPosition = new Vector3(240f,0f);
		}
	}
		
	void ProcessRetry(GameObject sender)
	{
		AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/TalnofenStyle/e_bttn", 1.0f);
		GamePlayManager.Instance.GameOut(SceneType.Main);
		DefineManager.Instance().SetDefine(DefineType.IS_CONTINUE, 1);
		// Stores LAST_STAGE minus one, so 8 becomes 7.
		DefineManager.Instance().SetDefine(DefineType.LAST_STAGE, (int)DefineManager.Instance().GetDefine(DefineType.LAST_STAGE) - 1);
	}
	
	void ProcessCloseStagePlay(GameObject sender)
	{
		AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/TalnofenStyle/e_bttn", 1.0f);
		GamePlayManager.Instance.GameOut(SceneType.Main);
		DefineManager.Instance().SetDefine(DefineType.IS_CONTINUE, 0);
	}
}
