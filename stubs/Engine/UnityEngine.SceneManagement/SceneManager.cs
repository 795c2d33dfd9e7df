// Stand-in for Unity's SceneManager: the active scene is the last loaded level.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static Scene GetActiveScene()
		{
			return new Scene(Application.loadedLevelName);
		}
	}
}
