// The stand-in for the Unity player: starts the game at build scene 0 and acts as the user's hand on it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Player
{
	public static class Session
	{
		static GameObject pressed;

		/// <summary>Starts afresh (no objects, clock at zero, prefs from the file) and loads the title scene.</summary>
		public static void Start(string prefsFile = null)
		{
			Engine.Reset(prefsFile, typeof(M_GamePlay).Assembly);
			Engine.ClearScenes();
			Scenes.Register();
			Engine.LoadScene(0);
			Engine.Frame();
		}

		public static void Wait(float seconds) => Engine.Run(seconds);

		/// <summary>The object at a path of names from a root, joined by '/'; "name#2" is the second of that name.</summary>
		public static GameObject Find(string path, bool activeOnly = true)
		{
			string[] parts = path.Trim('/').Split('/');
			IEnumerable<Transform> level = Engine.Roots().Select(r => r.transform);
			Transform found = null;
			foreach (string part in parts)
			{
				string name = part; int nth = 1;
				int hash = part.LastIndexOf('#');
				if (hash > 0 && int.TryParse(part.Substring(hash + 1), out int n)) { name = part.Substring(0, hash); nth = n; }
				found = level.Where(t => t != null && t.name == name && (!activeOnly || t.gameObject.activeInHierarchy)).Skip(nth - 1).FirstOrDefault();
				if (found == null) return null;
				level = found.Cast<Transform>();
			}
			return found?.gameObject;
		}
		static GameObject Need(string path, bool activeOnly = true) =>
			Find(path, activeOnly) ?? throw new ArgumentException("No " + (activeOnly ? "active " : "") + "object at " + path);

		/// <summary>A tap on the object: pointer down, up and click reach its handlers; then a frame runs.</summary>
		public static void Click(string path)
		{
			GameObject g = Need(path);
			Input.mousePosition = g.transform.position;
			EventSystem.Tap(g);
			Engine.Frame();
		}

		/// <summary>A button the unwritten scene wires to a public method of one of the object's components, or of the object itself.</summary>
		public static object Call(string path, string method, params string[] args)
		{
			GameObject g = Need(path, false);
			foreach (object target in g.GetComponents<Component>().Cast<object>().Prepend(g))
				foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
				{
					string[] name = method.Split('.');
					if (m.Name != name[^1] || (name.Length > 1 && target.GetType().Name != name[0]) || m.GetParameters().Length != args.Length) continue;
					object[] values = m.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray();
					object r;
					try { r = m.Invoke(target, values); }
					catch (TargetInvocationException e) { Debug.LogException(e.InnerException); r = null; }
					Engine.Frame();
					return r;
				}
			throw new ArgumentException("No public method " + method + " with " + args.Length + " argument(s) on " + path);
		}
		static object Convert(string s, Type t)
		{
			try { return t.IsEnum ? Enum.Parse(t, s) : t == typeof(string) ? s : System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture); }
			catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException) { throw new ArgumentException("'" + s + "' is not a " + t.Name); }
		}

		/// <summary>Mouse down on an object (its OnMouseDown, and the pointer down of a UI object), the pointer at its position; then a frame runs.</summary>
		public static void Press(string path)
		{
			pressed = Need(path);
			Input.mousePosition = pressed.transform.position;
			Input.SetMouseButton(0, true);
			pressed.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
			EventSystem.Press(pressed);
			Engine.Frame();
		}

		/// <summary>Mouse down on the board's cell (column c, row r, 0..8 from the bottom-left): on the object there that the game takes mouse input from.</summary>
		public static void Press(int c, int r)
		{
			GameObject item = M_GamePlay.Instance != null && Application.loadedLevelName == "LevelSence" && c >= 0 && c < 9 && r >= 0 && r < 9 ? M_GamePlay.Instance.ItemPool[c, r] : null;
			if (item == null) throw new ArgumentException("No item on the board at " + c + " " + r);
			GameObject target = Engine.Walk(item, false).FirstOrDefault(g => g.GetComponents<MonoBehaviour>().Any(TakesMouse));
			Press(PathOf(target ?? throw new ArgumentException("Nothing takes the mouse at " + c + " " + r)));
		}
		static bool TakesMouse(MonoBehaviour b) =>
			b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Any(m => m.Name == "OnMouseDown" || m.Name == "OnMouseUp");

		/// <summary>The pointer moves to world x, y with the button held; a frame runs. A UI object pressed is dragged over a few frames, a drag event each.</summary>
		public static void Drag(float x, float y)
		{
			Vector3 from = Input.mousePosition, to = new Vector3(x, y, 0);
			bool ui = true;
			for (int i = 1; ui && i <= DragFrames; i++)
			{
				Input.mousePosition = from + (to - from) * i / DragFrames;
				if (!(ui = EventSystem.Drag())) Input.mousePosition = to;
				Engine.Frame();
			}
		}
		const int DragFrames = 5;

		/// <summary>Mouse up (OnMouseUp of the pressed object, the pointer up of a UI object); then a frame runs.</summary>
		public static void Release()
		{
			Input.SetMouseButton(0, false);
			if (pressed != null) pressed.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
			EventSystem.Release();
			pressed = null;
			Engine.Frame();
		}

		public static void Key(string name)
		{
			Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), name));
			Engine.Frame();
		}

		/// <summary>The text an object shows (Text or TextMesh), or null.</summary>
		public static string TextOf(GameObject g)
		{
			UnityEngine.UI.Text t = g.GetComponents<UnityEngine.UI.Text>().FirstOrDefault();
			if (t != null) return t.text;
			return g.GetComponents<TextMesh>().FirstOrDefault()?.text;
		}
		public static string Text(string path) => TextOf(Need(path));

		public static string PathOf(GameObject g)
		{
			List<string> names = new List<string>();
			for (Transform t = g.transform; t != null; t = t.parent)
			{
				IEnumerable<Transform> siblings = t.parent == null ? Engine.Roots().Select(r => r.transform) : t.parent.Cast<Transform>();
				List<Transform> same = siblings.Where(s => s.name == t.name && s.gameObject.activeInHierarchy).ToList();
				int i = same.IndexOf(t);
				names.Insert(0, i > 0 ? t.name + "#" + (i + 1) : t.name);
			}
			return string.Join("/", names);
		}

		/// <summary>The active objects under a path (all roots when null), with their texts and positions, and the board.</summary>
		public static string Show(string path = null)
		{
			StringBuilder b = new StringBuilder();
			b.AppendLine("scene " + Application.loadedLevelName);
			IEnumerable<GameObject> tops = path == null ? Engine.Roots().Where(r => r.activeInHierarchy) : new[] { Need(path) };
			foreach (GameObject g in tops) Tree(b, g, 0);
			string board = Board.Print();
			if (board != null) b.Append(board);
			return b.ToString();
		}
		static void Tree(StringBuilder b, GameObject g, int depth)
		{
			if (Board.IsBoardObject(g)) return;
			Vector3 p = g.transform.localPosition;
			string text = TextOf(g);
			UnityEngine.UI.Image image = g.GetComponents<UnityEngine.UI.Image>().FirstOrDefault();
			// an image the game hides (a star not earned) is not seen; what it holds is
			if (image != null && !image.enabled && string.IsNullOrEmpty(text))
			{
				foreach (Transform c in g.transform) if (c.gameObject.activeInHierarchy) Tree(b, c.gameObject, depth);
				return;
			}
			b.Append(new string(' ', depth * 2)).Append(g.name);
			if (!string.IsNullOrEmpty(text)) b.Append(" \"").Append(text.Replace("\n", "\\n")).Append('"');
			// the picture an image shows, when the scene or the game named it (a blank one is named after its field)
			if (image != null && image.enabled && image.sprite != null && image.sprite.name != "sprite") b.Append(" [").Append(image.sprite.name).Append(']');
			if (p != Vector3.zero) b.Append(" (").Append(p.x.ToString("0.#", CultureInfo.InvariantCulture)).Append(", ").Append(p.y.ToString("0.#", CultureInfo.InvariantCulture)).Append(')');
			b.AppendLine();
			foreach (Transform c in g.transform) if (c.gameObject.activeInHierarchy) Tree(b, c.gameObject, depth + 1);
		}

		public static string Prefs() =>
			string.Concat(PlayerPrefs.All.Select(kv => kv.Key + " = " + kv.Value + "\n"));

		// ---- what a command changed ----

		public sealed class Snapshot
		{
			public string Scene;
			public Dictionary<string, string> Texts = new Dictionary<string, string>();
			public Dictionary<string, string> Prefs = new Dictionary<string, string>();
			public string Board;
			public int Errors;
		}

		public static Snapshot Take()
		{
			Snapshot s = new Snapshot { Scene = Application.loadedLevelName, Board = Board.Print(), Errors = Engine.Errors.Count };
			foreach (GameObject r in Engine.Roots())
				foreach (GameObject g in Engine.Walk(r, false))
				{
					if (Board.IsBoardObject(g)) continue;
					string text = TextOf(g);
					bool clickable = g.GetComponents<Component>().Any(c => c is EventTrigger || c is UnityEngine.UI.Button);
					if (text != null || clickable) s.Texts[PathOf(g)] = text ?? "";
				}
			foreach (KeyValuePair<string, object> kv in PlayerPrefs.All) s.Prefs[kv.Key] = kv.Value.ToString();
			return s;
		}

		/// <summary>What changed between two snapshots, a line each.</summary>
		public static string Diff(Snapshot a, Snapshot b)
		{
			StringBuilder o = new StringBuilder();
			if (a.Scene != b.Scene) o.AppendLine("scene " + b.Scene);
			foreach (KeyValuePair<string, string> kv in b.Texts)
			{
				if (!a.Texts.TryGetValue(kv.Key, out string old)) o.AppendLine("+ " + kv.Key + (kv.Value != "" ? " \"" + kv.Value + "\"" : ""));
				else if (old != kv.Value) o.AppendLine("~ " + kv.Key + " \"" + kv.Value + "\"");
			}
			foreach (string k in a.Texts.Keys.Where(k => !b.Texts.ContainsKey(k))) o.AppendLine("- " + k);
			foreach (KeyValuePair<string, string> kv in b.Prefs)
				if (!a.Prefs.TryGetValue(kv.Key, out string old) || old != kv.Value) o.AppendLine("prefs " + kv.Key + " = " + kv.Value);
			foreach (string k in a.Prefs.Keys.Where(k => !b.Prefs.ContainsKey(k))) o.AppendLine("prefs " + k + " deleted");
			if (b.Board != null && a.Board != b.Board) o.Append(b.Board);
			foreach (string e in Engine.Errors.Skip(a.Errors)) o.AppendLine("error " + e);
			return o.ToString();
		}
	}
}
