/*
 * Shows the popup announcing that a map gate has opened, with the keys or friend pictures that
 * opened it. Instance creates it from the prefab and sets _gateIndex, which Start reads to fill
 * the key slots and title, and to show a coming-soon message for the last gate. The OK button
 * plays the map's gate-open animation for the next gate unless this is the last one. OK, close and
 * the Android back button all leave through ProcessClose, which slides the panel away and destroys
 * it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GlobalMapGateOpenController : SceneBehaviour
{
    private const string _prefabPath = "Prefabs/00_UI_New/UI_Popup_EpisodeOpen";

    private GatewayInfomation _gateInfo;

    // 오브젝트들
    private GameObject _tweenObject;

    private UIButton _okButton;

    private UIButton _closeButton;

    private UITexture[] _keyTextures = new UITexture[3];
    private UISprite[] _keySprites = new UISprite[3];

    /// <summary>
    /// Set by Instance before Start runs; indexes the user's gate list and shows as the gate number
    /// plus one.
    /// </summary>
    public int _gateIndex;
    
    #region Unity Function

    // Singleton.
    private static GlobalMapGateOpenController _instance = null;
    /// <summary>
    /// Adds the prefab under t and records it as the shared instance; a null parent returns null.
    /// </summary>
    public static GlobalMapGateOpenController Instance( Transform t, int gateIndex = 0 )
    {
        if( t == null ) {
            return null;
        }

        GameObject obj = SceneBehaviour.AddStaticChild( t, _prefabPath );
        GlobalMapGateOpenController openGate = obj.AddComponent<GlobalMapGateOpenController>();
        openGate._gateIndex = gateIndex;
        _instance = openGate;
        return openGate;
    }
    public static GlobalMapGateOpenController GetSharedInstance()
    {
        return _instance;
    }


    private void Awake()
    {
        _tweenObject = transform.FindChild( "TweenObject" ).gameObject;

        // Slots are named Key1 to Key3 under TweenObject/EarnKey.
        for (int i = 0; i < 3; i++) {
            string keyString = "Key" + ( i + 1 ).ToString();
            _keyTextures[i] = transform.FindChild( "TweenObject/EarnKey/" + keyString + "/Texture" ).GetComponent<UITexture>();
        }

        for (int i = 0; i < 3; i++) {
            string keyString = "Key" + ( i + 1 ).ToString();
            _keySprites[i] = transform.FindChild( "TweenObject/EarnKey/" + keyString + "/Sprite_Key" ).GetComponent<UISprite>();
        }

        _okButton = transform.FindChild( "TweenObject/Button_Ok" ).GetComponent<UIButton>();
        _closeButton = transform.FindChild( "TweenObject/Button_Close" ).GetComponent<UIButton>();
    }

    private void Start()
    {
        // Buttons are hooked in Start rather than Awake; both only need the references Awake
        // found.
        UIEventListener.Get( _okButton.gameObject).onClick += ProcessOkButton;
        UIEventListener.Get( _closeButton.gameObject).onClick += ProcessCloseButton;

        #region Android Back Button
        AndroidBackButtonManager.GetSharedInstance().SetBackButtonEvent( new AndroidBackButtonManager.VoidCallback( BackButtonEvent ) );
        #endregion

        // Turns the tk UI manager off while open; ProcessClose turns it back on.
        GlobalMainMenuManager.GetInstance().SetEnableTkUIManager( false );

        InitFriendList();        

        _gateInfo = UserInformationManager.GetSharedInstance().GetGateInfomation()[_gateIndex];
        transform.FindChild( "TweenObject/Popup/Label_Title" ).GetComponent<UILabel>().text = string.Format( TextManager.Instance.GetText( "GATE_POP_OPEN_TITLE" ), ( _gateIndex + 1 ) );

        // The last gate is the one whose number equals MaxStage() / 15; with 45 that is gate index
        // 2, and its text becomes the coming-soon message.
        if( _gateIndex + 1 == UserInformationManager.GetSharedInstance().MaxStage() / 15 ) {
            string comingSoonText = TextManager.Instance.GetText( "GATE_POP_OPEN_COMINGSOON" );
            transform.FindChild( "TweenObject/Popup/Sprite_ImgBg/Label_Txt" ).GetComponent<UILabel>().text = comingSoonText;
        }
        
        UISoundManager.GetShardInstance().PlayEffect( UISoundManager.SoundType.Popup );
    }

    private void Update()
    {
    }
    #endregion

    /// <summary>
    /// Reads the help list the same way as the countdown popup. It stops at the first entry of zero
    /// or less, shows a key icon for 1 or 2, and otherwise loads the picture of the friend whose
    /// user_idx is the entry minus 3.
    /// </summary>
    private void InitFriendList()
    {
        List<int> friendIndexList = UserInformationManager.GetSharedInstance().GetGateInfomation()[_gateIndex].GetHelpList();
        for (int i = 0; i < friendIndexList.Count; i++) {
            if( friendIndexList[i] <= 0 ) {
                break;
            }

            if( friendIndexList[i] == 1 || friendIndexList[i] == 2 ) {
                _keySprites[i].gameObject.SetActive( true );
            }
            else {
                Friend friendData = UserInformationManager.GetSharedInstance().GetGameFriendsList()
                    .Find( istype => istype.user_idx == ( friendIndexList[i] - 3 ).ToString() );

                if( friendData != null ) {
                    if( ( friendData.profileImgUrl != null ) && ( friendData.profileImgUrl.Length > 0 ) && ( friendData.profileImgUrl.Contains("???") == false ) && ( friendData.profileImgUrl.Contains( "false" ) == false ) ) {
                        _keyTextures[i].gameObject.SetActive( true );
                        WebPicController.GetSharedInstance().GetWebPic( friendData.profileImgUrl, _keyTextures[i] );
                    } else {
                    }
                }
            }
        }
    }

    private void ProcessOkButton( GameObject sender )
    {
        // The last gate has no next gate, so no animation is played for it.
        if( _gateIndex + 1 != ( UserInformationManager.GetSharedInstance().MaxStage() / 15 ) ) {
            GlobalMapViewController.GetSharedInstance().GateOpenAnimation( _gateIndex + 1 );
        }

        ProcessClose();
    }

    private void ProcessCloseButton( GameObject sender )
    {
        ProcessClose();
    }

    /// <summary>
    /// Shared exit for OK, close and back. It disables close, eases the panel 1000 units up over
    /// 0.3 seconds, destroys it when done, restores the tk UI manager and unhooks the back button.
    /// </summary>
    private void ProcessClose()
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

    private void EndCloseTween( System.Object sender )
    {
        Destroy( gameObject );
    }

    private void BackButtonEvent()
    {
        ProcessCloseButton( null );
    }
}
