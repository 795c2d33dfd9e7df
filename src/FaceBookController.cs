/*
 * Wraps the Facebook SDK as a singleton that is created on first use and kept across scenes. It
 * initializes the SDK, logs the user in with read permissions, and then fetches the player's
 * profile and game-friend list into UserInformationManager. A login counts as complete only when
 * both Graph API requests have succeeded. Each success sets its slot in isApiSuccess and calls
 * SendDelegate, which fires the login callback once both slots are true and no error was latched.
 * Errors go through OnLoginApiError, which reports failure once per attempt. The PopUp child acts
 * as a busy indicator while requests are in flight.
 */
using UnityEngine;
using Facebook.Unity;
using System.Collections.Generic;
using SimpleJSON;

public class FaceBookController : MonoBehaviour
{
    /// <summary>
    /// Cached singleton, assigned only inside GetSharedInstance.
    /// </summary>
    static FaceBookController _instance;
    GameObject _TweenObject;
    GameObject _CircleObject;

    /// <summary>
    /// On the first call this loads the prefab from Resources, adds this component and marks the
    /// object DontDestroyOnLoad so later scenes reuse it. Later calls return the cached component.
    /// </summary>
    public static FaceBookController GetSharedInstance()
    {
        if (_instance == null)
        {
            GameObject _prepap = Instantiate(Resources.Load("Prefabs/00_UI_New/FaceBookController")) as GameObject;
            _prepap.name = "FaceBookController";
            _instance = _prepap.AddComponent<FaceBookController>();
            DontDestroyOnLoad(_prepap);
        }
        return _instance;
    }

    /// <summary>
    /// Receives true once profile and friends have both loaded, or false on cancel or API error;
    /// FaceBookLogIn replaces it on each attempt.
    /// </summary>
    Common.NvoidEventSetBoolHandler _LogInCompleteEventDelgate;
    /// <summary>
    /// Receives the result of SDK init: true when a session already exists at init time, false
    /// otherwise. FacebookInitCallback invokes it directly, so set it before init finishes.
    /// </summary>
    Common.NvoidEventSetBoolHandler _AutoLogInCompleteEventDelgate;

    /// <summary>
    /// Indexed by COMMAPISUCCESS. The MYDATA slot is set when the profile request succeeds, and the
    /// MYFRINED slot when the last friend page arrives.
    /// </summary>
    bool[] isApiSuccess = new bool[2] { false, false };
    /// <summary>
    /// Latches the first API error of a login attempt so the failure callback fires once;
    /// FaceBookLogIn clears it.
    /// </summary>
    bool isLoginError = false;
    /// <summary>
    /// True when the current friend page came from a cursor request, which lets FriendFromjson
    /// append to a list that is already non-empty.
    /// </summary>
    bool isFriendPaging = false;

    /// <summary>
    /// Grabs the indicator objects, then either starts SDK init (result arrives in
    /// FacebookInitCallback) or, if the SDK is already initialized, only logs an app activation.
    /// The indicator starts hidden.
    /// </summary>
    void Awake()
    {
        _TweenObject = transform.FindChild("PopUp").gameObject;
        _CircleObject = _TweenObject.transform.FindChild("Circle").gameObject;
        if (!FB.IsInitialized)
        {
            FB.Init(this.FacebookInitCallback, this.OnHideUnity);
        }
        else
        {
            FB.ActivateApp();
        }
        _TweenObject.gameObject.SetActive(false);
    }

    void Start()
    {
        // Parents the controller under the NGUI main camera with unit scale so the popup renders
        // in the UI hierarchy.
        transform.parent = UICamera.mainCamera.transform;
        transform.localScale = Vector3.one;
        isApiSuccess[0] = false;
        isApiSuccess[1] = false;
        Debug.Log("LoginState : " + IsAlreadyLoggedIn());
    }

    public void OnDestroy()
    {
        Destroy(this.gameObject);
    }

    void Update()
    {

    }

    /// <summary>
    /// Runs after each successful request. Only the call that finds both slots set, with no latched
    /// error, reports success, whichever request finishes last.
    /// </summary>
    private void SendDelegate()
    {
        if (_LogInCompleteEventDelgate != null && isLoginError == false &&
            isApiSuccess[(int)COMMAPISUCCESS.MYDATA] == true && isApiSuccess[(int)COMMAPISUCCESS.MYFRINED] == true)
        {
            _LogInCompleteEventDelgate(true);
        }

    }

    /// <summary>
    /// Profile and friend requests run in parallel, so a second failure finds isLoginError already
    /// set and stays silent.
    /// </summary>
    private void OnLoginApiError()
    {
        if (isLoginError == false && _LogInCompleteEventDelgate != null)
        {
            _LogInCompleteEventDelgate(false);
        }
        isLoginError = true;
        _TweenObject.gameObject.SetActive(false);
    }

