/*
 * Turns stage descriptions into StageData objects and hands them to callers. StageData has two
 * constructors. One reads an already-parsed node with one set of keys and finds map cells by
 * coordinate. The other parses a raw JSON string with a different set of keys and reads map cells
 * in order. PvE stages also read boss details from a bundled boss list. StageDataManager is a
 * lazily created singleton that persists across scenes; its load methods read bundled resources,
 * download a file or query the web server, store the result in _stageData, then call the supplied
 * handler.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using SimpleJSON;

/// <summary>
/// One mission goal: achievement kind, card type, target count, and a group number that only the
/// string constructor reads.
/// </summary>
public class StageAchieve {
	public AchieveType AchieveType;
	public Common.CardType CardType;
	public int AimCount;
	public int Group;
	
}

public class BossInfo {
	public int index;
	public string name;
	public string spriteName;
	public string menuSpriteName;
	public bool Isani;
	public Vector3 position;
	public Vector3 scale;
	public PVEAILevel level;
	public int hp;

}

public class StageData {
	public int Stage;
	public int Width;
	public int Height;
	public bool StageMapRandom;
	public StageType Type = StageType.Normal;
	public List<Common.CardType> _LocalCardTypeList;
	public List<Common.CardType> _DropCardTypeList;
	public List<StageAchieve> achieveList;
	public List<float> BackPercentList = new List<float>();
	public int[,] Map;

	public int LimitedCount;
	public int MoveCount;
	public bool IsBackPuzzle;
	public bool IsPVE;
	public bool IsBonusTime;

	/// <summary>
	/// Sum of every mission's AimCount; goals of 10 and 15 give 25.
	/// </summary>
	public int MissionTotalPuzzleCount;

	public int[] StarPoint = new int[3];

	public BossInfo bossinfo;

	public int TimerCardMaxCount;



	public StageData(JSONNode data) {
		Stage = data["stage_idx"].AsInt;
		Width = data["sizex"].AsInt;
		Height = data["sizey"].AsInt;

		MoveCount = data["move"].AsInt;
		// Each flag is true only when the stored value is exactly 1; any other value gives false.
		IsPVE = (data["mode"].AsInt == 1) ? true : false;
		IsBackPuzzle  = (data["back_puzzle"].AsInt == 1)? true : false;
		IsBonusTime = (data["party_time"].AsInt == 1) ? true : false;
		TimerCardMaxCount = data["spiral_limit"].AsInt;

		_LocalCardTypeList = new List<Common.CardType>();
		for(int i=0;i<data["local"].Count;i++) {
			_LocalCardTypeList.Add((Common.CardType)data["local"][i].AsInt);
		}

		_DropCardTypeList = new List<Common.CardType>();
		for(int i=0;i<data["drop"].Count;i++) {
			_DropCardTypeList.Add((Common.CardType)data["drop"][i].AsInt);
		}

		for(int i=1;i<4;i++) {
			StarPoint[i-1] = data["clear"+i.ToString()].AsInt;
		}

		// Five background-puzzle percentages in a fixed order, so readers of BackPercentList must
		// index them by position.
		BackPercentList.Add(data["back_p1"].AsFloat);
		BackPercentList.Add(data["back_p2"].AsFloat);
		BackPercentList.Add(data["back_x2"].AsFloat);
		BackPercentList.Add(data["back_a1"].AsFloat);
		BackPercentList.Add(data["back_bb"].AsFloat);

		achieveList = new List<StageAchieve>();
		for(int i=0;i<data["mission"].Count;i++) {
			StageAchieve tmp = new StageAchieve();

			tmp.AchieveType = (AchieveType)data["mission"][i]["mission_idx"].AsInt;
			tmp.CardType = (Common.CardType)data["mission"][i]["puzzle_idx"].AsInt;
			tmp.AimCount = data["mission"][i]["goal"].AsInt;
			tmp.Group = 0;
			MissionTotalPuzzleCount += tmp.AimCount;
			achieveList.Add(tmp);
		}

		Map = new int[Width,Height];
		JSONNode jd = data["map"];
		
		// For each cell, the map entries are scanned for a matching x and y. A match is removed
		// from the node so later scans get shorter. A cell with no entry keeps the default 0.
		for(int h=0;h<Height;h++) {
			for(int w=0;w<Width;w++) {
				for(int i=0;i<jd.Count;i++) {
					if(jd[i]["x"].AsInt == w && jd[i]["y"].AsInt == h) {
						Map[w,h] = jd[i]["puzzle_idx"].AsInt;
						jd.Remove(jd[i]);
						break;
					}
				}
			}
		}

		if(IsPVE) {
			JSONNode BossJson = SimpleJSON.JSON.Parse(((TextAsset)Resources.Load("StageData/BossList")).ToString());
			bossinfo = new BossInfo();
			bossinfo.index = BossJson["BossList"][Stage.ToString()]["index"].AsInt;
			bossinfo.hp = BossJson["BossList"][Stage.ToString()]["hp"].AsInt;
			bossinfo.name = TextManager.Instance.GetText("CHAR_NAME",BossJson["BossList"][Stage.ToString()]["name"].AsString);
			bossinfo.level = (PVEAILevel)BossJson["BossList"][Stage.ToString()]["level"].AsInt;
			bossinfo.spriteName = BossJson["BossList"][Stage.ToString()]["spritename"].AsString;
			bossinfo.menuSpriteName = BossJson["BossList"][Stage.ToString()]["menuspritename"].AsString;
			bossinfo.Isani = BossJson["BossList"][Stage.ToString()]["ani"].AsBool;
			// Position and scale arrive as space-separated numbers parsed with the invariant
			// culture, so a decimal point reads the same under any device locale.
			string[] posArray =  BossJson["BossList"][Stage.ToString()]["position"].AsString.Split(' ');
			bossinfo.position = new Vector3(float.Parse(posArray[0], CultureInfo.InvariantCulture),float.Parse(posArray[1], CultureInfo.InvariantCulture));

			string[] scaleArray = BossJson["BossList"][Stage.ToString()]["scale"].AsString.Split(' ');
			bossinfo.scale = new Vector3(float.Parse(scaleArray[0], CultureInfo.InvariantCulture),float.Parse(scaleArray[1], CultureInfo.InvariantCulture),float.Parse(scaleArray[1], CultureInfo.InvariantCulture));

		}

		
	}

	public StageData(string stagetext) {
		JSONNode jsonStage = SimpleJSON.JSON.Parse(stagetext);

		Stage = jsonStage["stage"].AsInt;
		Width = jsonStage["sizex"].AsInt;
		Height = jsonStage["sizey"].AsInt;
		MoveCount = jsonStage["move"].AsInt;
		// Here any nonzero pve value enables PvE, whereas the node constructor requires exactly 1.
		// back_puzzle is read only when the key is present; otherwise it stays false.
		IsPVE = (jsonStage["pve"].AsInt == 0)? false : true ;
		if(jsonStage["back_puzzle"] != null) {
			IsBackPuzzle = (jsonStage["back_puzzle"].AsInt == 0)? false : true;
		}

		_LocalCardTypeList = new List<Common.CardType>();
		Dictionary<Common.CardType,int> cardcount = new Dictionary<Common.CardType, int>(); 
		for(int i=0;i<jsonStage["puzzles"].Count;i++) {
			_LocalCardTypeList.Add((Common.CardType)jsonStage["puzzles"][i].AsInt);
			// Dictionary.Add throws on a repeated key, so the puzzles array must not list the same
			// card type twice.
			cardcount.Add((Common.CardType)jsonStage["puzzles"][i].AsInt,0);
		}


		_DropCardTypeList = new List<Common.CardType>();
		for(int i=0;i<jsonStage["drop"].Count;i++) {
			_DropCardTypeList.Add((Common.CardType)jsonStage["drop"][i].AsInt);
		}

		achieveList = new List<StageAchieve>();
		for(int i=0;i<jsonStage["mission"].Count;i++) {
			StageAchieve tmp = new StageAchieve();
			tmp.AchieveType = (AchieveType)jsonStage["mission"][i]["type"].AsInt;
			tmp.CardType = (Common.CardType)jsonStage["mission"][i]["puzzle"].AsInt;
			tmp.AimCount = jsonStage["mission"][i]["count"].AsInt;
			tmp.Group = jsonStage["mission"][i]["group"].AsInt;
			MissionTotalPuzzleCount += tmp.AimCount;
			achieveList.Add(tmp);
		}


		Map = new int[Width,Height];
		int count = 0;

		float countPercent = _LocalCardTypeList.Count/10f;
		Debug.Log(countPercent);
		// Map entries are read in row-major order, so cell (w,h) takes entry h*Width+w; with Width
		// 3, cell (1,2) reads entry 7.
		for(int h=0;h<Height;h++) {
			for(int w=0;w<Width;w++) {
				Map[w,h] = jsonStage["map"][count]["puzzle"].AsInt;
				count++;
			}

		}

		// This constructor fills only the boss index and the raw name; the other boss fields keep
		// their defaults.
		if(IsPVE) {
			JSONNode BossJson = SimpleJSON.JSON.Parse(((TextAsset)Resources.Load("StageData/BossList")).ToString());
			Debug.Log( BossJson["BossList"][Stage.ToString()].ToString());
			bossinfo = new BossInfo();
			bossinfo.index = BossJson["BossList"][Stage.ToString()]["index"].AsInt;
			bossinfo.name = BossJson["BossList"][Stage.ToString()]["name"].AsString;
		}
	}
}

public class StageDataManager : MonoBehaviour {
	const string ip = "http://maps.example/maptool/maps/";
	private static StageDataManager _sharedInstance;
	
	public StageData _stageData;
	
	Common.NVoidEventHandler _hdr;
	
	int _stageIndex;
	
	StringBuilder sb = new StringBuilder();
	
	/// <summary>
	/// Created on first access on a new GameObject marked DontDestroyOnLoad, so the same manager
	/// and its loaded stage survive scene changes.
	/// </summary>
	public static StageDataManager Instance {
		
		get {
			if(_sharedInstance == null) {
				GameObject go = new GameObject("StageDataManager");
				_sharedInstance = go.AddComponent<StageDataManager>();
				DontDestroyOnLoad(go);
			}
			return _sharedInstance;
		}
	}
	
	
	public void SetStage(int stage) {
		
	}
	
	public void LoadLocalStageData(int stage, Common.NVoidEventHandler hdr)
	{
		string path = "StageData/" + stage;
		TextAsset textasset = Resources.Load(path) as TextAsset;
		
		// A TextAsset must exist at StageData/<stage>. The string constructor parses it, and the
		// handler is then called synchronously.
		_stageData = new StageData(textasset.text);
		
		_hdr = hdr;
		
		if (_hdr != null) { _hdr(); }
		
	}
	
	public void LoadWebStageData(int stage, Common.NVoidEventHandler hdr)
	{
		// The handler is stored before the coroutine starts because it runs only after the
		// download completes, one or more frames later.
		_hdr = hdr;
		StartCoroutine(LoadWebStage(stage));
	}
	
	IEnumerator LoadWebStage(int stage)
	{
		sb.Remove(0,sb.Length);
		sb.Append(ip);
		sb.Append(stage);
		sb.Append(".json");
		
		WWW www = new WWW(sb.ToString());
		yield return www;
		
		// After the yield the request has finished; a failed request, one with an error, skips
		// this branch.
		if (www.isDone && string.IsNullOrEmpty(www.error))
		{
			print(www.text);
			_stageData = new StageData(www.text);
			
			if (_hdr != null) { _hdr(); }
		}
	}
	
	public void ServerLoadStageData(int stage, Common.NVoidEventHandler hdr)
	{
		Transform uiRootTransform = GameObject.Find("UI Root").transform;
		_stageIndex = stage;
		_hdr = hdr;
		
		// Clearing _stageData first means readers see null rather than the previous stage while
		// the request is in flight.
		if (_stageData != null) { _stageData = null; }
		
		WebServerManagerInstance webManager = WebServerManagerInstance.Instance();
		
		WebServerManagerInstance.RequstDelegate request = delegate()
		{
			WebProtocol.ToServer.LoadingStage req = new
				WebProtocol.ToServer.LoadingStage();
			
			req._stageNumber = stage;
			
			return req;
		};
		WebServerManagerInstance.ResponseDelegate response = delegate(WebProtocol.Response res)
		{
			WebProtocol.ToClient.LoadingStage myRes =
				res as WebProtocol.ToClient.LoadingStage;
			
			// Code 0 means success. For any other code, the error manager is given
			// RetryLoadStageData as its callback. If it returns true nothing more happens here;
			// otherwise the generic error popup is shown.
			if (myRes.code == 0)
			{
				if (_stageData != null) { _stageData = null; }
				_stageData = new StageData(myRes._data);
				// Calls the hdr parameter captured by this closure, not the _hdr field.
				hdr();
			}
			else
			{
				
				if (WebProtocolErrorManager.ManagingWebWebProtocolError(uiRootTransform, myRes.code, RetryLoadStageData))
				{
					return;
				}
				
				PopUpController.InstanceUnknownError(uiRootTransform);
			}
		};
		
		webManager.AsyncProcess(request, response);
	}

	public void LoadStageData(int stage, Common.NVoidEventHandler hdr) {
		
		Transform uiRootTransform = GameObject.Find("UI Root").transform;
		_stageIndex = stage;
		_hdr = hdr;
		
		if (_stageData != null) { _stageData = null; }

		// The stage index is zero-padded to four digits, so stage 7 loads
		// StageData/Local/stage_0007 and passes it to the node constructor. hdr must not be null
		// here.
		SimpleJSON.JSONNode jsonplayercharactor = SimpleJSON.JSONNode.Parse( ((TextAsset)Resources.Load("StageData/Local/stage_" + _stageIndex.ToString("0000"))).text );
		_stageData = new StageData(jsonplayercharactor);
		hdr();
	}
	
	
	/// <summary>
	/// Retries through LoadStageData, reusing the stage index and handler saved by the last load
	/// call.
	/// </summary>
	void RetryLoadStageData(bool isBool)
	{
		LoadStageData(_stageIndex, _hdr);
	}
}
