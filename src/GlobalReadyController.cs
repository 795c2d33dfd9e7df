/*
 * Shows the stage-ready popup. It loads a stage's missions, move count and boss data from JSON
 * resources, fills the mission, star and three item-button widgets, and lets the player pick or
 * buy items before playing. Instance creates the popup and sets the stage index before Unity's
 * Start runs; Start reads the stage data and then calls the private Init to build the UI. Item
 * selections persist as a JSON array in DefineManager under SELECT_ITEM, which SelelctItemSetting
 * writes and the start path reads. Starting spends a heart and, online, waits for the server's
 * play-begin reply through _isStartOk; it then loads the play scene and deducts the selected
 * items, while closing slides the popup out and destroys it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;

using Common;
using SimpleJSON;

public class GlobalReadyController : SceneBehaviour
{
	/// <summary>
	/// Resource path of the popup prefab that Instance attaches this component to.
	/// </summary>
	private const string _prefabPath = "Prefabs/00_UI_New/UI_Ready";

    ////////////////////////////////////////////////////////////////////////////////
    //                        ▩ Define Delegate                                  //
    ////////////////////////////////////////////////////////////////////////////////
    #region Define Delegate

    public delegate void CallBuySuccess();

    #endregion ////////////////////////////////////////////////////////////////////////////////



    ////////////////////////////////////////////////////////////////////////////////
    //                        ▩ Variable & Property                              //
    ////////////////////////////////////////////////////////////////////////////////
    #region variable & Property
    // delegate Variable
    private CallBuySuccess	_callBuySuccess;

    /// <summary>
    /// Stage number this popup describes. Init(int) must set it before Start, which uses it to
    /// build resource paths and to look up clear records.
    /// </summary>
    private int	_stageIndex;

    #region Component Object
    // Tween Object
    private GameObject				_tweenObject;
    // Popup Close Button
    private UIButton				_closeButton;
    // Start Play Button
    private UIButton				_startButton;
    // Background Sprite ( change rank )
    private UISprite				_backgroundSprite;
    // Title Label ( stage )
    private UILabel					_titleLabel;
    // BOSS Mission Object
    private GameObject				_missionParentObject;
    // Item Object
    private GameObject				_ItemObject;
    // Boss Object
    private GameObject				_BossObject;
    // Mission Sprite List
    private UISprite[]				_missionSprite = new UISprite[5];
    // ready Select Items List
    private List<GameObject>		ReadyItemObject = new List<GameObject>();
    // Select File Item Data
    private JSONNode selectItemData;

    /// <summary>
    /// Boss widgets are found for every stage in Awake, but Start fills them only when the stage
    /// data marks a boss stage.
    /// </summary>
    private UILabel					_bossNameLabel;
    private UILabel					_bossMissionLabel;
    private UISprite				_bossSprite;

    #endregion // Component Object


    ////////////////////////////////////////////////////////////////////////////////
    //                        ▩ Stage User Data                                  //
    ////////////////////////////////////////////////////////////////////////////////
    public	int			_CurrentselectItemIndex;
    /// <summary>
    /// Move limit read from the stage's "move" field and shown in the mission panel.
    /// </summary>
    public int			_moveCount;
    /// <summary>
    /// True when the stage's "mode" field is non-zero. It switches the popup to the boss panel,
    /// hides the item row and mission panel, and skips item deduction at start.
    /// </summary>
    public bool         isBossStage;

    /// <summary>
    /// Parallel lists: mission type i pairs with goal count i in _missionCountList, both filled in
    /// file order from the stage's "mission" array.
    /// </summary>
    private List<CardType>	_missionList = new List<CardType>();
    private List<int>		_missionCountList = new List<int>();

    private int             _loadingCount;
    /// <summary>
    /// Set by the success reply in EnterPlay; delayHeartStart polls it before loading the play
    /// scene when online.
    /// </summary>
    private bool			_isStartOk;

    #endregion // variable & Property 



    ////////////////////////////////////////////////////////////////////////////////
    //                        ▩ Instance                                         //
    ////////////////////////////////////////////////////////////////////////////////
    #region Instance
    static GlobalReadyController	_instance = null;


    /// <summary>
    /// Instance
    /// </summary>
    public static GlobalReadyController Instance(Transform t, int stageIndex = 0)
    {
        // A null parent creates nothing and returns null.
        if (t == null)
        {
			return null;
		}

        // AddComponent runs Awake at once, so the widget lookups happen before the stage index is
        // known. Init must follow immediately, so that Start, which runs later, reads the right
        // index.
        GlobalReadyController obj = SceneBehaviour.AddStaticChild(t, GlobalReadyController._prefabPath).AddComponent<GlobalReadyController>();
		obj.Init(stageIndex);

		// Keeps the most recently created popup for GetSharedInstance; a later call replaces it.
		GlobalReadyController._instance = obj;

		return obj;
	}

	public static GlobalReadyController GetSharedInstance()
	{
		return GlobalReadyController._instance;
	}
	#endregion // Instance 



	////////////////////////////////////////////////////////////////////////////////
	//                        ▩ Initialize                                       //
	////////////////////////////////////////////////////////////////////////////////
	#region Initialize
	/// <summary>
	/// Awake
	/// </summary>
	void Awake()
	{
		// get object in component
		this._tweenObject = this.transform.FindChild ("TweenObject").gameObject;
		// get close button
		this._closeButton = this._tweenObject.transform.FindChild ("Button_Close").GetComponent<UIButton> ();
		// get start button
		this._startButton = this._tweenObject.transform.FindChild ("Button_Start").GetComponent<UIButton> ();
		// set position
		this._tweenObject.transform.localPosition = new Vector3 (0f, 1000f, 0f);
		// get label
		this._titleLabel   = this._tweenObject.transform.FindChild ("Popup/Label_Title").GetComponent<UILabel> ();
       
        // Buttons Button_Item_01 to 03 are stored in that order, so list positions 0 to 2 are the
        // button index used by every item method here.
        this._ItemObject = this._tweenObject.transform.FindChild("Item").gameObject;
		for (int i = 0; i < 3; i++)
        {
            GameObject ItemButton = this._ItemObject.transform.FindChild("Button_Item_0" + (i + 1)).gameObject; 
            UIEventListener.Get(ItemButton).onClick += this.ProcessItemButton;
            ReadyItemObject.Add(ItemButton);
        }
		// Mission Object
		this._missionParentObject = this._tweenObject.transform.FindChild ("Popup/Sprite_MissionBg").gameObject;
        this._BossObject = this._tweenObject.transform.FindChild("Boss").gameObject;

        this._bossNameLabel = this._BossObject.transform.FindChild("Label_Name").GetComponent<UILabel>();
        this._bossMissionLabel = this._BossObject.transform.FindChild("Label_Mission").GetComponent<UILabel>();
        this._bossSprite = this._BossObject.transform.FindChild("Sprite_Character").GetComponent<UISprite>();

        // add close button click event
       	UIEventListener.Get (this._closeButton.gameObject).onClick += this.ProcessCloseButton;
        // add start button click evnet
		UIEventListener.Get (this._startButton.gameObject).onClick += this.ProcessStartButton;

		// Tk UI Manager Change
		GlobalMainMenuManager.GetInstance ().SetEnableTkUIManager (false);
	}

	/// <summary>
	/// Use this for initialization
	/// </summary>
	void Start()
	{
		// add mission sprite in objct
		for (int i = 1; i < 6; i++)
			{
				// Slots Sprite_Mission_01 to 05 fill _missionSprite[0..4]. The array size of five
				// caps how many missions can be shown.
				UISprite tempSprite = this._tweenObject.transform.FindChild ("Popup/Sprite_MissionBg/Sprite_Mission_0" + i).GetComponent<UISprite>(); 

				_missionSprite [i-1] = tempSprite;
			}
		{
			// The stage index is zero-padded to four digits, e.g. stage 7 loads
			// "StageData/Local/stage_0007".
			JSONNode stageData = JSONNode.Parse(((TextAsset)Resources.Load("StageData/Local/stage_" + this._stageIndex.ToString("0000"))).text); 


			for(int i=0; i<stageData["mission"].Count; i++)
			{
				// puzzle_idx numbers are cast straight to CardType, so they must match the enum's
				// numeric values.
				this._missionList.Add((CardType)stageData["mission"][i]["puzzle_idx"].AsInt);
				this._missionCountList.Add(stageData["mission"][i]["goal"].AsInt);
			}


			this._moveCount = stageData["move"].AsInt;

            this.isBossStage = stageData["mode"].AsInt == 0 ? false : true;

            if(isBossStage)
            {
                JSONNode bossData = JSONNode.Parse(((TextAsset)Resources.Load("StageData/BossList")).ToString());

                // BossList is keyed by the plain stage number as a string, e.g. "22". The same
                // boss name is the lookup key for both the name text and the mission text.
                string bossName = bossData["BossList"][this._stageIndex.ToString()]["name"].AsString;

                this._bossNameLabel.text = TextManager.Instance.GetText("CHAR_NAME", bossName);
                this._bossMissionLabel.text = TextManager.Instance.GetText("PVE_MISSION", bossName);
                this._bossSprite.spriteName = bossData["BossList"][this._stageIndex.ToString()]["spritename"].AsString;
            }
           
		}



		// initialize 
		this.Init ();

		// animation play
		TweenManager.GetSharedInstance().PositionEase(this._tweenObject,
			                                          TweenManager.EaseType.EaseOutBack,
			                                          Vector3.zero, 0.3f, true);


        // Play SFX
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Popup);


        // Routes the Android back key to the close path. ProcessCloseButton removes it and the
        // start path clears it.
        AndroidBackButtonManager.GetSharedInstance().SetBackButtonEvent(this.BackButtonEvent);
	}

	/// <summary>
	/// initialize
	/// </summary>
	/// <param name="stageIndex"></param>
	public void Init(int stageIndex)
	{
		// Only stores the index. It has to be called before Start, because Start uses it.
		this._stageIndex = stageIndex;
	}
    #endregion // Initialize 


    ////////////////////////////////////////////////////////////////////////////////
    //                        ▩ Process Loop                                     //
    ////////////////////////////////////////////////////////////////////////////////
    #region Look
	/// <summary>
	/// Update
	/// </summary>
	void Update()
	{

	}
    #endregion // Process Loop


	////////////////////////////////////////////////////////////////////////////////
	//                        ▩ Process UI                                       //
	////////////////////////////////////////////////////////////////////////////////
	#region Process UI

	private void AddItem()
	{
        // Item Check
		if(this._stageIndex == 5)
		{
            // Clear records are keyed by stage index minus one, so this checks whether stage 5
            // itself has been cleared. The top-up happens only before its first clear.
            if (!UserInformationManager.GetSharedInstance().GetStageClearInfos().ContainsKey(this._stageIndex - 1) )
			{
				// Stage 5 tops up button 0's item: online key 3, guest key 1 (a guest's keys are
				// button index + 1).
				int indexHint = 3;
				if(UserInformationManager.GetSharedInstance().GetIsGuestMode() == true)
					indexHint = 1;
				int currHint =UserInformationManager.GetSharedInstance().GetItems()[indexHint];

				// Sets the count to exactly 3 by removing the current amount and then adding 3,
				// e.g. 1 → 0 → 3. Counts already at 3 or more are left alone.
				if(currHint < 3)
				{
					UserInformationManager.GetSharedInstance().AddItems(indexHint, -currHint);

					UserInformationManager.GetSharedInstance().AddItems(indexHint, 3);

					UserSaveDataManager.Instance.SaveItem();
				}  
			}
		}
		else if(this._stageIndex == 22)
		{
			if (!UserInformationManager.GetSharedInstance().GetStageClearInfos().ContainsKey(this._stageIndex - 1))
			{
				// Stage 22 tops up button 1's item: online key 1, guest key 2.
				int indexHint = 1;
				if(UserInformationManager.GetSharedInstance().GetIsGuestMode() == true)
					indexHint = 2;
				int currHint =UserInformationManager.GetSharedInstance().GetItems()[indexHint];

				if(currHint < 3)
				{
					UserInformationManager.GetSharedInstance().AddItems(indexHint, -currHint);

					UserInformationManager.GetSharedInstance().AddItems(indexHint, 3);

					UserSaveDataManager.Instance.SaveItem();
				}
			}
		}
		else if(this._stageIndex == 35)
		{
			if (!UserInformationManager.GetSharedInstance().GetStageClearInfos().ContainsKey(this._stageIndex - 1))
			{
				// Stage 35 tops up button 2's item: online key 2, guest key 3.
				int indexHint = 2;
				if(UserInformationManager.GetSharedInstance().GetIsGuestMode() == true)
					indexHint = 3;
				int currHint =UserInformationManager.GetSharedInstance().GetItems()[indexHint];

				if(currHint < 3)
				{
					UserInformationManager.GetSharedInstance().AddItems(indexHint, -currHint);

					UserInformationManager.GetSharedInstance().AddItems(indexHint, 3);

					UserSaveDataManager.Instance.SaveItem();
				} 
			}
		}
	}



    /// <summary>
	/// All Item On/Off
	/// </summary>
	/// <param name="on"></param>
	public void TurnOnAllItems(bool on = true)
	{
		Debug.Log ("TurnOnAllItems " + on);
		for(int i=0; i<3 ; i++)
		{
			this.TurnOnItem(i, on);
		}
	}

	/// <summary>
	/// 마법아이템 On/ Off 변경
	/// </summary>
	/// <param name="idx">Index.</param>
	/// <param name="on">If set to <c>true</c> on.</param>
	public void TurnOnItem(int idx, bool on = true)
	{
		Debug.Log ("TurnOnItem " + idx + " " + on);
		// isEnabled greys the button and blocks clicks; the Sprite_Lock child is shown only while
		// the button is locked.
		this.ReadyItemObject[idx].GetComponent<UIButton>().isEnabled = on;

		this.ReadyItemObject[idx].transform.FindChild ("Sprite_Lock").gameObject.SetActive (!on);
	}

	/// <summary>
	/// Decides which of the three item buttons are usable. Button i unlocks once the stage in
	/// unlockItemstage[i] has a clear record (keys 4, 21, 34). For stages listed in
	/// currentEnableStage, all buttons are locked first and only button 0 is reopened: always for
	/// stages above 5, otherwise only if record 4 exists. Example: stage 12 ends with only button 0
	/// enabled; stage 3 with no record 4 ends with none.
	/// </summary>
	public void CheckEnableItem()
	{
		// check lock + unlock condotion 
		int[] unlockItemstage = { 5, 22, 35 };
		int[] unlockstage =	{ 8, 11, 27 };
		int[] currentEnableStage = { 1, 2, 3, 4, 6, 15, 12, 33, 52, 70,123 };

		Dictionary <int,StageClearInfo> ClearInfo = UserInformationManager.GetSharedInstance ().GetStageClearInfos ();
		
		for(int	i= 0	; i <  unlockItemstage.Length   ; i++)
		{
			Debug.Log(i+ " "+ ClearInfo.ContainsKey(unlockItemstage[i] - 1));
			// Runs for every stage, before the list check below can override it.
			this.TurnOnItem(i, ClearInfo.ContainsKey(unlockItemstage[i] - 1) );
		}

		List<int> find_stage = new List<int>(currentEnableStage);
		// True when the current stage index appears in currentEnableStage.
		if( find_stage.FindAll(element => element == this._stageIndex).Count != 0)
		{
			this.TurnOnAllItems(false);

			if(this._stageIndex > 5)
			{
				this.TurnOnItem(0);
			}
			else
			{
				if(ClearInfo.ContainsKey(4))
				{
					this.TurnOnItem(0);
				}
			}

		}
	}

	private void Init()
	{
        // Order matters: the top-up runs before the item widgets read the counts further down.
        this.AddItem();

		this.CheckEnableItem ();


        // The title text is a format string with the stage number substituted for {0}.
        this._titleLabel.text = string.Format(TextManager.Instance.GetText("GAME_READY_TITLE"), _stageIndex);

        if (isBossStage == false)
        {
            this._BossObject.SetActive(false);

            for (int i = 0; i < this._missionSprite.Length; i++)
            {
                if (this._missionList.Count > i)
                {
                    // Slots beyond the mission count are hidden, e.g. 2 missions hide slots 2 to
                    // 4.
                    this._missionSprite[i].spriteName = this.GetMissionPuzzleCardName(this._missionList[i]);
                    ((UILabel)this._missionSprite[i].transform.FindChild("Label").GetComponent<UILabel>()).text = this._missionCountList[i].ToString();
                }
                else
                {
                    this._missionSprite[i].gameObject.SetActive(false);
                }
            }

            UILabel moveLabel = this._tweenObject.transform.FindChild("Popup/Sprite_MissionBg/Sprite_MoveBg/Label").GetComponent<UILabel>();
            moveLabel.text = this._moveCount.ToString();

            // Item Init
            selectItemData = JSONNode.Parse(DefineManager.Instance().GetDefine(DefineType.SELECT_ITEM) as string);

            for (int i = 0; i < 3; i++)
            {
                // 아이템 상테 가져오기 1 : 힌트 2: 한줄제거 3: 위치이동
				int arr = 3;
				if (i == 1) 
				{
					arr = 1;        
				}
				else if(i == 2)
                {
					arr = 2;
				}
                Dictionary<int, int> items = UserInformationManager.GetSharedInstance().GetItems();
                if (UserInformationManager.GetSharedInstance().GetIsGuestMode() == true)
                {
                    // Guest item keys are button index + 1.
                    SelelctItemSetting(i, selectItemData[i].AsBool, items[i + 1]);
                }
                else
                {
                    SelelctItemSetting(i, selectItemData[i].AsBool, items[arr]);
                }
            }
        }
        else
        {
            // Boss stages show the boss panel and hide both the item row and the mission panel.
            this._BossObject.SetActive(true);
            this._ItemObject.SetActive(false);
            this._missionParentObject.SetActive(false);
        }


		// set Stage Star
		UISprite star_l = this._tweenObject.transform.FindChild ("Popup/Sprite_Star_L").GetComponent<UISprite>();
		UISprite star_c = this._tweenObject.transform.FindChild ("Popup/Sprite_Star_C").GetComponent<UISprite>();
		UISprite star_r = this._tweenObject.transform.FindChild ("Popup/Sprite_Star_R").GetComponent<UISprite>();

		StageClearInfo stageClearData = null;
		// This stage's clear record lives under stageIndex - 1. When it is absent, a new record
		// built with zero values and a false flag is used instead.
		if ( UserInformationManager.GetSharedInstance().GetStageClearInfos().ContainsKey(this._stageIndex - 1) == true )
		{
			stageClearData = UserInformationManager.GetSharedInstance().GetStageClearInfos()[this._stageIndex - 1];
		}
		else
		{
			stageClearData = new StageClearInfo(this._stageIndex - 1, 0, 0, false);
		}
		
		if(stageClearData.IsClearStage() == true)
		{
			// Clear rates 1, 2 and 3 light the left star, then left and centre, then all three.
			// Any other rate leaves the prefab's sprites as they are.
			if (stageClearData.GetClearRate() == 1)
			{
				star_l.spriteName = "star_rank_s"; 
				star_c.spriteName = "star_rank_l_off";
				star_r.spriteName = "star_rank_s_off"; 
			}
			else if(stageClearData.GetClearRate() == 2)
			{
				star_l.spriteName = "star_rank_s"; 
				star_c.spriteName = "star_rank_l"; 
				star_r.spriteName = "star_rank_s_off"; 
			}
			else if(stageClearData.GetClearRate() == 3)
			{
				star_l.spriteName = "star_rank_s"; 
				star_c.spriteName = "star_rank_l"; 
				star_r.spriteName = "star_rank_s";
			}
		}
		else
		{
			star_l.spriteName = "star_rank_s_off"; 
			star_c.spriteName = "star_rank_l_off"; 
			star_r.spriteName = "star_rank_s_off"; 
		}


		// Runs after the whole popup UI has been set up.
		this.BeginTutorial ();
	}
	
	private void BeginTutorial()
	{
		// 첫번째 스테이지 처음 진입이 아니면 튜토리얼 시작 하지 않는다.
		if(this._stageIndex != 5 && this._stageIndex != 22 && this._stageIndex != 35)
			return;

		// Uses the same first-visit test as AddItem, so the tutorial starts on the same visit that
		// topped up the item.
		if (UserInformationManager.GetSharedInstance ().GetStageClearInfos ().ContainsKey (this._stageIndex - 1) )
			return;

		// The tutorial is parented to this popup's parent, not to the popup itself.
		TutorialController.Instance(this.transform.parent).StartTutorial(this._stageIndex);
	}

	/// <summary>
	/// Items the on off.
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="toggle">If set to <c>true</c> toggle.</param>
	/// <param name="count">Count.</param>
	
	void SelelctItemSetting(int index, bool toggle, int count)
	{
		// Each item button has Background, Sprite_NumBg (holding the count label), Sprite_Check
		// and Sprite_NumPlus children.
		GameObject	item_bg  = this.ReadyItemObject[index].transform.FindChild ("Background").gameObject;
		GameObject	item_bg_2 = this.ReadyItemObject[index].transform.FindChild ("Sprite_NumBg").gameObject;
		GameObject	item_check = this.ReadyItemObject[index].transform.FindChild ("Sprite_Check").gameObject;

        UILabel ItemNum = item_bg_2.transform.FindChild("Label_ItemNum").GetComponent<UILabel>();
        ItemNum.text = count.ToString();

        GameObject	item_sprite_plus = this.ReadyItemObject[index].transform.FindChild("Sprite_NumPlus").gameObject;

		// ready item sprite
		UISprite itempsrite = item_bg.GetComponent<UISprite>();
		// There are three visual states. A count of zero or less shows the plus badge and forces
		// the item unselected; a selected item shows the check; an unselected item in stock shows
		// its count. Example: count 0 with toggle true is stored as "false".
		if(count <= 0)
		{
			item_bg_2.SetActive (false);
			item_sprite_plus.SetActive (true);
			item_check.SetActive (false);
			itempsrite.spriteName = "btn_bg_readyitem2";

			toggle = false;
		}
		else if (toggle == true) {
			item_check.SetActive (true);
			itempsrite.spriteName = "btn_bg_readyitem1";
			item_bg_2.SetActive (false);
			item_sprite_plus.SetActive (false);
		}
		else
		{
			itempsrite.spriteName = "btn_bg_readyitem2";
			item_check.SetActive (false);
			item_bg_2.SetActive (true);
			item_sprite_plus.SetActive (false);
		}

		if(toggle == true)
		{
			// Stored as the strings "true" and "false" so AsBool reads them back. The whole array
			// is saved to DefineManager on every call.
			selectItemData[index] = "true";
		}
		else
		{
			selectItemData[index] = "false";
		}
		DefineManager.Instance().SetDefine(DefineType.SELECT_ITEM, selectItemData.ToString());
	}

	#endregion // Process UI



	////////////////////////////////////////////////////////////////////////////////
	//                        ▩ Process Button                                   //
	////////////////////////////////////////////////////////////////////////////////
	#region Process Button

	/// <summary>
	/// process item button
	/// </summary>
	/// <param name="sender"></param>
	private void ProcessItemButton(GameObject sender)
	{


		// Gives -1 when the sender is not one of the three item buttons.
		int index = this.ReadyItemObject.FindIndex(istype => istype == sender);
		if(index == -1)
			return;




		// Stored so ItemBuySuccess, which the buy popup calls later, knows which button opened it.
		this._CurrentselectItemIndex = index;

		bool toggle = selectItemData[index].AsBool;

		// 아이템 상테 가져오기 1 : 힌트 2: 한줄제거 3: 위치이동
		int arr = 3;
		if (index == 1) 
		{
			arr = 1;        
		}
		else if(index == 2)
		{
			arr = 2;
		}

		// For guests, the online key is replaced by index + 1.
		if(UserInformationManager.GetSharedInstance().GetIsGuestMode() == true)
			arr = index + 1;

		Dictionary<int, int> items = UserInformationManager.GetSharedInstance().GetItems();
		
		
		//	item count 0 이면 구매 팝업
		if (items[arr]  <= 0) 
		{
			// An out-of-stock item opens the buy popup for that button's ItemType, with
			// ItemBuySuccess as the callback. The selection is left unchanged until a purchase
			// succeeds.
			if(index == 0)
			{
				GlobalItemBuyController.Instance(this.transform.parent, ItemType.MOVE3PLUS, ItemBuySuccess);
			} 
			else if (index == 1)
			{
				GlobalItemBuyController.Instance(this.transform.parent, ItemType.ONECARDCLEAR, ItemBuySuccess);
			}
			else if(index == 2)
			{
				GlobalItemBuyController.Instance(this.transform.parent, ItemType.THREELINE, ItemBuySuccess);
			}
			
		}
		else
		{
			print ("Item ");
			// Process Select  Item
			this.SelelctItemSetting(index, !toggle, items[arr]);
		}
	}

	/// <summary>
	/// all item button enable
	/// </summary>
	private void ItemButtonEnable(bool toggle)
	{
		// Sets the component's enabled flag, unlike TurnOnItem, which uses isEnabled.
		for(int i=0; i<this.ReadyItemObject.Count ; i++)
		{
			this.ReadyItemObject[i].GetComponent<UIButton>().enabled = toggle;
		}
	}

	private void ItemBuySuccess(bool isdone)
	{
        print("isdone :" + isdone + " " + _CurrentselectItemIndex);

		if (isdone == true) 
		{
            // The server identifies items by the online key: button 0 is 3, button 1 is 1, button
            // 2 is 2. A guest's key is index + 1, as Init reads them.
            int itemType = 0;
            if (_CurrentselectItemIndex == 0) itemType = 3;
            else if (_CurrentselectItemIndex == 1) itemType = 1;
            else itemType = 2;

			int itemKey = UserInformationManager.GetSharedInstance().GetIsGuestMode() ? _CurrentselectItemIndex + 1 : itemType;
			// Grants 3 of the item locally and saves before any server call is made.
			UserInformationManager.GetSharedInstance ().AddItems (itemKey, 3);

			if (GlobalTopGoodController.GetInstance () != null)
				GlobalTopGoodController.GetInstance ().UpdateMoney ();

			UserSaveDataManager.Instance.SaveItem ();
            UserSaveDataManager.Instance.SaveWallet();

            Dictionary<int, int> items = UserInformationManager.GetSharedInstance().GetItems();

            if (UserInformationManager.GetSharedInstance().GetIsGuestMode() == false)
            {
                // Online purchases are reported to the server with the online key; guest purchases
                // only log analytics locally.
                this.ServerCofirm(itemType);
            }
            else
            {
                Debug.Log("Item Buy : Stage Ready Item Buy - " + ((ItemType)_CurrentselectItemIndex).ToString());
                Analytics.CustomEvent("item Buy", new Dictionary<string, object>()
                    {
                        { "Stage Ready Item Buy", ((ItemType)_CurrentselectItemIndex).ToString() }
                    });
            }

            // Flips the stored selection and shows the new count. An item that was out of stock
            // had been stored as unselected, so it now becomes selected.
            SelelctItemSetting(_CurrentselectItemIndex, !selectItemData[_CurrentselectItemIndex].AsBool, items[itemKey]);
        }

        // Disables the Tk UI manager again, because this popup is still open after the buy popup.
        GlobalMainMenuManager.GetInstance().SetEnableTkUIManager(false);
    }

    /// <summary>
	/// precess start button
	/// </summary>
	/// <param name="sender"></param>
	private void ProcessStartButton(GameObject sender)
	{
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);

        // Starting needs at least one heart; without one, the heart shop opens for this stage
        // instead.
        if (UserInformationManager.GetSharedInstance().GetWallet().GetHeart() > 0)
        {
            // off all select item button
            for (int i = 0; i < this.ReadyItemObject.Count; i++)
            {
                // Locks the item choices so the selection that delayHeartStart reads later cannot
                // change.
                this.ReadyItemObject[i].GetComponent<UIButton>().isEnabled = false;
            }

            if (UserInformationManager.GetSharedInstance().GetIsGuestMode() == false)
            {
                // An online start needs server approval; the reply sets _isStartOk.
                EnterPlay(this._stageIndex);
            }
            else
            {
                // Guests only log their selected items here; no counts change at this point.
                if (selectItemData == null)
                {
                    selectItemData = JSONNode.Parse(DefineManager.Instance().GetDefine(DefineType.SELECT_ITEM) as string);
                }

                Debug.Log("selectItemData " + selectItemData.ToString());

                for (int i = 0; i < 3; i++)
                {
                    if (selectItemData[i].AsBool == true)
                    {
                        int arr = 3;
                        if (i == 1)
                        {
                            arr = 1;
                        }
                        else if (i == 2)
                        {
                            arr = 2;
                        }

                        Debug.Log("UserInformationManager.GetSharedInstance() " + UserInformationManager.GetSharedInstance().GetItems()[arr]);
                    }
                }
            }


            // Both buttons are disabled so start or close cannot be triggered again during the
            // delay.
            this._startButton.isEnabled = false;
            this._closeButton.isEnabled = false;

            this.StartCoroutine(this.delayHeartStart(1f));


            // Unbinds the back key so it cannot close the popup while loading.
            AndroidBackButtonManager.GetSharedInstance().ClearBackButtonEvent();
        }
        else
        {
            GlobalHeartShopController.Instance(this.transform.parent, _stageIndex);
        }
	}

	/// <summary>
	/// catch Network Error
	/// </summary>
	private void CatchNetworkError()
	{
		PopUpController.Instance(UICamera.mainCamera.transform, 
		                         TextManager.Instance.GetText ("ERR_POP_TITLE_CONNECT_FAIL"), 
		                         TextManager.Instance.GetText ("ERR_POP_TEXT_CONNECT_FAIL"), 
		                         false, this.OnErrorOK, 
		                         false);
	}


	private void OnErrorOK(bool on)
	{
		// Any connection error sends the player back to the Title scene.
		LoadingSceneManager.GetSharedInstance().LoadingScene( SceneType.Title, SceneType.Title);
	}

	/// <summary>
	/// enter play
	/// </summary>
	/// <param name="stage_idx"></param>
    private void EnterPlay(int stage_idx)
    {
        WebServerManagerInstance webServerInst = WebServerManagerInstance.Instance();

        // The request is built only when the web manager invokes this delegate.
        WebServerManagerInstance.RequstDelegate requestCallback = delegate ()
        {
            WebProtocol.ToServer.StagePlayBegin request = new WebProtocol.ToServer.StagePlayBegin();
            request._stageNumber = stage_idx;

            return request;
        };

        WebServerManagerInstance.ResponseDelegate responseCallback = delegate (WebProtocol.Response res)
        {
            WebProtocol.ToClient.StagePlayBegin response = res as WebProtocol.ToClient.StagePlayBegin;

            // Success only raises _isStartOk; the scene change is left to the delayHeartStart
            // coroutine that is already running.
            if (response.code == (int)CommonErrorCode.SUCCEED)
            {
				this._isStartOk = true;
            }
            else if (response.code == (int)CommonErrorCode.DUPLICATE_CONNECT)
            {
                // A duplicate connection destroys the popup at once, without the slide-out, and
                // then shows a notice.
                this.EndCloseTween(null);

                // show popup
                PopUpController.Instance(this.transform.parent, TextManager.Instance.GetText ("PVPNOTICE_TITLE"),
                    StageTextScirptController.Instance.GetTextIndex(196), false, null, false);
            }
            else
            {
                EndCloseTween(null);
                this.CatchNetworkError();
            }

            return;
        };

        // A false return means the request was not sent, so the same connection-error popup is
        // shown.
        if (!webServerInst.AsyncProcess(requestCallback, responseCallback))
        {
            this.CatchNetworkError();
        }
    }

    private void RetryProcessSendWebServer(bool isBool)
    {
        // Resends the play-begin request for the current stage; the flag is ignored.
        EnterPlay(this._stageIndex);
    }

    private void ServerCofirm(int itemType)
    {
        WebServerManagerInstance webServerInst = WebServerManagerInstance.Instance();

        WebServerManagerInstance.RequstDelegate requestCallback = delegate ()
        {
            // The progress indicator starts when the request is built and ends at the top of the
            // response, whatever the reply code.
            ProtocolProgressManager.GetSharedInstance(this.transform.parent).Begin(0.0f);

            WebProtocol.ToServer.BuyItem request = new WebProtocol.ToServer.BuyItem();
            request._itemIndex = itemType;
            // _itemIndex carries the online item key; _itemType is always 0 here.
            request._itemType = 0;

            return request;
        };

        WebServerManagerInstance.ResponseDelegate responseCallback = delegate (WebProtocol.Response res)
        {
            ProtocolProgressManager.GetSharedInstance(this.transform.parent).End();

            WebProtocol.ToClient.BuyItem response = res as WebProtocol.ToClient.BuyItem;

            if (response.code == (int)CommonErrorCode.SUCCEED)
            {
                Debug.Log("Item Buy : Stage Ready Item Buy - " + ((ItemType)_CurrentselectItemIndex).ToString());
                Analytics.CustomEvent("item Buy", new Dictionary<string, object>()
                    {
                        { "Stage Ready Item Buy", ((ItemType)_CurrentselectItemIndex).ToString() }
                    });

                UserSaveDataManager.Instance.SaveItem();
                UserSaveDataManager.Instance.SaveWallet();
            }
            else if(WebProtocolErrorManager.ManagingWebWebProtocolError(this.transform.parent, response.code) == true)
            {
                this.EndCloseTween(null);
            }
            else
            {
                PopUpController.InstanceUnknownError(this.transform.parent);
            }

            return;
        };

        // Nothing further is done when the request cannot be sent; the local grant from
        // ItemBuySuccess stays in place.
        if (!webServerInst.AsyncProcess(requestCallback, responseCallback))
        {
            
        }
    }

    #endregion // Process Button



    ////////////////////////////////////////////////////////////////////////////////
    //                        ▩ Delay Game Start                                 //
    ////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// delay game start
    /// </summary>
    /// <param name="delay"></param>
    /// <returns></returns>
    IEnumerator delayHeartStart(float delay = 1f)
    {
        GameObject _effectObject;
        // The heart-use effect is parented under this popup.
        _effectObject = GameObject.Instantiate(Resources.Load("Prefabs/00_UI_New/UI_UseHeart")) as GameObject;
        _effectObject.transform.parent = this.transform;
        _effectObject.transform.localScale = Vector3.one;
        

        // The wait before the heart is spent is delay plus 0.7 s, so 1.7 s with the default.
        yield return new WaitForSeconds(delay);

        AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_loading", 1.0f);

        yield return new WaitForSeconds(0.7f);

        if (GlobalMainMenuManager.GetInstance() != null)
        {
            GlobalMainMenuManager.GetInstance().SetEnableTkUIManager(true);
        }
            

        // 하트 카운트 - 1 
        UserInformationManager.GetSharedInstance().GetWallet().UseHeart();

        // A recharge notice is scheduled only while fewer than 5 hearts remain after spending. Its
        // time is now + (4 − hearts) × 30 minutes + the heart timer in seconds. Example: 2 hearts
        // left and a timer of 600 gives 60 minutes + 600 s, which is 70 minutes from now.
        if (UserInformationManager.GetSharedInstance().GetWallet().GetHeart() < 5)
        {
            DateTime dt = System.DateTime.Now;
            DateTime dt2 = dt.AddMinutes(((5 - 1) - UserInformationManager.GetSharedInstance().GetWallet().GetHeart()) * 30.0f);
            DateTime dt3 = dt2.AddSeconds(UserInformationManager.GetSharedInstance().GetWallet().GetHeartTimer());
            LocalNotificationManager.GetSharedInstance().RegistHeartRechargeNotification(dt3);
        }


        if (GlobalTopGoodController.GetInstance() != null)
            GlobalTopGoodController.GetInstance().UpdateMoney();

        // Records this stage number under CURRENT_STAGE before the play scene is loaded.
        DefineManager.Instance().SetDefine(DefineType.CURRENT_STAGE, this._stageIndex);

        // Heart-use analytics are sent only for stages above 15.
        if (this._stageIndex > 15)
        {
            Debug.Log("Heart Use : Heart Use - Stage" );
            Analytics.CustomEvent("Heart Use", new Dictionary<string, object>()
                {
                    { "Heart", "Stage" }
                });
        }

        // Online, the loop polls every 0.2 s until EnterPlay's reply sets _isStartOk; guests go
        // ahead at once. The failure replies destroy this object, and Unity then stops the
        // coroutine along with it.
        while (true)
        {
            if (UserInformationManager.GetSharedInstance().GetIsGuestMode() == false)
            {
                if (this._isStartOk == true)
                {
                    GlobalMainMenuManager.GetInstance().SetEnableTkUIManager(true);
                    LoadingSceneManager.GetSharedInstance().LoadingScene(SceneType.Play, SceneType.Title);
                    break;
                }
                yield return new WaitForSeconds(0.2f);
            }
            else
            {
                GlobalMainMenuManager.GetInstance().SetEnableTkUIManager(true);
                LoadingSceneManager.GetSharedInstance().LoadingScene(SceneType.Play, SceneType.Title);
                break;
            }
        }

        // 2016.11.15 아이템 감소 게임시작시
        if (this.isBossStage == false)
        {/// 보스 스테이지가 아닐경우만
            // Item deduction runs right after the load request, with no yield in between. Each
            // selected item loses one.
            for (int i = 0; i < this.selectItemData.Count; i++)
            {
                if (this.selectItemData[i].AsBool == true)
                {
                    Debug.Log("check 1 Item" + (i + 1) + "   Use");
                    // A guest's key is index + 1; online, button 0 is 3, as Init reads them.
                    UserInformationManager.GetSharedInstance().AddItems(UserInformationManager.GetSharedInstance().GetIsGuestMode() ? i + 1 : (i == 0 ? 3 : i), -1);
                }
            }
            UserSaveDataManager.Instance.SaveItem();
        }
        // The heart is saved for every stage, including boss stages that skip item deduction.
        UserSaveDataManager.Instance.SaveHeart();
    }




    ////////////////////////////////////////////////////////////////////////////////
    //           ▩ Process Close Button for CloseProcess and EndTween             //
    ////////////////////////////////////////////////////////////////////////////////
    #region Close, EndTween

    /// <summary>
    /// Process Close Button
    /// </summary>
    /// <param name="sender"></param>
    public void ProcessCloseButton(GameObject sender)
    {
        // sfx play
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);

        // off the close button
        this._closeButton.isEnabled = false;

        // Re-enables the Tk UI manager only when the menu manager exists.
        if ( GlobalMainMenuManager.GetInstance() != null )
        {
            // Tk UI Manager Change
            GlobalMainMenuManager.GetInstance().SetEnableTkUIManager(true);
        }

        // process popup
        TweenManager.GetSharedInstance().PositionEase(this._tweenObject, TweenManager.EaseType.EaseInBack, 
                                                      new Vector3 (0f, 1000f, 0f), 0.3f, true, this.EndCloseTween);


        // SFX Play
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Popup);

        // The bottom rank panel, if present, is closed together with this popup.
        if ( GlobalBottomRankController.GetInstance() != null ) 
        {
            GlobalBottomRankController.GetInstance().Close();
        }

        // Closing inside StageScene also leaves the game for the Main scene.
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "StageScene")
        {
            GlobalMainMenuManager.GetInstance().SetEnableTkUIManager(true);

            // Stage Manager Destroy later
            GamePlayManager.Instance.GameOut(SceneType.Main);
        }

		// Unbinds the back key; a close that follows a start finds it already cleared.
		AndroidBackButtonManager.GetSharedInstance().RemoveBackButtonEvent(this.BackButtonEvent);
    }


    /// <summary>
    /// End Close Popup animation
    /// </summary>
    /// <param name="sender"></param>
    private void EndCloseTween(object sender)
    {
        // Tk UI Manager Change
        GlobalMainMenuManager.GetInstance().SetEnableTkUIManager(true);

        // destroy the this object
        GameObject.Destroy(this.gameObject);
    }

	/// <summary>
	/// The back key behaves like the close button, called with a null sender.
	/// </summary>
	private	void	BackButtonEvent()
	{
		this.ProcessCloseButton (null);
	}
    #endregion // Close End tween
    
    private string GetMissionPuzzleCardName(CardType type)
    {
        // Relies on enum order: every type up to purple uses its numeric value in the sprite name,
        // e.g. value 2 gives "img_puzzle_card_type_2".
        if (type <= CardType.purple)
        {
            return string.Format("img_puzzle_card_type_{0}", (int)type);
        }
        else if (type == CardType.Brick)
        {
            return "Img_ComponentA_01";
        }
        else if (type == CardType.BirdEgg)
        {
            return "Img_ComponentB_03";
        }
        else if (type == CardType.FireCup)
        {
            return "Img_ComponentC_01_Normal";
        }
        else if (type == CardType.Lamp)
        {
            return "Img_ComponentE_02";
        }
        else if (type == CardType.Bomb)
        {
            return "Img_ComponentF_01";
        }
        else if (type == CardType.FLowerAll)
        {
            return "Img_ComponentH";
        }
        else if (type >= CardType.WhiteGiftbox && type <= CardType.OrangeGiftbox)
        {
            // Every gift box type from WhiteGiftbox to OrangeGiftbox shares one sprite.
            return "Img_ComponentG";
        }

        // Any other card type gets an empty sprite name.
        return string.Empty;
    }



    /// <summary>
    /// Load Title Scene
    /// </summary>
    void GoToMainScene(bool isBool)
    {
        Debug.Log("GoToMainScene " + isBool);
        // Loads NewTitleScene by name; the flag is only logged.
        Application.LoadLevel("NewTitleScene");
    }
}
