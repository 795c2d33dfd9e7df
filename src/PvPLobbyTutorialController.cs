/*
 * Runs a step-by-step tutorial overlay on the PvP lobby, in one of two tracks chosen by
 * SetStartType before Start. The Lobby track walks "PVP" tutorial texts 0 to 5, and the
 * CostumeShop track walks 6 to 9. Each step can lift lobby widgets by 400 depth to highlight them,
 * and the next step restores them through `_tempList`. Some steps instead move the black board,
 * text box, character and hand pointer. Finishing or skipping reports tutorial step 3 or 4 to the
 * web server, sets the PVPLOBBYTUTORIAL define, clears IsTutorial on the main scene and destroys
 * the overlay at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class PvPLobbyTutorialController : SceneBehaviour
{
    private const string _rootPrefabPath = "Prefabs/00_UI_New/UI_Tutorial";
    private UISprite _nextButton;
    private UIButton _skipButton;
    private UILabel _text;
    private GameObject _textBox;
    private GameObject _Character;
    /// <summary>
    /// The current tutorial text index, which also selects the SetUIStep branch.
    /// </summary>
    public int _currentIndex;
    private GameObject _blackBoardObject;
    private GameObject _popupObject;
    private GameObject _handobject;
    /// <summary>
    /// Remembers the last step sent, so that Error can resend the same value.
    /// </summary>
    private int _step;

    public enum TutorialType
    {
        Lobby = 0,
        CostumeShop = 1,
    }

    private TutorialType _tutorialType;
    private static PvPLobbyTutorialController _instance = null;
    public static PvPLobbyTutorialController Instance(Transform t)
    {
        if (t == null)
        {
            return _instance;
        }
        if (_instance == null)
        {
            _instance = AddStaticChild(t, _rootPrefabPath).AddComponent<PvPLobbyTutorialController>();
        }
        return _instance;
    }
    public static PvPLobbyTutorialController GetInstance()
    {
        return _instance;
    }


    private void Awake()
    {
        _popupObject = transform.FindChild("PopUp").gameObject;
        transform.FindChild("PopUp").GetComponent<UIPanel>().depth = 50;
        _textBox = transform.FindChild("PopUp/TextBox").gameObject;
        _Character = transform.FindChild("PopUp/Character").gameObject;
        _nextButton = transform.FindChild("PopUp/Button_Next").GetComponent<UISprite>();
        _skipButton = transform.FindChild("PopUp/Button_TutorialSkip").GetComponent<UIButton>();
        // Raises the skip button's label and sprite 10 above their prefab depth.
        _skipButton.transform.FindChild("Label").GetComponent<UIWidget>().depth += 10;
        _skipButton.transform.FindChild("Sprite").GetComponent<UIWidget>().depth += 10;

        _text = _textBox.transform.FindChild("Label").GetComponent<UILabel>();
        _blackBoardObject = transform.FindChild("BlackBoard").gameObject;


        // These are the starting positions. Step 7 moves the text box and character lower.
        _textBox.transform.SetLocalPositionY(-50.0f);
        _Character.transform.SetLocalPositionY(-144.0f);

        UIEventListener.Get(_nextButton.gameObject).onClick += NextButton;
        UIEventListener.Get(_skipButton.gameObject).onClick += SkipButton;

         // Loads the hand pointer prefab and parents it under the popup. It stays hidden until
         // step 7.
         _handobject = (GameObject)Instantiate(Resources.Load("Prefabs/00_UI_New/UI_Tutorial_Hand"));
        _handobject.transform.parent = _popupObject.transform;
        _handobject.transform.localScale = Vector3.one;
        _handobject.transform.localPosition = Vector3.zero;
        _handobject.SetActive(false);

        // Offsets are taken from the text box at y -50, which puts skip at y 63 and next at y
        // -147. They are computed only once, so the text box move at step 7 does not carry the
        // buttons with it.
        _skipButton.transform.localPosition = _textBox.transform.localPosition + new Vector3(140.0f, 113.0f, 0.0f);
        _nextButton.transform.localPosition = _textBox.transform.localPosition + new Vector3(160.0f, -97.0f, 0.0f);

        _handobject.transform.localPosition = new Vector3(320,-473,0);
    }

    /// <summary>
    /// Must be called before Start runs, because Start reads the type. Without a call, the type
    /// defaults to Lobby.
    /// </summary>
    public void SetStartType(TutorialType type)
    {
        _tutorialType = type;
    }

    private void Start()
    {
        // The Lobby track shows text 0 without calling SetUIStep, so its first step highlights
        // nothing. The CostumeShop track jumps straight to index 6 and applies that step's layout.
        if (_tutorialType == TutorialType.Lobby)
        {
            _text.text = TextManager.Instance.GetTutorialText("PVP", 0);
        }
        else if (_tutorialType == TutorialType.CostumeShop)
        {
            _currentIndex = 6;
            _text.text = TextManager.Instance.GetTutorialText("PVP",_currentIndex);
            SetUIStep();
        }
      
    }

    public void NextButton(GameObject obj)
    {
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);

        // In the Lobby track, presses one to five run steps 1 to 5 and the sixth press ends the
        // tutorial. In the CostumeShop track, steps 7, 8 and 9 run and the next press, reaching
        // 10, ends it.
        _currentIndex++;
        if(_tutorialType == TutorialType.Lobby)
        {
            if (_currentIndex >= 6)
            {
                EndCloseTween(null);
            }
            else
            {
                SetUIStep();
            }
        }
        else
        {
            if(_currentIndex >= 10)
            {
                EndCloseTween(null);
            }
            else
            {
                SetUIStep();
            }
        }
    }

    private void SkipButton(GameObject obj)
    {
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
        EndCloseTween(null);
    }

    /// <summary>
    /// Called directly rather than as a tween callback. It reports step 3 for Lobby or 4 for
    /// CostumeShop, then destroys the overlay straight away.
    /// </summary>
    private void EndCloseTween(object sender)
    {
        if (_tutorialType == TutorialType.Lobby)
        {
            SetUserTutorialWebserver(3);
        }
        else
        {
            SetUserTutorialWebserver(4);
        }
        DefineManager.Instance().SetDefine(DefineType.PVPLOBBYTUTORIAL, "PVPTUTORIAL_START");
        // EndCloseTween guards against a missing main scene, but SetUIStep below dereferences it
        // without a check.
        if(PvpMainSceneController.Instance != null)
        {
            PvpMainSceneController.Instance.IsTutorial = false;
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// Holds the widgets lifted by the current step, so the next step can lower them by the same
    /// 400.
    /// </summary>
    List<GameObject> _tempList = new List<GameObject>();
    private void SetUIStep()
    {
        GameObject lobbyUI = PvpMainSceneController.Instance.GetmainUIObject();

        // Restores the previous step's highlight before applying a new one. At step 2 the Badge is
        // lowered and then raised again, so its net change stays +400.
        for (int i = 0; i < _tempList.Count; ++i)
        {
            GameObject go = _tempList[i];
            UIWidget[] temp = go.GetComponentsInChildren<UIWidget>();
            for (int k = 0; k < temp.Length; ++k)
            {
                temp[k].depth -= 400;
            }
        }
        _tempList.Clear();

        // Indices 5 and 9 match no branch, so for them the previous highlight is only removed and
        // the text changes.
        if (_currentIndex == 1)
        {
            GameObject target = lobbyUI.transform.FindChild("Top_UserInfo/Badge").gameObject;
            UIWidget[] temp = target.GetComponentsInChildren<UIWidget>();
            for (int i = 0; i < temp.Length; ++i)
            {
                temp[i].depth += 400;
            }
            _tempList.Add(target);
        }
        else if(_currentIndex == 2)
        {
            GameObject target = lobbyUI.transform.FindChild("Top_UserInfo/Badge").gameObject;
            UIWidget[] temp = target.GetComponentsInChildren<UIWidget>();
            for (int i = 0; i < temp.Length; ++i)
            {
                temp[i].depth += 400;
            }
            
            _tempList.Add(target);
        }
        else if(_currentIndex == 3)
        {
            GameObject target = lobbyUI.transform.FindChild("Top_UserInfo/Grade_Info/Grade_Reward").gameObject;
            UIWidget[] temp = target.GetComponentsInChildren<UIWidget>();
            for (int i = 0; i < temp.Length; ++i)
            {
                temp[i].depth += 400;
            }
            
            _tempList.Add(target);
        }
        else if(_currentIndex == 4)
        {
            // Step 4 raises only these three widgets themselves, not their children.
            UISprite target1 = lobbyUI.transform.FindChild("Top_UserInfo/Grade_Info/Key_01").GetComponent<UISprite>();
            UISprite target2 = lobbyUI.transform.FindChild("Top_UserInfo/Grade_Info/Key_02").GetComponent<UISprite>();
            UILabel target3 = lobbyUI.transform.FindChild("Top_UserInfo/NextGrade_Key/Label").GetComponent<UILabel>();

            target1.depth += 400;
            target2.depth += 400;
            target3.depth += 400;
            

            _tempList.Add(target1.gameObject);
            _tempList.Add(target2.gameObject);
            _tempList.Add(target3.gameObject);
        }
        else if(_currentIndex == 6)
        {
            // The black board is deactivated around the reparent so that it is re-enabled under
            // the popup.
            _blackBoardObject.SetActive(false);
            _blackBoardObject.transform.parent = _popupObject.transform;
            _blackBoardObject.SetActive(true);
            print("Start");

        }
        else if(_currentIndex == 7)
        {
            
            _blackBoardObject.SetActive(false);
            // Step 7 returns the black board to the root, moves the text and character down, and
            // shows the hand at (-141, -87). The Next button is hidden at this step; NextButton is
            // public and can be invoked from other code.
            _blackBoardObject.transform.parent = transform;
            _blackBoardObject.SetActive(true);

            _textBox.transform.SetLocalPositionY(-354.0f);
            _Character.transform.SetLocalPositionY(-466.0f);

            _handobject.SetActive(true);
            _handobject.transform.SetLocalPosition(-141f, -87f, 0);
            _nextButton.gameObject.SetActive(false);
        }
        else if(_currentIndex == 8)
        {
            // Step 8 hides the hand again and brings the Next button back.
            _handobject.SetActive(false);
            _nextButton.gameObject.SetActive(true);
        }

        // Sets the text for every index, including indices with no layout branch.
        _text.text = TextManager.Instance.GetTutorialText("PVP",_currentIndex);       
    }


    //---------------------------------------------------------------------------------------//
    // Webserver
    //---------------------------------------------------------------------------------------//

    private void Update()
    {
    }
    /// <summary>
    /// The request starts a progress indicator and sends the step, and the response ends the
    /// indicator. A code of 0 stores the step locally. A nonzero code goes to the error manager
    /// with Error as its retry callback, and if that manager does not handle it, an unknown-error
    /// popup appears. If AsyncProcess refuses the request, a network error popup is shown instead.
    /// </summary>
    void SetUserTutorialWebserver(int index)
    {
        Debug.Log("SetUserTutorialWebserver " + index);

        _step = index;

        WebServerManagerInstance instance = WebServerManagerInstance.Instance();
        WebServerManagerInstance.RequstDelegate req_function = () =>
        {
            ProtocolProgressManager.GetSharedInstance(UICamera.mainCamera.transform).Begin();
            WebProtocol.ToServer.SetUserTutorialPlay data = new WebProtocol.ToServer.SetUserTutorialPlay();
            data.tutorialstep = index;
            return data;
        };

        WebServerManagerInstance.ResponseDelegate res_function = (WebProtocol.Response res) =>
        {
            ProtocolProgressManager.GetSharedInstance(UICamera.mainCamera.transform).End();
            WebProtocol.ToClient.SetUserTutorialPlay msg = res as WebProtocol.ToClient.SetUserTutorialPlay;

            if (msg.code != 0)
            {
                if (!WebProtocolErrorManager.ManagingWebWebProtocolError(UICamera.mainCamera.transform, msg.code, Error))
                {
                    PopUpController.InstanceUnknownError(UICamera.mainCamera.transform);
                }
            }
            else
            {
                UserInformationManager.GetSharedInstance().SetTutorialStep(_step);
            }
        };

        if (!instance.AsyncProcess(req_function, res_function))
        {
            ProtocolProgressManager.GetSharedInstance(UICamera.mainCamera.transform).End();
            PopUpController.Instance(UICamera.mainCamera.transform, TextManager.Instance.GetText("ERR_POP_TITLE_NETWORK_ERROR"), StageTextScirptController.Instance.GetTextIndex(66), false);
        }

    }
    /// <summary>
    /// Resends the same step regardless of the `isdone` value.
    /// </summary>
    void Error(bool isdone)
    {
        SetUserTutorialWebserver(_step);
    }
}
