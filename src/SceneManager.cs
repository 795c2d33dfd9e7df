/*
 * Turns scene enum values into Unity scene names and loads them by name. It does this through a
 * singleton that is found in the scene or created and kept across loads, and it tracks the loaded
 * type in _currentScene.
 */
using UnityEngine;

public class SceneManager : MonoBehaviour 
{
	private static SceneManager	_instance = null;

	public SceneManager.SceneType	_currentScene = SceneType.Menu;
	public SceneManager.SceneType	_nextScene = SceneType.Menu;
	
	public enum  SceneType
	{
		Logo ,
		Title ,
		Menu ,
		Lobby ,
		STAGE_SELECT ,
		STAGE_PLAY ,
		STAGE_RESULT ,
		MULTI_PLAY ,
		MULTI_RESULT ,
		STAGE_LOADING ,
	};

	#region Accessor
	public static SceneManager Instance{
		get{
			if(!_instance){
				_instance = FindObjectOfType(typeof(SceneManager)) as SceneManager;
				if(!_instance){
					GameObject obj	= new GameObject();
					obj.name	= "SceneManager";
					_instance	= obj.AddComponent(typeof(SceneManager)) as SceneManager;
					DontDestroyOnLoad(obj);
				}
			}
			return _instance;
		}

	}
	#endregion
	
	#region Public Function
	private string SceneTypeToString(SceneType type)
	{
		// Logo, Title and STAGE_RESULT yield an empty name, which LoadScene reports as an error
		// instead of loading.
		string result = string.Empty;
		switch( type )
		{
		case SceneType.Logo:
			result = string.Empty;
			break;
		case SceneType.Title:
			result = string.Empty;
			break;
		case SceneType.Menu:
			result = "Manu_Scene";
			break;
		case SceneType.Lobby:
			result = "LobbyScene";
			break;
		case SceneType.STAGE_SELECT:
			result = "StageSelectScene";
			break;
		case SceneType.STAGE_PLAY:
			result = "StageScene";
			break;
		case SceneType.STAGE_RESULT:
			result = string.Empty;
			break;
		case SceneType.MULTI_PLAY:
			result = "MultiPlayScene";
			break;
		case SceneType.MULTI_RESULT:
			result = "SceneLogo";
			break;
		case SceneType.STAGE_LOADING:
			result = "StageLoadingScene";
			break;
		}
		return result;
	}
	
	public void	LoadScene(SceneType type){
		string scenename = SceneTypeToString( type );
		if( !string.IsNullOrEmpty( scenename ) ) {
			// A request for the scene already recorded as current is ignored, so reloading the
			// same type does nothing; _currentScene is updated before the load call.
			if( type == _currentScene ) {
				return;
			}
			_currentScene = type;
			Application.LoadLevel(SceneTypeToString(type));
		} else {
			Debug.LogError("Load scene error " + type );
		}
	}
	#endregion
}
