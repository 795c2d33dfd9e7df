/*
 * Drives one stage button on the world map: its number label, sprite, stars, and whether a tap
 * opens the stage. StateRefresh picks the look from the user's clear records, the highest stage
 * and the last cleared index, then locks any stage behind an unopened gate. Every 15th stage is
 * drawn as a boss. For logged-in players, Start also places the picture of a friend who has
 * reached this stage, loaded through a WWW request. A tap on a playable button opens the ready
 * popup for the 1-based stage number.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlobalMapStageButton : MonoBehaviour
{
    /// <summary>
    /// Zero-based stage index; SetStageIndex converts it from the 1-based number.
    /// </summary>
    public int _stageIndex;

    private tk2dUIItem uiItem;
    private tk2dTextMesh _txtMeshLabel;
    private tk2dSprite _tkSprite;

    // 읽을 수 있는지
    private bool isPlay;

    private tk2dSpriteFromTexture _friendPicture;
    private BoxCollider boxcollder;

    private string _picturePrefabPath = "Prefabs/00_UI_New/Stage_UserPicture_Friend";

    private void Awake()
    {
        uiItem = GetComponent<tk2dUIItem>();
        _tkSprite = GetComponent<tk2dSprite>();
        _txtMeshLabel = transform.FindChild( "TextLabel" ).GetComponent<tk2dTextMesh>();

        // Taps go to ButtonClick, which ignores them unless StateRefresh set isPlay.
        uiItem.OnClick += ButtonClick;

        boxcollder = GetComponent<BoxCollider>();
    }
    private void Start()
    {
        if( UserInformationManager.GetSharedInstance().GetIsGuestMode() == false ) {
            // Guest가 아닌경우만 InitFrind
            InitFriendPicture();
        }

        StateRefresh();
    }

    /// <summary>
    /// Takes a 1-based stage number, stores it zero-based and clamps it below at 0;
    /// SetStageIndex(1) and SetStageIndex(0) both give index 0 and label "1".
    /// </summary>
    public void SetStageIndex( int index )
    {
        _stageIndex = index - 1;
        if( _stageIndex < 0 ) {
            _stageIndex = 0;
        }
        _txtMeshLabel.text = ( _stageIndex + 1 ).ToString();
    }

    private void InitFriendPicture()
    {
        int lastIndex = UserInformationManager.GetSharedInstance().GetLastStageClearIndex();

        // No friend picture is placed on the stage right after the last cleared one.
        if( ( lastIndex + 1 ) == _stageIndex ) {
            return;
        }
        

        List<Friend> friendList = UserInformationManager.GetSharedInstance().GetGameFriendsList();
        // Takes the first friend whose max_stage equals this index.
        Friend friend = friendList.Find
            (
                istype => istype.max_stage == _stageIndex
            );

        if( friend != null && !string.IsNullOrEmpty( friend.profileImgUrl ) ) {

            GameObject obj = Instantiate( Resources.Load( _picturePrefabPath ) ) as GameObject;

            Vector3 pos = transform.position;
            obj.transform.parent = transform;
            // Places the picture 25 units above the button at z -10, scaled to 0.8.
            obj.transform.position = new Vector3( pos.x, pos.y + 25.0f, -10.0f );
            obj.transform.localScale = new Vector3( 0.8f, 0.8f, 0.8f );
            _friendPicture = obj.transform.FindChild( "Stage_UserPicture/UserProfilePicture" ).GetComponent<tk2dSpriteFromTexture>();
            
            StartCoroutine( WWWRequest.RequestUrl( friend.profileImgUrl, null, null, WWWCallback ) );
        }
    }

    /// <summary>
    /// Sets sprite, stars, label and isPlay for this stage; the gate check at the end can override
    /// the earlier choice.
    /// </summary>
    public void StateRefresh()
    {
        StageClearInfo clearInfo = null;
        if( UserInformationManager.GetSharedInstance().GetStageClearInfos().ContainsKey( _stageIndex ) ) {
            clearInfo = UserInformationManager.GetSharedInstance().GetStageClearInfos()[_stageIndex];
        }
        else {
            // A stage missing from the clear records is treated as uncleared with zero rate.
            clearInfo = new StageClearInfo( _stageIndex, 0, 0, false );
        }

        int lastStageIndex = UserInformationManager.GetSharedInstance().GetLastStageClearIndex();
        int maxStageIndex = UserInformationManager.GetSharedInstance().MaxStage();

        if( clearInfo.IsClearStage() ) {

            // Boss stages, where (index + 1) % 15 is 0 (such as index 14), hide the number and all
            // stars.
            if( ( _stageIndex + 1 ) % 15 == 0 ) {
                _tkSprite.SetSprite( "Img_StageButton_Boss_On" );
                _txtMeshLabel.gameObject.SetActive( false );
                for (int i = 1; i < 4; i++) {
                    transform.FindChild( "Star0" +  i  ).gameObject.SetActive( false );
                }
            } else {

                // Cleared normal stages show one star per point of clear rate, up to three.
                _tkSprite.SetSprite( "Img_StageButton_On" );
                for (int i = 1; i < 4; i++) {
                    int rate = clearInfo.GetClearRate();
                    if( i <= rate ) {
                        transform.FindChild( "Star0" + i ).gameObject.SetActive( true );
                    }
                    else {
                        transform.FindChild( "Star0" + i ).gameObject.SetActive( false );
                    }
                }
            }

            isPlay = true;
        } else {
            // Uncleared stages are checked in order: the stage at MaxStage, a stage with a clear
            // record, stage 0 or 1, the stage right after the last cleared one, and finally all
            // others locked.
            for (int i = 1; i < 4; i++) {
                transform.FindChild( "Star0" + i ).gameObject.SetActive( false );
            }

            if( maxStageIndex == _stageIndex ) {
                if ((_stageIndex + 1) % 15 == 0) {
                    _tkSprite.SetSprite( "Img_StageButton_Boss" );
                    _txtMeshLabel.gameObject.SetActive( false );
                    isPlay = true;
                }
                else {
                    _tkSprite.SetSprite( "Img_StageButton_On" );
                    isPlay = true;
                }
            } else if( UserInformationManager.GetSharedInstance().GetStageClearInfos().ContainsKey(_stageIndex) ) {
                if ((_stageIndex + 1) % 15 == 0) {
                    _tkSprite.SetSprite( "Img_StageButton_Boss_On" );
                    _txtMeshLabel.gameObject.SetActive( false );
                    isPlay = true;
                }
                else {
                    _tkSprite.SetSprite( "Img_StageButton_On" );
                    isPlay = true;
                }
                
            } else if( _stageIndex == 0 || _stageIndex == 1 ) {
                // Index 0 or 1 opens when the last cleared stage's record exists and is cleared,
                // and index 1 locks when it exists but is not cleared. If the record is missing,
                // or for index 0 when it is not cleared, the sprite and isPlay are left as they
                // are.
                if( UserInformationManager.GetSharedInstance().GetStageClearInfos().ContainsKey( lastStageIndex ) ) {
                    if( UserInformationManager.GetSharedInstance().GetStageClearInfos()[lastStageIndex].IsClearStage() ) {
                        _tkSprite.SetSprite( "Img_StageButton_On" );
                        isPlay = true;
                    }
                    else {
                        if( _stageIndex == 1 ) {
                            _tkSprite.SetSprite( "Img_StageButton_Off" );
                            isPlay = false;
                        }
                    }
                }
            } else if( lastStageIndex == ( _stageIndex - 1 ) ) {
                print("YOUDfsf : "+  lastStageIndex );
                if ((_stageIndex + 1) % 15 == 0) {
                    _tkSprite.SetSprite( "Img_StageButton_Boss" );
                    _txtMeshLabel.gameObject.SetActive( false );

                    isPlay = true;
                }
                else {
                    _tkSprite.SetSprite( "Img_StageButton_On" );
                    isPlay = true;
                }
            } else {

                if ((_stageIndex + 1) % 15 == 0) {
                    _tkSprite.SetSprite( "Img_StageButton_Boss" );
                    _txtMeshLabel.gameObject.SetActive( false );
                }
                else {
                    _tkSprite.SetSprite( "Img_StageButton_Off" );
                }

                isPlay = false;
                
            }
        }

        // Stages from 15 on need the previous gate open. Index 20 gives gatewayIndex 1 and checks
        // gate 0; a closed gate hides the stars, shows the locked sprite and makes the button
        // unplayable. Indices 0 to 14 skip this check.
        int gatewayIndex = _stageIndex / 15;
        // Count >= gatewayIndex keeps gatewayIndex - 1 within the list.
        if( UserInformationManager.GetSharedInstance().GetGateInfomation().Count >= gatewayIndex ) {
            if( gatewayIndex != 0 ) {
                GatewayInfomation gatewayInfo = UserInformationManager.GetSharedInstance().GetGateInfomation()[gatewayIndex - 1];
                if( gatewayInfo != null ) {
                    if( gatewayInfo.GetIsGateWayOpen() == false ) {
                        // Gateway가 열려있지 않은경우 구별하기.. (GateWay에 걸린 곳으로 러프해줌..)
                        for (int i = 1; i < 4; i++) {
                            transform.FindChild( "Star0" + i ).gameObject.SetActive( false );
                        }

                        if( (  (_stageIndex + 1) % 15 ) == 0 ) {
                            _tkSprite.SetSprite( "Img_StageButton_Boss" );
                            _txtMeshLabel.gameObject.SetActive( false );
                        }
                        else {
                            _tkSprite.SetSprite( "Img_StageButton_Off" );
                        }

                        isPlay = false;
                        
                    }
                }
            }
        }
    }


    private void ButtonClick()
    {
        if( !isPlay ) {
            return;
        }

        // Popups receive the 1-based stage number.
        GlobalReadyController.Instance( UICamera.mainCamera.transform, _stageIndex + 1 );

        if( UserInformationManager.GetSharedInstance().GetIsGuestMode() == false ) {
            GlobalBottomRankController.Instance( UICamera.mainCamera.transform, _stageIndex + 1 );
        }

        if( GlobalMainMenuManager.GetInstance() != null ) {
            GlobalMainMenuManager.GetInstance().SetEnableTkUIManager( false );
        }
    }

    private void Update()
    {
    }


    // 친구사진 콜백
    private void WWWCallback( WWW www )
    {
        // Missing, empty or texture-less responses leave the picture hidden.
        try {
            if( ( www == null ) || ( www.texture == null ) || ( www.bytes.Length == 0 ) ) {
                return;
            }

            if( www.url.Length > 0 ) {
                _friendPicture.gameObject.SetActive( true );

                _friendPicture.texture = www.texture;
                _friendPicture.ForceBuild();
            }
            
        } catch( UnityException ) {
            // 텍스쳐 에러..
        }
    }
}
