/*
 * Checks listed bundle files in persistent storage, downloads missing or mismatched ones, and
 * loads and caches asset bundles for lookup. CheckDLCList starts a chain of CheckLocalDLC
 * coroutines that fills _downloadList. After the last entry it reports whether anything is needed
 * and starts one DownloadDLC per queued entry, and each of those writes its file only on a hash
 * match. GetDLC serves assets from _assetBundles and falls back to LoadDLC, which reads the local
 * file and caches its bundle. Set the server address and version before CheckDLCList, since each
 * download builds its URL from them when it starts.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

public class DownloadContentsManager : SceneBehaviour {
	public enum ContentsType
	{ 
		Map, 
		Character,
		StageBg,
		Mob,
		UI,
	};
		
	/// <summary>
	/// Receives true when at least one entry was queued for download.
	/// </summary>
	public delegate void CallCheckDLCEnd(bool needDownload);
	/// <summary>
	/// currentCount counts finished downloads, maxCount is the total queued, and currentProgress is
	/// request progress scaled to 0 to 100.
	/// </summary>
	public delegate void CallDownloading(int currentCount, int maxCount, float currentProgress);
	public delegate void CallDLC(UnityEngine.Object dlc);
	public delegate void Callback();

	// 싱글톤 패턴
	static DownloadContentsManager _instance = null;
	/// <summary>
	/// Creates the host GameObject on first call and marks it DontDestroyOnLoad, so cached bundles
	/// and running coroutines survive scene loads.
	/// </summary>
	public static DownloadContentsManager GetSharedInstance() {
		if (_instance == null) {
			GameObject go = new GameObject ();
			go.name = "DownloadContentsManager";

			go.AddComponent<DownloadContentsManager> ();
			_instance = go.GetComponent<DownloadContentsManager> ();

			DontDestroyOnLoad (go);
		}
		return _instance;
	}

	/// <summary>
	/// Reads only the DLC_DNS entry and appends a slash, since DownloadDLC puts the version
	/// straight after the base; without the key the old base stays.
	/// </summary>
	public void SetDLCServerAddress(Dictionary<string, string> address) {
		if( address.ContainsKey("DLC_DNS") ) {
			_baseURL = address["DLC_DNS"] + "/";
		}
	}

	/// <summary>
	/// For Map, every cached key containing the substring map is unloaded; other types use their
	/// enum name as key. Unload(false) frees bundle data but keeps assets already loaded from it.
	/// </summary>
	public void UnloadDLC(ContentsType contentsType) {
		if (contentsType == ContentsType.Map) {
			foreach (string key in new List<string> (_assetBundles.Keys)) {
				if (key.IndexOf ("map") != -1) {
					AssetBundle bundle = _assetBundles [key];
					_assetBundles.Remove (key);
					bundle.Unload (false);			
				}
			}
		} else {
			if (_assetBundles.ContainsKey (contentsType.ToString ())) {
				AssetBundle bundle = _assetBundles [contentsType.ToString ()];
				_assetBundles.Remove (contentsType.ToString ());
				bundle.Unload (false);			
				GC.Collect ();
			}
		}
	}
	
	/// <summary>
	/// Unlike the overload above, the Map branch unloads every cached bundle regardless of key. The
	/// callback runs synchronously afterwards and must not be null.
	/// </summary>
	public void UnloadDLC(ContentsType contentsType, Callback callback) {
		if (contentsType == ContentsType.Map) {
			List<string> removeKeyList = new List<string> ();
			foreach (string key in _assetBundles.Keys) {
				removeKeyList.Add (key);
			}

			for (int k = removeKeyList.Count - 1; k >= 0; k--) {
				if (_assetBundles.ContainsKey (removeKeyList [k])) {
					AssetBundle bundle = _assetBundles [removeKeyList [k]];
					_assetBundles.Remove (removeKeyList [k]);
					GC.Collect ();
					bundle.Unload (false);			
				}
			}
		} else {
			if (_assetBundles.ContainsKey (contentsType.ToString ())) {
				AssetBundle bundle = _assetBundles [contentsType.ToString ()];
				_assetBundles.Remove (contentsType.ToString ());
				GC.Collect ();
				bundle.Unload (false);			
			}
		}

		callback ();
	}

	/// <summary>
	/// Map bundles are cached under their map name, so this frees one bundle; an unknown name does
	/// nothing.
	/// </summary>
	public void UnloadMapDLC(string mapName) {
		if (_assetBundles.ContainsKey (mapName)) {
			AssetBundle bundle = _assetBundles [mapName];
			_assetBundles.Remove (mapName);
			bundle.Unload (false);			
			GC.Collect ();
		}
	}

	public void SetAssetBundleVersion(string version) {
		_assetBundleVersion = version;
	}

	/// <summary>
	/// On a cache hit the callback runs synchronously; otherwise LoadDLC calls it a frame or more
	/// later, with null when the file cannot be read.
	/// </summary>
	public void GetDLC(ContentsType contentsType, string contentsName, CallDLC callback) {
		// 에셋번들이 true 라면, 노출이 되어있다. 바로 리턴을 한다.
		// 에셋번들이 false 라면, 노출아 안되어있다. 내부 저장소를 통해서 로드한다.
		if( (contentsType == ContentsType.Map && _assetBundles.ContainsKey(contentsName))
		  || (contentsType != ContentsType.Map && _assetBundles.ContainsKey(contentsType.ToString()))) {
			
			// UI bundles are scanned for a GameObject with exactly this name; with no match the
			// callback is never called.
			if (contentsType == ContentsType.UI) {
				UnityEngine.Object[] objs = _assetBundles [contentsType.ToString ()].LoadAllAssets ();

				for (int k = 0; k < objs.Length; k++) {
					if (objs [k].GetType () == typeof(GameObject) && objs[k].name == contentsName) {
						callback (objs [k]);
						break;
					}
				}	
			} else {
				if (contentsType == ContentsType.Map){
					callback(_assetBundles[contentsName].LoadAsset(contentsName));
				} else {
					callback(_assetBundles[contentsType.ToString()].LoadAsset(contentsName));
				}
			}
		} else {
			StartCoroutine(LoadDLC(contentsType, contentsName, callback));
		}
	}

	/// <summary>
	/// The file name is the map name for Map and the enum name otherwise, for example Character
	/// reads Character.unity3d from persistent storage.
	/// </summary>
	IEnumerator LoadDLC(ContentsType contentsType, string contentsName, CallDLC callback) {
		string dictionaryPath = string.Empty;
		dictionaryPath = Application.persistentDataPath;

		string filePath = string.Format( @"file://{0}/{1}.unity3d", dictionaryPath, contentsType.ToString());

		if (contentsType == ContentsType.Map) {
			filePath = string.Format (@"file://{0}/{1}.unity3d", dictionaryPath, contentsName);
		}

		WWW www = new WWW (filePath);
		yield return www;


		if (www.isDone) {
			Debug.Log ("[[DDLLCC]] " + contentsName);

			if (www.error != null || www.assetBundle == null) {
				callback (null);
				yield break;
			}

			UnityEngine.Object[] testobjs = www.assetBundle.LoadAllAssets ();
			for (int k = 0; k < testobjs.Length; k++) {
				Debug.Log (">> " + testobjs [k].name +" "+ testobjs [k].GetType ());
			}

			if (contentsType == ContentsType.Map && !_assetBundles.ContainsKey (contentsName)) {
				_assetBundles.Add (contentsName, www.assetBundle);
			} else if(!_assetBundles.ContainsKey (contentsType.ToString ())) {
				_assetBundles.Add (contentsType.ToString (), www.assetBundle);
			}

			// Character joins UI in the name scan here, while GetDLC's cached path loads Character
			// with LoadAsset.
			if (contentsType == ContentsType.UI || contentsType == ContentsType.Character) {
				UnityEngine.Object[] objs = _assetBundles [contentsType.ToString ()].LoadAllAssets ();

				for (int k = 0; k < objs.Length; k++) {
					if (objs [k].GetType () == typeof(GameObject) && objs[k].name == contentsName) {
						callback (objs [k]);
						break;
					}
				}	
			} else {
				callback (www.assetBundle.LoadAsset (contentsName));
			}
		}
	}

	/// <summary>
	/// The list must hold at least one entry, since its first element is read directly, and it is
	/// emptied as entries are checked. The callbacks are stored because the chain ends frames
	/// later.
	/// </summary>
	public void CheckDLCList(List<DownloadContents> list, CallCheckDLCEnd callEnd, CallDownloading callDownloading) {
		Debug.Log ("CheckDLCList " + list.Count);

		_callCheckEnd = callEnd;
		_callDownloading = callDownloading;

		_checkList = list;

		StartCoroutine (CheckLocalDLC (_checkList[0]));
	}

	/// <summary>
	/// Queues dlc when its file is missing, empty, unreadable or hashes differently from GetHash; a
	/// mismatching file is deleted first.
	/// </summary>
	IEnumerator CheckLocalDLC(DownloadContents dlc) {
		string dictionaryPath = string.Empty;
		dictionaryPath = Application.persistentDataPath;

		string filePath = string.Format (@"{0}/{1}.unity3d", dictionaryPath, dlc.GetFilename());
		if (!File.Exists(filePath)) {
			// 받아야할 dlc 리스트에 저장한다.
			_downloadList.Add (dlc);

			Debug.Log ("Not File");
		} else {
			Debug.Log ("File on");
			try {
				FileStream fst = new FileStream(filePath, FileMode.Open);
				Byte[] bytes = new Byte[fst.Length];
				int numBytesToRead = (int)fst.Length;
				int numBytesRead = 0;
				// Read may return fewer bytes than asked, so it loops until the count is reached
				// or Read returns 0 at end of file.
				while (numBytesToRead > 0) {
					int n = fst.Read(bytes, numBytesRead, numBytesToRead);

					// Break when the end of the file is reached.
					if (n == 0)
						break;

					numBytesRead += n;
					numBytesToRead -= n;
				}

				Debug.Log ("File length:" + fst.Length);
				Debug.Log ("ReadData Length :" + bytes.Length);

				fst.Flush();
				fst.Close();

				if (bytes.Length == 0 || Encoder.EncodingMd5Bytes (bytes) != dlc.GetHash ()) {
					if (bytes.Length == 0) {
						Debug.Log ("Not Exsit : " +  dlc.GetFilename());
					} else if (Encoder.EncodingMd5Bytes (bytes) != dlc.GetHash ()) {
						Debug.Log ("Dosen't match : " +  dlc.GetFilename() + "  dlc hash : " + dlc.GetHash() + " local hash : " + Encoder.EncodingMd5Bytes (bytes));
						DeleteLocalDLC (dlc.GetFilename());
					}

					// 받아야할 dlc 리스트에 저장한다.
					_downloadList.Add (dlc);
				} else {
					if(!_assetBundles.ContainsKey(dlc.GetFilename()))
						Debug.Log ("Exsit : " +  dlc.GetFilename() + "  dlc hash : " + dlc.GetHash() + " local hash : " + Encoder.EncodingMd5Bytes (bytes));
				}
			} catch (Exception ex) {
				// Any I/O failure while reading also queues the entry.
				Debug.Log ("File None : " + ex.Message);
				// 받아야할 dlc 리스트에 저장한다.
				_downloadList.Add (dlc);
			}
		}

		yield return null;

		// Removing the checked entry and starting the next coroutine checks entries one at a time;
		// after the last, the end callback fires and downloads start only if something was queued.
		_checkList.RemoveAt (0);
		if (_checkList.Count > 0) {
			StartCoroutine (CheckLocalDLC (_checkList [0]));
		} else {
			_callCheckEnd (_downloadList.Count > 0 ? true : false);

			if (_downloadList.Count > 0) {
				BeginDownload ();
			}
		}
	}

	/// <summary>
	/// All queued downloads run in parallel; _maxCount fixes the total reported to the progress
	/// callback.
	/// </summary>
	void BeginDownload() {
		_currentCount = 0;
		_maxCount = _downloadList.Count;

		for (int k = 0; k < _downloadList.Count; k++) {
			StartCoroutine (DownloadDLC (_downloadList [k].GetFilename()));
		}
	}

	string _baseURL = "http://dlc.example/kor_pzmatgo/qa/";

	/// <summary>
	/// The URL is base, version, /Android and name, e.g. base B/, version v1 and name Map1 give
	/// B/v1/Android/Map1.unity3d.
	/// </summary>
	IEnumerator DownloadDLC(string filename) {
		Debug.Log ("DownloadDLC : " + filename);

		string osPath = string.Empty;
		string dictionaryPath = string.Empty;

		osPath = "/Android"; //안드로이드 

		dictionaryPath = Application.persistentDataPath;

		string expectedHash = null;
		for (int k = 0; k < _downloadList.Count; k++) {
			if (_downloadList [k].GetFilename () == filename) {
				expectedHash = _downloadList [k].GetHash ();
				break;
			}
		}

		string dlcPath = string.Format (@"{0}{1}{2}/{3}.unity3d", _baseURL, _assetBundleVersion, osPath, filename);

		Debug.Log ("download dlc path : " + dlcPath);

		WWW www = new WWW (dlcPath);

		float time = 0;

		// Polls once a frame; with several downloads in flight, _currentProgress holds whichever
		// request wrote last.
		while (!www.isDone && www.error == null) {
			time += Time.deltaTime;

			_currentProgress = www.progress * 100;

			_callDownloading (_currentCount, _maxCount, _currentProgress);

			yield return 0;
		}

		// The file counts as finished even after an error, so currentCount reaches maxCount once
		// every request ends.
		_callDownloading (++_currentCount, _maxCount, _currentProgress);

        // 다운 완료
        if (www.isDone && www.error == null) {
			byte[] downloaded = www.bytes;
			string downloadedHash = Encoder.EncodingMd5Bytes (downloaded);
			// A missing or different hash discards the bytes, so the file stays absent and the
			// next check queues it again.
			if (expectedHash == null || downloadedHash != expectedHash) {
				Debug.Log ("Dosen't match : " + filename + "  dlc hash : " + expectedHash + " download hash : " + downloadedHash);
				www = null;
				GC.Collect();
				yield break;
			}

			string filePath = string.Empty;
			filePath = string.Format (@"{0}/{1}.unity3d", dictionaryPath, filename);

			Debug.Log ("DownLoadComplete FileWrite :" + filePath);

			FileStream fs = new FileStream(filePath, FileMode.OpenOrCreate);
			BinaryWriter w = new BinaryWriter(fs);
			w.Write(downloaded);
			w.Flush();
			w.Close();
			fs.Close();
			www = null;
			GC.Collect();

			Debug.Log ("Success!");
        }
    }

	void DeleteLocalDLC(string filename) {
		Debug.Log ("DeleteLocalDLC : " + filename);

		string dictionaryPath = string.Empty;
		dictionaryPath = Application.persistentDataPath;

		string filePath = string.Format (@"{0}/{1}.unity3d", dictionaryPath, filename);

		File.Delete(filePath);
	}

	/// <summary>
	/// Resets check and download state for a new CheckDLCList run; cached bundles, base URL and
	/// version are kept and running coroutines are not stopped.
	/// </summary>
	public void ClearData() {
		_callCheckEnd = null;
		_callDownloading = null;
		_checkList.Clear ();
		_downloadList.Clear ();

		_currentCount = 0;
		_maxCount = 0;
		_currentProgress = 0;
	}

	CallCheckDLCEnd _callCheckEnd;
	CallDownloading _callDownloading;

	List<DownloadContents> _checkList = new List<DownloadContents>();
	List<DownloadContents> _downloadList = new List<DownloadContents>();
	int _currentCount;
	int _maxCount;
	float _currentProgress;

	// 받아와야할 contents manifeast.version
	string _assetBundleVersion = string.Empty;
	/// <summary>
	/// Loaded bundles, keyed by map name for Map and by ContentsType name otherwise.
	/// </summary>
	Dictionary<string, AssetBundle> _assetBundles = new Dictionary<string, AssetBundle>();
}
