// Stand-in for the Unity engine (UnityEngine): clock, application, screen, input, logging, assets and plain components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		static float _time, _unscaled;
		public static float timeScale = 1f;
		public static float time => _time;
		public static float deltaTime => Engine.Step * timeScale;
		public static float realtimeSinceStartup => _unscaled;
		public static int frameCount { get; private set; }
		internal static void Advance(float step) { _time += step * timeScale; _unscaled += step; frameCount++; }
		internal static void Reset() { _time = _unscaled = 0; frameCount = 0; timeScale = 1; }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		// The game runs as on its phone, never in an editor.
		public static RuntimePlatform platform => RuntimePlatform.Android;
		public static string version = "1.0";
		public static int targetFrameRate = 30;
		/// <summary>
		/// This always reports a local network, where Unity reports the device's current
		/// reachability.
		/// </summary>
		public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
		/// <summary>
		/// This gives the working folder, where Unity gives a folder set aside for the app on the
		/// device.
		/// </summary>
		public static string persistentDataPath => Directory.GetCurrentDirectory();
		public static string dataPath => AppContext.BaseDirectory;
		public static string loadedLevelName { get; internal set; } = "";
		public static int loadedLevel { get; internal set; } = -1;
		/// <summary>The addresses the game asked to open (a browser or store page), newest last.</summary>
		public static readonly List<string> OpenedUrls = new List<string>();
		/// <summary>
		/// The address is only recorded and logged, where Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) { OpenedUrls.Add(url); Debug.Log("OpenURL " + url); }

		public static void LoadLevel(string name) => Engine.RequestScene(Engine.SceneIndex(name), null);
		public static void LoadLevel(int index) => Engine.RequestScene(index, null);
		public static AsyncOperation LoadLevelAsync(string name) => LoadLevelAsync(Engine.SceneIndex(name));
		public static AsyncOperation LoadLevelAsync(int index)
		{
			AsyncOperation op = new AsyncOperation();
			Engine.RequestScene(index, op);
			return op;
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation = true;
	}

	public static class Screen
	{
		public static int width = 1080;
		public static int height = 1920;
	}

	public enum KeyCode { None = 0, Escape = 27 }

	public static class Input
	{
		static readonly bool[] held = new bool[3], down = new bool[3], up = new bool[3];
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		public static Vector3 mousePosition { get; set; }
		public static bool GetMouseButton(int b) => held[b];
		public static bool GetMouseButtonDown(int b) => down[b];
		public static bool GetMouseButtonUp(int b) => up[b];
		public static bool GetKeyDown(KeyCode k) => keysDown.Contains(k);
		/// <summary>
		/// This always gives 0 whatever the name, where Unity reads the axis from its input
		/// settings and throws for a name not set up there.
		/// </summary>
		public static float GetAxis(string name) => 0;

		/// <summary>The player's hand: a mouse button goes down or up for the next frame.</summary>
		public static void SetMouseButton(int b, bool pressed)
		{
			if (pressed && !held[b]) down[b] = true;
			if (!pressed && held[b]) up[b] = true;
			held[b] = pressed;
		}
		/// <summary>The player's hand: a key is pressed for the next frame.</summary>
		public static void PressKey(KeyCode k) => keysDown.Add(k);
		internal static void EndFrame() { Array.Clear(down); Array.Clear(up); keysDown.Clear(); }
		internal static void Reset() { EndFrame(); Array.Clear(held); mousePosition = Vector3.zero; }
	}

	public static class Debug
	{
		public static void Log(object message) => Engine.Log(Text(message));
		public static void LogWarning(object message) => Engine.Log("Warning: " + Text(message));
		public static void LogError(object message) { Engine.Errors.Add(Text(message)); Engine.Log("Error: " + Text(message)); }
		public static void LogException(Exception e) { Engine.Errors.Add(e.ToString()); Engine.Log("Exception: " + e); }
		/// <summary>
		/// Debug ignores logEnabled here, so setting it false quiets nothing, where in Unity it
		/// turns Debug's logging off.
		/// </summary>
		public static ILogger logger { get; } = new Logger();
		static string Text(object m) => m == null ? "Null" : m.ToString();
	}
	public interface ILogger { bool logEnabled { get; set; } }
	class Logger : ILogger { public bool logEnabled { get; set; } = true; }

	// Kept in a file (PLAYERPREFS names it, else PlayerPrefs.txt in the working folder), so progress survives a restart.
	public static class PlayerPrefs
	{
		static readonly SortedDictionary<string, object> values = new SortedDictionary<string, object>(StringComparer.Ordinal);
		static string file;
		static bool dirty;

		/// <summary>The file the prefs live in; read now, written at the end of each frame that changed them.</summary>
		public static string File => file;
		internal static void Open(string path)
		{
			values.Clear(); dirty = false;
			file = path ?? Environment.GetEnvironmentVariable("PLAYERPREFS") ?? "PlayerPrefs.txt";
			if (!System.IO.File.Exists(file)) return;
			foreach (string line in System.IO.File.ReadAllLines(file))
			{
				string[] p = line.Split('\t');
				if (p.Length < 3) continue;
				string v = Unescape(p[2]);
				values[Unescape(p[1])] = p[0] == "int" ? int.Parse(v) : p[0] == "float" ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : (object)v;
			}
		}
		internal static void Flush()
		{
			if (!dirty || file == null) return;
			dirty = false;
			System.IO.File.WriteAllLines(file, values.Select(kv => (kv.Value is int ? "int" : kv.Value is float ? "float" : "string") + "\t" + Escape(kv.Key) + "\t" + Escape(Format(kv.Value))));
		}
		static string Format(object v) => v is float f ? f.ToString("R", System.Globalization.CultureInfo.InvariantCulture) : v.ToString();
		static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		static string Unescape(string s)
		{
			System.Text.StringBuilder b = new System.Text.StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { b.Append(s[i]); continue; }
				char c = s[++i];
				b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return b.ToString();
		}
		/// <summary>Every saved key with its value, in key order.</summary>
		public static IEnumerable<KeyValuePair<string, object>> All => values.ToList();

		public static void SetInt(string key, int value) { values[key] = value; dirty = true; }
		public static void SetFloat(string key, float value) { values[key] = value; dirty = true; }
		public static void SetString(string key, string value) { values[key] = value ?? ""; dirty = true; }
		public static int GetInt(string key) => GetInt(key, 0);
		public static int GetInt(string key, int defaultValue) => values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		public static float GetFloat(string key) => GetFloat(key, 0);
		public static float GetFloat(string key, float defaultValue) => values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
		public static string GetString(string key) => GetString(key, "");
		public static string GetString(string key, string defaultValue) => values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
		public static void DeleteKey(string key) { values.Remove(key); dirty = true; }
		public static void DeleteAll() { values.Clear(); dirty = true; }
		public static void Save() { dirty = true; Flush(); }
	}

	// Text files under the game's Resources folder load as TextAssets; any other asset is art: a blank placeholder named after its path.
	public static class Resources
	{
		static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
		/// <summary>Where the Resources folder is; beside the program by default.</summary>
		public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");
		internal static void Reset() => cache.Clear();
		/// <summary>The kind of art each folder of the game's Resources holds, for loads that name no type.</summary>
		public static readonly Dictionary<string, Type> Kinds = new Dictionary<string, Type> { ["Animations/"] = typeof(AnimationClip), ["Sounds/"] = typeof(AudioClip) };

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path, Type type)
		{
			if (cache.TryGetValue((path, type), out Object o) && !Object.IsNull(o)) return o;
			Type asked = type;
			if (type == typeof(Object) || type == typeof(TextAsset))
			{
				string file = new[] { ".txt", ".xml", ".json", ".bytes", ".csv" }.Select(e => Path.Combine(Root, path + e)).FirstOrDefault(System.IO.File.Exists);
				if (file != null) o = new TextAsset(System.IO.File.ReadAllText(file)) { name = Path.GetFileName(path) };
				else if (type == typeof(TextAsset)) return null;
			}
			// Past this point a load never gives null: a missing path yields a placeholder, where
			// Unity's Resources.Load returns null for a path with no asset.
			if (o == null)
			{
				string name = Path.GetFileName(path);
				if (type == typeof(Object)) type = Kinds.FirstOrDefault(k => path.StartsWith(k.Key)).Value ?? typeof(Object);
				o = type == typeof(Object) || type == typeof(GameObject) ? Engine.Prefab(name) : Engine.Placeholder(type, name, null);
				if (o is Component c && !(o is Transform)) { GameObject g = Engine.Prefab(name); c.transform.SetParent(g.transform, false); }
				else if (o is Transform t) { Object.DestroyImmediate(t.gameObject); o = Engine.Prefab(name).transform; }
			}
			return cache[(path, asked)] = o;
		}
	}

	public class TextAsset : Object
	{
		readonly string _text;
		public TextAsset() : this("") { }
		public TextAsset(string text) { _text = text; }
		public string text => _text;
		public override string ToString() => _text;
	}

	public class Texture : Object { }
	public enum TextureFormat { RGB24 = 3 }
	// Nothing is drawn: a screenshot reads a blank picture.
	public class Texture2D : Texture
	{
		public Texture2D() { }
		public Texture2D(int w, int h, TextureFormat format, bool mipmap) { }
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
		/// <summary>
		/// This gives an empty array, not the PNG data Unity gives.
		/// </summary>
		public byte[] EncodeToPNG() => new byte[0];
		public void Compress(bool highQuality) { }
	}
	public class UnityException : Exception { public UnityException(string message) : base(message) { } }
	public class Sprite : Object { }
	public class Material : Object
	{
		public Color color = Color.white;
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public Texture mainTexture;
		public void SetColor(string n, Color c) => colors[n] = c;
		public Color GetColor(string n) => colors.TryGetValue(n, out Color c) ? c : color;
		/// <summary>
		/// The value is ignored and nothing is stored, unlike Unity, which sets the shader
		/// property.
		/// </summary>
		public void SetFloat(string n, float v) { }
	}
	public class Font : Object { }
	public class AudioClip : Object { }
	public class AnimationClip : Object { }
	public enum WrapMode { Default = 0, Once = 1, Loop = 2, ClampForever = 8 }

	// Components that hold their values; nothing is drawn or heard.
	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder;
		Material _material;
		public Material material { get => _material ?? (_material = new Material()); set => _material = value; }
	}
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}
	public class MeshRenderer : Renderer { }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
		public int fontSize;
		public float characterSize = 1;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool loop;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// Play stays on until Stop, where in Unity isPlaying turns false once a clip that doesn't
		/// loop ends; PlayOneShot below makes no sound here.
		/// </summary>
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
		public void PlayOneShot(AudioClip c, float volumeScale) { }
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5;
		/// <summary>
		/// Any Camera found counts here, where Unity's main camera is the first enabled one tagged
		/// MainCamera.
		/// </summary>
		public static Camera main => Object.FindObjectOfType<Camera>();
		// Screen and world map 1:1, the board's centre at the origin.
		public Vector3 ScreenToWorldPoint(Vector3 p) => p;
	}

	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
	public class Canvas : Behaviour
	{
		public RenderMode renderMode;
		public Camera worldCamera;
		public int sortingOrder;
		public bool overrideSorting;
	}
	public class CanvasGroup : Behaviour { public float alpha = 1; }

	// Legacy animation: clips play for a second on the engine clock; nothing moves.
	public class Animation : Behaviour
	{
		public WrapMode wrapMode;
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public AnimationState this[string name]
		{
			get
			{
				if (!states.TryGetValue(name, out AnimationState s))
					states[name] = s = new AnimationState { wrapMode = wrapMode };
				return s;
			}
		}
		public bool IsPlaying(string name) => states.TryGetValue(name, out AnimationState s) && s.playing;
		/// <summary>
		/// The clip is ignored; only a state of that name is made.
		/// </summary>
		public void AddClip(AnimationClip c, string name) => _ = this[name];
		public bool Play(string name)
		{
			Stop();
			AnimationState st = this[name];
			st.time = 0;
			st.enabled = true;
			return true;
		}
		/// <summary>
		/// This switches at once with no blend, where Unity fades the weights over fadeLength.
		/// </summary>
		public void CrossFade(string name, float fadeLength) => Play(name);
		public void Stop() { foreach (AnimationState s in states.Values) s.enabled = false; }
	}

	public class AnimationState
	{
		const float length = 1;
		public float weight = 1;
		public int layer;
		public WrapMode wrapMode;
		float _time, _since, _speed = 1;
		bool _enabled;
		public bool enabled
		{
			get => _enabled;
			set { float t = time; _enabled = value; time = t; }
		}
		public float normalizedSpeed { get => _speed / length; set { float t = time; _speed = value * length; time = t; } }
		public float time
		{
			get => _enabled ? _time + (Time.time - _since) * _speed : _time;
			set { _time = value; _since = Time.time; }
		}
		public float normalizedTime
		{
			get
			{
				float n = time / length;
				if (wrapMode == WrapMode.Loop) return n - Mathf.Floor(n);
				if (wrapMode == WrapMode.ClampForever) return Mathf.Min(n, 1);
				return n;
			}
			set => time = value * length;
		}
		internal bool playing => _enabled && (wrapMode == WrapMode.Loop || wrapMode == WrapMode.ClampForever || time < length);
	}

	public static class GUI
	{
		/// <summary>
		/// This is always false, so no click ever lands, where Unity returns true on the frame the
		/// button is clicked.
		/// </summary>
		public static bool Button(Rect r, string text) => false;
	}
	public sealed class GUILayoutOption { }
	public static class GUILayout
	{
		public static bool Button(string text, params GUILayoutOption[] o) => false;
		public static void Space(float pixels) { }
		public static GUILayoutOption Width(float w) => new GUILayoutOption();
		public static GUILayoutOption Height(float h) => new GUILayoutOption();
	}
}
