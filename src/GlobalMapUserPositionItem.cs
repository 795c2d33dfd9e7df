/*
 * Shows the signed-in user's profile picture on their map position marker, using a tk2d sprite
 * built from a downloaded texture.
 */
using UnityEngine;

public class GlobalMapUserPositionItem : MonoBehaviour {

	tk2dSpriteFromTexture fromTexture;
	void Awake()
	{
		fromTexture = transform.FindChild("Stage_UserPicture/UserProfilePicture").GetComponent<tk2dSpriteFromTexture>();
	}

	// Use this for initialization
	void Start () {
		// The picture stays hidden for guests and for users without a profile URL, and in every
		// case until a download succeeds.
		fromTexture.gameObject.SetActive(false);
		if (UserInformationManager.GetSharedInstance().GetIsGuestMode())
		{
			fromTexture.gameObject.SetActive(false);
		}
		else if(UserInformationManager.GetSharedInstance().GetProfileImageUrl().Length > 0)
		{
			StartCoroutine(WWWRequest.RequestUrl(UserInformationManager.GetSharedInstance().GetProfileImageUrl(), null, null, WWWCallback));
		}
		else
		{
			fromTexture.gameObject.SetActive(false);
		}

		
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void WWWCallback(WWW www)
	{
		try
		{
			if (www == null || www.texture == null || www.bytes.Length == 0) return;
			if (www.url.Length > 0)
			{
				fromTexture.gameObject.SetActive(true);
				fromTexture.texture = www.texture;
				// ForceBuild rebuilds the tk2d sprite so that the new texture is shown.
				fromTexture.ForceBuild();
			}

		}
		catch (UnityException)
		{
		}
	}
}
