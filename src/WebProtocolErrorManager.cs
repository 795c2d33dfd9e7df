/*
 * Turns a numeric server or transport error code into a reaction the user can see. A warning sound
 * plays first; then, depending on the code, a popup is shown whose button either runs the caller's
 * stored retry callback or clears cached data and returns to the title scene. The return value
 * tells the caller whether a popup was shown, so it can handle the remaining codes itself. The
 * retry callback lives in a static field shared by all calls.
 */
using UnityEngine;

public class WebProtocolErrorManager : MonoBehaviour
{
	private const string				_confirmButtonName = "Button_Confirm";
	private const string				_cancelButtonName = "Button_Close";

	/// <summary>
	/// errorNumber is cast to this enum, so an int with no matching member reaches the default
	/// branch.
	/// </summary>
	public enum ErrorCode
	{
		Success				= 0,
		InvalidParameter	= 1, 
		MysqlConnectionError= 2,
		RedisConnectionError= 3,
		MysqlQueryError		= 4,
		InvalidGameData		= 5,		
		InvalidCookie		= 6,
		InvalidGameVersion	= 7,
		RequireUpdate		= 8,
		NotEnoughGem		= 9,
		InvalidTry			= 10,
		NotEnoughHeart		= 11,
		AlreadyOwnCostume	= 12,
		RestrictPeriod		= 13,
		ReRegistProhibition = 14,
		InvalidTryItem		= 15,
		DisabledSendHeartTime=16,
		DisabledRequestHeartTime=17,
		AlreadyMaxCount		= 18,
		NortatorAuthorizedFail= 19,
        CommentLengthIsOver = 20,
        PurchaseOrderIdError = 21,
       
        ObdetroApiError = 22,
        NotEnoughCoin           = 23,
        AlreadySendRequest      = 24,
        NotEnoughStar           = 25,

		DisconnectInternet	= -100,   // not web response code
		TimeOut				= -200,  // not web response code
	}

	public delegate void	CallButton(bool isDone);

	/// <summary>
	/// Replaced only when a non-null callback is passed. A later call without one keeps the earlier
	/// callback, and Retry would run that one.
	/// </summary>
	private static CallButton		_callback = null;
    
