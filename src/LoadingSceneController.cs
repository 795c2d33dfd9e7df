/*
 * Shows the captured previous-scene screenshot across the loading scene, stretched to the screen's
 * aspect. If no screenshot was captured, it falls back to loading Main.
 */
using UnityEngine;

public class LoadingSceneController : SceneController
{		
	private const string _textureGameObjectName = "PreSceneBuffer";
	
	private Texture2D _screenBuffer = null;
	
	void Awake ()
	{
		Debug.Log ("LoadingSceneController Awake");
		
		Init ();
		
		_screenBuffer = LoadingSceneManager.GetSharedInstance().GetScreenBuffer();
		
		if(_screenBuffer == null)
		{
			LoadingSceneManager.GetSharedInstance().LoadingScene(SceneType.Main, SceneType.Title);
		}
		else
		{
			int height = GetComponent<UIRoot>().manualHeight;
        	// Multiplying before dividing keeps integer precision, e.g. manualHeight 1280 on a
        	// 1080x1920 screen gives 1280*1080/1920 = 720.
        	int width = height * Screen.width / Screen.height;
		
			_rootTransform.FindChild(_textureGameObjectName).GetComponent<UITexture>().mainTexture = _screenBuffer;
			_rootTransform.FindChild(_textureGameObjectName).GetComponent<UITexture>().SetDimensions(width, height);
		}
	}
}
