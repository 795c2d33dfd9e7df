/*
 * Drives one gate marker on the stage map. It shows a locked or unlocked sprite taken from the
 * gate list in UserInformationManager, and a tap opens a gate popup. A tap first turns off tk2d
 * input through GlobalMainMenuManager. Signed-in users then fetch gateway info from the server
 * before the popup, while guests go straight to it. Input comes back on when no popup opens or the
 * request cannot be sent. Call SetGateIndex before Start, or the first refresh reads entry 0.
 */
using UnityEngine;

public class GlobalMapGateButton : MonoBehaviour
{
    private tk2dUIItem uiItem;
    private tk2dTextMesh _txtMeshLabel;
    private tk2dSprite _tkSprite;

    private int _gateIndex;

    private BoxCollider boxcollder;

	// Use this for initialization
	void Awake()
    {
        uiItem = GetComponent<tk2dUIItem>();
        _tkSprite = GetComponent<tk2dSprite>();
        boxcollder = GetComponent<BoxCollider>();

        uiItem.OnClick += ButtonClick;
    }
	
	void Start ()
    {
        StateRefresh();
    }

    public void SetGateIndex(int index)
    {
        _gateIndex = index;
    }

    public void StateRefresh()
    {

        int curStage = UserInformationManager.GetSharedInstance().GetLastStageClearIndex();

        // An index past the end of the gate list leaves the sprite as it is.
        if (UserInformationManager.GetSharedInstance().GetGateInfomation().Count <= _gateIndex)
            return;

        GatewayInfomation g_info = UserInformationManager.GetSharedInstance().GetGateInfomation()[_gateIndex];

		if(g_info.GetIsGateWayOpen())
		{
            _tkSprite.SetSprite("Img_Gate_UnLock");
		}
		else
		{
            _tkSprite.SetSprite("Img_Gate_Lock");
		}
    }

    void ButtonClick()
    {
        // Out-of-range gates return before input is turned off, so nothing has to be restored.
        if (_gateIndex >= UserInformationManager.GetSharedInstance().GetGateInfomation().Count)
            return;

        if (GlobalMainMenuManager.GetInstance() != null)
        {
            GlobalMainMenuManager.GetInstance().SetEnableTkUIManager(false);
        }

		UserInformationManager user_info = UserInformationManager.GetSharedInstance();
		if (_gateIndex + 1 == user_info.MaxStage() / 15)
		{
			Debug.Log("max!");
		}

        if (UserInformationManager.GetSharedInstance().GetIsGuestMode() == false)
        {
            GetGatewayInfo();
        }
        else
        {
            OpenPopup();
        }
    }

    private void OpenPopup()
    {

        int gatewayCount = UserInformationManager.GetSharedInstance().GetGateInfomation().Count;
        if (UserInformationManager.GetSharedInstance().GetIsGuestMode() == true)
        {
            gatewayCount--;
        }

        int curstageIndex = UserInformationManager.GetSharedInstance().GetLastStageClearIndex();
        // Counts the gates that progress has reached, at 15 stages per gate. For example, a last
        // cleared index of 29 gives (29 + 1) / 15 = 2, so only gates 0 and 1 can open a popup.
        curstageIndex = (curstageIndex + 1) / 15;

        if (_gateIndex < curstageIndex)
        {
            GatewayInfomation gateInfo = UserInformationManager.GetSharedInstance().GetGateInfomation()[_gateIndex];
            if (gateInfo != null)
            {
                if (gateInfo.GetIsFullKey() == true)
                {
                    GlobalMapGateOpenController.Instance(UICamera.mainCamera.transform, _gateIndex);
                }
                else
                {
                    GlobalMapGateController.Instance(UICamera.mainCamera.transform, _gateIndex);
                }
            }
            else
            {
                // ButtonClick turned input off and no popup will follow, so input is turned back
                // on here.
                GlobalMainMenuManager.GetInstance().SetEnableTkUIManager(true);
            }
        }
        else
        {
            // Gates beyond the player's progress open nothing, so input is turned back on.
            GlobalMainMenuManager.GetInstance().SetEnableTkUIManager(true);
        }
    }



    private void GetGatewayInfo()
    {
        WebServerManagerInstance webServerInstance =
            WebServerManagerInstance.Instance();

        WebServerManagerInstance.RequstDelegate rd =
            delegate ()
            {
                WebProtocol.ToServer.GetGatewayInfo req = new WebProtocol.ToServer.GetGatewayInfo();

                return req;
            };

        WebServerManagerInstance.ResponseDelegate req1 = delegate (WebProtocol.Response res)
        {
            WebProtocol.ToClient.GetGatewayInfo aRes = res as WebProtocol.ToClient.GetGatewayInfo;

            if (aRes.code == 0)
            {
                // The popup opens only on a successful response. Error codes go to the shared
                // handler, whose retry sends the request again.
                OpenPopup();
            }
            else
            {
                if (WebProtocolErrorManager.ManagingWebWebProtocolError(transform.parent, aRes.code, RetryGetGatewayInfo))
                {
                }
                else
                {
                    PopUpController.InstanceUnknownError(transform.parent);
                }
            }
        };
        if (webServerInstance.AsyncProcess(rd, req1))
        {
        }
        else
        {
            // If the request cannot be queued, input is restored and no error popup or retry is
            // shown.
            if (GlobalMainMenuManager.GetInstance() != null)
            {
                GlobalMainMenuManager.GetInstance().SetEnableTkUIManager(true);
            }
        }
    }
    void RetryGetGatewayInfo(bool isBool)
    {
        GetGatewayInfo();
    }
}
