// Stand-in for Unity's Scene: a loaded scene's name.
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public Scene(string name)
		{
			this.name = name;
		}

		public string name { get; private set; }
	}
}
