/*
 * Shows a popup that lists game friends from UserInformationManager so the player can ask the
 * checked friends for hearts. Awake builds one hidden GlobalFriendHeartRequestItem per eligible
 * friend into GameFrienditemList. Start shows those items, lays them out and slides the panel in,
 * and the scroll panel is only enabled one second later by a coroutine. Sending makes one server
 * request per checked friend and then rebuilds the whole list. The isAllCheckBox flag drives both
 * the all-select sprite and the check state of every item, and closing eases the panel off-screen
 * before the object is destroyed.
 */
using UnityEngine;
using System.Collections;

public class GlobalHeartRequestController : SceneBehaviour
{
	public GlobalHeartRequestController() { }

	private const string _rootPrefabPath = "Prefabs/00_UI_New/UI_HeartRequest";
	private const string _scrollviewItemPath = "Prefabs/01_UI_Item/Item_Friends";

	private UIButton _ButtonSend;
	private UIButton _CloseButton;
	private UIButton _InviteButton;
	private UIButton _AllFriendCheckButton;

	private UIScrollView _FriendListScrollView;

	private GameObject _TweenObject;
	private GameObject _BackgroundObject;

	private bool isAllCheckBox = false;

	System.Collections.Generic.List<GlobalFriendHeartRequestItem> GameFrienditemList = new System.Collections.Generic.List<GlobalFriendHeartRequestItem>();

	private static GlobalHeartRequestController _instance = null;
	/// <summary>
	/// With a null transform this only returns the current instance, which may be null. Otherwise
	/// it creates the popup under t on the first call and returns that same instance on later
	/// calls.
	/// </summary>
	public static GlobalHeartRequestController Instance( Transform t = null )
	{
		if( t == null )
		{
			return _instance;
		}

		if( _instance == null )
		{
			_instance = (AddStaticChild( t, _rootPrefabPath )).AddComponent<GlobalHeartRequestController>();
		}

		return _instance;
	}

	public static GlobalHeartRequestController GetSharedInstance()
	{
		return _instance;
	}
	
	void Awake()
	{
		_BackgroundObject = transform.FindChild( "Background" ).gameObject;
		_TweenObject = transform.FindChild( "TweenObject" ).gameObject;
		// Starts 1000 units above the centre so that Start can ease it down to zero.
		_TweenObject.transform.localPosition = new Vector3(0f, 1000f, 0f);

		_ButtonSend = _TweenObject.transform.FindChild( "Button_SendHeart" ).GetComponent<UIButton>();
		_CloseButton = _TweenObject.transform.FindChild( "Button_Close" ).GetComponent<UIButton>();
		_InviteButton = _TweenObject.transform.FindChild( "Button_Invite" ).GetComponent<UIButton>();
		_AllFriendCheckButton = _TweenObject.transform.FindChild( "Button_AllSelect" ).GetComponent<UIButton>();

		_FriendListScrollView = _TweenObject.transform.FindChild( "Scroll View" ).GetComponent<UIScrollView>();
		UIEventListener.Get( _AllFriendCheckButton.gameObject ).onClick += ProcessAllCheckButton;
		UIEventListener.Get( _CloseButton.gameObject ).onClick += ProcessCloseButton;
		UIEventListener.Get(_ButtonSend.gameObject).onClick += ProcessHeartSend;
		UIEventListener.Get(_InviteButton.gameObject).onClick += ProcessInviteFriend;

		// The scroll panel stays disabled until DelayScrollView turns it on one second after
		// Start.
		UIPanel panel = _FriendListScrollView.GetComponent<UIPanel>();
		panel.enabled = false;

		// Items are created inactive here, and FriendListSetting in Start activates and positions
		// them.
		InitFriendAllListSetting();

		_TweenObject.transform.FindChild( "Popup/Label_Title" ).GetComponent<UILabel>().text = TextManager.Instance.GetText( "HEARTSHOP_REQUEST_TITLE" );
		_ButtonSend.transform.FindChild("Label").GetComponent<UILabel>().text = TextManager.Instance.GetText( "HEARTSHOP_REQUEST_SEND" );
	}

	void Start()
	{
		FriendListSetting( true );
		CheckBoxSetting( isAllCheckBox );
		TweenManager.GetSharedInstance().PositionEase( _TweenObject, TweenManager.EaseType.EaseOutBack, Vector3.zero, 0.3f, true, null, null );

		UISoundManager.GetShardInstance().PlayEffect( UISoundManager.SoundType.Popup );

		AndroidBackButtonManager.GetSharedInstance().SetBackButtonEvent( BackButtonEvent );
	}

