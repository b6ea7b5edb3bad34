// Stand-in for Unity's scene manager (UnityEngine.SceneManagement): the build scenes the player registers.
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
		public int buildIndex { get; internal set; }
		public bool isLoaded => name != null && name == Application.loadedLevelName;
		public bool IsValid() => buildIndex >= 0;
	}

	public enum LoadSceneMode { Single, Additive }

	public static class SceneManager
	{
		public static Scene GetActiveScene() => new Scene { name = Application.loadedLevelName, buildIndex = Application.loadedLevel };
		public static Scene GetSceneByName(string name) => new Scene { name = name, buildIndex = Engine.SceneIndex(name) };
		public static void LoadScene(string name) => Application.LoadLevel(name);
		public static void LoadScene(int index) => Application.LoadLevel(index);
		public static AsyncOperation LoadSceneAsync(string name) => Application.LoadLevelAsync(name);
		public static AsyncOperation LoadSceneAsync(int index) => Application.LoadLevelAsync(index);
	}
}