    /// <summary>
		/// Managing the web protocol error.
		/// </summary>
		/// <returns><c>true</c>, if a popup was shown for the error, otherwise <c>false</c>.</returns>
		/// <param name="rootTransform">Root transform.</param>
		/// <param name="errorNumber">Error code.</param>
		/// <param name="callback">Called on retry.</param>
		public static bool  ManagingWebWebProtocolError(Transform rootTransform, int errorNumber, CallButton callback = null)
    {
        // rootTransform is only logged. Popups are parented to the object named "UI Root", and
        // GameObject.Find returns null if no such object exists, which makes the .transform access
        // throw.
        Debug.Log(rootTransform.name);
        // The sound plays before the switch, so it is heard even for Success.
        AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/resuseSE/Pmg_e_warning", 1f);

        if (callback != null)
            _callback = callback;

        Transform cameraTransform = GameObject.Find("UI Root").transform;

        switch ((ErrorCode)errorNumber)
        {
            case ErrorCode.InvalidParameter:
                // Each retry-style case passes its own number, 901 through 907, into the same
                // formatted message, so the text tells the cases apart.
                PopUpController.Instance(cameraTransform, TextManager.Instance.GetText("ERR_POP_TITLE_NETWORK_ERROR"), 
                    TextManager.Instance.GetTextFormat("ERR_POP_TEXT_NETWORK_ERROR",new object[]{901}),
                    false, Retry);
                return true;

            // Database connection failures show a notice whose button calls LoadCIScene instead of
            // retrying.
            case ErrorCode.MysqlConnectionError:
                PopUpController.Instance(cameraTransform, TextManager.Instance.GetText("PVPNOTICE_TITLE"),
                    StageTextScirptController.Instance.GetTextIndex(16), false, LoadCIScene);
                return true;


            case ErrorCode.RedisConnectionError:
                PopUpController.Instance(cameraTransform, TextManager.Instance.GetText("PVPNOTICE_TITLE"),
                    StageTextScirptController.Instance.GetTextIndex(16), false, LoadCIScene);
                return true;


            case ErrorCode.MysqlQueryError:
                PopUpController.Instance(cameraTransform, TextManager.Instance.GetText("ERR_POP_TITLE_NETWORK_ERROR"),
                     TextManager.Instance.GetTextFormat("ERR_POP_TEXT_NETWORK_ERROR", new object[] { 902 }),
                    false, Retry);
                return true;

            // 게임 데이터가 부정확함
            case ErrorCode.InvalidGameData:
                // Cases that only log return false at the end, leaving the reaction to the caller.
                Debug.LogWarning("ErrorCode.InvalidGameData");
                break;

            // 세션 쿠키가 다름
            case ErrorCode.InvalidCookie:
                PopUpController.Instance(cameraTransform, TextManager.Instance.GetText("ERR_POP_TITLE_RESTART_GAME"),
                    TextManager.Instance.GetText("ERR_POP_TEXT_RESTART_GAME"), false, LoadCIScene);
                return true;

            // try count 초과
            case ErrorCode.InvalidTry:
                PopUpController.Instance(cameraTransform, TextManager.Instance.GetText("ERR_POP_TITLE_NETWORK_ERROR"),
                    TextManager.Instance.GetTextFormat("ERR_POP_TEXT_NETWORK_ERROR", new object[] { 903 }),
                    false, Retry);
                return true;

            // 이미 의상을 소유중
            case ErrorCode.AlreadyOwnCostume:
                Debug.LogWarning("ErrorCode.AlreadyOwnCostume");
                break;

            // 체험하려는 상품 부정확함
            case ErrorCode.InvalidTryItem:
                Debug.Log("ErrorCode.InvalidTryItem");
                break;

            // 플랫폼 인증 실패
            case ErrorCode.NortatorAuthorizedFail:
                PopUpController.Instance(cameraTransform, TextManager.Instance.GetText("ERR_POP_TITLE_NETWORK_ERROR"),
                    TextManager.Instance.GetTextFormat("ERR_POP_TEXT_NETWORK_ERROR", new object[] { 904 }),
                false, Retry);
                return true;

            case ErrorCode.PurchaseOrderIdError:
                Debug.LogWarning("ErrorCode.PurchaseOrderIdError");
                break;

            // 플랫폼 정보 요청 오류
            case ErrorCode.ObdetroApiError:
                PopUpController.Instance(cameraTransform, TextManager.Instance.GetText("ERR_POP_TITLE_NETWORK_ERROR"),
                    TextManager.Instance.GetTextFormat("ERR_POP_TEXT_NETWORK_ERROR", new object[] { 905 }),
                false, Retry);
                return true;

            // 오프라인 상태(Http 통신 오류)
            case ErrorCode.DisconnectInternet:
                PopUpController.Instance(cameraTransform, TextManager.Instance.GetText("ERR_POP_TITLE_NETWORK_ERROR"),
                    TextManager.Instance.GetTextFormat("ERR_POP_TEXT_NETWORK_ERROR", new object[] { 906 }),
                false, Retry);
                return true;

            // 응답 시간 초과 (인터넷은 연결되어있지만 응답이 느릴경우)
            case ErrorCode.TimeOut:
                PopUpController.Instance(cameraTransform, TextManager.Instance.GetText("ERR_POP_TITLE_NETWORK_ERROR"),
                    TextManager.Instance.GetTextFormat("ERR_POP_TEXT_NETWORK_ERROR", new object[] { 907 }),
                false, Retry);
                return true;

            // 올바른 응답
            case ErrorCode.Success:
            // Success and any code without its own case, for example NotEnoughGem (9), show
            // nothing and return false.
            default:
                return false;
        }
        return false;
    }

    /// <summary>
    /// The argument is ignored and the stored callback always receives true.
    /// </summary>
    static void Retry(bool isBool)
    {
        if (_callback != null)
            _callback(true);
        else
            return;

    }

    public static void LoadCIScene(bool isInvalidCookie)
    {
        Transform cameraTransform = GameObject.Find("UI Root").transform;

        // Music is paused, then the picture cache, user data and downloaded contents are cleared
        // before the title scene loads, so the next session starts from empty caches.
        UISoundManager.GetShardInstance().PauseBackgroundMusic(UISoundManager.BGMType.MainScene);

            WebPicController.GetSharedInstance().ClearData();
            UserInformationManager.GetSharedInstance().ClearData();
            DownloadContentsManager.GetSharedInstance().ClearData();

            LoadingSceneManager.GetSharedInstance().LoadingScene(SceneType.Title, SceneType.Title);
    }
}
