/*
 * Shows the countdown popup for a locked map gate: a 36-hour timer counted from the gate's
 * registration date, three key slots filled by friend help, and buttons to ask friends or spend
 * gems. Instance builds the prefab and calls Init, which fills the key slots from the gate's help
 * list. Update then runs UpdateTimer every frame; it formats the remaining time directly, or
 * through SumTime once a day or more has passed. Guests keep keys and the opened gate in local
 * saves; for logged-in players, 12-hour marks, expiry and gem purchases go to the server through
 * GetGatewayInfo and SendOpenEpisode. Closing slides the panel up and destroys the object.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GlobalMapGateController : SceneBehaviour
{
    public delegate void CallBuySuccess();
    private CallBuySuccess _callBuySuccess = null;

    /// <summary>
    /// Resource path that Instance loads through SceneBehaviour.AddStaticChild.
    /// </summary>
    private const string _prefabPath = "Prefabs/00_UI_New/UI_Epiosde";

    /// <summary>
    /// Number of key slots currently lit. Init recounts it from the help list, and UpdateGuestKey
    /// raises it by one per frame until it reaches the elapsed hours divided by 12.
    /// </summary>
    private int _gateKeyCount = 0;
    /// <summary>
    /// Gem cost of opening the gate at once; ProcessBuyButton sends the player to the gem shop when
    /// the wallet holds less than this.
    /// </summary>
    private int _gateKeyPrice = 10;

    /// <summary>
    /// Position in the user's gate list; every GetGateInfomation lookup here uses it, and the title
    /// shows it plus one.
    /// </summary>
    private int _gateIndex;

    /// <summary>
    /// Panel that slides in and out; Awake parks it 1000 units above the centre so Start can ease
    /// it down.
    /// </summary>
    private GameObject _tweenObject;

    private UIButton _closeButton;
    private UIButton _requestButton;
    private UIButton _buyButton;

    private UILabel _keyTimerLabel;

    private UILabel _titleLabel;

    /// <summary>
    /// Three friend-picture slots and three key icons, matched by position to the first three
    /// help-list entries.
    /// </summary>
    private UITexture[] _keyTextures = new UITexture[3];
    private UISprite[] _keySprites = new UISprite[3];

    private UIProgressBar _gaugeBar;

    // 타이머 변수
    int _resultHour = 0;
    /// <summary>
    /// Together with _resultHour, this holds the elapsed time last computed by UpdateTimer or
    /// SumTime. UpdateGuestKey and the 12-hour server check read it.
    /// </summary>
    int _resultMin = 0;
    int _resultSec = 0;

    // 36시간째 체크
    bool _isTimeZero = false;

    // 친구가 있는지
    bool _isFriendHelp = false;

    // 젬으로 해제되었는지
    bool _isOpenByRuby = false;
    // Singleton.
    private static GlobalMapGateController _instance = null;
    /// <summary>
    /// Adds the popup prefab under t, attaches this controller and initializes it for gateIndex,
    /// then records it as the shared instance. Init relies on the references Awake looks up, which
    /// Unity fills in during AddComponent when the object is active. A null parent returns null and
    /// creates nothing.
    /// </summary>
    public static GlobalMapGateController Instance( Transform t, int gateIndex = 0 )
    {
        if( t == null ) {
            return null;
        }

        GameObject obj = SceneBehaviour.AddStaticChild( t, _prefabPath );
        GlobalMapGateController gateScript = obj.AddComponent<GlobalMapGateController>();
        gateScript.Init( gateIndex );

        _instance = gateScript;

        return gateScript;
    }
    public static GlobalMapGateController GetSharedInstance()
    {
        return _instance;
    }

    #region Unity Function

    private void Awake()
    {
        _tweenObject = transform.FindChild( "TweenObject" ).gameObject;
        _closeButton = _tweenObject.transform.FindChild( "Button_Close" ).GetComponent<UIButton>();
        _requestButton = _tweenObject.transform.FindChild( "Button_Facebook" ).GetComponent<UIButton>();
        _buyButton = _tweenObject.transform.FindChild( "Button_Ruby" ).GetComponent<UIButton>();
        _keyTimerLabel = _tweenObject.transform.FindChild("Sprite_GaubgBg/Label_Time").GetComponent<UILabel>();

        // Starts off-screen above the centre; Start eases it into place and ProcessCloseButton
        // eases it back here.
        _tweenObject.transform.localPosition = new Vector3( 0.0f, 1000.0f, 0.0f );

        _titleLabel = _tweenObject.transform.FindChild("Popup/Label").GetComponent<UILabel>();

        // The gauge sprite gets a progress bar at run time, with the sprite itself as the
        // foreground; UpdateTimer sets its value from 0 to 1.
        _gaugeBar = _tweenObject.transform.FindChild("Sprite_GaubgBg/Sprite_Gauge").gameObject.AddComponent<UIProgressBar>();
        _gaugeBar.foregroundWidget = _tweenObject.transform.FindChild("Sprite_GaubgBg/Sprite_Gauge").GetComponent<UIWidget>();

        // Slots are named Sprite_Key_01 to Sprite_Key_03 under Key.
        for (int i = 0; i < 3; i++) {
            string keyString = "Sprite_Key_0" + ( i + 1 ).ToString();
            _keyTextures[i] = _tweenObject.transform.FindChild( "Key/" + keyString + "/Texture" ).GetComponent<UITexture>();
        }

        for (int i = 0; i < 3; i++) {
            string keyString = "Sprite_Key_0" + ( i + 1 ).ToString();
            _keySprites[i] = _tweenObject.transform.FindChild( "Key/" + keyString + "/Sprite_Key" ).GetComponent<UISprite>();
            // Key icons start hidden; Init and UpdateGuestKey show them as keys are earned.
            _keySprites[i].gameObject.SetActive( false );
        }

        UIEventListener.Get( _closeButton.gameObject).onClick += ProcessCloseButton;
        UIEventListener.Get( _requestButton.gameObject ).onClick += ProcessRequestButton;
        UIEventListener.Get( _buyButton.gameObject ).onClick += ProcessBuyButton;
    }
    
    private void Start()
    {
        // Eases the panel from its parked position to the centre over 0.3 seconds.
        TweenManager.GetSharedInstance().PositionEase( _tweenObject, 
                                                TweenManager.EaseType.EaseOutBack, 
                                                Vector3.zero, 
                                                0.3f, 
                                                true );

        UISoundManager.GetShardInstance().PlayEffect( UISoundManager.SoundType.Popup );

        #region Android Back Button
        // Routes the Android back button to the close flow; ProcessCloseButton removes this
        // handler again.
        AndroidBackButtonManager.GetSharedInstance().SetBackButtonEvent( new AndroidBackButtonManager.VoidCallback( BackButtonEvent ) );
        #endregion
        // Turns the tk UI manager off while the popup is open; closing turns it back on.
        GlobalMainMenuManager.GetInstance().SetEnableTkUIManager( false );
    }
    
    private void Update()
    {
        // Runs every frame so the label and gauge follow the clock.
        UpdateTimer();

        // Guests have no server, so keys earned by elapsed time are worked out and saved locally.
        if( UserInformationManager.GetSharedInstance().GetIsGuestMode() ) {
            UpdateGuestKey();
        }
    }
    #endregion

    /// <summary>
    /// Fills the key slots from the gate's help list and draws the timer once. The list is read in
    /// order and stops at the first entry of zero or less. An entry of 1 or 2 lights a key icon and
    /// counts toward _gateKeyCount; any larger value names a game friend whose user_idx is that
    /// value minus 3, so 45 looks for friend 42. A found friend marks the gate as friend-helped,
    /// whether or not a picture loads.
    /// </summary>
    public void Init( int index )
    {
        _gateIndex = index;
        // Reset because the GetGatewayInfo response calls Init again to redraw from refreshed
        // data.
        _gateKeyCount = 0;

        _titleLabel.text = string.Format( TextManager.Instance.GetText( "GATE_POP_TITLE" ), ( index + 1 ) );

        List<int> friendIndexList = UserInformationManager.GetSharedInstance().GetGateInfomation()[_gateIndex].GetHelpList();
        for (int i = 0; i < friendIndexList.Count; i++) {
            if( friendIndexList[i] <= 0 ) {
                break;
            }

            if( friendIndexList[i] == 1 || friendIndexList[i] == 2 ) {
                _keySprites[i].gameObject.SetActive( true  );
                _gateKeyCount++;
            }
            else {
                Friend friendData = UserInformationManager.GetSharedInstance().GetGameFriendsList().Find
                    (
                        istype => istype.user_idx == ( friendIndexList[i] - 3 ).ToString()
                    );
                        
                if( friendData != null ) {

                    // A picture is loaded only for a non-empty URL that contains neither of the
                    // two markers checked here.
                    if( ( friendData.profileImgUrl != null ) && ( friendData.profileImgUrl.Length > 0 ) && ( friendData.profileImgUrl.Contains("???") == false) && ( friendData.profileImgUrl.Contains("false") == false ) ) {
                        _keyTextures[i].gameObject.SetActive( true );
                        WebPicController.GetSharedInstance().GetWebPic( friendData.profileImgUrl, _keyTextures[i] );
                    }
                    else {

                    }

                    // Friend help blocks the 12-hour server polls in UpdateTimer and the expiry
                    // actions in SumTime.
                    _isFriendHelp = true;
                }
            }
        }

        _keyTimerLabel.text = "36:00:00";
        UpdateTimer();
    }

    /// <summary>
    /// Works out the time elapsed since the gate's registration and shows what remains of 36 hours.
    /// Guests compare against DateTime.Now and logged-in players against DateTime.UtcNow.
    /// </summary>
    private void UpdateTimer()
    {
        GatewayInfomation currentGateInfo = UserInformationManager.GetSharedInstance().GetGateInfomation()[_gateIndex];

        TimeSpan ts;

        bool isUtc = false;
        if( UserInformationManager.GetSharedInstance().GetIsGuestMode() ) {
           DateTime currentTime = DateTime.Now;
           ts = currentTime - currentGateInfo.GetRegDate();
        }
        else {
            DateTime currentTime = DateTime.UtcNow;
            ts = currentTime - currentGateInfo.GetRegDate();
            isUtc = true;
        }
        
        int day = ts.Days;
        // Within the first day, the label shows 35:59:59 minus the elapsed parts. For example,
        // 10h20m30s elapsed shows 25:39:29 and a gauge of 10/36.
        if( day == 0 ) {
            _keyTimerLabel.text = string.Format( "{0:0#}", 35 - ts.Hours ) + ":" + string.Format( "{0:0#}", 59 - ts.Minutes ) + ":" + string.Format( "{0:0#}", 59 - ts.Seconds );
            _gaugeBar.value = (float)ts.Hours / 36;

            _resultHour = ts.Hours;
            _resultMin = ts.Minutes;
            _resultSec = ts.Seconds;
        } else if( day == 1 ) {

            DateTime maxTime = DateTime.Parse( "23:59:59" );

            // On day one, SumTime adds 23:59:59 to the span's hours, minutes and seconds part and
            // formats the total the same way.
            SumTime( ts.Hours, ts.Minutes, ts.Seconds, maxTime.Hour, maxTime.Minute, maxTime.Second, 1 );            
        } else if(day == 2) {

            DateTime maxTime = DateTime.Parse( "23:59:59" );

            // On day two, the same sum gets another 24 hours inside SumTime.
            SumTime( ts.Hours, ts.Minutes, ts.Seconds, maxTime.Hour, maxTime.Minute, maxTime.Second, 2 );            
        }
        else {
            // Three or more days is past the limit, so the timer reads zero. A guest's gate is
            // saved as opened with all three keys, the open popup is shown, and this popup is
            // destroyed at once without the close tween.
            _keyTimerLabel.text = string.Format( "{0:0#}", 0 ) + ":" + string.Format( "{0:0#}", 0 ) + ":" + string.Format( "{0:0#}", 0 );
            _gaugeBar.value = 1.0f;

            if( UserInformationManager.GetSharedInstance().GetIsGuestMode() ) {
                UserSaveDataManager.Instance.SaveGatewayOpen( _gateIndex, "1", "1", "1" );
                GlobalMapGateOpenController.Instance( UICamera.mainCamera.transform, _gateIndex );
                EndCloseTween( null );
            }
        }

        // 웹서버 요청
        if( !UserInformationManager.GetSharedInstance().GetIsGuestMode() && _resultHour > 0 ) {
            // Logged-in players without friend help poll the server whenever the stored elapsed
            // time is an exact multiple of 12 hours. The 36-hour poll also sets _isTimeZero, so
            // the response treats the gate as expired.
            if( _resultHour % 12 == 0 && !_isFriendHelp && !_isTimeZero && _resultMin == 0 && _resultSec == 0 ) {
                GetGatewayInfo();

                if( _resultHour == 36 ) {
                    _isTimeZero = true;
                }
            }
        }
    }

    /// <summary>
    /// Adds two clock readings, carrying seconds into minutes and minutes into hours, and adds 24
    /// hours when days is 2; it then draws the countdown from the total. Example: 2:30:45 plus
    /// 23:59:59 gives seconds 104, which becomes 44 carry 1; minutes 90, which becomes 30 carry 1;
    /// and hours 26. The label reads 09:29:15 and the gauge 26/36.
    /// </summary>
    private void SumTime( int hour1, int min1, int sec1, int hour2, int min2, int sec2, int days )
    {
        int resultHour = hour1 + hour2;
        int resultMin = min1 + min2;
        int resultSec = sec1 + sec2;

        if( resultSec >= 60 ) {
            resultMin = resultMin + ( resultSec / 60 );
            resultSec = resultSec % 60;
        }

        if( resultMin >= 60 ) {
            resultHour = resultHour + ( resultMin / 60 );
            resultMin = resultMin % 60;
        }

        if( days == 2 ) {
            resultHour += 24;
        }

        if( resultHour < 36 ) {
            _keyTimerLabel.text = string.Format( "{0:0#}", 35 - resultHour ) + ":" + string.Format( "{0:0#}", 59 - resultMin ) + ":" + string.Format( "{0:0#}", 59 - resultSec );
            _gaugeBar.value = (float)resultHour / 36;
        }
        else {
            // At 36 hours or more the timer reads zero. A logged-in player without friend help
            // asks the server once, guarded by _isTimeZero. A guest without friend help saves the
            // gate as opened, shows the open popup and destroys this one.
            _keyTimerLabel.text = string.Format( "{0:0#}", 0 ) + ":" + string.Format( "{0:0#}", 0 ) + ":" + string.Format( "{0:0#}", 0 );
            _gaugeBar.value = 1.0f;

            if( UserInformationManager.GetSharedInstance().GetIsGuestMode() == false && !_isFriendHelp && !_isTimeZero ) {
                _isTimeZero = true;
                GetGatewayInfo();
            } else if( UserInformationManager.GetSharedInstance().GetIsGuestMode() && !_isFriendHelp && !_isTimeZero ) {
                UserSaveDataManager.Instance.SaveGatewayOpen( _gateIndex, "1", "1", "1" );
                GlobalMapGateOpenController.Instance( UICamera.mainCamera.transform, _gateIndex );
                EndCloseTween( null );
            }
        }

        // Stored so UpdateGuestKey and the 12-hour server check in UpdateTimer use the summed
        // time.
        _resultHour = resultHour;
        _resultMin = resultMin;
        _resultSec = resultSec;
    }

    /// <summary>
    /// Grants one key per 12 elapsed hours, at most one key per frame. When the elapsed hours
    /// divided by 12 exceed the keys shown, the count grows by one, that many leading slots are
    /// marked "1" and shown, and all three flags are saved. For example, 25 hours with no keys
    /// yields one key this frame and a second on the next.
    /// </summary>
    private void UpdateGuestKey()
    {
        if( _gateKeyCount < ( _resultHour / 12 ) ) {
            string[] keyList = new string[3];
            for (int i = 0; i < 3; i++) {
                keyList[i] = "0";
            }

            _gateKeyCount++;
            for (int i = 0; i < _gateKeyCount; i++) {
                keyList[i] = "1";
                _keySprites[i].gameObject.SetActive( true );
            }

            UserSaveDataManager.Instance.SaveGatewayOpen( _gateIndex, keyList[0], keyList[1], keyList[2] );
        }
    }

    /// <summary>
    /// Logged-in players get the friend key-request popup; guests are asked to log in, and OnLogin
    /// handles the answer.
    /// </summary>
    public void ProcessRequestButton( GameObject sender )
    {
        if( UserInformationManager.GetSharedInstance().GetIsGuestMode() == false ) {
            GlobalKeyRequestController.Instance( transform, _gateIndex );
        }
        else {
            PopUpController.Instance( transform.parent, 
                                                    TextManager.Instance.GetText( "REQUIRE_LOGIN_TITLE" ),
                                                    TextManager.Instance.GetText( "REQUIRE_LOGIN_TEXT" ), true, OnLogin, false );
        }
    }

    private void OnLogin( bool isDone )
    {
        // Accepting sends the player to the title scene to log in; declining disables the tk UI
        // manager again, since this popup stays open.
        if( isDone ) {
            LoadingSceneManager.GetSharedInstance().LoadingScene( SceneType.Title, SceneType.Title );
        }
        else {
            GlobalMainMenuManager.GetInstance().SetEnableTkUIManager( false );
        }
    }

    public void ProcessBuyButton( GameObject sender )
    {
        // Buying needs at least _gateKeyPrice gems; otherwise the gem shop opens unless one is
        // already showing.
        if( _gateKeyPrice > UserInformationManager.GetSharedInstance().GetWallet().GetGem() ) {
            UISoundManager.GetShardInstance().PlayEffect( UISoundManager.SoundType.Button );

            if( GlobalGoodShopController.GetSharedInstance() == null ) {
                GlobalGoodShopController.Instance( UICamera.mainCamera.transform, GlobalGoodShopController.GlobalGoodShopType.Gem, 0 );
            }
        } else {
            // Makes the later GetGatewayInfo response check the help list and show the open popup,
            // instead of redrawing this one.
            _isOpenByRuby = true;
            UISoundManager.GetShardInstance().PlayEffect( UISoundManager.SoundType.Button );

            // Guests deduct the gems and save the open gate locally, then close this popup and
            // show the open popup right away.
            if( UserInformationManager.GetSharedInstance().GetIsGuestMode() ) {
                UserInformationManager.GetSharedInstance().GetWallet().AddGoods( Common.WalletItemType.Gem, -10 );
                UserSaveDataManager.Instance.SaveWallet();

                if( GlobalTopGoodController.GetInstance() != null ) {
                    GlobalTopGoodController.GetInstance().UpdateMoney();
                }

                UserSaveDataManager.Instance.SaveGatewayOpen( _gateIndex, "1", "1", "1" );

                if (GlobalMainMenuManager.GetInstance() != null) {
                    GlobalMainMenuManager.GetInstance().SetEnableTkUIManager( false );
                }

                ProcessCloseButton( null );
                GlobalMapGateOpenController.Instance( UICamera.mainCamera.transform, _gateIndex );
            } else {
                // Logged-in players deduct locally and ask the server to open the episode; a
                // successful response leads to GetGatewayInfo.
                UserInformationManager.GetSharedInstance().GetWallet().AddGoods( Common.WalletItemType.Gem, -10 );
                UserSaveDataManager.Instance.SaveWallet();

                if( GlobalTopGoodController.GetInstance() != null ) {
                    GlobalTopGoodController.GetInstance().UpdateMoney();
                }

                if (GlobalMainMenuManager.GetInstance() != null) {
                    GlobalMainMenuManager.GetInstance().SetEnableTkUIManager( false );
                }

                SendOpenEpisode( 2 );
            }
        }
    }
    
    /// <summary>
    /// Plays the sounds and disables the close button so it cannot fire twice. It eases the panel
    /// back 1000 units up over 0.3 seconds and destroys it in EndCloseTween. Meanwhile it
    /// re-enables the tk UI manager and unhooks the back button.
    /// </summary>
    public void ProcessCloseButton( GameObject sender )
    {
        UISoundManager.GetShardInstance().PlayEffect( UISoundManager.SoundType.Button );
        _closeButton.isEnabled = false;

        TweenManager.GetSharedInstance().PositionEase( _tweenObject, 
                                                TweenManager.EaseType.EaseInBack, 
                                                new Vector3( 0.0f, 1000.0f, 0.0f ), 0.3f, 
                                                true, EndCloseTween );

        UISoundManager.GetShardInstance().PlayEffect( UISoundManager.SoundType.Popup );

        if (GlobalMainMenuManager.GetInstance() != null) {
            GlobalMainMenuManager.GetInstance().SetEnableTkUIManager( true );
        }

        #region Android Back Button
        AndroidBackButtonManager.GetSharedInstance().RemoveBackButtonEvent( new AndroidBackButtonManager.VoidCallback( BackButtonEvent ) );
        #endregion
    }

    /// <summary>
    /// Used as the close tween's completion callback, and called directly when the gate opens.
    /// </summary>
    private void EndCloseTween( System.Object sender )
    {
        Destroy( gameObject );
    }

    private void BackButtonEvent()
    {
        ProcessCloseButton( null );
    }


    /// <summary>
    /// Sends the open-episode request with openIndex as its type. A response code of 0 refreshes
    /// gate info and cancels the gate-opened local notification; other codes are not acted on here.
    /// </summary>
    private void SendOpenEpisode(int openIndex)
    {
                WebServerManagerInstance wsManager = WebServerManagerInstance.Instance();

        WebServerManagerInstance.RequstDelegate rDele = () =>
        {
            var pro = new WebProtocol.ToServer.SendOpenEpisode()
            {
                type = openIndex,
            };

            return pro;
        };

        WebServerManagerInstance.ResponseDelegate resDele = ( WebProtocol.Response res ) =>
        {
            WebProtocol.ToClient.SendOpenEpisode pro = res as WebProtocol.ToClient.SendOpenEpisode;
            
            if (pro.code == 0) {
                GetGatewayInfo();
                LocalNotificationManager.GetSharedInstance().RemoveLocalNotification( LocalNotificationManager.LocalNotificationID.GateOpened );
            }
            else {

            }
        };

        bool isRequest = wsManager.AsyncProcess( rDele, resDele );

        if( !isRequest ) {
        }
    }

    /// <summary>
    /// Asks the server for current gate info. On success, if the timer expired or gems were spent,
    /// the open popup appears only when all three help-list entries are non-zero; otherwise Init
    /// redraws this popup. Errors go to WebProtocolErrorManager with RetryGetGatewayInfo as the
    /// retry, or to an unknown-error popup when the manager does not handle the code.
    /// </summary>
    private void GetGatewayInfo()
    {
        WebServerManagerInstance wsManager = WebServerManagerInstance.Instance();

        WebServerManagerInstance.RequstDelegate rDele = () =>
        {
            var pro = new WebProtocol.ToServer.GetGatewayInfo()
            {
                
            };

            return pro;
        };

        WebServerManagerInstance.ResponseDelegate resDele = ( WebProtocol.Response res ) =>
        {
            WebProtocol.ToClient.GetGatewayInfo pro = res as WebProtocol.ToClient.GetGatewayInfo;

            if (pro.code == 0) {
                if( _isTimeZero || _isOpenByRuby ) {

                    List<int> helpList = UserInformationManager.GetSharedInstance().GetGateInfomation()[_gateIndex].GetHelpList();
                    if( helpList[0] != 0 && helpList[1] != 0 && helpList[2] != 0 ) {
                        GlobalMapGateOpenController.Instance( UICamera.mainCamera.transform, _gateIndex );
                        EndCloseTween( null );
                    }
                }
                else {
                    Init( _gateIndex );
                }
            }
            else {
                if(WebProtocolErrorManager.ManagingWebWebProtocolError( transform.parent, pro.code, RetryGetGatewayInfo ) ) {
                }
                else {
                    PopUpController.InstanceUnknownError( transform.parent );
                }
            }
        };

        bool isRequest = wsManager.AsyncProcess( rDele, resDele );

        if( !isRequest ) {
        }
    }

    /// <summary>
    /// Adapts GetGatewayInfo to the error manager's bool callback; the flag is not used.
    /// </summary>
    private void RetryGetGatewayInfo( bool isBool )
    {
        GetGatewayInfo();
    }
}
