/*
 * Runs a scripted, step-by-step tutorial on top of a card-matching stage. Init reads the current
 * stage's entry from the Tutorial JSON resource into TutorialItem steps, a queue of drop cards and
 * a few flags. TutorialPlay shows the step at TutorialStepPlay: it raises the depth of chosen UI
 * widgets and cards above a dark board, saving the old depths, and places the character, text box
 * and animated hand. TutorialNext, bound to the next button, puts the saved depths back, hands
 * control to game code for timed steps, and then either ends the tutorial or shows the next step.
 * TutorialSkip forces the end path from any step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using SimpleJSON;


using Common;

public class GameTutorialManager : MonoBehaviour
{
	/// <summary>
	/// Prefix for the PlayerPrefs flag that marks a repeat-type tutorial as finished. The stage
	/// number is appended, so stage 8 uses "StageTutorial8".
	/// </summary>
	private const string tutorialKey = "StageTutorial";

	private static GameTutorialManager _instance;
	/// <summary>
	/// Lazy singleton. The first access instantiates the UI_Tutorial prefab, renames it and adds
	/// this component, whose Awake wires up the prefab's children. Later accesses return the same
	/// component.
	/// </summary>
	public static GameTutorialManager Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject obj = Instantiate(Resources.Load("Prefabs/00_UI_New/UI_Tutorial")) as GameObject;
				obj.name = "GameTutorialManager";
				_instance = obj.AddComponent<GameTutorialManager>();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Stage given to Init. At the end it picks the PlayerPrefs key and the item button to turn
	/// back on.
	/// </summary>
	int stageNum;
	
	/// <summary>
	/// Parsed steps in JSON order. Setting entries such as cardlist are not added, so indexes here
	/// can differ from JSON indexes.
	/// </summary>
	public List<TutorialItem> _TutorialList = new List<TutorialItem>();
	/// <summary>
	/// Card types from "cardlist" entries, queued in the order listed. This class only fills the
	/// queue.
	/// </summary>
	public Queue<CardType> _DropCardList = new Queue<CardType>();
	/// <summary>
	/// Set to _TutorialList.Count at the end of Init. TutorialNext compares TutorialStepPlay with
	/// it to detect the last step.
	/// </summary>
	public int MaxTutorialCount;
	/// <summary>
	/// Index of the current step. Every _TutorialList[TutorialStepPlay] access expects it to be
	/// below MaxTutorialCount.
	/// </summary>
	public int TutorialStepPlay;

	/// <summary>
	/// Depth passed to SetCardDepth for highlighted cards. TutorialCardDepthInit passes its
	/// negative to undo that.
	/// </summary>
	public int TutorialDepth = 504;
	
	private GameObject _PopUpObject;

	private GameObject _Character;
	private GameObject _TextBox;
	private UILabel _text;
	
	private GameObject _skipButton;
	private GameObject _tutorialEndButton;
	private GameObject _blackBoard;

	private GameObject _handobject;

	List<GameObject> tempObjectList = new List<GameObject>();
	/// <summary>
	/// Original widget depths, stored by TutorialPlay in traversal order and read back by index in
	/// TutorialNext for the same step. It is cleared after each restore because restores start from
	/// index 0.
	/// </summary>
	public List<int> tempDepthList = new List<int>();
	/// <summary>
	/// Original level of each card raised by a level-up step, keyed by board position. Listing the
	/// same position twice in a step makes Dictionary.Add throw.
	/// </summary>
	Dictionary<CardPosition, int> tempLevelUpdictionary = new Dictionary<CardPosition, int> ();

	int _itemType = -1;
	public int _readyItemType = -1;

	/// <summary>
	/// Callback stored by SetEventHdr and called when a BackCard step is dismissed.
	/// </summary>
	NVoidEventHandler _backCardHdr;

	/// <summary>
	/// Set from a "repeatTutorialtype" entry. When true, finishing the tutorial writes the
	/// PlayerPrefs flag, and from then on Init returns false for that stage.
	/// </summary>
	public bool _repeatTutorialtype;

	int _IsIngameItem = -1;

	/// <summary>
	/// Disables the item buttons and the pause button once StageUIManager exists. If it does not
	/// exist yet, the method starts a new copy of this coroutine, which checks again 0.3 s later.
	/// </summary>
	IEnumerator DelayAllItemDisable()
	{
		yield return new WaitForSeconds(0.3f);

		if (StageUIManager.GetSharedInstance() != null)
		{
			StageUIManager.GetSharedInstance().TurnOnAllItems(false);
			StageUIManager.GetSharedInstance().SetPauseButtonEnable(false);
		}
		else
		{
			StartCoroutine(DelayAllItemDisable());
		}
	}

	/// <summary>
	/// Returns true when the stage has tutorial steps to run. Stages 8, 11 and 27 first top up one
	/// item to 3 if the previous stage is not cleared: holding 1 adds 2, then saves. If the
	/// previous stage is cleared, those stages return false before any parsing. A repeat-type
	/// tutorial that was already finished also returns false, but only after the lists are filled
	/// and the disabling coroutine has started.
	/// </summary>
	public bool Init(int stage)
	{

		if (stage == 8 && !UserInformationManager.GetSharedInstance().GetStageClearInfos().ContainsKey(stage - 1))
		{
			int pvpitemcounttemp = UserInformationManager.GetSharedInstance().GetItems()[(int)SceneDataTransfer.PVPGameRule.ESOTERIC_BROOM];
			if (pvpitemcounttemp < 3)
			{
				int additemtemp = 3 - pvpitemcounttemp;
				UserInformationManager.GetSharedInstance().AddItems((int)SceneDataTransfer.PVPGameRule.ESOTERIC_BROOM, additemtemp);
				UserSaveDataManager.Instance.SaveItem();
			}
		}
		else if (stage == 11 && !UserInformationManager.GetSharedInstance().GetStageClearInfos().ContainsKey(stage - 1))
		{
			int pvpitemcounttemp = UserInformationManager.GetSharedInstance().GetItems()[(int)SceneDataTransfer.PVPGameRule.REROLL];
			if (pvpitemcounttemp < 3)
			{
				int additemtemp = 3 - pvpitemcounttemp;
				UserInformationManager.GetSharedInstance().AddItems((int)SceneDataTransfer.PVPGameRule.REROLL, additemtemp);
				UserSaveDataManager.Instance.SaveItem();
			}
		}
		else if (stage == 27 && !UserInformationManager.GetSharedInstance().GetStageClearInfos().ContainsKey(stage - 1))
		{
			int pvpitemcounttemp = UserInformationManager.GetSharedInstance().GetItems()[(int)SceneDataTransfer.PVPGameRule.MYSTIC_MIRROR];
			if (pvpitemcounttemp < 3)
			{
				int additemtemp = 3 - pvpitemcounttemp;
				UserInformationManager.GetSharedInstance().AddItems((int)SceneDataTransfer.PVPGameRule.MYSTIC_MIRROR, additemtemp);
				UserSaveDataManager.Instance.SaveItem();
			}
		}

		// The top-up above only runs on a first clear, and this check stops the tutorial on
		// replays of these three stages.
		if ((stage == 8 || stage == 11 || stage == 27) && UserInformationManager.GetSharedInstance().GetStageClearInfos().ContainsKey(stage - 1))
		{
			return false;
		}
	
		Debug.Log ((stage == 8 || stage == 11 || stage == 27) + " " + UserInformationManager.GetSharedInstance().GetStageClearInfos().ContainsKey(stage));
		// The resource is an object under "Tutorial", keyed by stage number as a string. Each
		// value is a list of entries.
		JSONNode data = JSON.Parse( ((TextAsset) Resources.Load("StageData/Tutorial")).ToString() );
		// Set before the missing-entry check, so stageNum is updated even when this method returns
		// false below.
		stageNum = stage;

		if ( data["Tutorial"][stage.ToString()] == null )
			return false;

		print("PVE Tutorial ");		

		// Started as a coroutine because StageUIManager may not exist yet when Init runs.
		StartCoroutine(DelayAllItemDisable());


		JSONNode currentStageData = data["Tutorial"][stage.ToString()];
		// Each entry is either a setting (repeatTutorialtype, readyItem or cardlist, checked in
		// that order, first match wins) or a step. The raw index i goes to GetTutorialText, so
		// text sequence numbers count setting entries too.
		for ( int i = 0 ; i < currentStageData.Count ; i++ )
		{
			if(currentStageData[i]["repeatTutorialtype"]!=null){
				_repeatTutorialtype = currentStageData[i]["repeatTutorialtype"].AsBool;
			}

			else if(currentStageData[i]["readyItem"]!=null)
			{
				_readyItemType = currentStageData[i]["readyItem"].AsInt;
			}
			else if(currentStageData[i]["cardlist"]!=null)
			{
				// Space-separated integers: "3 5" enqueues CardType 3, then CardType 5.
				string[] temp = currentStageData[i]["cardlist"].AsString.Split(' ');
				for (int m = 0; m < temp.Length; m++) {
					_DropCardList.Enqueue((CardType)(int.Parse(temp[m])));
				}
			}

			else{

				TutorialItem item = new TutorialItem();

				// Timing strings not listed here leave the item's default timing unchanged.
				if ( currentStageData[i]["timing"] != null ) {

					if (currentStageData[i]["timing"].AsString=="missionpopup") {
						item.timing = TutorialTimingType.MissionPopup;	
					}
					else if (currentStageData[i]["timing"].AsString=="backcard") {
						item.timing = TutorialTimingType.BackCard;	
					}
					else if (currentStageData[i]["timing"].AsString=="match4") {
						item.timing = TutorialTimingType.Match4;
					}
					else if (currentStageData[i]["timing"].AsString=="bonustime") {
						item.timing = TutorialTimingType.BonusTime;
					}
					else if (currentStageData[i]["timing"].AsString=="item") {
						item.timing = TutorialTimingType.Item;
					}
					else if (currentStageData[i]["timing"].AsString=="pveattack") {
						item.timing = TutorialTimingType.PVEAttack;
					}
					else if (currentStageData[i]["timing"].AsString=="pveattackend") {
						item.timing = TutorialTimingType.PVEAttackEnd;
					}
				}

				if(currentStageData[i]["backcard"]!=null)
				{
					item.BackCardType = currentStageData[i]["backcard"].AsInt;
				}

				item.Text = GetTutorialText(stage,i);

				item.type = currentStageData[i]["ui"].AsString;

				item.blackboardtype = currentStageData[i]["blackboard"].AsInt;

				if(currentStageData[i]["item"]!=null)
				{
					item.itemtype=currentStageData[i]["item"].AsInt;
					_IsIngameItem=item.itemtype;
				}

				// "cards", "cardenable" and "levelupcard" are objects keyed "0", "1" and so on,
				// each value an "x y" pair. For example, "2 3" becomes CardPosition(2,3). "cards"
				// are highlighted, "cardenable" cards are made clickable, and "levelupcard" cards
				// go up one level.
				for(int j = 0 ; j < currentStageData[i]["cards"].Count ; j++){
					string[] temp = currentStageData[i]["cards"][j.ToString()].AsString.Split(' ');
					item._cardList.Add(new CardPosition(int.Parse(temp[0]),int.Parse(temp[1])));
				}

				for(int j = 0 ; j < currentStageData[i]["cardenable"].Count ; j++){
					string[] temp = currentStageData[i]["cardenable"][j.ToString()].AsString.Split(' ');
					item._cardEnableList.Add(new CardPosition(int.Parse(temp[0]),int.Parse(temp[1])));
				}

				for(int j = 0 ; j < currentStageData[i]["levelupcard"].Count ; j++){
					string[] temp = currentStageData[i]["levelupcard"][j.ToString()].AsString.Split(' ');
					item._levelUpcardList.Add(new CardPosition(int.Parse(temp[0]),int.Parse(temp[1])));
				}

				if(currentStageData[i]["enable"]!=null){
					item.enable = currentStageData[i]["enable"].AsBool;
				}

				// "character" is an "x y" pair. z stays 0.
				if(currentStageData[i]["character"].AsString != string.Empty)
				{
					string[] temp = currentStageData[i]["character"].AsString.Split(' ');
					item.characterposition = new Vector3(int.Parse(temp[0]),int.Parse(temp[1]));
				}

				if(currentStageData[i]["characterdirection"] != null)
				{
					item.charcterdirection = currentStageData[i]["characterdirection"].AsInt;
				}

				if(currentStageData[i]["end"] != null){
					item.end = currentStageData[i]["end"].AsBool;
				}

				// "hand" holds enable, type (0 blink, 1 to 4 slide) and an "x y" position.
				if(currentStageData[i]["hand"] != null){
					item.handicon = currentStageData[i]["hand"]["enable"].AsBool;
					item.handtype = currentStageData[i]["hand"]["type"].AsInt;
					string[] temp = currentStageData[i]["hand"]["position"].AsString.Split(' ');
					item.handposition = new Vector3(int.Parse(temp[0]),int.Parse(temp[1]));
				}

				// "textbox" holds enable and an "x y" position. The next and skip buttons are
				// placed relative to that position.
				if(currentStageData[i]["textbox"] != null){
					item.textboxenable = currentStageData[i]["textbox"]["enable"].AsBool;
					string[] temp = currentStageData[i]["textbox"]["position"].AsString.Split(' ');
					item.textboxPosition = new Vector3(int.Parse(temp[0]),int.Parse(temp[1]));
				}

				_TutorialList.Add(item);
		}	
		}
		MaxTutorialCount = _TutorialList.Count;

		// Checked only after parsing, so a finished repeat-type tutorial still leaves the parsed
		// list and the disabled items behind when this returns false.
		if (_repeatTutorialtype)
		{
			int savedData = PlayerPrefs.GetInt(tutorialKey + stage, 0);
			if (savedData == 1)
			{
				Debug.Log("Saved PlayerPrefs " + stage);
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Finds popup parts by fixed child names and hides the popup and the black board until
	/// TutorialPlay. The skip button's label and sprite are raised 10 above their own depth. The
	/// object is reparented under StageUIManager, so that manager must exist when the component is
	/// created. The hand is made a child of the popup so it hides with it.
	/// </summary>
	public void Awake()
	{
		_PopUpObject = transform.FindChild("PopUp").gameObject;

		_Character = _PopUpObject.transform.FindChild("Character").gameObject;
		_TextBox = _PopUpObject.transform.FindChild("TextBox").gameObject;

		_text = _TextBox.transform.FindChild("Label").GetComponent<UILabel>();
		
		_PopUpObject.SetActive(false);

		_skipButton = _PopUpObject.transform.FindChild("Button_Next").gameObject;
		_tutorialEndButton = _PopUpObject.transform.FindChild("Button_TutorialSkip").gameObject;
		_tutorialEndButton.transform.FindChild("Label").GetComponent<UIWidget>().depth+=10;
		_tutorialEndButton.transform.FindChild("Sprite").GetComponent<UIWidget>().depth+=10;

		_blackBoard = transform.FindChild("BlackBoard").gameObject;
		_blackBoard.SetActive(false);

		UIEventListener.Get(_skipButton).onClick+=TutorialNext;
		UIEventListener.Get(_tutorialEndButton).onClick+=TutorialSkip;

		transform.parent = StageUIManager.GetSharedInstance().transform;
		transform.localScale = Vector3.one;

		_handobject = Instantiate(Resources.Load("Prefabs/UI/Public/Tutorial_Hand")) as GameObject;
		_handobject.transform.parent = _PopUpObject.transform;
		_handobject.transform.localScale = Vector3.one;

		_handobject.SetActive(false);

	}

	/// <summary>
	/// Maps a stage number to a text key. Stages 2, 3, 4, 6, 8, 11 and 12 read other keys (stage 8
	/// reads "13"). Every other stage uses its own number.
	/// </summary>
	private string GetTutorialText(int index, int sequence) {
		switch(index)
		{
			case 2: { return TextManager.Instance.GetTutorialText("3", sequence); }
			case 3: { return TextManager.Instance.GetTutorialText("5", sequence); }
			case 4: { return TextManager.Instance.GetTutorialText("7", sequence); }
			case 6: { return TextManager.Instance.GetTutorialText("11", sequence); }
			case 8: { return TextManager.Instance.GetTutorialText("13", sequence); }
			case 11: { return TextManager.Instance.GetTutorialText("18", sequence); }
			case 12: { return TextManager.Instance.GetTutorialText("20", sequence); }
			default: { return TextManager.Instance.GetTutorialText(index.ToString(), sequence); }
		}
	}

	
	
	/// <summary>
	/// Reports whether the current step waits for the given timing. It throws if TutorialStepPlay
	/// is past the last step.
	/// </summary>
	public bool IsTimingTutorial(TutorialTimingType timing){
		TutorialItem item = _TutorialList[TutorialStepPlay];
		if(item.timing == timing){
			return true;
		}
		return false;
	}
	
	
	/// <summary>
	/// Shows the current step. It turns on the popup, the board and the next button. It raises the
	/// widgets named by item.type, saving their depths. It then highlights or enables cards,
	/// applies level-ups, and positions the character, text box and hand.
	/// </summary>
	public void TutorialPlay()
	{
		_PopUpObject.SetActive(true);
		TutorialItem item = _TutorialList[TutorialStepPlay];
		_blackBoard.SetActive(true);
		
		_skipButton.SetActive(true);
		
		// On the last step the skip button is hidden, leaving only the next button.
		if (_TutorialList.Count-1==TutorialStepPlay) {
			_tutorialEndButton.SetActive(false);
		}

		print("TutorialPlay() ");		

		StageUIManager.GetSharedInstance().TurnOnAllItems(false);
		StageUIManager.GetSharedInstance().SetPauseButtonEnable(false);
		
		// "mission": every widget under every mission object goes to depth 504. Originals are
		// appended object by object, and TutorialNext consumes them in that same order.
		if (item.type=="mission") {
			List<GameObject> missionlist = StageUIManager.GetSharedInstance()._StageMissionGameObject;
			for (int i=0; i<missionlist.Count; i++) {			

				UIWidget[] objlist = missionlist[i].GetComponentsInChildren<UIWidget>();
				for (int j=0; j<objlist.Length; j++) {
					tempDepthList.Add(objlist[j].depth);
					objlist[j].depth = 504;
				}
				
			}
		}
		else if(item.type == "move"){
			// "move": widget i gets 501 + 2i, except the last one, which gets 502. Three widgets
			// end up at 501, 503, 502.
			GameObject moveobj = StageUIManager.GetSharedInstance()._MoveGameObject;
			UIWidget[] objlist = moveobj.GetComponentsInChildren<UIWidget>();
			for (int i=0; i<objlist.Length; i++) {
				print(objlist[i].gameObject.name);
				tempDepthList.Add(objlist[i].depth);
				
				if(i == objlist.Length-1){
					objlist[i].depth = 502;
				}
				else{
					objlist[i].depth = 501 + i*2;
				}
			}
		}
		else if(item.type == "backbonuscard"){
			GameObject manager = StageUIManager.GetSharedInstance()._BackBonusCardObject;
			UIWidget[] managerlist = manager.GetComponentsInChildren<UIWidget>();
			print("list :" + managerlist.Length);
			for (int i=0; i<managerlist.Length; i++) {
				tempDepthList.Add(managerlist[i].depth);
					managerlist[i].depth = 504;
			}
		}
		else if(item.type == "item"){
			// Item types 1 to 9 show slot itemtype-1 (type 2 uses ItemObject[1]) and number its
			// widgets 504, 505 and so on. Types 11 and 12 turn the first listed card into a fixed
			// card type, disabled and raised. Types 0 and 10 do nothing here.
			if(item.itemtype != 0 && item.itemtype < 10)
			{
				_itemType = item.itemtype;
				DefineManager.Instance().SetDefine(DefineType.TUTORIAL_ITEMCOMPLETE_KEY, item.itemtype);
				
				StageUIManager.GetSharedInstance().GameItemViewOnoff(true,item.itemtype);
				GameObject itemobj =  StageUIManager.GetSharedInstance().ItemObject[item.itemtype-1];
				itemobj.SetActive(true);
				UIWidget[] objlist = itemobj.GetComponentsInChildren<UIWidget>();
				for (int i=0; i<objlist.Length; i++) {
					
					tempDepthList.Add(objlist[i].depth);
					
					objlist[i].depth = 504+i*1;
				}
			}
			
			else if( item.itemtype > 10 )
			{
				if(item.itemtype == 11)
				{
					GamePlayManager.Instance.GetGameCardManager()._cardArray[item._cardList[0].x,item._cardList[0].y].SetIsEnable(false);
					GamePlayManager.Instance.GetGameCardManager()._cardArray[item._cardList[0].x,item._cardList[0].y].SetCardType(71, false);
					GamePlayManager.Instance.GetGameCardManager()._cardArray[item._cardList[0].x,item._cardList[0].y].SetCardDepth(TutorialDepth);
				}
				else if(item.itemtype == 12)
				{
					GamePlayManager.Instance.GetGameCardManager()._cardArray[item._cardList[0].x,item._cardList[0].y].SetIsEnable(false);
					GamePlayManager.Instance.GetGameCardManager()._cardArray[item._cardList[0].x,item._cardList[0].y].SetCardType(70, false);
					GamePlayManager.Instance.GetGameCardManager()._cardArray[item._cardList[0].x,item._cardList[0].y].SetCardDepth(TutorialDepth);
				}
			}
		}
		else if(item.type=="pvetopbar")
		{
			// "pvetopbar": top bar widgets gain 300 (saved). Score sprites also gain 300. The star
			// gauge's own widget is raised once directly and again by the loop, because
			// GetComponentsInChildren includes the object itself, so it gains 200 and its children
			// gain 100. TutorialNext subtracts the same amounts. Bonus card widgets are set to 504
			// without saving.
			GameObject pvptop = StageUIManager.GetSharedInstance()._pveTopBarObject;
			UIWidget[] objlist = pvptop.GetComponentsInChildren<UIWidget>();
			for (int i=0; i<objlist.Length; i++) {
				tempDepthList.Add(objlist[i].depth);
				objlist[i].depth = objlist[i].depth +300;
			}
			
			
			GameObject starGauge = (StageUIManager.GetSharedInstance()._PveStarGauge).gameObject;
			starGauge.GetComponent<UIWidget>().depth = starGauge.GetComponent<UIWidget>().depth+100;
			UIWidget[] stargaugelist = starGauge.GetComponentsInChildren<UIWidget>();
			
			GameObject manager = StageUIManager.GetSharedInstance()._BackBonusCardObject;
			UIWidget[] managerlist = manager.GetComponentsInChildren<UIWidget>();
			for (int i=0; i<managerlist.Length; i++) {
				managerlist[i].depth = 504;
			}
			
			for (int i=0; i<stargaugelist.Length; i++) {
				stargaugelist[i].depth = stargaugelist[i].depth+100;
			}
			foreach (KeyValuePair<Common.CardType, GameObject> ind in StageUIManager.GetSharedInstance()._enemyScoreLabelList) {
				UISprite scoreObj = ind.Value.GetComponent<UISprite>();
				scoreObj.depth = scoreObj.depth+300;
			}
			
			foreach (KeyValuePair<Common.CardType, GameObject> ind in StageUIManager.GetSharedInstance()._playerScoreLabelList) {
				UISprite scoreObj = ind.Value.GetComponent<UISprite>();
				scoreObj.depth = scoreObj.depth+300;
			}
		}
		
		// Enabled steps leave the raised cards clickable, turn on the "cardenable" cards, and hide
		// both the board and the next button, so the player must act on the board. Otherwise the
		// listed cards are raised but disabled, the board is hidden, and the next button stays.
		if (item.enable) {
			
			if (item._cardList.Count!=0) {
				for (int i = 0; i < item._cardList.Count; i++) {
					GamePlayManager.Instance.GetGameCardManager()._cardArray[item._cardList[i].x,item._cardList[i].y].SetCardDepth(TutorialDepth);
				}
			}
			if (item._cardEnableList.Count!=0) {
				for (int i = 0; i < item._cardEnableList.Count; i++) {
					GamePlayManager.Instance.GetGameCardManager()._cardArray[item._cardEnableList[i].x,item._cardEnableList[i].y].SetIsEnable(true);
				}
			}
			StageUIManager.GetSharedInstance().PvPCharacterSpriteDeathSwitch(true);
			_blackBoard.SetActive(false);
			_skipButton.SetActive(false);
		}
		
		else if (item._cardList.Count!=0) {
			for (int i = 0; i < item._cardList.Count; i++) {
				GamePlayManager.Instance.GetGameCardManager()._cardArray[item._cardList[i].x,item._cardList[i].y].SetIsEnable(false);
				GamePlayManager.Instance.GetGameCardManager()._cardArray[item._cardList[i].x,item._cardList[i].y].SetCardDepth(TutorialDepth);
			}
			StageUIManager.GetSharedInstance().PvPCharacterSpriteDeathSwitch(true);
			_blackBoard.SetActive(false);
		}

		// Stores each card's level before adding 1. TutorialLevelUpCardInit restores these levels
		// on the Match4 paths of TutorialNext.
		if (item._levelUpcardList.Count != 0)
		{
			for (int i = 0; i < item._levelUpcardList.Count; i++)
			{
				tempLevelUpdictionary.Add(item._levelUpcardList[i], GamePlayManager.Instance.GetGameCardManager()._cardArray[item._levelUpcardList[i].x, item._levelUpcardList[i].y].GetCardLevel());
				GamePlayManager.Instance.GetGameCardManager()._cardArray[item._levelUpcardList[i].x, item._levelUpcardList[i].y].SetCardLevel(GamePlayManager.Instance.GetGameCardManager()._cardArray[item._levelUpcardList[i].x, item._levelUpcardList[i].y].GetCardLevel() + 1);
			}
		}

		_Character.transform.localPosition = item.characterposition;

		// Item timing switches the game to GameItem and enables all cards. It then clears the
		// timing to None, so a later TutorialNext for this step takes no timing branch.
		if(item.timing == TutorialTimingType.MissionPopup)
		{
		}
		else if(item.timing == TutorialTimingType.Item){
			_blackBoard.SetActive(false);
			GamePlayManager.Instance.SetGameState(GameState.GameItem);
			GamePlayManager.Instance.GetGameCardManager().SetEnableAllCards(true);
			item.timing = TutorialTimingType.None;
		}
		
		
		// Type 0 puts the board at the origin and type 1 moves it down 362. Any other value keeps
		// its last position.
		if(item.blackboardtype == 0){
			_blackBoard.transform.localPosition = Vector3.zero;
		}
		else if(item.blackboardtype == 1){
			_blackBoard.transform.localPosition = new Vector3(0,-362);
		}
		
		// Empty text hides the character and the box. The textboxenable check below overrides the
		// box, so a step with text but no textbox shows the character alone.
		if(item.Text == string.Empty)
		{
			_Character.SetActive(false);
			_TextBox.SetActive(false);
		}
		else
		{
			_Character.SetActive(true);
			_TextBox.SetActive(true);
			_text.text = item.Text;
		}



		if(item.textboxenable==true){
			
			_TextBox.SetActive(true);
			_TextBox.transform.localPosition = item.textboxPosition;
			_tutorialEndButton.transform.localPosition = item.textboxPosition+new Vector3(140,113,0);
			_skipButton.transform.localPosition = item.textboxPosition+new Vector3(160,-97,0);
		}
		else{
			_TextBox.SetActive(false);
		}

		// Type 0 plays a sound and fades the hand out, calling HandAlpha when the fade finishes.
		// Types 1 to 4 slide it 70 units right, left, down or up, and HandMoveObject restarts the
		// slide each time.
		if(item.handicon==true){

			_handobject.SetActive(true);
			_handobject.transform.localPosition = item.handposition;
			_handobject.GetComponent<UISprite>().alpha = 1f;

			if(item.handtype == 0){
				AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_tutofinger");
				TweenAlpha.Begin(_handobject, 0.5f, 0f).AddOnFinished(HandAlpha);
			}
			else if(item.handtype == 1){
				TweenManager.GetSharedInstance().PositionEase(_handobject,TweenManager.EaseType.Linear, new Vector3(item.handposition.x+70,item.handposition.y),0.5f,true, HandMoveObject);
			}
			else if(item.handtype == 2){
				TweenManager.GetSharedInstance().PositionEase(_handobject,TweenManager.EaseType.Linear, new Vector3(item.handposition.x-70,item.handposition.y),0.5f,true, HandMoveObject);
			}
			else if(item.handtype == 3){
				TweenManager.GetSharedInstance().PositionEaseDelay(_handobject,TweenManager.EaseType.Linear, new Vector3(item.handposition.x,item.handposition.y-70),0.5f,0.3f,true, HandMoveObject);
			}
			else if(item.handtype == 4){
				TweenManager.GetSharedInstance().PositionEaseDelay(_handobject,TweenManager.EaseType.Linear, new Vector3(item.handposition.x,item.handposition.y+70),0.5f,0.3f,true, HandMoveObject);
			}
			
		}
		else{
			_handobject.SetActive(false);
		}        
	}
	
	public TutorialItem GetCurrentItem(){
		return _TutorialList[TutorialStepPlay];
	}

	/// <summary>
	/// Turns the current step's listed cards back on and raises them again.
	/// </summary>
	public void CurrentCardSet()
	{
		TutorialItem item = _TutorialList[TutorialStepPlay];

		if (item._cardList.Count!=0) {
			for (int i = 0; i < item._cardList.Count; i++) {
				GamePlayManager.Instance.GetGameCardManager()._cardArray[item._cardList[i].x,item._cardList[i].y].SetIsEnable(true);
				GamePlayManager.Instance.GetGameCardManager()._cardArray[item._cardList[i].x,item._cardList[i].y].SetCardDepth(TutorialDepth);
			}
		}
	}
	
	/// <summary>
	/// Fades the hand to whichever end it is not at: opaque goes to transparent, anything else goes
	/// back to opaque.
	/// </summary>
	void HandAlpha()
	{
		if(_handobject.GetComponent<UISprite>().alpha == 1){
			TweenAlpha.Begin(_handobject, 0.5f, 0f);
		}
		else{
			TweenAlpha.Begin(_handobject, 0.5f, 1f);
		}
	}

	/// <summary>
	/// Resets the hand to the current step's position and repeats the slide after a 0.3 s delay,
	/// passing itself as the callback. The loop runs until TutorialNext calls PositionEaseStop.
	/// Each pass reads the step afresh, so it follows any change to TutorialStepPlay.
	/// </summary>
	void HandMoveObject(object obj)
	{

		TutorialItem item = _TutorialList[TutorialStepPlay];

		_handobject.transform.localPosition = item.handposition;

		if(item.handtype == 1){
			TweenManager.GetSharedInstance().PositionEaseDelay(_handobject,TweenManager.EaseType.Linear, new Vector3(item.handposition.x+70,item.handposition.y),0.5f,0.3f, true, HandMoveObject);
		}
		else if(item.handtype == 2){
			TweenManager.GetSharedInstance().PositionEaseDelay(_handobject,TweenManager.EaseType.Linear, new Vector3(item.handposition.x-70,item.handposition.y),0.5f,0.3f, true, HandMoveObject);
		}
		else if(item.handtype == 3){
			TweenManager.GetSharedInstance().PositionEaseDelay(_handobject,TweenManager.EaseType.Linear, new Vector3(item.handposition.x,item.handposition.y-70),0.5f,0.3f, true, HandMoveObject);
		}
		else if(item.handtype == 4){
			TweenManager.GetSharedInstance().PositionEaseDelay(_handobject,TweenManager.EaseType.Linear, new Vector3(item.handposition.x,item.handposition.y+70),0.5f,0.3f, true, HandMoveObject);
		}
	}

	/// <summary>
	/// Undoes the card raise from TutorialPlay by passing -TutorialDepth. The character sprite
	/// switch is reset only when the step lists cards.
	/// </summary>
	void TutorialCardDepthInit()
	{
		TutorialItem item = _TutorialList[TutorialStepPlay];
		if (item._cardList.Count!=0) {
			for (int i = 0; i < item._cardList.Count; i++) {
				GamePlayManager.Instance.GetGameCardManager()._cardArray[item._cardList[i].x,item._cardList[i].y].SetCardDepth(-TutorialDepth);
			}
			StageUIManager.GetSharedInstance().PvPCharacterSpriteDeathSwitch(false);
		}
	}

	/// <summary>
	/// Puts back the levels saved by TutorialPlay and empties the dictionary, so the next level-up
	/// step can add the same positions again.
	/// </summary>
	void TutorialLevelUpCardInit()
	{
		TutorialItem item = _TutorialList[TutorialStepPlay];
		if (item._levelUpcardList.Count != 0) {
			foreach (KeyValuePair<CardPosition, int> ind in tempLevelUpdictionary)
			{
				GamePlayManager.Instance.GetGameCardManager()._cardArray[ind.Key.x, ind.Key.y].SetCardLevel(ind.Value);
			}

			tempLevelUpdictionary.Clear();
		}
	}

	/// <summary>
	/// Hands the board back to the player without changing the step: it lowers the raised cards,
	/// hides the popup and board, and sets every card's enabled state to the argument.
	/// </summary>
	public void TutorialGamePlay(bool enable=true)
	{
		TutorialCardDepthInit();
		_PopUpObject.SetActive(false);
		_blackBoard.SetActive(false);
		print("Step "+TutorialStepPlay);
		GamePlayManager.Instance.GetGameCardManager().SetEnableAllCards(enable);
	}
	
	
	
	/// <summary>
	/// Compares (next timing == type) with flag. With flag false and type Match4, it returns true
	/// when the next step is not Match4. When there is no next step, it returns false for either
	/// flag.
	/// </summary>
	public bool GetIsTutorialNextTimingType(bool flag, TutorialTimingType type)
	{
		if (_TutorialList.Count> TutorialStepPlay+1)
		{
			if (_TutorialList[TutorialStepPlay+1].timing==type==flag) {
				print("Retun true");
				return true;
			} else {
				print("Retun false");
				return false;
			}
		} else {
			return false;
		}
	}
	/// <summary>
	/// Undoes the current step's depth changes first, then handles its timing, then either ends or
	/// advances and shows the next step. Several timing branches return before advancing. Calling
	/// it with TutorialStepPlay already at MaxTutorialCount only closes the tutorial UI.
	/// </summary>
	public void TutorialNext(GameObject obj = null)
	{
		if (TutorialStepPlay==MaxTutorialCount) {
			_PopUpObject.SetActive(false);
			_blackBoard.SetActive(false);
			GamePlayManager.Instance._IsTutorialStage = false;
			GamePlayManager.Instance.GetGameCardManager().SetEnableAllCards(true);

			return;
			
		}
		
		
		TutorialCardDepthInit();	
		
		TutorialItem item = _TutorialList[TutorialStepPlay];
		
		TweenManager.GetSharedInstance().PositionEaseStop(_handobject);
		
		if ( _handobject.GetComponent<TweenAlpha>() !=null)
		{
			_handobject.GetComponent<TweenAlpha>().enabled = false;
		}
		
		// Every card is disabled here, and each path that resumes play enables them again.
		GamePlayManager.Instance.GetGameCardManager().SetEnableAllCards(false);
		
		
		if (item.type=="mission") {
			List<GameObject> missionlist = StageUIManager.GetSharedInstance()._StageMissionGameObject;
			
			for (int i=0; i<missionlist.Count; i++) {
				UIWidget[] objlist = missionlist[i].GetComponentsInChildren<UIWidget>();				
				for (int j=0; j<objlist.Length; j++) {
					// Saved depths are taken from the front of tempDepthList, in the order the
					// list was filled across all mission objects.
					objlist[j].depth = tempDepthList[0];
					tempDepthList.RemoveAt(0);
				}
			}
			tempDepthList.Clear();
		}
		
		else if(item.type == "move"){
			GameObject moveobj = StageUIManager.GetSharedInstance()._MoveGameObject;
			
			// Restores by index, relying on the widget order matching the order TutorialPlay saved
			// them in.
			UIWidget[] objlist = moveobj.GetComponentsInChildren<UIWidget>();
			for (int i=0; i<objlist.Length; i++) {
				if(tempDepthList.Count!=0){
					objlist[i].depth = tempDepthList[i];
				}
			}
			tempDepthList.Clear();
		}
		else if(item.type == "backbonuscard"){
			GameObject manager = StageUIManager.GetSharedInstance()._BackBonusCardObject;
			UIWidget[] managerlist = manager.GetComponentsInChildren<UIWidget>();
			print("list :" + managerlist.Length);
			for (int i=0; i<managerlist.Length; i++) {

				managerlist[i].depth = tempDepthList[i];
			}
			tempDepthList.Clear();
		}
		else if(item.type == "item"){
			// Only item types 1 to 9 are restored here. The card changes made for types 11 and 12
			// are not undone by this method.
			if(item.itemtype != 0 && item.itemtype < 10){
				StageUIManager.GetSharedInstance().TurnOnItem(item.itemtype-1,true);
				GameObject itemobj =  StageUIManager.GetSharedInstance().ItemObject[item.itemtype-1];
				UIWidget[] objlist = itemobj.GetComponentsInChildren<UIWidget>();
				for (int i=0; i<objlist.Length; i++) {
					objlist[i].depth = tempDepthList[i];
				}
				tempDepthList.Clear();
			}
		}
			
		else if(item.type=="pvetopbar")
		{
			
			GameObject pvptop = StageUIManager.GetSharedInstance()._pveTopBarObject;
			UIWidget[] objlist = pvptop.GetComponentsInChildren<UIWidget>();
			for (int i=0; i<objlist.Length; i++) {
				objlist[i].depth = tempDepthList[i];
			}
			
			
			GameObject starGauge = (StageUIManager.GetSharedInstance()._PveStarGauge).gameObject;
			starGauge.GetComponent<UIWidget>().depth = starGauge.GetComponent<UIWidget>().depth-100;
			UIWidget[] stargaugelist = starGauge.GetComponentsInChildren<UIWidget>();
			
			for (int i=0; i<stargaugelist.Length; i++) {
				stargaugelist[i].depth = stargaugelist[i].depth-100;
			}
			
			GameObject manager = StageUIManager.GetSharedInstance()._BackBonusCardObject;
			UIWidget[] managerlist = manager.GetComponentsInChildren<UIWidget>();
			for (int i=0; i<managerlist.Length; i++) {
					// Bonus card widgets are set to 201 rather than to a saved depth, since
					// TutorialPlay did not save them.
					managerlist[i].depth = 201;
			}

			
			foreach (KeyValuePair<Common.CardType, GameObject> ind in StageUIManager.GetSharedInstance()._enemyScoreLabelList) {
				UISprite scoreObj = ind.Value.GetComponent<UISprite>();
				scoreObj.depth = scoreObj.depth-300;
			}
			
			foreach (KeyValuePair<Common.CardType, GameObject> ind in StageUIManager.GetSharedInstance()._playerScoreLabelList) {
				UISprite scoreObj = ind.Value.GetComponent<UISprite>();
				scoreObj.depth = scoreObj.depth-300;
			}
			
			
			
			tempDepthList.Clear();
		}

		// Mission popup steps advance here and return early, closing the popup without calling
		// TutorialPlay. Whatever code handles the popup close has to show the next step. An end
		// step (a skip) closes the popup and goes on to the end path.
		if(item.timing == TutorialTimingType.MissionPopup)
		{
			if (!item.end) {
				TutorialStepPlay ++;
			}
			_PopUpObject.SetActive(false);
			_blackBoard.SetActive(false);
			
			
			if(GamePlayManager.Instance.GetGameType() == GameType.PVE){
				PVEPopUpController.Instance.DelayClose(null);
			}
			else{
				StageGoalPopUpController.Instance.PopupEnd();
			}
		
			if (!item.end) {
				return;
			}
		} else if (item.timing == TutorialTimingType.BackCard && item.end) {
			if (_backCardHdr != null) {
				_backCardHdr();
			}
		} else if (item.timing == TutorialTimingType.BackCard) {
			if (_backCardHdr != null) {
				_PopUpObject.SetActive(false);
				_blackBoard.SetActive(false);
				
				_backCardHdr();
				
				item.timing = TutorialTimingType.None;
			}
			
			return;
			
		} else if (item.timing == TutorialTimingType.Match4 && GetIsTutorialNextTimingType(false, TutorialTimingType.Match4)) {
			TutorialLevelUpCardInit();
			TutorialGamePlay(true);
			item.timing = TutorialTimingType.None;
			StartCoroutine(GamePlayManager.Instance.GetGameCardManager().ProcessMatching() );
			
			return;
			
		} else if (item.timing == TutorialTimingType.Match4 && GetIsTutorialNextTimingType(true, TutorialTimingType.Match4)) {
			TutorialLevelUpCardInit();
			
		} else if (item.timing == TutorialTimingType.BonusTime) {
			
			StartCoroutine( GamePlayManager.Instance.GetGameCardManager().DaeBakProcessBonusFlip() );
			
			item.timing = TutorialTimingType.None;
		}
		else if(item.timing == TutorialTimingType.PVEAttack) {
			StartCoroutine( GamePlayManager.Instance.GetGameCardManager().PvPCardDropProcessEnd(0.1f) );

			item.timing = TutorialTimingType.None;

			TutorialGamePlay(true);
			
			if (!item.end) {
				return;
			}
		}
		else if(item.timing == TutorialTimingType.PVEAttackEnd)
		{
			GamePlayManager.Instance.GetGameCardManager().PvPTutorialTurnMove();
			item.timing = TutorialTimingType.None;
			TutorialGamePlay(true);
			
			if (!item.end) {
				return;
			}
		}
		
		
		// End path: closes the UI, re-enables cards, the pause button and the item settings, and
		// writes the PlayerPrefs flag for repeat-type tutorials. TutorialStepPlay is not advanced.
		if (item.end) {
			
			print("Tutorial End");
			_PopUpObject.SetActive(false);
			_blackBoard.SetActive(false);
			GamePlayManager.Instance._IsTutorialStage = false;
			GamePlayManager.Instance.GetGameCardManager().SetEnableAllCards(true);
			StageUIManager.GetSharedInstance().SetPauseButtonEnable(true);
			StageUIManager.GetSharedInstance().GameItemSetting(false);
			
			if(_repeatTutorialtype){
				PlayerPrefs.SetInt(tutorialKey + stageNum, 1);
			}
			
			return;
		}
		
		
		// Advances the step. Reaching the count closes the tutorial and turns one item button back
		// on: slot 0 for stage 8, slot 1 for stages 11 and 27.
		TutorialStepPlay ++;
		if (TutorialStepPlay == MaxTutorialCount) {
			_PopUpObject.SetActive(false);
			_blackBoard.SetActive(false);
			GamePlayManager.Instance._IsTutorialStage = false;
			GamePlayManager.Instance.GetGameCardManager().SetEnableAllCards(true);
			
			StageUIManager.GetSharedInstance().SetPauseButtonEnable(true);
			StageUIManager.GetSharedInstance().GameItemSetting(false);
			
			if(stageNum == 8){
				StageUIManager.GetSharedInstance().TurnOnItem(0,true);
			}
			else if(stageNum == 11){
				StageUIManager.GetSharedInstance().TurnOnItem(1,true);
			}
			else if(stageNum == 27){
				StageUIManager.GetSharedInstance().TurnOnItem(1,true);
			}
		}
		else {
			
			print("Bonus Time : " + IsTimingTutorial(TutorialTimingType.BonusTime));
			// If the new step waits for BonusTime, the board is handed back instead of showing the
			// popup.
			if (IsTimingTutorial(TutorialTimingType.BonusTime)) {
				TutorialGamePlay(true);
				
			} else {
				TutorialPlay();
			}
		}
	}
	
	/// <summary>
	/// Only BackCard stores a handler. Other timing types are ignored.
	/// </summary>
	public void SetEventHdr(TutorialTimingType type, NVoidEventHandler hdr)
	{
		switch (type) {
		case TutorialTimingType.BackCard:
			_backCardHdr = hdr;
			break;
		}
	}
	
	/// <summary>
	/// Sets end on the current step and runs TutorialNext. It then repeats the resume and cleanup
	/// steps on its own, so play continues and the pause and item buttons come back even when
	/// TutorialNext returned early.
	/// </summary>
	void TutorialSkip(GameObject obj)
	{
		TutorialItem item = _TutorialList[TutorialStepPlay];
		item.end = true;
		
		TutorialNext(null);
		TutorialGamePlay(true);
		
		GamePlayManager.Instance._IsTutorialStage = false;
		GamePlayManager.Instance.GetGameCardManager().SetEnableAllCards(true);

		// A Match4 step followed by another Match4 restarts matching. Otherwise, an open item
		// bottom bar is closed, the item is cancelled, and the game goes back to GamePlay.
		if (item.timing == TutorialTimingType.Match4 && GetIsTutorialNextTimingType (true, TutorialTimingType.Match4)) {
			StartCoroutine(GamePlayManager.Instance.GetGameCardManager().ProcessMatching() );
		}
		else if (GameItemManager.Instance.IsItemBottomBarOnoff()) {
			StageUIManager.GetSharedInstance().GameItemSetting (false);
			
			GameItemManager.Instance.CancelItem(null);
			
			GamePlayManager.Instance.SetGameState(GameState.GamePlay);
	}
		StageUIManager.GetSharedInstance().GameItemSetting(false);
		
		StageUIManager.GetSharedInstance().SetPauseButtonEnable(true);

		// Turns on the same item button per stage as the natural end in TutorialNext.
		if(stageNum == 8){
			StageUIManager.GetSharedInstance().TurnOnItem(0, true);
		}
		else if(stageNum == 11){
			StageUIManager.GetSharedInstance().TurnOnItem(1, true);
		}
		else if(stageNum == 27){
			StageUIManager.GetSharedInstance().TurnOnItem(1, true);
		}
}
}
