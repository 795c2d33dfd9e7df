/*
 * Builds a vertically scrolling stage map from two JSON resources, places the player's marker on
 * the right stage from saved progress, and scrolls the map by drag with coasting.
 * GetSharedInstance creates the singleton object, and Awake hooks the touch item's down and up
 * events to DragStart and DragEnd. Start subscribes Drag to the UI manager's input update. InitMap
 * must then be called: it runs CreateMap to fill _MapList, _stageButtonList and _gateList, then
 * positions the marker or starts the stage-clear coroutine. Update moves AllmapController every
 * frame while pressed or coasting, clamping it the same way MapPositionReset does.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class GlobalMapViewController : MonoBehaviour
{
	private const string _buttonPrefabPath  = "Prefabs/00_UI_New/StageButton";
	private const string _myPositionEffectPath  = "Prefabs/00_UI_New/Stage_Fx_CurrentStage";
	/// <summary>
	/// Folder prefix; CreateMap appends each decoration entry's "name" to it to get the prefab
	/// path.
	/// </summary>
	private const string _LayerPath = "Prefabs/Map_Tk2d/Map_TopLayer/";

	/// <summary>
	/// Set only by GetSharedInstance, so every caller of that method shares one map object.
	/// </summary>
	private static GlobalMapViewController _instance;

	//현재 맵 -1 인덱스가 넘어가면 false로 해줌
	public List<GameObject> _MapList = new List<GameObject>();

	//스테이지가있는 버튼들 리스트 
	public List<StageButtonData> _stageButtonList = new List<StageButtonData>();

	/// <summary>
	/// One gate per odd map index, in creation order; MapButtonRefresh refreshes each of them.
	/// </summary>
	public List<GameObject> _gateList = new List<GameObject>();

	/// <summary>
	/// Taken from the JSON entry count, so it also counts maps whose sprite collection failed to
	/// load, while _MapList does not.
	/// </summary>
	public int maxMapCount;

	/// <summary>
	/// Derived from the scroll offset truncated toward zero; for example a root Y of -850 gives 850
	/// / 400 = 2.
	/// </summary>
	public int _ncurrentMapIndex;

	//드래그 시작 포지션
	private Vector3 dragstartPosition;
	//떡래그 끝 포지션
	private Vector3 dragEndPosition;

	//이전 드레그 포지션
	private Vector3 prvDragPosition;

	/// <summary>
	/// Scroll target that Drag computes and Update eases toward while the map is pressed; DragStart
	/// and DragEnd reset it to zero.
	/// </summary>
	private Vector3 newposition;

	/// <summary>
	/// Pressed is true from DragStart until DragEnd; dragEnd stays true while the map coasts;
	/// isScroll stays true from DragStart until coasting stops.
	/// </summary>
	public bool isPressmap;
	public bool isdragEnd;
	public bool isScroll;

	// 드레그 속도
	public float dragY;

	/// <summary>
	/// The root's Y is kept at or below -maxY; Awake recomputes this value, so the 80 only holds
	/// before Awake runs.
	/// </summary>
	public float maxY = 80f;

	//스테이지 맵
	public GameObject AllmapController;

	//드레그 스피드
	public float _dragSpeed = 5f;

	/// <summary>
	/// Touch item on this same object; Awake needs it to exist, which GetSharedInstance ensures by
	/// adding it before this component.
	/// </summary>
	private tk2dUIItem touchitem;

	public int _height;

	public UnityEngine.GameObject _userPicture;

	public UnityEngine.GameObject _MyPositionEffect;

	/// <summary>
	/// Found in Awake by the object name "tk2dCamera"; if no such object exists, Awake throws
	/// there.
	/// </summary>
	private tk2dCamera _tkcamera;

	/// <summary>
	/// Lazily builds the map object with a touch item, a box collider of 252 by 410 (depth zero),
	/// an "AllMap" child that holds every map, and this component.
	/// </summary>
	public static GlobalMapViewController GetSharedInstance()
	{
		if(_instance == null)
		{
			GameObject dataController = new GameObject();
			dataController.name = "GlobalMapViewController";
			dataController.AddComponent<tk2dUIItem>();
			BoxCollider col = dataController.AddComponent<BoxCollider>();
			col.size = new Vector3(252f,410f);
			dataController.layer = 10;
			GameObject _allMap = new GameObject();
			_allMap.transform.parent = dataController.transform;
			_allMap.name = "AllMap";
			_allMap.transform.localPosition = Vector3.zero;
			// AddComponent runs Awake at once, so the touch item must already be on the object;
			// AllmapController is only assigned afterwards, and Awake does not read it.
			_instance = dataController.AddComponent<GlobalMapViewController>();
			_instance.AllmapController = _allMap;
		}
		return _instance;
	}



	private void Awake()
	{
		touchitem = GetComponent<tk2dUIItem>();
		touchitem.OnDown += DragStart;
		touchitem.OnUp += DragEnd;
		touchitem.registerPressFromChildren = true;
		touchitem.isHoverEnabled = true;

		_tkcamera = GameObject.Find("tk2dCamera").GetComponent<tk2dCamera>();
		_height = _tkcamera.nativeResolutionHeight;
		// Upper scroll limit from the camera resolution; for example a resolution height of 800
		// gives |128 - 800| - 50 = 622.
		maxY = Mathf.Abs(128f - _tkcamera.resolution.y)-50f;


		// Until InitMap reparents it, the marker stays a child of this object.
		_userPicture = Instantiate(Resources.Load("Prefabs/00_UI_New/Stage_UserPicture")) as GameObject;
		_userPicture.transform.parent = transform;
		_userPicture.AddComponent<GlobalMapUserPositionItem>();

		// Starts hidden and unparented; MyPositionEffectOnOff later shows it and attaches it to a
		// stage button.
		_MyPositionEffect = Instantiate(Resources.Load(_myPositionEffectPath)) as GameObject;
		_MyPositionEffect.SetActive(false);

	}

	private void OnGUI()
	{
	}

	public void OnPreRender()
	{
	}

	public void OnDestroy()
	{
		// Undoes the subscription made in Start, so the UI manager stops calling Drag on a
		// destroyed object.
		tk2dUIManager.Instance__NoCreate.OnInputUpdate -= Drag;
	}

	private void Start()
	{
		// Drag runs on every UI input update, separately from Update, which applies the movement.
		tk2dUIManager.Instance__NoCreate.OnInputUpdate += Drag;
		transform.localScale = Vector3.one;
		if( Singleton<AchieveMgr>.Instance.Authenticated == true )
		{
			Singleton<AchieveMgr>.Instance.UpdateUnSendAchievement();
		}
	}


	/// <summary>
	/// Loads the map list, builds the map, and then places the marker and position effect. It reads
	/// a pending play result: Clear, NewClear, any other state, or no result at all. A final gate
	/// check then can override that placement.
	/// </summary>
	public void InitMap()
	{
		TextAsset maplist = (TextAsset)Resources.Load("StageData/NewMapData");
		JSONNode maplistdata = JSONNode.Parse(maplist.text)["MapList"];

		Debug.Log(maplistdata.ToString());

		CreateMap(maplistdata);
		// Indexes _stageButtonList directly; the code treats lastindex + 1 as the next stage to
		// play.
		int lastindex = UserInformationManager.GetSharedInstance().GetLastStageClearIndex();
		StagePlayResult playresult = UserInformationManager.GetSharedInstance().GetStagePlayResult();
		int maxStageCount = UserInformationManager.GetSharedInstance().MaxStage();
		// Default marker target; each branch below either keeps it or replaces it.
		Vector3 target = _stageButtonList[lastindex].buttonObject.transform.position;

		Vector3 scale = Vector3.one;
		print("LastIndex :" + lastindex);
		if(playresult != null)
		{
			if(playresult.GetResultState() == StagePlayResult.ResultState.Clear)
			{
				// A cleared replay with a following stage moves the marker straight to that stage,
				// with no animation.
				if(lastindex + 1 < maxStageCount)
				{
					target = _stageButtonList[lastindex + 1].buttonObject.transform.position;
					_userPicture.transform.parent = _stageButtonList[lastindex + 1].buttonObject.transform;
					_userPicture.transform.localScale = Vector3.one;
					_userPicture.transform.position = new Vector3(target.x, target.y + 24f, -10f);
					MyPositionEffectOnOff(true, _stageButtonList[lastindex + 1].buttonObject.transform);
					UserInformationManager.GetSharedInstance().SetStagePlayResult(null);
				}
			}
			else if(playresult.GetResultState() == StagePlayResult.ResultState.NewClear)
			{
				//게스트 loggedin 게이트 코드
				if(UserInformationManager.GetSharedInstance().GetIsGuestMode())
				{
					// Guest-mode gate save on reaching a multiple of 15; for example lastindex 29
					// gives 30 / 15 = 2, which is below 6, so gate entry 1 is saved with "1"
					// values.
					if((lastindex + 1) % 15 == 0)
					{
						int gateIndex = (lastindex + 1) / 15;
						if (gateIndex < 6)
						{
							UserSaveDataManager.Instance.SaveGatewayOpen(gateIndex - 1, "1","1","1");
						}
						else
						{
							UserSaveDataManager.Instance.SaveGatewayOpen(gateIndex - 1, "0","0","0");
						}
					}
				}
				Vector3 srcPosition = Vector3.zero;
				Vector3 newPosition = Vector3.zero;

				// Each gate follows 15 stages, so a value of 0 means no gate has been passed yet.
				// A lookup only happens when the index equals the known gate count and is not 0,
				// and it reads entry thisGateIndex - 1.
				int thisGateIndex = (lastindex + 1) / 15;
				bool isGateWayOpen = false;

				Debug.Log("GATE INDEX;; " + thisGateIndex + ", " + UserInformationManager.GetSharedInstance().GetGateInfomation().Count);
				if(thisGateIndex == UserInformationManager.GetSharedInstance().GetGateInfomation().Count && thisGateIndex != 0)
				{
					GatewayInfomation gateInfo = UserInformationManager.GetSharedInstance().GetGateInfomation()[thisGateIndex - 1];
					if(gateInfo != null)
					{
						if(gateInfo.GetIsGateWayOpen())
						{
							isGateWayOpen =  true;
						}
						else
						{
							isGateWayOpen = false;
							Debug.Log("Gate Open time : " + TimeZone.CurrentTimeZone.ToLocalTime(gateInfo.GetRegDate()).AddHours(36));
							// A closed gate schedules a local notification for its registration
							// time, converted to local time, plus 36 hours.
							LocalNotificationManager.GetSharedInstance().RegistGateOpenedNotification(TimeZone.CurrentTimeZone.ToLocalTime(gateInfo.GetRegDate()).AddHours(36));
						}
					}
				}
				else
				{
					// When the gate index does not equal the known gate count, the move is treated
					// as unblocked.
					isGateWayOpen = true;
				}

				// Clearing the last stage before a gate never animates here; for example lastindex
				// 14 gives 15 % 15 == 0.
				if((lastindex + 1) % 15 == 0)
				{
					isGateWayOpen = false;
				}

				// On the final stage there is no next button, so both positions and the animation
				// are skipped.
				if(lastindex != maxStageCount - 1)
				{
					srcPosition = new Vector3(_stageButtonList[lastindex].buttonObject.transform.position.x, _stageButtonList[lastindex].buttonObject.transform.position.y + 24f, -10f);
					newPosition = new Vector3(_stageButtonList[lastindex + 1].buttonObject.transform.position.x, _stageButtonList[lastindex + 1].buttonObject.transform.position.y + 24f, -10f);
					_userPicture.transform.position = srcPosition;
					// The marker starts 24 units above the cleared stage at 0.4 scale and keeps
					// that scale while it moves.
					_userPicture.transform.localScale = Vector3.one * 0.4f;
					if(isGateWayOpen)
					{
						// Input stays disabled while the coroutine runs; the return skips both the
						// result reset at the end of this branch and the final gate check, and the
						// coroutine clears the result itself.
						GlobalMainMenuManager.GetInstance().SetEnableTkUIManager(false);
						StartCoroutine(StageClearEventCoroutine(srcPosition,newPosition));
						MyPositionEffectOnOff(false, _stageButtonList[lastindex].buttonObject.transform);
						return;
					}
					else
					{
						MyPositionEffectOnOff(true, _stageButtonList[lastindex].buttonObject.transform);
						if(UserInformationManager.GetSharedInstance().GetIsGuestMode())
						{
							_userPicture.transform.localScale = Vector3.one;
						}
					}
				}
			}
			else if(lastindex == 0)
			{
				// For stage 0, the marker goes to stage 1 only when stage 0 has a clear record
				// that reports cleared.
				if(UserInformationManager.GetSharedInstance().GetStageClearInfos().ContainsKey(lastindex) && UserInformationManager.GetSharedInstance().GetStageClearInfos()[lastindex].IsClearStage())
				{
					target = _stageButtonList[lastindex + 1].buttonObject.transform.position;
					MyPositionEffectOnOff(true, _stageButtonList[lastindex + 1].buttonObject.transform);
					_userPicture.transform.parent = _stageButtonList[lastindex + 1].buttonObject.transform;
				}
				else
				{
					target = _stageButtonList[lastindex].buttonObject.transform.position;
					MyPositionEffectOnOff(true, _stageButtonList[lastindex].buttonObject.transform);
					_userPicture.transform.parent = _stageButtonList[lastindex].buttonObject.transform;
				}
				_userPicture.transform.localScale = Vector3.one;
				_userPicture.transform.position = new Vector3(target.x, target.y + 24f, -10f);
			}
			else if(lastindex + 1 < maxStageCount)
			{
				target = _stageButtonList[lastindex + 1].buttonObject.transform.position;
				MyPositionEffectOnOff(true, _stageButtonList[lastindex + 1].buttonObject.transform);
				_userPicture.transform.parent = _stageButtonList[lastindex + 1].buttonObject.transform;
				_userPicture.transform.localScale = Vector3.one;
				_userPicture.transform.position = new Vector3(target.x, target.y + 24f, -10f);
				UserInformationManager.GetSharedInstance().SetStagePlayResult(null);
			}
			// Every path that reaches this line drops the pending result, so a later InitMap falls
			// into the no-result branch.
			UserInformationManager.GetSharedInstance().SetStagePlayResult(null);
		}
		else
		{
			print("last index :" + lastindex + " LastStage : " + maxStageCount);
			// With no pending result, the marker stays on the final stage or moves to the stage
			// after the last cleared one.
			if(lastindex == maxStageCount - 1)
			{
				target = _stageButtonList[lastindex].buttonObject.transform.position;
				MyPositionEffectOnOff(true, _stageButtonList[lastindex].buttonObject.transform);
				_userPicture.transform.parent = _stageButtonList[lastindex].buttonObject.transform;
			}
			else if(lastindex == 0)
			{
				if(UserInformationManager.GetSharedInstance().GetStageClearInfos().ContainsKey(lastindex) && UserInformationManager.GetSharedInstance().GetStageClearInfos()[lastindex].IsClearStage())
				{
					target = _stageButtonList[lastindex + 1].buttonObject.transform.position;
					MyPositionEffectOnOff(true, _stageButtonList[lastindex + 1].buttonObject.transform);
					_userPicture.transform.parent = _stageButtonList[lastindex + 1].buttonObject.transform;
				}
				else
				{
					target = _stageButtonList[lastindex].buttonObject.transform.position;
					MyPositionEffectOnOff(true, _stageButtonList[lastindex].buttonObject.transform);
					_userPicture.transform.parent = _stageButtonList[lastindex].buttonObject.transform;
				}
			}
			else
			{
				print("set " + lastindex);
				if(lastindex == UserInformationManager.GetSharedInstance().MaxStage() - 1)
				{
					target = _stageButtonList[lastindex].buttonObject.transform.position;
					MyPositionEffectOnOff(true, _stageButtonList[lastindex].buttonObject.transform);
					_userPicture.transform.parent = _stageButtonList[lastindex].buttonObject.transform;
				}
				else
				{
					target = _stageButtonList[lastindex + 1].buttonObject.transform.position;
					MyPositionEffectOnOff(true, _stageButtonList[lastindex + 1].buttonObject.transform);
					_userPicture.transform.parent = _stageButtonList[lastindex + 1].buttonObject.transform;
				}
			}
			_userPicture.transform.localScale = Vector3.one;
			_userPicture.transform.position = new Vector3(target.x, target.y + 24f, -10f);
		}
		// Gate check: for example lastindex 31 gives gateCount 2 and reads gate entry 1; it runs
		// only if that many gates are known.
		int gateCount = (lastindex + 1) / 15;
		if(UserInformationManager.GetSharedInstance().GetGateInfomation().Count >= gateCount && gateCount > 0)
		{
			GatewayInfomation gateInfo = UserInformationManager.GetSharedInstance().GetGateInfomation()[gateCount - 1];
			if(gateInfo != null)
			{
				if(!gateInfo.GetIsGateWayOpen())
				{
					// A closed gate pulls the marker back to the last stage before it, for example
					// 2 * 15 - 1 = 29.
					int colse_index =  gateCount * 15 - 1;
					target = _stageButtonList[colse_index].buttonObject.transform.position;
					MyPositionEffectOnOff(true, _stageButtonList[colse_index].buttonObject.transform);
					_userPicture.transform.parent = _stageButtonList[colse_index].buttonObject.transform;
					_userPicture.transform.localScale = scale;
					_userPicture.transform.position = new Vector3(target.x, target.y + 24f, -10f);
				}
				else
				{
					if(lastindex != maxStageCount - 1)
					{
						if((lastindex + 1) % 15 == 0)
						{
							// An open gate reached exactly at a multiple of 15 moves the marker to
							// the first stage past it, for example index 30 when lastindex is 29.
							int open_index =  gateCount * 15 - 1;
							target = _stageButtonList[open_index + 1].buttonObject.transform.position;
							MyPositionEffectOnOff(true, _stageButtonList[open_index + 1].buttonObject.transform);
							_userPicture.transform.parent = _stageButtonList[open_index + 1].buttonObject.transform;
							_userPicture.transform.localScale = scale;
							_userPicture.transform.position = new Vector3(target.x, target.y + 24f, -10f);
						}
					}
					else
					{
						// On the final stage the marker uses whichever target the earlier branches
						// left.
						MyPositionEffectOnOff(true, _stageButtonList[lastindex].buttonObject.transform);
						_userPicture.transform.parent = _stageButtonList[lastindex].buttonObject.transform;
						_userPicture.transform.localScale = scale;
						_userPicture.transform.position = new Vector3(target.x, target.y + 24f, -10f);
					}
				}
			}
		}
	}

	/// <summary>
	/// Moves the marker over 2 seconds and waits for it to arrive. It then plays the clear effect,
	/// reattaches the marker to the next button and restores its scale. After one more second it
	/// shows either the review popup or the ready popup.
	/// </summary>
	private IEnumerator StageClearEventCoroutine(Vector3 startposition, Vector3 endposition)
	{
		// Re-reads the saved index rather than taking it from the caller, so it must still match
		// the InitMap call that started this coroutine.
		int lastIndex = UserInformationManager.GetSharedInstance().GetLastStageClearIndex();
		TweenManager.GetSharedInstance().PositionEase(_userPicture, TweenManager.EaseType.Linear, endposition, 2f);
		yield return new WaitForSeconds(2f);
		MapStageClearEffect(_userPicture.transform.position);
		MyPositionEffectOnOff(true, _stageButtonList[lastIndex + 1].buttonObject.transform);
		_userPicture.transform.parent = _stageButtonList[lastIndex + 1].buttonObject.transform;
		AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_unlockstage",1f);
		_userPicture.transform.localScale = Vector3.one;
		UserInformationManager.GetSharedInstance().SetStagePlayResult(null);
		yield return new WaitForSeconds(1f);
		// The review popup appears only when the next stage number is 13 or 14 and no review has
		// been recorded.
		if(lastIndex + 1 >= 13 && lastIndex + 1 <= 14 && !UserInformationManager.GetSharedInstance().GetIsReview())
		{
			PopUpController.ReviewInstance(UICamera.mainCamera.transform, StageTextScirptController.Instance.GetTextIndex(149), StageTextScirptController.Instance.GetTextIndex(150), TextManager.Instance.GetText("REVIEW_BTN_OK"), TextManager.Instance.GetText("REVIEW_BTN_NO"), OpenGoogleMarket);
		}
		else
		{
			// Adding 2 turns the zero-based last cleared index into the one-based number of the
			// next stage, matching the SetStageIndex(i + 1) numbering in CreateMap.
			GlobalReadyController.Instance(UICamera.mainCamera.transform, UserInformationManager.GetSharedInstance().GetLastStageClearIndex() + 2);
			if(!UserInformationManager.GetSharedInstance().GetIsGuestMode())
			{
				GlobalBottomRankController.Instance(UICamera.mainCamera.transform, UserInformationManager.GetSharedInstance().GetLastStageClearIndex() + 2);
			}
		}
	}

	/// <summary>
	/// Builds one child object per map entry whose sprite collection loads. "maplist" supplies the
	/// stage slot positions by index 0 to 14 and the gate position. Even maps get slots 0 to 7 (8
	/// stages) and odd maps get slots 8 to 14 (7 stages) plus a gate, so each pair holds 15 stages
	/// and one gate, which is the 15 used in InitMap's gate arithmetic.
	/// </summary>
	private void CreateMap(JSONNode mapdata)
	{
		TextAsset maplist = (TextAsset)Resources.Load("StageData/maplist");
		JSONNode gameData = JSONNode.Parse(maplist.text);

		print(("UserInformationManager.GetSharedInstance().MaxStage() :" + UserInformationManager.GetSharedInstance().MaxStage()));
		print("mapcount: " + mapdata.Count);
		maxMapCount = mapdata.Count;

		int gateIndex = 0;
		int stateIndex = 1;

		for(int j = 0;j < mapdata.Count;j++)
		{
			tk2dSpriteCollectionData _collectionData = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>(mapdata[j]["collectionname"].AsString);

			// A skipped map adds no stages and no gate, while later maps keep their own j for
			// naming, parity and height offset.
			if(_collectionData == null)
			{
				continue;
			}
			GameObject obj = new GameObject();
			obj.name = "map_" + j;
			obj.layer = 10;
			obj.transform.parent = AllmapController.transform;
			obj.transform.localScale = Vector3.one;
			tk2dUILayout button_layout = obj.AddComponent<tk2dUILayout>();
			tk2dUIItem button_item = obj.AddComponent<tk2dUIItem>();
			button_item.isHoverEnabled = true;
			button_item.registerPressFromChildren = true;
			button_item.InternalSetIsChildOfAnotherUIItem(true);

			//기존에는 20개의 맵 예쁘게 보이도록 튀어나온 부분 OBJECT 넣어준 것을 16개까지만 그냥 돌도록 수정
			//앱 2배이상 가벼워짐
			if(j < 16)
			{
				for(int i = 0;i < mapdata[j]["stagechildposition"].Count;i++)
				{
					Vector3 pos = new Vector3( mapdata[j]["stagechildposition"][i]["x"].AsFloat, mapdata[j]["stagechildposition"][i]["y"].AsFloat, mapdata[j]["stagechildposition"][i]["z"].AsFloat);
					string prefabpath = _LayerPath + mapdata[j]["stagechildposition"][i]["name"].AsString;
					GameObject sprite = Instantiate(Resources.Load(prefabpath)) as GameObject;
					sprite.layer = 10;
					sprite.transform.parent = obj.transform;
					sprite.transform.SetLocalPosition(pos);
				}
			}

			// Each map is placed at j times half its own height; for example a height of 800 puts
			// map 3 at Y 1200.
			float hh = mapdata[j]["height"].AsFloat * 0.5f;
			if(j == 0)
			{
				GameObject topObj = new GameObject();
				topObj.layer = 10;
				topObj.transform.localScale = Vector3.one;
				topObj.transform.parent = obj.transform;
				tk2dUILayout top_layout = topObj.AddComponent<tk2dUILayout>();
				tk2dUIItem top_item = topObj.AddComponent<tk2dUIItem>();
				button_item.isHoverEnabled = true;
				button_item.InternalSetIsChildOfAnotherUIItem(true);
				tk2dSpriteCollectionData _mapuicolleciton = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>("Map_UI");
				tk2dBaseSprite.AddComponent<tk2dSprite>(topObj, _mapuicolleciton, _mapuicolleciton.GetSpriteIdByName("mg_map_Start"));
				// The start marker sits below the first map, and the end marker sits above the
				// last one at the mirrored offset.
				topObj.transform.SetLocalPositionY(-hh * 0.5f - 49.5f);
				topObj.GetComponent<tk2dSprite>().scale = Vector3.one * 0.5f;
				hh += 150f;
			}
			else if(j == mapdata.Count - 1)
			{ 
				GameObject topObj = new GameObject();
				topObj.layer = 10;
				topObj.transform.localScale = Vector3.one;
				topObj.transform.parent = obj.transform;
				tk2dUILayout top_layout = topObj.AddComponent<tk2dUILayout>();
				tk2dUIItem top_item = topObj.AddComponent<tk2dUIItem>();
				button_item.isHoverEnabled = true;
				button_item.InternalSetIsChildOfAnotherUIItem(true);
				tk2dSpriteCollectionData _mapuicolleciton = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>("Map_UI");
				tk2dBaseSprite.AddComponent<tk2dSprite>(topObj, _mapuicolleciton, _mapuicolleciton.GetSpriteIdByName("Map_End"));
				topObj.transform.SetLocalPositionY(hh * 0.5f + 49.5f);
				topObj.GetComponent<tk2dSprite>().scale = Vector3.one * 0.5f;
			}
			obj.transform.SetLocalPositionY(j * hh);
			if( mapdata[j]["spritename"] != null)
			{

				if(_collectionData != null)
				{
					tk2dBaseSprite.AddComponent<tk2dSprite>(obj,_collectionData, _collectionData.GetSpriteIdByName(mapdata[j]["spritename"].AsString));
				}
				else
				{
					Debug.Log("Data Null");
				}

			}
			obj.GetComponent<tk2dSprite>().scale = Vector3.one * 0.5f;
			// Keeps the collection and sprite names on the map object for CustomMapController.
			CustomMapController map_controller = obj.AddComponent<CustomMapController>();

			map_controller._collectionName = mapdata[j]["collectionname"].AsString;
			map_controller._spriteName = mapdata[j]["spritename"].AsString;

			int index_start = 0 ;
			int index_end = 0;

			if(j % 2 == 0)
			{
				index_start = 0;
				index_end = 8;
			}
			else
			{
				index_start = 8;
				index_end = 15;
				GameObject _gate = Instantiate(Resources.Load("Prefabs/00_UI_New/Stage_Gate")) as GameObject;
				_gate.transform.parent = obj.transform;
				_gateList.Add(_gate);
				_gate.name = "Gate";
				_gate.transform.SetLocalPosition( gameData["gate"]["x"].AsFloat , gameData["gate"]["y"].AsFloat , gameData["gate"]["z"].AsFloat);
				_gate.AddComponent<GlobalMapGateButton>().SetGateIndex(gateIndex);
				gateIndex ++;
			}

			for(int k = index_start; k < index_end;k++)
			{
				GameObject _stageobj = new GameObject();
				_stageobj.transform.parent = obj.transform;
				_stageobj.name = "Stage" + stateIndex;

				_stageobj.transform.SetLocalPosition( gameData[k]["x"].AsFloat ,gameData[k]["y"].AsFloat,gameData[k]["z"].AsFloat);
				_stageobj.transform.localScale = Vector3.one * 0.4f;
				// Records the map index with each slot; MapPositionReset uses it to look up the
				// map that holds a stage.
				StageButtonData _butdata = new StageButtonData(_stageobj, j);
				_stageButtonList.Add(_butdata);

				GameObject _stagepicture = new GameObject();
				_stagepicture.transform.parent = _stageobj.transform;
				_stagepicture.name = "Picture";

				// stateIndex gives stage object names starting at "Stage1", counting across all
				// maps.
				stateIndex++;
			}
			_MapList.Add(obj);
		}

		// A second pass adds a button prefab to each slot, numbered from 1, at local z -9.
		for(int i = 0;i < _stageButtonList.Count;i++)
		{
			GameObject _buttonobj = _stageButtonList[i].buttonObject;
			GameObject _button = Instantiate(Resources.Load(_buttonPrefabPath)) as GameObject;
			_button.AddComponent<GlobalMapStageButton>().SetStageIndex(i + 1);
			_button.transform.parent = _buttonobj.transform;
			_button.transform.SetLocalPosition(0f,0f,-9f);
			_button.transform.localScale = Vector3.one;
		}

		// Starts at the top limit before MapPositionReset scrolls toward the last cleared stage.
		AllmapController.transform.SetLocalPosition(0, -maxY, 0);
		MapPositionReset();
	}

	/// <summary>
	/// Scrolls the root so the last cleared button sits near the top limit, then clamps. For
	/// example, with maxY 622 and a button at world Y 300, the root goes to -922. The root is then
	/// pulled back if that passes either limit.
	/// </summary>
	private void MapPositionReset()
	{
		int lastindex = UserInformationManager.GetSharedInstance().GetLastStageClearIndex();
		print("AllmapController.transform.localPosition.y :" + AllmapController.transform.localPosition.y + "  " + lastindex);
		if(lastindex == 0)
		{
			AllmapController.transform.SetLocalPosition(0, -maxY, 0);
		}
		else
		{
			print(_stageButtonList[lastindex].buttonObject.transform.position + " ButtonPosition ");
			print(_MapList[_stageButtonList[lastindex].Mapindex].transform.position + " MapPosition");
			AllmapController.transform.SetLocalPosition(0,  -maxY - _stageButtonList[lastindex].buttonObject.transform.position.y, 0);

			if(AllmapController.transform.localPosition.y >= -maxY)
			{
				AllmapController.transform.SetLocalPosition(0, -maxY, 0);
				print ("1");
			}
			else if(AllmapController.transform.GetLocalPositionY() + _MapList[_MapList.Count - 1].transform.GetLocalPositionY() <= maxY)
			{
				AllmapController.transform.SetLocalPosition(0, -(_MapList[_MapList.Count - 1].transform.GetLocalPositionY() - maxY), 0);
			}
		}
	}

	private void MyPositionEffectOnOff(bool onoff, Transform parent = null)
	{
		_MyPositionEffect.SetActive(onoff);

		// A null parent detaches the effect; the position and scale below are only set when a
		// parent is given.
		_MyPositionEffect.transform.parent = parent;
		if(parent != null)
		{
			_MyPositionEffect.transform.position = parent.position;
			// Copies the parent's world position, then forces local z -10 so the effect is drawn
			// in front of the button.
			_MyPositionEffect.transform.SetLocalPositionZ(-10);
			_MyPositionEffect.transform.localScale = Vector3.one;
		}
	}

	void Update()
	{
		//드레그 애니
		if(isdragEnd)
		{
			// Decay is applied per frame, not per second; for example 20 becomes 17.6 and then
			// 15.5, and reaches 1 or less after 24 frames.
			dragY *= 0.88f;

			// The two-argument Vector3 sets z to 0.
			AllmapController.transform.localPosition = new Vector3( AllmapController.transform.localPosition.x ,AllmapController.transform.localPosition.y + dragY);
			if(AllmapController.transform.localPosition.y >= -maxY)
			{
				AllmapController.transform.SetLocalPosition(0, -maxY, 0);
			}
			else if(AllmapController.transform.GetLocalPositionY() + _MapList[_MapList.Count - 1].transform.GetLocalPositionY() <= maxY)
			{
				AllmapController.transform.SetLocalPosition(0, -(_MapList[_MapList.Count - 1].transform.GetLocalPositionY() - maxY), 0);
			}

			_ncurrentMapIndex = Mathf.Abs((int)(AllmapController.transform.localPosition.y / 400f));

			if(Mathf.Abs(dragY) <= 1f)
			{
				dragY = 0f;
				isdragEnd = false;
				isScroll = false;
			}
		}

		if(isPressmap)
		{
			// Eases toward the drag target by _dragSpeed times the frame time, for example 5 *
			// 0.016 = 0.08 of the remaining distance per frame.
			AllmapController.transform.localPosition = Vector3.Lerp(AllmapController.transform.localPosition , newposition , _dragSpeed * Time.deltaTime);

			if(AllmapController.transform.localPosition.y >= -maxY)
			{
				AllmapController.transform.SetLocalPosition(0, -maxY, 0);
			}
			else if(AllmapController.transform.GetLocalPositionY() + _MapList[_MapList.Count - 1].transform.GetLocalPositionY() <= maxY)
			{
				AllmapController.transform.SetLocalPosition(0, -(_MapList[_MapList.Count - 1].transform.GetLocalPositionY() - maxY), 0);
			}

			_ncurrentMapIndex = Mathf.Abs((int)(AllmapController.transform.localPosition.y / 400f));
		}
	}

	public void DragStart()
	{
		// The previous position is reset here, so the first Drag call measures only movement since
		// the touch began.
		dragstartPosition = Input.mousePosition;
		prvDragPosition = Input.mousePosition;
		isdragEnd = false;
		dragY = 0f;
		isPressmap = true;
		isScroll = true;
		newposition = Vector3.zero;
	}

	/// <summary>
	/// Runs on each UI input update while pressed, and sets the target to the current root Y plus
	/// 2.8 times the pointer's vertical movement. For example, 10 pixels upward raises the target
	/// by 28.
	/// </summary>
	public void Drag()
	{
		if(isPressmap)
		{
			float same = Input.mousePosition.y - prvDragPosition.y;

			if(same > 0)
			{
				newposition = new Vector3(AllmapController.transform.localPosition.x ,AllmapController.transform.localPosition.y + (same * 2.8f));
			}
			else
			{
				newposition = new Vector3(AllmapController.transform.localPosition.x ,AllmapController.transform.localPosition.y - Mathf.Abs(same * 2.8f));
			}
			prvDragPosition = Input.mousePosition;
		}
	}

	public void DragEnd()
	{
		if(isPressmap)
		{
			isPressmap = false;
			dragEndPosition = Input.mousePosition;
			isdragEnd = true;

			// Coasting speed is half of the pointer movement since the last Drag call, for example
			// 30 pixels giving 15 per frame, and it keeps its sign.
			float dragspeed = (Input.mousePosition.y - prvDragPosition.y) * 0.5f;

			if(dragspeed > 0)
			{
				dragY = dragspeed;
			}
			else
			{
				dragY = dragspeed;
			}

			newposition = Vector3.zero;
		}
	}

	/// <summary>
	/// Activates the current map, the one before it and the two after it, and deactivates the rest.
	/// At index 0 it activates the first three, so it needs at least three maps there.
	/// </summary>
	private void ShowMap()
	{
		if(_MapList.Count == 0)
		{
			return; 
		}
		if(_ncurrentMapIndex == 0)
		{
			for(int i = 0;i< 3; i++)
			{
				_MapList[i].SetActive(true);
			}
		}
		else if(_ncurrentMapIndex == _MapList.Count)
		{
			for(int i = 1; i < 3; i++)
			{
				_MapList[_MapList.Count - i].SetActive(true);
			}
		}
		else
		{
			for(int i = 0; i < _MapList.Count; i++)
			{
				if(i == _ncurrentMapIndex)
				{
					_MapList[_ncurrentMapIndex].SetActive(true);

					if(i-1 >= 0)
					{
						_MapList[i - 1].SetActive(true);
					}
					if(i + 1 < _MapList.Count)
					{
						_MapList[i + 1].SetActive(true);
					}
					if(i + 2 < _MapList.Count)
					{
						_MapList[i + 2].SetActive(true);
					}
				}
				else if(i != _ncurrentMapIndex + 1 && i != _ncurrentMapIndex + 2)
				{
					_MapList[i].SetActive(false);
				}
			}
		}
	}

	public void MapStageClearEffect(Vector3 startPos)
	{
		GameObject _effectObj = (GameObject)Instantiate(Resources.Load("Prefabs/00_UI_New/Stage_Fx_ClearStage"));

		// Maps the marker position through the tk2d camera to screen space and then into the
		// effect camera's world, 24 units lower to undo the marker's offset above the button.
		_effectObj.transform.position = GlobalMainMenuManager.GetInstance().GetEffectCamera().ScreenToWorldPoint(_tkcamera.ScreenCamera.WorldToScreenPoint(new Vector3(startPos.x , startPos.y - 24f, 0F)));
		// The effect object is destroyed 5 seconds later by DestroyObject.
		StartCoroutine(DestroyObject(_effectObj, 5f));
	}

	public void MapButtonRefresh()
	{
		for(int i = 0;i < _stageButtonList.Count; i++)
		{
			// The stage button component lives on the prefab under each slot, so it is found among
			// the slot's children.
			_stageButtonList[i].buttonObject.transform.GetComponentInChildren<GlobalMapStageButton>().StateRefresh();
		}

		for(int i = 0; i < _gateList.Count;i++)
		{
			_gateList[i].GetComponent<GlobalMapGateButton>().StateRefresh();
		}
	}

	private IEnumerator DestroyObject(GameObject obj, float delay =1f)
	{
		yield return new WaitForSeconds(delay);
		Destroy(obj);
	}

	/// <summary>
	/// Review popup callback. On success, guests store the flag locally and logged-in users send it
	/// to the server. Either way, the store page is then opened with the id value escaped.
	/// </summary>
	private void OpenGoogleMarket(bool isSuccess)
	{
		if(isSuccess)
		{
			Debug.Log("REVIEW SUCCESS");
			//리뷰처리해줌.
			if(UserInformationManager.GetSharedInstance().GetIsGuestMode())
			{
				UserInformationManager.GetSharedInstance().SetIsReview(true);
				UserSaveDataManager.Instance.SaveReview(true);
			}
			else
			{
				SetReviewDone();
			}
			Application.OpenURL (string.Format("http://{0}?{1}={2}", "play.google.com/store/apps/details", WWW.EscapeURL("id"), WWW.EscapeURL("com.drarolio.fts")));
		}
	}

	/// <summary>
	/// Acts only when the gate index equals (lastIndex + 1) / 15 and the player is not on the final
	/// stage; for example lastIndex 29 requires gate index 2.
	/// </summary>
	public void GateOpenAnimation(int gateIndex)
	{
		int stageCount = UserInformationManager.GetSharedInstance().MaxStage();
		int lastIndex = UserInformationManager.GetSharedInstance().GetLastStageClearIndex();
		// Read before the final-stage check, so lastIndex + 1 must already index a button in the
		// list.
		Vector3 p = _stageButtonList[lastIndex + 1].buttonObject.transform.position;

		if(lastIndex == stageCount - 1)
		{
			return;
		}

		if(gateIndex != (lastIndex + 1)/ 15)
		{
			return;
		}

		if(GlobalMainMenuManager.GetInstance() != null)
		{
			GlobalMainMenuManager.GetInstance().SetEnableTkUIManager(false);
		}

		Vector3 srcPosition = Vector3.zero;
		Vector3 newPosition = Vector3.zero;
		srcPosition = new Vector3(_stageButtonList[lastIndex].buttonObject.transform.position.x, _stageButtonList[lastIndex].buttonObject.transform.position.y + 24f, -10f);
		newPosition = new Vector3(_stageButtonList[lastIndex + 1].buttonObject.transform.position.x, _stageButtonList[lastIndex + 1].buttonObject.transform.position.y + 24f, -10f);
		MyPositionEffectOnOff(true, _stageButtonList[lastIndex + 1].buttonObject.transform);
		// The marker is parented to the cleared stage but placed 24 units above the next stage's
		// button, and the effect sits on the next stage.
		_userPicture.transform.parent = _stageButtonList[lastIndex].buttonObject.transform;
		_userPicture.transform.localScale = Vector3.one;
		_userPicture.transform.position = new Vector3(p.x, p.y + 24f, -10f);
		MapButtonRefresh();
	}

	private void GetGatewayInfo(int gateIndex)
	{
		WebServerManagerInstance.RequstDelegate requstDelegate = delegate () {
			WebProtocol.ToServer.GetGatewayInfo msg = new WebProtocol.ToServer.GetGatewayInfo();
			return msg;
		};

		WebServerManagerInstance.ResponseDelegate responseDelegate = delegate (WebProtocol.Response res) {
			WebProtocol.ToClient.GetGatewayInfo dres = res as WebProtocol.ToClient.GetGatewayInfo;
			if(dres.code == 0)
			{
			}
			else
			{
			}
		};
		if (WebServerManagerInstance.Instance().AsyncProcess (requstDelegate, responseDelegate)) 
		{
		} 
		else 
		{
		}
	}

	/// <summary>
	/// Sends a SetReview request with isReview true; AsyncProcess calls the request delegate to
	/// build the message.
	/// </summary>
	private void SetReviewDone()
	{
		WebServerManagerInstance.RequstDelegate requstDelegate = delegate () {
			WebProtocol.ToServer.SetReview msg = new WebProtocol.ToServer.SetReview();
			msg.isReview = true;
			return msg;
		};

		WebServerManagerInstance.ResponseDelegate responseDelegate = delegate (WebProtocol.Response res) {
			WebProtocol.ToClient.SetReview dres = res as WebProtocol.ToClient.SetReview;
			// The local review flag is only set when the server replies with code 0.
			if(dres.code == 0)
			{
				UserInformationManager.GetSharedInstance().SetIsReview(true);
			}
			else
			{
			}
		};
		if (WebServerManagerInstance.Instance ().AsyncProcess (requstDelegate, responseDelegate)) {
		}
		else 
		{
		}
	}

}