    /// <summary>
    /// Clears the error latch and shows the indicator. Without a session it opens the SDK login
    /// dialog, which continues in AuthCallback; with a session it starts both data requests
    /// directly.
    /// </summary>
    public void FaceBookLogIn(Common.NvoidEventSetBoolHandler hdr = null)
    {
        _LogInCompleteEventDelgate = hdr;
        isLoginError = false;

        if (FB.IsLoggedIn == false)
        {
            _TweenObject.gameObject.SetActive(true);
            // The friends permission is what GetGameFacebookFriendList's /me/friends request
            // relies on.
            var perms = new List<string>() { "public_profile", "email", "user_friends" };
            FB.LogInWithReadPermissions(perms, this.AuthCallback);
        }
        else
        {
            Debug.Log("FaceBook Current LogIn");
            _TweenObject.gameObject.SetActive(true);
            GetMYFaceBookData();
            GetGameFacebookFriendList();
        }
    }

    /// <summary>
    /// Stricter than IsAlreadyLoggedIn, because it also requires both profile and friend data to
    /// have loaded.
    /// </summary>
    public bool IsFaceBookLoggedin()
    {
        return FB.IsLoggedIn && isLoginError == false && isApiSuccess[(int)COMMAPISUCCESS.MYDATA] == true && isApiSuccess[(int)COMMAPISUCCESS.MYFRINED] == true;
    }

    public bool IsAlreadyLoggedIn()
    {
        return FB.IsLoggedIn && isLoginError == false;
    }

    public void SetLoginCompleteEventDelgate(Common.NvoidEventSetBoolHandler hdr = null)
    {
        _LogInCompleteEventDelgate = hdr;
    }

    public void SetAutoLoginCompleteEventDelgate(Common.NvoidEventSetBoolHandler hdr = null)
    {
        _AutoLogInCompleteEventDelgate = hdr;
    }

