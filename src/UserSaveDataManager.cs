/*
 * Keeps the player's progress as one SimpleJSON object in memory and stores it in an AES-encrypted
 * file under the persistent data path. Getting Instance for the first time creates the singleton,
 * and its Awake runs only in guest mode. Awake calls InitSetData to load or create the file,
 * recomputes hearts from the stored full-refill time, and hands each section to
 * UserInformationManager. Each Save method copies values back from UserInformationManager into
 * _mainDataJSON, then calls SaveGame, which rewrites the whole file; all of them return early
 * outside guest mode. InitSetData must run before any save, because it sets filePath and
 * _mainDataJSON.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using SimpleJSON;

using System.Text;
using System.IO;
using System.Security.Cryptography;

public class UserSaveDataManager : MonoBehaviour {

	/// <summary>
	/// These key names are also the keys used on disk, so renaming one means existing save files no
	/// longer match it.
	/// </summary>
	private const string WALLETKEY = "wallet";
	private const string HEART = "heart";
	private const string COIN = "coin";
	private const string GEM = "gem";
	private const string HEARTTIMER = "heart_timer";
	private const string HEARTFULLTIMER = "heart_full_timer";

	private const string STAR = "star";
	private const string BESTSCORE = "bestScore";
	private const string CLEAR = "clear";

	private const string ITEMINFO = "item";
	private const string ITEMIDX = "item_idx";
	private const string COUNT = "count";

	private const string STAGEDATA = "StageData";

	private const string COSTUME = "costume";
	private const string COSTUMESELECT = "costumeselect";
	private const string GATEWAYDATA = "gateway";

	private const string REVIEWDATA = "review";
	private const string IAPDATA = "IAP";

	private const string STAGEFAIL = "StageFail";

	private static UserSaveDataManager _instance;

	/// <summary>
	/// The whole save document. It is null until InitSetData loads or builds it, and the Get and
	/// Save methods read or change it in place.
	/// </summary>
	private JSONClass _mainDataJSON;
	/// <summary>
	/// Set only by InitSetData; SaveGame writes to this path.
	/// </summary>
	private string filePath;

	public UserSaveDataManager()
	{
	}
	
	public static UserSaveDataManager Instance
	{
		get
		{
			// Unity's overloaded null check also treats a destroyed component as null, so after
			// Delete the next access builds a fresh object. AddComponent runs Awake at once, so in
			// guest mode the first access loads the save file.
			if(_instance == null)
			{
					GameObject obj = new GameObject();
					obj.name = "UserSaveDataManager";
					_instance = obj.AddComponent<UserSaveDataManager>();
                    DontDestroyOnLoad(obj);
			}

			return _instance;
		}
	}
	
	/// <summary>
	/// Destroys the host object; the file stays on disk, and Instance builds a new object on its
	/// next access.
	/// </summary>
	public void Delete()
	{
		Destroy(this.gameObject);
	}
	
	public void Init()
	{
		KeyDataManager.Instance.Init();
	}

	// Use this for initialization
	void Awake () {
		// Order matters: InitSetData fills _mainDataJSON, SyncHeartFullTimer then adjusts the
		// hearts in it, and only after that are the sections pushed to UserInformationManager.
		if(UserInformationManager.GetSharedInstance().GetIsGuestMode())
		{
			InitSetData(false);
			SyncHeartFullTimer();
			UserInformationManager.GetSharedInstance().SetGateWayInfomation(_mainDataJSON[GATEWAYDATA]);
			UserInformationManager.GetSharedInstance().SetLocalWallet(_mainDataJSON[WALLETKEY]);
			UserInformationManager.GetSharedInstance().GlobalSetItems(_mainDataJSON[ITEMINFO]);

			UserInformationManager.GetSharedInstance().SetMyCostums(_mainDataJSON[COSTUME]);
			UserInformationManager.GetSharedInstance().SetSelectCostume( _mainDataJSON[COSTUMESELECT].AsInt);

			UserInformationManager.GetSharedInstance().SetGlobalStageClearInfos(_mainDataJSON[STAGEDATA]);
			UserInformationManager.GetSharedInstance().SetIAPInformation(_mainDataJSON[IAPDATA]);

			// The review and StageFail keys are added later by SaveReview and SaveFailCount, so a
			// freshly created file has neither. A missing key compares equal to null in
			// SimpleJSON, so the setter is skipped.
			if(_mainDataJSON[REVIEWDATA] != null)
			{
				UserInformationManager.GetSharedInstance().SetIsReview( _mainDataJSON[REVIEWDATA].AsInt == 1 ? true:false );
			}

			if(_mainDataJSON[STAGEFAIL] != null)
			{
				UserInformationManager.GetSharedInstance().SetStageFailCount( _mainDataJSON[STAGEFAIL].AsInt );
			}
		}
	}

	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Builds the same path that InitSetData stores in filePath: persistentDataPath followed by
	/// /puzzleSaveData.data.
	/// </summary>
	private string GetPath()
	{
		string persistancePath = string.Empty;
		
		persistancePath = Application.persistentDataPath;
		
		return string.Format("{0}/{1}.data",persistancePath,"puzzleSaveData");
	}
	
	public bool IsExixtFile()
	{
		return File.Exists(GetPath());
	}
	
	/// <summary>
	/// File.Delete does nothing when the file is absent, so SaveGame can call this before every
	/// write.
	/// </summary>
	public void DeleteFile()
	{
		File.Delete(GetPath());
	}
	
	/// <summary>
	/// These getters return live nodes of _mainDataJSON, so changes made through them reach the
	/// next SaveGame.
	/// </summary>
	public JSONNode GetAllData()
	{
		return _mainDataJSON;
	}
	
	public JSONNode GetWallet()
	{
		return _mainDataJSON[WALLETKEY];
	}
	
	public JSONNode GetItem()
	{
		return _mainDataJSON[ITEMINFO];
	}
	
	public JSONNode GetCostume()
	{
		return _mainDataJSON[COSTUME];
	}
	
	public int GetCostumeSelected()
	{
		return _mainDataJSON[COSTUMESELECT].AsInt;
	}
	
	public JSONNode GetStageData()
	{
		return _mainDataJSON[STAGEDATA];
	}
	
	/// <summary>
	/// Loads the save file into _mainDataJSON, or creates and writes a default one when none
	/// exists. With onlyLoad true and no file, it returns and leaves _mainDataJSON as it was.
	/// </summary>
	public void InitSetData(bool onlyLoad = false)
	{
		string persistancePath = string.Empty;

		persistancePath = Application.persistentDataPath;

		filePath = string.Format("{0}/{1}.data",persistancePath,"puzzleSaveData");

		bool isExistFile = File.Exists(filePath);

		if(!isExistFile && onlyLoad)
		{
			return;
		}

		// Default data: one gateway keyed "1"; a wallet with 5 hearts and zero coin, gem and
		// timers; seven items keyed "0" to "6"; one uncleared stage keyed "1"; and seven costumes,
		// of which only costume 0 has own_type 2.
		if(!isExistFile)
		{
			FileStream fileStream = new FileStream(filePath, FileMode.Create);
			BinaryWriter binaryWritter = new BinaryWriter(fileStream);

			JSONClass userInfoJSON = new JSONClass();

			JSONClass walletJSON = new JSONClass();
			
			Debug.Log(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
			
			JSONClass gatewayDic = new JSONClass();
			for(int i=0;i<1;i++)
			{
				JSONClass gatewayJSON = new JSONClass();
				
				gatewayJSON.Add("gateway_idx",(i+1).ToString()); //JSON에 1부터 카운팅해서 넣어주기
				gatewayJSON.Add("lock1","0");
				gatewayJSON.Add("lock2","0");
				gatewayJSON.Add("lock3","0");
				gatewayJSON.Add("reg_date",DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
				
				gatewayDic.Add((i+1).ToString(),gatewayJSON);
			}
			
			walletJSON.Add(HEART,"5");
			walletJSON.Add(COIN,"0");
			walletJSON.Add(GEM,"0");
			walletJSON.Add(HEARTTIMER,"0");
			walletJSON.Add(HEARTFULLTIMER,"0");
			
			JSONClass itemInfoDic = new JSONClass();
			for(int i=0;i<7;i++)
			{
				JSONClass itemJSON = new JSONClass();
				itemJSON.Add(ITEMIDX,i.ToString());
				itemJSON.Add(COUNT,"0");
				itemInfoDic.Add(i.ToString(),itemJSON);
			}
			
			JSONClass stageDic = new JSONClass();
			
			for(int i=0;i<1;i++)
			{
				JSONClass stageJSON = new JSONClass();
				
				stageJSON.Add(STAR,"0");
				stageJSON.Add(BESTSCORE,"0");
				stageJSON.Add(CLEAR,"false");
				
				stageDic.Add((i+1).ToString(),stageJSON);
			}

			JSONClass costumeDic = new JSONClass();

			for(int i=0;i<7;i++)
			{
				JSONClass costumeJSON = new JSONClass();

				costumeJSON.Add("costume_idx",i.ToString());

				if(i == 0)
				{
					costumeJSON.Add("own_type","2");
				}
				else
				{
					costumeJSON.Add("own_type","0");
				}

				costumeJSON.Add("hp_level","0");
				costumeJSON.Add("skill1_level","0");
				costumeJSON.Add("skill2_level","0");

				costumeDic.Add(i.ToString(),costumeJSON);
			}

			userInfoJSON.Add(ITEMINFO,itemInfoDic);
			userInfoJSON.Add(WALLETKEY,walletJSON);
			userInfoJSON.Add(STAGEDATA,stageDic.AsObject);
			userInfoJSON.Add(COSTUME,costumeDic.AsObject);
			userInfoJSON.Add(COSTUMESELECT,"0");
			userInfoJSON.Add(GATEWAYDATA,gatewayDic.AsObject);

			Debug.Log("All :"+userInfoJSON.ToString());

			// The AES key is the 16-byte MD5 hash of SaveDataKey. The read path and SaveGame
			// derive it the same way, so changing the key in KeyData means existing files no
			// longer decrypt to the saved data.
			MD5 md5 = new MD5CryptoServiceProvider();
			byte[] mdSecretKey = md5.ComputeHash(Encoding.UTF8.GetBytes(KeyDataManager.Instance.SaveDataKey));
			byte[] targetString = GetDataEncryptorString(userInfoJSON.ToString(),mdSecretKey);

            _mainDataJSON = userInfoJSON;

            // BinaryWriter.Write(byte[]) writes the raw ciphertext with no length prefix, so the
            // reader treats the whole file as ciphertext.
            binaryWritter.Write(targetString);
            binaryWritter.Flush();

            binaryWritter.Close();
            fileStream.Close();
		}
		else
		{
			MD5 md5 = new MD5CryptoServiceProvider();
			byte[] mdSecretKey = md5.ComputeHash(Encoding.UTF8.GetBytes(KeyDataManager.Instance.SaveDataKey));
			string value = string.Empty;

			try
			{	
				// Reads in a loop because Read may return fewer bytes than asked. A return of 0
				// stops the loop early and leaves the rest of the buffer zeroed.
				FileStream fileStream = new FileStream(filePath, FileMode.Open);
				
				byte[] data = new byte[fileStream.Length];
				int bytes_to_read = (int)fileStream.Length;
				int bytes_read = 0;
				while (bytes_to_read > 0)
				{		
					int n = fileStream.Read(data, bytes_read, bytes_to_read);
					if (n==0)
						break;				
					bytes_read += n;
					bytes_to_read -= n;
				}
				
				Debug.Log("File length:" + fileStream.Length);
				Debug.Log("ReadData Length :" +data.Length);
				
				fileStream.Flush();
				fileStream.Close();
				
				value = GetDataByteDecryptoString(data,mdSecretKey);
			}
			catch(Exception ex)
			{
				Debug.LogError(ex);
				DeleteFile();
				InitSetData(onlyLoad);
				return;
			}
			
			// Scans back from the second-to-last character; if a '}' comes before any ',' or '{',
			// the text is cut just after it. For example, with text ending in "1"}Z the scan
			// starts at '}', lastIdx points there, and the trailing Z is dropped.
			char[] valueArray = value.ToCharArray();
			
			bool findLastBar = false;
			int lastIdx = 0;
			for(int i=value.Length-2;i >=0 ;i--)
			{
				if(valueArray[i] == ',')
				{
					break;
				}
				else if(valueArray[i] == '{')
				{
					break;
				}
				else if(valueArray[i] == '}')
				{
					findLastBar = true;
					lastIdx = i;
					break;
				}
			}
			
			if(findLastBar)
			{
				value = value.Substring(0,lastIdx+1);
			}
			
			// The cast needs the top level to parse as a JSON object, and an exception here is not
			// caught by the handler above.
			JSONClass jsonValue = (JSONClass)JSON.Parse(value);
			
			Debug.Log("All :"+jsonValue.ToString());
			
            _mainDataJSON = jsonValue;
		}
	}

	/// <summary>
	/// Recomputes hearts from the stored full-refill time, taking 5 hearts as the maximum and one
	/// heart per 30 minutes; the value "0" means no refill is pending.
	/// </summary>
	public void SyncHeartFullTimer()
	{
		if(_mainDataJSON[WALLETKEY][HEARTFULLTIMER].AsString == "0")
		{
			return;
		}

		DateTime heartFullTime = DateTime.Parse(_mainDataJSON[WALLETKEY][HEARTFULLTIMER].AsString);
		DateTime nowTime = DateTime.Now;

		if(nowTime > heartFullTime)
		{
			_mainDataJSON[WALLETKEY][HEART] = "5";
			_mainDataJSON[WALLETKEY][HEARTTIMER] = "0";
		}
		else
		{
			// Each started 30-minute block still to run counts as a missing heart. For example,
			// with 1 h 40 min 10 s left there are 2 + 1 = 3 whole blocks, and the 10-minute
			// remainder adds one more. That makes 4 missing, so heart becomes 1, and heart_timer
			// becomes 10*60 + 10 = 610 seconds.
			TimeSpan timeSpan = heartFullTime - nowTime;

			int countHours = (timeSpan.Hours*2) + (timeSpan.Minutes / 30);
			int reminder = timeSpan.Minutes % 30;

			if(reminder > 0)
			{
				countHours++;
			}

			_mainDataJSON[WALLETKEY][HEART] = (5-countHours).ToString();
			_mainDataJSON[WALLETKEY][HEARTTIMER] = ((timeSpan.Minutes % 30 * 60) + timeSpan.Seconds).ToString();
		}

	}

	/// <summary>
	/// Stores when hearts will be full: the current heart timer plus 30 minutes for each further
	/// missing heart. For example, 3 hearts with 600 s on the timer gives (4-3)*1800 + 600 = 2400 s
	/// from now. At 5 or more hearts it stores the current time. It only sets the field; callers do
	/// the saving.
	/// </summary>
	public void SaveHeartFullTimer()
	{
		int heart = UserInformationManager.GetSharedInstance().GetWallet().GetHeart();
		DateTime targetTime = DateTime.Now;
		
		if(heart < 5)
		{
			int addSeconds = ( (4 - heart) * 30 * 60 );
			addSeconds += (int)UserInformationManager.GetSharedInstance().GetWallet().GetHeartTimer();
			targetTime = targetTime.AddSeconds(addSeconds);
		}

		// Written in local time, in a format that DateTime.Parse reads back in SyncHeartFullTimer.
		_mainDataJSON[WALLETKEY][HEARTFULLTIMER] = string.Format("{0:yyyy-MM-dd HH:mm:ss}",targetTime);
	}
	
	/// <summary>
	/// Gateways are looked up by position gateIdx but stored under the key gateIdx+1, so gateIdx 0
	/// is the entry keyed "1".
	/// </summary>
	public void SaveGatewayOpen(int gateIdx,string lock1,string lock2,string lock3)
	{
		if(!UserInformationManager.GetSharedInstance().GetIsGuestMode())
		{
			return;
		}
		
		print("saveGatewayOpen");
		
		if(_mainDataJSON[GATEWAYDATA][gateIdx] == null)
		{
			JSONClass gatewayJSON = new JSONClass();
			
			gatewayJSON.Add("gateway_idx",(gateIdx+1).ToString()); //JSON에 1부터 카운팅해서 넣어주기
			gatewayJSON.Add("lock1",lock1);
			gatewayJSON.Add("lock2",lock2);
			gatewayJSON.Add("lock3",lock3);
			gatewayJSON.Add("reg_date",DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
			
			_mainDataJSON[GATEWAYDATA].Add((gateIdx+1).ToString(),gatewayJSON.AsObject);
			
			print(gateIdx+": New Gate Open :"+_mainDataJSON.ToString());
		}
		else
		{
			_mainDataJSON[GATEWAYDATA][gateIdx]["gateway_idx"] = (gateIdx+1).ToString(); //JSON에 1부터 카운팅해서 넣어주기
			_mainDataJSON[GATEWAYDATA][gateIdx]["lock1"] = lock1;
			_mainDataJSON[GATEWAYDATA][gateIdx]["lock2"] = lock2;
			_mainDataJSON[GATEWAYDATA][gateIdx]["lock3"] = lock3;
		}
		
		UserInformationManager.GetSharedInstance().SetGateWayInfomation(_mainDataJSON[GATEWAYDATA]);
		
		SaveGame();
	}
	
	/// <summary>
	/// Uses the same position-versus-key scheme as gateways. An existing stage has its star count
	/// overwritten, but its best score is only raised: an old 1200 and a new 900 keeps 1200.
	/// </summary>
	public void SaveStageClear(int stageindex,int star,int score)
	{
		if(!UserInformationManager.GetSharedInstance().GetIsGuestMode())
		{
			return;
		}
		
		print("saveStageClear");
		
		if(_mainDataJSON[STAGEDATA][stageindex] == null)
		{
			JSONClass stageJSON = new JSONClass();
			
			stageJSON.Add(STAR,star.ToString());
			stageJSON.Add(BESTSCORE,score.ToString());
			stageJSON.Add(CLEAR,"true");
			
			_mainDataJSON[STAGEDATA].Add((stageindex+1).ToString(),stageJSON.AsObject);

			print(stageindex+": New Stage Clear :"+_mainDataJSON.ToString());
		}
		else
		{
			_mainDataJSON[STAGEDATA][stageindex][STAR] = star.ToString();

			int oldBestScore = _mainDataJSON[STAGEDATA][stageindex][BESTSCORE].AsInt;

			if(oldBestScore < score)
			{
				_mainDataJSON[STAGEDATA][stageindex][BESTSCORE] = score.ToString();
			}

			_mainDataJSON[STAGEDATA][stageindex][CLEAR] = "true";
		}
		
		SaveGame();
	}
	
	public void SaveHeart()
	{
		if(!UserInformationManager.GetSharedInstance().GetIsGuestMode())
		{
			return;
		}

		// Copies the heart count, clears the in-memory timer once hearts are full, and recomputes
		// the full-refill time before writing.
		int heart = UserInformationManager.GetSharedInstance().GetWallet().GetHeart();

		_mainDataJSON[WALLETKEY][HEART] = heart.ToString();

		if(heart >= 5)
		{
			UserInformationManager.GetSharedInstance().GetWallet().SetHeartTimer(0);
		}

		_mainDataJSON[WALLETKEY][HEARTTIMER] = UserInformationManager.GetSharedInstance().GetWallet().GetHeartTimer().ToString();
		SaveHeartFullTimer();

		SaveGame();
	}
	
	/// <summary>
	/// UserInformationManager keys items from 1, while JSON entries are read by position from 0, so
	/// position j takes the count of item j+1. itemDic must hold every key from 1 to Count, or the
	/// lookup throws.
	/// </summary>
	public void SaveItem()
	{
		if(!UserInformationManager.GetSharedInstance().GetIsGuestMode())
		{
			return;
		}

		Dictionary<int,int> itemDic = UserInformationManager.GetSharedInstance().GetItems();
		
		JSONClass itemInfoDic = new JSONClass();
		for(int j=0;j<itemDic.Count;j++)
		{
			_mainDataJSON[ITEMINFO][j][COUNT] = itemDic[j+1].ToString();
		}

		SaveGame();
	}
	
	/// <summary>
	/// Unlike SaveHeart, this does not refresh heart_full_timer.
	/// </summary>
	public void SaveWallet()
	{
		if(!UserInformationManager.GetSharedInstance().GetIsGuestMode())
		{
			return;
		}

		print("SaveWallet");

		_mainDataJSON[WALLETKEY][HEART] = UserInformationManager.GetSharedInstance().GetWallet().GetHeart().ToString();
		_mainDataJSON[WALLETKEY][COIN] = UserInformationManager.GetSharedInstance().GetWallet().GetCoin().ToString();
		_mainDataJSON[WALLETKEY][GEM] = UserInformationManager.GetSharedInstance().GetWallet().GetGem().ToString();
		_mainDataJSON[WALLETKEY][HEARTTIMER] = UserInformationManager.GetSharedInstance().GetWallet().GetHeartTimer().ToString();

		SaveGame();
	}

	/// <summary>
	/// Costume dictionary keys are used as positions in the costume section, which InitSetData
	/// builds with keys "0" to "6" in order.
	/// </summary>
	public void SaveCostume()
	{
		if(!UserInformationManager.GetSharedInstance().GetIsGuestMode())
		{
			return;
		}

		foreach(KeyValuePair<int,Costume> kvPair in UserInformationManager.GetSharedInstance().GetCostumesDictionary() )
		{
			_mainDataJSON[COSTUME][kvPair.Key]["own_type"] = ((int)kvPair.Value.GetOwnType()).ToString();
			_mainDataJSON[COSTUME][kvPair.Key]["hp_level"] = kvPair.Value.HPLevel.ToString();
			_mainDataJSON[COSTUME][kvPair.Key]["skill1_level"] =kvPair.Value.Skill1Level.ToString();
		}

		SaveGame();
	}

	public void SaveSelectCostume()
	{
		if(!UserInformationManager.GetSharedInstance().GetIsGuestMode())
		{
			return;
		}

		_mainDataJSON[COSTUMESELECT] = UserInformationManager.GetSharedInstance().GetSelectCostume().ToString();

		SaveGame();
	}
	
	/// <summary>
	/// Does the work of SaveItem, SaveWallet, SaveCostume and SaveSelectCostume in a single write,
	/// and also advances the heart timer.
	/// </summary>
	public void SaveAllInfo()
	{
		if(!UserInformationManager.GetSharedInstance().GetIsGuestMode())
		{
			return;
		}

		Dictionary<int,int> itemDic = UserInformationManager.GetSharedInstance().GetItems();
		
		JSONClass itemInfoDic = new JSONClass();
		for(int j=0;j<itemDic.Count;j++)
		{
			_mainDataJSON[ITEMINFO][j][COUNT] = itemDic[j+1].ToString();
		}

		_mainDataJSON[WALLETKEY][COIN] = UserInformationManager.GetSharedInstance().GetWallet().GetCoin().ToString();
		_mainDataJSON[WALLETKEY][GEM] = UserInformationManager.GetSharedInstance().GetWallet().GetGem().ToString();


		// UpdateHeartTimer is given the last frame's delta. When the timer reaches zero, a heart
		// is added if there are fewer than 4 and the timer restarts at 1800 s; otherwise the timer
		// stops at 0.
		float heartSeconds = UserInformationManager.GetSharedInstance().GetWallet().UpdateHeartTimer(Time.deltaTime);

		if(heartSeconds <= 0)
		{
			if(UserInformationManager.GetSharedInstance().GetWallet().GetHeart() < 4)
			{
				UserInformationManager.GetSharedInstance().GetWallet().AddHeart();
				heartSeconds = 30 * 60;
				UserInformationManager.GetSharedInstance().GetWallet().SetHeartTimer(30*60);
			}
			else
			{
				heartSeconds = 0;
				UserInformationManager.GetSharedInstance().GetWallet().SetHeartTimer(0);
			}
		}

		int heart = UserInformationManager.GetSharedInstance().GetWallet().GetHeart();

		_mainDataJSON[WALLETKEY][HEART] = heart.ToString();

		if(heart >= 5)
		{
			UserInformationManager.GetSharedInstance().GetWallet().SetHeartTimer(0);
		}

		_mainDataJSON[WALLETKEY][HEARTTIMER] = UserInformationManager.GetSharedInstance().GetWallet().GetHeartTimer().ToString();

		//CostumeData
		foreach(KeyValuePair<int,Costume> kvPair in UserInformationManager.GetSharedInstance().GetCostumesDictionary() )
		{
			_mainDataJSON[COSTUME][kvPair.Key]["own_type"] = ((int)kvPair.Value.GetOwnType()).ToString();
			_mainDataJSON[COSTUME][kvPair.Key]["hp_level"] = kvPair.Value.HPLevel.ToString();
			_mainDataJSON[COSTUME][kvPair.Key]["skill1_level"] =kvPair.Value.Skill1Level.ToString();
		}

		_mainDataJSON[COSTUMESELECT] = UserInformationManager.GetSharedInstance().GetSelectCostume().ToString();

		SaveGame();
	}
	
	/// <summary>
	/// Rewrites the whole file from _mainDataJSON by deleting it, recreating it and writing the
	/// ciphertext. It needs filePath, which only InitSetData sets.
	/// </summary>
	public void SaveGame()
	{
		if(!UserInformationManager.GetSharedInstance().GetIsGuestMode())
		{
			return;
		}

		DeleteFile();

		FileStream fileStream = new FileStream(filePath, FileMode.Create);
		BinaryWriter binaryWritter = new BinaryWriter(fileStream);
		
		MD5 md5 = new MD5CryptoServiceProvider();
		byte[] mdSecretKey = md5.ComputeHash(Encoding.UTF8.GetBytes(KeyDataManager.Instance.SaveDataKey));
		byte[] targetString = GetDataEncryptorString(_mainDataJSON.ToString(),mdSecretKey);
		
		binaryWritter.Write(targetString);
		binaryWritter.Flush();
		
		binaryWritter.Close();
		fileStream.Close();
	}

	/// <summary>
	/// Stores the flag as "1" or "0", adding the key the first time.
	/// </summary>
	public void SaveReview(bool isReview)
	{
		if(!UserInformationManager.GetSharedInstance().GetIsGuestMode())
		{
			return;
		}

		if(_mainDataJSON[REVIEWDATA] != null)
		{
			if(isReview)
			{
				_mainDataJSON[REVIEWDATA] = "1";
			}
			else
			{
				_mainDataJSON[REVIEWDATA] = "0";
			}
		}
		else
		{
			if(isReview)
			{
				_mainDataJSON.Add(REVIEWDATA,"1");
			}
			else
			{
				_mainDataJSON.Add(REVIEWDATA,"0");
			}
		}

		SaveGame();
	}

	/// <summary>
	/// Creates the IAP section and a "Product"+productID entry when absent, then saves; the
	/// existence check uses productID as a position.
	/// </summary>
	public void SaveIAP(int productID)
	{
		if(!UserInformationManager.GetSharedInstance().GetIsGuestMode())
		{
			return;
		}
		
		string idxKey = "Product"+productID;

		if(_mainDataJSON[IAPDATA] == null)
		{
			_mainDataJSON.Add(IAPDATA);
		}

		if(_mainDataJSON[IAPDATA][productID] == null)
		{
			_mainDataJSON[IAPDATA].Add(idxKey);
		}
		
		SaveGame();
	}

	public void SaveFailCount()
	{
		if(!UserInformationManager.GetSharedInstance().GetIsGuestMode())
		{
			return;
		}

		int failCount = UserInformationManager.GetSharedInstance().GetStageFailCount();

		// Stores the fail count, adding the key the first time.
		if(_mainDataJSON[STAGEFAIL] != null)
		{
			_mainDataJSON[STAGEFAIL] = failCount.ToString();
		}
		else
		{
			_mainDataJSON.Add(STAGEFAIL,failCount.ToString());
		}

		SaveGame();
	}
	
	/// <summary>
	/// Encrypts with Rijndael using its default 128-bit block, in ECB mode with PKCS7 padding; the
	/// 16-byte MD5 key makes this AES-128. If encryption throws, it logs the message and returns
	/// null.
	/// </summary>
	private byte[] GetDataEncryptorString(string _value, byte[] _secret)
	{
		// MD5 instance
		MD5 md5 = MD5.Create();
		byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(_value);
		
		try 
		{
			RijndaelManaged rDel = new RijndaelManaged();
			rDel.Key = _secret;
			rDel.Mode = CipherMode.ECB;
			rDel.Padding = PaddingMode.PKCS7;
			
			ICryptoTransform cTransform = rDel.CreateEncryptor();
			byte[] resultArray = cTransform.TransformFinalBlock(inputBytes,0,inputBytes.Length);
			return resultArray;
		} 
		catch (Exception e) 
		{
			print(e.Message);
		}
		
		return null;
	}
	
	/// <summary>
	/// Decodes Base64 text, then decrypts it with the same settings as the encryptor.
	/// </summary>
	private string GetDataDecryptoString(string _value, byte[] _secret)
	{
		// MD5 instance
		MD5 md5 = MD5.Create();
		byte[] targetBytes = Convert.FromBase64String(_value);
		
		RijndaelManaged rDel = new RijndaelManaged();
		rDel.Key = _secret;
		rDel.Mode = CipherMode.ECB;
		rDel.Padding = PaddingMode.PKCS7;
		
		ICryptoTransform cTransform = rDel.CreateDecryptor();
		
		byte[] resultArray = cTransform.TransformFinalBlock(targetBytes,0,targetBytes.Length);

		string value = Encoding.UTF8.GetString(resultArray);
		return value;
	}
	
	/// <summary>
	/// Reverses GetDataEncryptorString on raw file bytes, relying on RijndaelManaged's default
	/// PKCS7 padding matching the encryptor. A wrong key or truncated data throws, and InitSetData
	/// catches it.
	/// </summary>
	private string GetDataByteDecryptoString(byte[] value, byte[] _secret)
	{
		// MD5 instance
		MD5 md5 = MD5.Create();

		RijndaelManaged rDel = new RijndaelManaged();
		rDel.Key = _secret;
		rDel.Mode = CipherMode.ECB;
		
		ICryptoTransform cTransform = rDel.CreateDecryptor();
		
		byte[] resultArray = cTransform.TransformFinalBlock(value,0,value.Length);

		string result = Encoding.UTF8.GetString(resultArray);
		return result;
	}
	
	/// <summary>
	/// In guest mode, saves everything through SaveAllInfo, which also advances the heart timer.
	/// </summary>
	public void OnApplicationFocus()
	{
		if(UserInformationManager.GetSharedInstance().GetIsGuestMode())
		{
			SaveAllInfo();
		}
	}
}
