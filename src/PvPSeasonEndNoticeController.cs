/*
 * Shows a popup announcing the end of the PvP season, with the current first-ranked player's name,
 * key count, costume sprite and an optional downloaded profile picture. GetSharedInstance creates
 * the popup from a prefab under "UI Root" on first use, places its TweenObject child off-screen,
 * and attaches this component; Awake then caches the child widgets and slides the panel in.
 * Callers then call Init to fill the widgets from the PvP info in UserInformationManager. When a
 * picture URL is present, the image is fetched by a coroutine and WWWCallback swaps the default
 * sprite for the texture. Closing only deactivates the object, so the cached instance stays
 * non-null and GetSharedInstance returns it again.
 */
using UnityEngine;

public class PvPSeasonEndNoticeController : MonoBehaviour
{
	/// <summary>
	/// Set only when GetSharedInstance creates the popup and never cleared in this class.
	/// </summary>
	private static PvPSeasonEndNoticeController _instance;
	
	/// <summary>
	/// These fields hold a snapshot of the first-ranked player copied in Init; _1stCostumeIdx is
	/// matched against costume indices to pick the character sprite.
	/// </summary>
	private string _1stName;
	private string _1stPicUrl;
	private int _1stCostumeIdx;
	private int _1stKeys;

	private UILabel _userName;
	private UILabel _keyNum;
	private UILabel _seasonEndDate;
	private UILabel _seasonDday;
	
	private UITexture _userPic;	
	private UISprite _userCharacter;
	private UISprite _defaultPic;
	
	private UITexture _profilePicture;

	public static PvPSeasonEndNoticeController GetSharedInstance()
	{
		if (_instance == null) {
			GameObject newObj = Instantiate (Resources.Load ("Prefabs/02_UI_PVP/UI_PVP_SeasonEnd_Notice"))as GameObject;
			newObj.transform.parent = GameObject.Find ("UI Root").transform;
			newObj.transform.localScale = Vector3.one;
			// Starts the panel 1000 units above its resting point, so the ease started in Awake
			// slides it down to local zero.
			newObj.transform.FindChild("TweenObject").localPosition = new Vector3(0, 1000, 0);
			// Adding the component to the new object runs Awake, which looks up the child widgets,
			// so Init can only work after this returns.
			_instance = newObj.AddComponent<PvPSeasonEndNoticeController> ();
		}

		return _instance;
	}

	void Awake ()
	{
		Transform tweenTm = this.transform.FindChild ("TweenObject");

		UIEventListener.Get( tweenTm.FindChild( "Button_Close" ).gameObject ).onClick += ProcessCloseButton;

		// Eases TweenObject from the offset set in GetSharedInstance to local zero over 0.3
		// seconds.
		TweenManager.GetSharedInstance().PositionEase( this.transform.FindChild("TweenObject").gameObject, TweenManager.EaseType.EaseOutBack, Vector3.zero, 0.3f, true );

		_userName = tweenTm.FindChild("Rank").FindChild( "Label_UserName" ).GetComponent<UILabel>();
		_keyNum = tweenTm.FindChild("Rank").FindChild( "Label_KeyNum" ).GetComponent<UILabel>();
		_seasonEndDate = tweenTm.FindChild("Label_End_Num").GetComponent<UILabel>();
		_seasonDday = tweenTm.FindChild ("DayBg").FindChild ("Label_Day").GetComponent<UILabel> ();
		_userPic = tweenTm.FindChild( "Rank" ).FindChild( "Sprite_UserPicture" ).FindChild( "Texture" ).GetComponent<UITexture>();
		_defaultPic = tweenTm.FindChild( "Rank" ).FindChild( "Sprite_UserPicture" ).FindChild( "Sprite" ).GetComponent<UISprite>();
		_userCharacter = tweenTm.FindChild( "Rank" ).FindChild( "Sprite_Character" ).GetComponent<UISprite>();
	}
	
	public void Init()
	{
		_1stName = UserInformationManager.GetSharedInstance().GetPvpInfo().firstRankItem._name;
		_1stPicUrl = UserInformationManager.GetSharedInstance().GetPvpInfo().firstRankItem._picUrl;
		_1stCostumeIdx = UserInformationManager.GetSharedInstance().GetPvpInfo().firstRankItem._costumeType;
		_1stKeys = UserInformationManager.GetSharedInstance().GetPvpInfo().firstRankItem._starCount;
	
		// An empty URL skips the download and leaves the picture widgets as the prefab set them.
		if (_1stPicUrl.Length > 0)
			StartCoroutine (WWWRequest.RequestUrl (_1stPicUrl, null, null, WWWCallback));

		_userName.text = _1stName;
		_keyNum.text = _1stKeys.ToString();
		_seasonEndDate.text = UserInformationManager.GetSharedInstance().GetPvpInfo().GetSeasonEndTimeToString();
		// The remaining day count is appended after "D-"; for example, 3 days left shows "D-3".
		_seasonDday.text = "D-" + UserInformationManager.GetSharedInstance().GetPvpInfo().GetSeasonLeftDay();

		// Picks the costume whose index equals the first-ranked player's costume; its name doubles
		// as the sprite name.
		CostumeInfo costumeInfo = UserInformationManager.GetSharedInstance().GetCostumesInfo().Find(istype => { return istype.GetCostumeIndex() == _1stCostumeIdx; });

		_userCharacter.spriteName = costumeInfo.GetName();

		UISoundManager.GetShardInstance().PlayEffect (UISoundManager.SoundType.Popup);
	}

	void ProcessCloseButton( GameObject obj )
	{
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
		UISoundManager.GetShardInstance().PlayEffect (UISoundManager.SoundType.Popup);
		// Deactivating instead of destroying keeps _instance pointing at this popup for later
		// GetSharedInstance calls.
		gameObject.SetActive (false);
	}
		
	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}

	private void WWWCallback( WWW www )
	{
		try {
			// If the response, its texture or its bytes are missing, returns without touching the
			// widgets, so the default picture stays visible.
			if (null == www || null == www.texture || www.bytes.Length == 0) {
				return;
			}
			
			if (www.url.Length > 0) {
				// Shows the downloaded texture in place of the default sprite, which is hidden.
				this._userPic.gameObject.SetActive (true);
				this._userPic.mainTexture = www.texture;
				this._defaultPic.gameObject.SetActive (false);
				
				this._userPic.Update ();
			}							
		} catch (UnityException) {
		}
	}
}