	void ProcessHeartSend(GameObject obj)
	{
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);

		int SendCount = 0;
		// Each checked item is unchecked, marked as requested and given its own server call, so
		// three checked friends produce three separate requests and a SendCount of 3.
		for (int ii = 0; ii < GameFrienditemList.Count; ii++)
		{
			if (GameFrienditemList[ii].GetIsFriendCheck())
			{
				GameFrienditemList [ii].SetCheck (false);
				GameFrienditemList [ii].SetDoneRequest ();
				ProcessSendWebServer (GameFrienditemList [ii].GetFriendUserIdx ());
				SendCount++;
			}
		}
		if (SendCount > 0)
		{
			// The list is rebuilt only when at least one request went out.
			// InitFriendAllListSetting leaves out friends whose isRequestHeart is true.
			RefreshFriendList();

			// If all-select was on, toggling it here turns it off and unchecks every rebuilt item.
			if(isAllCheckBox)
			{
				ProcessAllCheckButton( null );
			}
		}
	}

	void ProcessInviteFriend( GameObject obj )
	{
		UISoundManager.GetShardInstance().PlayEffect( UISoundManager.SoundType.Button );

		FaceBookController.GetSharedInstance().FriendGameInvite(string.Empty, true);
	}

	void ProcessSendWebServer(string user_idx)
	{
		WebServerManagerInstance webServerIns = WebServerManagerInstance.Instance();
		// The manager runs this delegate to build the payload, and user_idx is captured from this
		// call.
		WebServerManagerInstance.RequstDelegate requstDelegate = delegate ()
		{
			WebProtocol.ToServer.SendToRequsetHeart toServer = new WebProtocol.ToServer.SendToRequsetHeart();

			print("USERINDEX:: " + user_idx);
			toServer.target_idx = user_idx;
			return toServer;
		};

		WebServerManagerInstance.ResponseDelegate responseDelegate = delegate (WebProtocol.Response res)
		{
			WebProtocol.ToClient.SendToRequsetHeart response = res as WebProtocol.ToClient.SendToRequsetHeart;

			// Any non-zero code destroys the popup at once, without the close tween. The error
			// goes to WebProtocolErrorManager first and falls back to the unknown-error popup if
			// that manager does not handle it. A zero code does nothing more.
			if (response.code != 0)
			{
				EndCloseTween(null);
				if (WebProtocolErrorManager.ManagingWebWebProtocolError(transform.parent, response.code))
				{
					return;
				}
								
				PopUpController.InstanceUnknownError( transform.parent );
			}
		};

		webServerIns.AsyncProcess(requstDelegate, responseDelegate);
	}

	/// <summary>
	/// isAll is not read. The method activates and lays out the items, then starts the delayed
	/// panel enable.
	/// </summary>
	void FriendListSetting( bool isAll )
	{
		GameFriendListSetting();

		StartCoroutine( DelayScrollView() );
	}

	IEnumerator DelayScrollView()
	{
		yield return new WaitForSeconds( 1f );

		UIPanel panel = _FriendListScrollView.GetComponent<UIPanel>();
		panel.enabled = true;
	}

	void InitFriendAllListSetting()
	{
		Debug.Log ("friends : " + UserInformationManager.GetSharedInstance().GetGameFriendsList().Count);

		System.Collections.Generic.List<Friend> FrienditemList = UserInformationManager.GetSharedInstance().GetGameFriendsList();

		// Items from an earlier build are deleted first so that rows are never doubled.
		if( GameFrienditemList.Count != 0 ){
			for(int ii = 0; ii < GameFrienditemList.Count ; ii ++)
			{
				GameFrienditemList[ii].Delete();
			}
			GameFrienditemList.Clear();
		}

		for( int i = 0; i < FrienditemList.Count; ++i )
		{
			// A friend already flagged isRequestHeart gets no row.
			if( FrienditemList[i].isRequestHeart == true )
				continue;

			GameObject scrollviewitem = ( GameObject )GameObject.Instantiate( Resources.Load( _scrollviewItemPath ) );
			scrollviewitem.transform.parent = _FriendListScrollView.transform;
			scrollviewitem.transform.localScale = Vector3.one;
			// The name keeps the source index i, so skipped friends leave gaps.
			// GameFriendListSetting later renames each row by its list position.
			scrollviewitem.name = "Friend_" + i;

			GlobalFriendHeartRequestItem friend = scrollviewitem.AddComponent<GlobalFriendHeartRequestItem>();
	

			Friend fFriend = new Friend();
			fFriend = FrienditemList [i];
			fFriend.friendFriendNickName = FrienditemList [i].friendFriendNickName;
			fFriend.profileImgUrl        = FrienditemList [i].profileImgUrl;

			friend.Init("request");
			friend.SetFriend(fFriend, i, false, false );
			scrollviewitem.SetActive( false );
			GameFrienditemList.Add( friend );
		}
	}

	void GameFriendListSetting()
	{

		if( GameFrienditemList.Count == 0 )
			return;

		for( int ii = 0; ii < GameFrienditemList.Count; ii++ )
		{
			GameObject scrollviewitem = GameFrienditemList[ii].gameObject;
			scrollviewitem.SetActive( true );
			scrollviewitem.transform.parent = _FriendListScrollView.transform;
			scrollviewitem.transform.localScale = Vector3.one;
			scrollviewitem.name = "Friend_" + ii;

			GlobalFriendHeartRequestItem friend = GameFrienditemList[ ii ];
			friend.Refresh();

			// Rows step down 100 units from y=268: row 0 sits at 268, row 1 at 168 and row 3 at
			// -32.
			if( ii == 0 )
				scrollviewitem.transform.SetLocalPosition( 0f, 268f, 0f );
			else 
				scrollviewitem.transform.SetLocalPosition( 0f, 268f - 100f * ( float )ii, 0f );
				
		}
	}

	void ProcessAllCheckButton( GameObject obj )
	{
		isAllCheckBox = !isAllCheckBox;
		CheckBoxSetting( isAllCheckBox );
	}


	public bool GetIsAllCheckBox() {
		return isAllCheckBox;
	}

	/// <summary>
	/// Clears all-select and shows the off sprite without touching the check state of the items.
	/// </summary>
	public void UnAllCheckBox() {
		isAllCheckBox = false;
		if (!isAllCheckBox)
		{
			_AllFriendCheckButton.normalSprite = "ic_checkbox_off";
		}
		else
		{
			_AllFriendCheckButton.normalSprite = "ic_checkbox_on";
		}
	}
	/// <summary>
	/// The sprite follows the isAllCheckBox field, while the items take isToggle. Every current
	/// caller passes that same field.
	/// </summary>
	void CheckBoxSetting( bool isToggle )
	{
		if( !isAllCheckBox )
		{
			_AllFriendCheckButton.normalSprite = "ic_checkbox_off";
		}
		else
		{
			_AllFriendCheckButton.normalSprite = "ic_checkbox_on";
		}

		for( int ii = 0; ii < GameFrienditemList.Count; ii ++ )
		{
			GameFrienditemList [ii].SetCheck (isToggle);
		}
	}

	public void ProcessCloseButton( GameObject sender )
	{
		UISoundManager.GetShardInstance().PlayEffect( UISoundManager.SoundType.Button );

		// Disabled so that repeated taps cannot start a second close tween.
		_CloseButton.isEnabled = false;
		// Eases up to y=1000 over 0.3 seconds, after which EndCloseTween destroys the popup.
		TweenManager.GetSharedInstance().PositionEase( _TweenObject, TweenManager.EaseType.EaseInBack, new Vector3(0f, 1000f, 0f), 0.3f, true, new EventHandler( EndCloseTween ), null );
		UISoundManager.GetShardInstance().PlayEffect( UISoundManager.SoundType.Popup );

		AndroidBackButtonManager.GetSharedInstance().RemoveBackButtonEvent( BackButtonEvent );
	}

	void EndCloseTween( object sender )
	{
		Destroy( gameObject );
	}

	/// <summary>
	/// Registered with the Android back-button manager in Start and removed in ProcessCloseButton.
	/// </summary>
	void BackButtonEvent()
	{
		ProcessCloseButton( null );
	}

	void Update()
	{
	}

	/// <summary>
	/// Deletes every item, rebuilds the list from the friend data and lays it out again. The
	/// coroutine enables the panel once more after one second.
	/// </summary>
	void RefreshFriendList()
	{
		for( int ii = 0; ii < GameFrienditemList.Count; ii++ )
		{
			GameFrienditemList[ii].Delete();
		}
		GameFrienditemList.Clear();

		InitFriendAllListSetting();
		FriendListSetting( true );
	}
}