    /// <summary>
    /// With an existing session this reports auto-login true and loads profile and friends
    /// immediately; otherwise it reports false.
    /// </summary>
    private void FacebookInitCallback()
    {
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
            if (FB.IsLoggedIn)
            {
                _AutoLogInCompleteEventDelgate(true);
                GetMYFaceBookData();
                GetGameFacebookFriendList();
            }
            else
            {
                _AutoLogInCompleteEventDelgate(false);
            }
        }
        else
        {
            _AutoLogInCompleteEventDelgate(false);
        }
    }

    /// <summary>
    /// Freezes game time while the SDK overlay hides the game and restores normal speed when the
    /// game is shown again.
    /// </summary>
    private void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }
    }

    /// <summary>
    /// On success it stores the token's user ID and starts both data requests. On cancel it reports
    /// false without setting isLoginError. The indicator is hidden on both paths once the dialog
    /// returns.
    /// </summary>
    void AuthCallback(ILoginResult result)
    {
        Debug.Log("AuthCallback");
        bool isSuccess = false;
        if (FB.IsLoggedIn)
        {
            AccessToken aToken = AccessToken.CurrentAccessToken;
            Debug.Log("UserID: " + aToken.UserId);
            UserInformationManager.GetSharedInstance().SetUserID(aToken.UserId);
            foreach (string perm in aToken.Permissions)
            {
                Debug.Log(perm);
            }
            isSuccess = true;
            GetMYFaceBookData();
            GetGameFacebookFriendList();

        }
        else
        {
            isSuccess = false;
            Debug.Log("User cancelled login");
            if (_LogInCompleteEventDelgate != null)
            {
                _LogInCompleteEventDelgate(false);
            }
        }
        _TweenObject.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns silently when offline, leaving the MYDATA slot unset so no success callback fires.
    /// </summary>
    void GetMYFaceBookData()
    {
        if (InternetChecker.GetSharedInstance().GetIsConnect() == false)
        {
            return;
        }
        FB.API("/me?fields=id,name,picture", HttpMethod.GET, result =>
        {
            if (string.IsNullOrEmpty(result.Error))
            {
                JSONNode _lResult = JSONNode.Parse(result.RawResult);
                print("My Data : " + _lResult.ToString());
                MyDataFromJson(_lResult);
                isApiSuccess[(int)COMMAPISUCCESS.MYDATA] = true;
                SendDelegate();
            }
            else
            {
                OnLoginApiError();
            }
        });
    }
    /// <summary>
    /// Requests one page of friends; paging holds the previous page's "after" cursor and is empty
    /// for the first page. Each response recurses with the next cursor until none is returned. At
    /// that point it hides the indicator and marks MYFRINED done.
    /// </summary>
    void GetGameFacebookFriendList(string paging = "")
    {
        if (InternetChecker.GetSharedInstance().GetIsConnect() == false)
        {
            return;
        }
        Dictionary<string, string> dic = new Dictionary<string, string>();
        // The cursor is added as the "after" parameter only on follow-up requests.
        if (paging != string.Empty)
        {
            dic.Add("after", paging);
        }
        FB.API("/me/friends?fields=id,name,picture", HttpMethod.GET, result =>
        {
            if (string.IsNullOrEmpty(result.Error))
            {
                JSONNode _lResult = JSONNode.Parse(result.RawResult);
                print(" COunt : " + _lResult["data"].Count);
                // An empty data array adds nothing, but paging still continues below.
                if (_lResult["data"].Count != 0)
                {
                    isFriendPaging = paging != string.Empty;
                    FriendFromjson(_lResult["data"], false);
                }
                // A response with no paging block, or a cursor block without "after", ends the
                // chain as the last page.
                if (_lResult["paging"] != null)
                {
                    if (_lResult["paging"]["cursors"]["after"] != null)
                    {
                        GetGameFacebookFriendList(_lResult["paging"]["cursors"]["after"].AsString);
                    }
                    else
                    {
                        _TweenObject.gameObject.SetActive(false);
                        isApiSuccess[(int)COMMAPISUCCESS.MYFRINED] = true;
                        SendDelegate();
                    }
                }
                else
                {
                    _TweenObject.gameObject.SetActive(false);
                    isApiSuccess[(int)COMMAPISUCCESS.MYFRINED] = true;
                    SendDelegate();
                }
            }
            else
            {
                OnLoginApiError();
            }
        }, dic);
        return;
    }

    /// <summary>
    /// Opens the SDK app-request dialog filtered to friends who do not use the app and logs its raw
    /// result and error.
    /// </summary>
    public void FriendGameInvite(string id, bool isall)
    {

        List<object> moreFilters = new List<object>() { "app_non_users" };
        FB.AppRequest("invite", null, moreFilters, null, 0, "", string.Empty, result =>
        {
            print("resutl : " + result.RawResult);
            print("error : " + result.Error);
        });
        FB.API("/me/invitable_friends", HttpMethod.GET, result =>
        {
        });
    }

    private FacebookDelegate<IAppInviteResult> AppInviteCallback()
    {
        return null;
    }

    /// <summary>
    /// Missing fields stay as empty strings. All three values are written to
    /// UserInformationManager, and the ID overwrites the one set from the access token.
    /// </summary>
    void MyDataFromJson(JSONNode data)
    {
        string _lID = string.Empty;
        string _lName = string.Empty;
        string _lProfileUrl = string.Empty;

        if (data["id"] != null)
        {
            _lID = data["id"].AsString;
        }
        if (data["name"] != null)
        {
            _lName = data["name"].AsString;
        }
        if (data["picture"] != null)
        {
            _lProfileUrl = data["picture"]["data"]["url"].AsString;
        }
        UserInformationManager.GetSharedInstance().SetNickName(_lName);
        UserInformationManager.GetSharedInstance().SetUserID(_lID);
        UserInformationManager.GetSharedInstance().SetProfileImageUrl(_lProfileUrl);
    }

    /// <summary>
    /// Skips the whole page when it is a first page and game friends are already stored, so
    /// repeated logins do not duplicate entries; cursor pages always append. isAll chooses the
    /// all-friends list or the game-friends list, and the request path passes false.
    /// </summary>
    void FriendFromjson(JSONNode data, bool isAll = true)
    {
        if (UserInformationManager.GetSharedInstance() != null)
        {
            if (isFriendPaging == false && UserInformationManager.GetSharedInstance().GetGameFriendsList().Count != 0)
            {
                return;
            }
        }
        for (int i = 0; i < data.Count; i++)
        {
            print(data[i].ToString());
            Friend _Friend = new Friend();
            if (data[i]["id"] != null)
            {
                _Friend.friendUserID = data[i]["id"].AsString;
            }
            if (data[i]["name"] != null)
            {
                _Friend.friendFriendNickName = data[i]["name"].AsString;
            }
            if (data[i]["picture"] != null)
            {
                _Friend.profileImgUrl = data[i]["picture"]["data"]["url"].AsString;
            }
            if (isAll == true)
            {
                UserInformationManager.GetSharedInstance().AddAllFriendItem(_Friend);
            }
            else
            {
                UserInformationManager.GetSharedInstance().AddGameFriendItem(_Friend);
            }
        }
    }
}
