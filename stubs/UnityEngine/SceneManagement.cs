// Stand-in for Unity's scene manager (UnityEngine.SceneManagement): the build scenes the player registers.
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
		public bool isLoaded => name != null && name == Application.loadedLevelName;
	}

	public static class SceneManager
	{
		public static Scene GetSceneByName(string name) => new Scene { name = name };
	}
}
