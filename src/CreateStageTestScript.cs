/*
 * Sets up a test screen for choosing a stage number and starting play after a server sign-in.
 * Start signs in, hooks the three sprites' click handlers and restores the stage number from the
 * PlayerPrefs key "TestStageKey", using 10000 if the key is absent. Up and down change the number
 * by one, save it and refresh the label. The start button sets a flag and signs in again. On code
 * 0 the response marks the user authorized and, only when the flag is set, stores the stage and
 * loads the play scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Diagnostics;
using Debug = UnityEngine.Debug;


public class CreateStageTestScript : MonoBehaviour
{
    
    public UISprite start;
    public UISprite Up;
    public UISprite Down;

    public UILabel StageNumLabel;

    /// <summary>
    /// Start overwrites this inspector value with the saved one, so 120 only holds until Start
    /// runs.
    /// </summary>
    public int _stageNum = 120;

    /// <summary>
    /// Stays false for the sign-in made by Start; once the start button sets it, nothing here
    /// clears it.
    /// </summary>
    private bool _startPressed = false;

    // Use this for initialization
    void Start()
    {

        //최초시작시 인증
        Authorized();

        UIEventListener.Get(start.gameObject).onClick += StatGame;
        UIEventListener.Get(Up.gameObject).onClick += Upfunc;
        UIEventListener.Get(Down.gameObject).onClick += DownFunc;

        // Example: on a first run with no saved key the label shows 10000; pressing Up twice saves
        // and shows 10002, which the next session restores.
        _stageNum = PlayerPrefs.GetInt("TestStageKey", 10000);
        StageNumLabel.text = _stageNum.ToString();
    }

    void EditorDownloadDLC() {

    }

    void CdnCompleteEvent(object sender)
    {
        // Ignores the sender and destroys the whole game object of the content delivery controller
        // singleton.
        Destroy(ConTentsDeliveryController.Instance.gameObject);
    }
    // Update is called once per frame
    void Update()
    {
    }

    void Upfunc(GameObject go){
        // No range check is made, so pressing Down at 0 stores and shows -1.
        _stageNum++;
        PlayerPrefs.SetInt("TestStageKey", _stageNum);
        StageNumLabel.text = _stageNum.ToString();
    }

    void DownFunc(GameObject go)
    {
        
        _stageNum--;
        PlayerPrefs.SetInt("TestStageKey", _stageNum);
        StageNumLabel.text = _stageNum.ToString();
    }



    void StatGame(GameObject go){

        _startPressed = true;
        Authorized();
    }

    void Authorized()
    {
        WebServerManagerInstance instance = WebServerManagerInstance.Instance();
        
        // The built request carries the device identifier and the current game version.
        WebServerManagerInstance.RequstDelegate request = () => {

            WebProtocol.ToServer.Authorized protocol = new WebProtocol.ToServer.Authorized
            {
                _externID = SystemInfo.deviceUniqueIdentifier,
                _secureSessionTicket = "1",
                _gameVersion = VersionManager.GetSharedInstance().GetVersion()
            };

            return protocol;
        };


        WebServerManagerInstance.ResponseDelegate response = (WebProtocol.Response res) =>
        {

            WebProtocol.ToClient.Authorized authorized = res as WebProtocol.ToClient.Authorized;

            if (authorized.code == 0)
            {
                UserInformationManager.GetSharedInstance().SetIsAuthorized(true);
        
         
                // _stageNum is read when the response runs, not when the request was built. So the
                // level stored is the one shown on the label at that moment. The sign-in started
                // from Start only authorizes; gameplay loads after the start button is pressed.
                if (_startPressed)
                {
                    DefineManager.Instance().SetDefine(DefineType.CURRENT_STAGE, _stageNum);
                    LoadingSceneManager.GetSharedInstance().LoadingScene(SceneType.Play, SceneType.Title);
                }
            }
            else {

            }


            return;
        };

        // When AsyncProcess returns false, the shared progress indicator for this transform is
        // ended here.
        if (!instance.AsyncProcess(request, response))
        {
            ProtocolProgressManager.GetSharedInstance(transform).End();
        }
    }

    void GetUserInfo() {
        WebServerManagerInstance instance = WebServerManagerInstance.Instance();

        WebServerManagerInstance.RequstDelegate request = () => {
            WebProtocol.ToServer.GetUserInfo protocol = new WebProtocol.ToServer.GetUserInfo();
            return protocol;
        };


        WebServerManagerInstance.ResponseDelegate response = (WebProtocol.Response res) =>
        {

            WebProtocol.ToClient.GetUserInfo userInfo = res as WebProtocol.ToClient.GetUserInfo;

            if (userInfo.code == 0)
            {
            }
            else {

            }

             return;
        };

        // Works like Authorized, but a false return also opens a popup built from text indices 67
        // and 99.
        if (!instance.AsyncProcess(request, response))
        {
            ProtocolProgressManager.GetSharedInstance(transform).End();
            PopUpController.Instance(transform, StageTextScirptController.Instance.GetTextIndex(67),
                StageTextScirptController.Instance.GetTextIndex(99), false,null,false);
        }
    }

}
