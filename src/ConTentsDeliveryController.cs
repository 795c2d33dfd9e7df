/*
 * Shows a loading screen while asking the web server which downloadable content this game version
 * needs, then shows download progress and rotates loading tips. The Instance accessor builds the
 * screen from a prefab under the UI camera's parent. Awake finds the child widgets and loads the
 * tips, and Start resets the progress bar and sends the request. Each way of finishing (an empty
 * list, no download needed, or the last file counted) sets IsComplete. Update then waits one
 * second and passes the GameObject to the handler set through Init; if no handler is set by then,
 * nothing is called.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ConTentsDeliveryController : MonoBehaviour {
	enum DOWNLOAD_STATE { STATE_HASH_CHECK = 0, STATE_SERVER_CONNECT, STATE_FILE_DOWNLOAD };

	static ConTentsDeliveryController _instance;

	public static ConTentsDeliveryController Instance
	{
		get {
			if (_instance == null) {
				GameObject conTentsDeliveryObject = GameObject.Instantiate(Resources.Load("Prefabs/UI/Logo/CDN")) as GameObject;
				conTentsDeliveryObject.name = "ConTentsDeliveryController";
	
				// Error popups later open on transform.parent, which is this same UI parent.
				conTentsDeliveryObject.transform.parent = UICamera.mainCamera.transform.parent;
				conTentsDeliveryObject.transform.localScale = Vector3.one;

				_instance = conTentsDeliveryObject.AddComponent<ConTentsDeliveryController>();
			}
			return _instance;
		}
	}

	public UISlider _progressBar;
	public UILabel _percentLabel;
	public UILabel _progressLabel;
	public UILabel _tipLabel;

	public List<string> _tipList = new List<string>();

	bool IsComplete = false;

	/// <summary>
	/// Seconds since completion; once this reaches one second, Update calls the handler.
	/// </summary>
	float fcomplteDuration = 0f;

	int CurrentTipIndex = 0;
	/// <summary>
	/// Seconds since the last tip change; the tip changes after more than five.
	/// </summary>
	float fTipTimeDuration = 0f;

	Common.NVoidEventSetObjectHandler _hdr;

	void Awake()
	{
		StageTextScirptController.Instance.Init();
		_progressBar = transform.FindChild ("Progress/Progress Bar").GetComponent<UISlider>();
		_percentLabel = transform.FindChild("Progress/Label_Percent").GetComponent<UILabel>();
		_progressLabel = transform.FindChild("Progress/Label_Script").GetComponent<UILabel>();
		_tipLabel = transform.FindChild("Tip/Label_TipScript").GetComponent<UILabel>();

		TextManager.Instance.GetLoadingTipList(ref _tipList);
		_progressLabel.text = StageTextScirptController.Instance.GetTextIndex(17);
	}

	public void Init( Common.NVoidEventSetObjectHandler hdr ) {
		_hdr = hdr;
	}

	void Start()
	{
		_progressBar.value = 0f;
		// With int bounds the maximum is excluded, so the index is 0 to Count-1; with an empty
		// list it is 0 and the label is left unchanged.
		CurrentTipIndex = UnityEngine.Random.Range(0,_tipList.Count);
		if( _tipList.Count > 0 )
			_tipLabel.text = _tipList[CurrentTipIndex];

		CheckDownloadContents ();
	}

	private void CheckDownloadContents() {
		// 접속
		WebServerManagerInstance clientInstance = WebServerManagerInstance.Instance();

		WebServerManagerInstance.RequstDelegate request = delegate() {
			WebProtocol.ToServer.CheckDownloadContents base_param = new WebProtocol.ToServer.CheckDownloadContents();
			base_param._gameVersion = VersionManager.GetSharedInstance().GetVersion();			
			return base_param;
		};

		WebServerManagerInstance.ResponseDelegate response = delegate(WebProtocol.Response res) {
			WebProtocol.ToClient.CheckDownloadContents rec = res as WebProtocol.ToClient.CheckDownloadContents;			
			// Code 0 means success. Any other code goes to the error manager with
			// RetryCheckDownloadContents as its retry callback, and a generic error popup is shown
			// when the manager returns false.
			if (rec.code == 0) {
				if (rec._dlcList.Count == 0) {
					Complete();
				} else {
					DownloadContentsManager.GetSharedInstance().CheckDLCList(rec._dlcList, CallCheckDLCEnd, CallDownloading);
				}
			} else {
				if (WebProtocolErrorManager.ManagingWebWebProtocolError(transform.parent, rec.code, RetryCheckDownloadContents))
					return;
				PopUpController.InstanceUnknownError(transform.parent);
			}
		};
		// False means the request was not sent, so a network error popup offers a retry.
		if (!clientInstance.AsyncProcess (request, response)) {
			PopUpController.Instance(transform.parent, TextManager.Instance.GetText("ERR_POP_TITLE_NETWORK_ERROR"), StageTextScirptController.Instance.GetTextIndex(66), false, RetryCheckDownloadContents, false);
		}
	}

	/// <summary>
	/// The flag is ignored, so the callback always reruns the whole check.
	/// </summary>
	private void RetryCheckDownloadContents(bool isBool) {
		CheckDownloadContents ();
	}

	void Complete() {
		_percentLabel.text = "100%";
		_progressBar.value = 1.0f;

		_progressLabel.text = StageTextScirptController.Instance.GetTextIndex(17);

		IsComplete = true;
	}

	void CallCheckDLCEnd( bool needDownload ) {
		Debug.Log ("CallCheckDLCEnd : " + needDownload);
		// When a download is needed nothing happens here, and completion comes from
		// CallDownloading.
		if (needDownload) {
		} else {
			_percentLabel.text = "100%";
			_progressBar.value = 1.0f;

			_progressLabel.text = StageTextScirptController.Instance.GetTextIndex(17);

			IsComplete = true;
		}
	}

	void CallDownloading(int currentCount, int maxCount, float currentProgress ) {
		try {
			// currentProgress is a percentage, so 45.5 becomes 0.455 on the slider and "45%" on
			// the label after truncation.
			float progress = currentProgress * 0.01f;

			_progressBar.value = progress;
			_percentLabel.text = (int)(progress * 100) +  "%";
			_progressLabel.text = TextManager.Instance.GetTextFormat("NEW_RESOURCE_DOWN",currentCount,maxCount);
		
			// Completion is counted by files, so the last file's callback ends the screen whatever
			// the progress value is.
			if (currentCount == maxCount) {
				IsComplete = true;
			}
		}
		catch {
			// Any exception from these UI updates is caught and only printed.
			print("TimeOut");
		}

	}

	void Update() {

		if( IsComplete ) {
			fcomplteDuration += Time.deltaTime;
			if( fcomplteDuration >= 1f ) {
				// Clearing the flag makes the handler fire once; fcomplteDuration is not reset, so
				// a later completion fires on the next frame.
				IsComplete = false;

				if (_hdr != null) {
					_hdr (this.gameObject);
				}
			}
		}

		fTipTimeDuration += Time.deltaTime;
		if( fTipTimeDuration > 5f ) {
			fTipTimeDuration = 0f;
			if( _tipList.Count == 0 )
				return;
			// The index wraps around, so with three tips index 2 goes back to 0.
			CurrentTipIndex++;
			if( CurrentTipIndex >= _tipList.Count )
				CurrentTipIndex = 0;
			_tipLabel.text = _tipList[CurrentTipIndex];
		}

	}

}
