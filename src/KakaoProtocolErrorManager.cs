/*
 * Turns a Kakao protocol result number into a user-facing popup, or no popup.
 * ManagingKakaoProtocolError casts the number to ErrorCode, logs the root's name, and for each
 * listed failure code opens a notice under the given root and returns true. Success and any number
 * not named in the enum return false without any UI, so the caller keeps handling those itself.
 */
using UnityEngine;

public class KakaoProtocolErrorManager : MonoBehaviour
{
		
	/// <summary>
	/// Negative values are failures and the two small positive values are special results. A number
	/// missing from this list still casts to ErrorCode but reaches the default branch.
	/// </summary>
	public enum ErrorCode : int
	{
		Success = 0,
		NOT_SUPPORTED_IN_GUEST_MODE	= 8,
		SUCCESS_NOT_VERIFIED		= 10,
		UNDER_MAINTENANCE			= -9788,
		KAServerErrorNotAuthorized	= -1000,
		ERROR						= -500,
		LOWER_AGE_LIMIT				= -451,
		KAServerErrorInvaildGrant	= -400,
		INVALID_PUSH_TOKEN			= -200,
		INSUFFICIENT_PERMISSION		= -100,
		MAX_INVITE_FIREND_TODAY		= -32,
		EXCEED_INVITE_CHAT_LIMIT	= -31,
		INVITE_MESSAGE_BLOCKED		= -17,
		MESSAGE_BLOCK_USER			= -16,
		CHAT_NOT_FOUND				= -15,
		UNSUPPORTED_DEVICE			= -14,
		UNREGISTERD_USER			= -13,
		INVALID_REQUES				= -12,
		DEACTIVATED_USER			= -11,
		NOT_FOUND					= -10}
	;
		
    public static bool ManagingKakaoProtocolError(Transform rootTransform, int errorNumber)
	{
		// rootTransform must be non-null, because reading its name comes before any other check.
		Debug.Log(rootTransform.name);
		
		ErrorCode error = (ErrorCode)errorNumber;
		
		switch(error)
		{
			case ErrorCode.Success:
			// Success and unnamed numbers share this branch, so false means no popup was shown,
			// e.g. 0 or -999.
			default:
				return false;
				
			// 개본 게스트 모드
			case ErrorCode.NOT_SUPPORTED_IN_GUEST_MODE:
			// 코드 체크 체크됨
			case ErrorCode.SUCCESS_NOT_VERIFIED:
			// 현재 서버 점검중입니다.
			case ErrorCode.UNDER_MAINTENANCE:
			case ErrorCode.KAServerErrorNotAuthorized:
			// 서버 오류
			case ErrorCode.ERROR:
			case ErrorCode.LOWER_AGE_LIMIT:
			// 예) 액세스 토큰이 만료되었을 때
			case ErrorCode.KAServerErrorInvaildGrant:
			// 예) 푸시 서비스에 해당하는 앱이 아닌 경우
			case ErrorCode.INVALID_PUSH_TOKEN:
			// 예)카카오링크를 사용하는 앱이 앱에 설정된 Android package haskey 정보가 잘 못된 경우  플랫폼 정보가 잘 못된 경우등
			case ErrorCode.INSUFFICIENT_PERMISSION:
			
				// The ERR_CODE text receives the member name, e.g. "UNDER_MAINTENANCE" for -9788.
				PopUpController.Instance(rootTransform, TextManager.Instance.GetText ("PVPNOTICE_TITLE"), TextManager.Instance.GetText ("ERR_CODE", error.ToString()), false, null);
				return true;
				
			case ErrorCode.MAX_INVITE_FIREND_TODAY:
				
				// The daily invite limit is the only code that uses fixed script texts instead of
				// its code name.
				PopUpController.Instance(rootTransform, StageTextScirptController.Instance.GetTextIndex(11),
										 														StageTextScirptController.Instance.GetTextIndex(161), false, null);
				return true;
			
			case ErrorCode.INVITE_MESSAGE_BLOCKED:
			case ErrorCode.MESSAGE_BLOCK_USER:
			case ErrorCode.CHAT_NOT_FOUND:
			case ErrorCode.UNSUPPORTED_DEVICE:
			case ErrorCode.UNREGISTERD_USER:
			case ErrorCode.INVALID_REQUES:
			case ErrorCode.DEACTIVATED_USER:
			case ErrorCode.NOT_FOUND:
			case ErrorCode.EXCEED_INVITE_CHAT_LIMIT:
			
				PopUpController.Instance(rootTransform, TextManager.Instance.GetText ("PVPNOTICE_TITLE"), TextManager.Instance.GetText ("ERR_CODE", error.ToString()), false, null);
				return true;
		}
	}
}
