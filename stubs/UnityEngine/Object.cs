// Stand-in for the Unity engine (UnityEngine): objects, components, the hierarchy and behaviours.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 52, HideAndDontSave = 61 }
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }

	public class Object
	{
		static int nextId;
		internal int _id = ++nextId;
		internal bool _destroyed;
		string _name;
		public HideFlags hideFlags;

		public virtual string name { get => _name; set => _name = value; }
		public int GetInstanceID() => _id;

		internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o._destroyed;
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);
		public override bool Equals(object o) => o is Object u ? this == u : o == null && IsNull(this);
		public override int GetHashCode() => _id;
		public override string ToString() => (name ?? "") + " (" + GetType().FullName + ")";

		public static void Destroy(Object o) => Destroy(o, 0f);
		public static void Destroy(Object o, float t)
		{
			if (IsNull(o)) return;
			if (t > 0) { Engine.Later(t, () => Destroy(o, 0f)); return; }
			Engine.QueueDestroy(o);
		}
		public static void DestroyImmediate(Object o) { if (!IsNull(o)) Engine.DestroyNow(o); }
		/// <summary>
		/// allowAssets is ignored, so an asset is destroyed like any other object. Unity refuses to
		/// destroy assets unless allowAssets is true.
		/// </summary>
		public static void DestroyImmediate(Object o, bool allowAssets) => DestroyImmediate(o);
		public static void DontDestroyOnLoad(Object o)
		{
			GameObject go = o as GameObject ?? (o as Component)?.gameObject;
			// Marks the root of whatever hierarchy the object is in. Unity applies
			// DontDestroyOnLoad only to root objects, or components on them, and gives a warning
			// for a child.
			if (go != null) go.transform.root.gameObject._keep = true;
		}

		public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, null, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine.Clone(original, position, rotation, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Engine.Clone(original, position, rotation, parent);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Clone(original, null, null, parent, false);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Engine.Clone(original, null, null, parent, worldPositionStays);

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object FindObjectOfType(Type t) => Engine.FindObjects(t).FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindObjects(typeof(T)).Cast<T>().ToArray();
		public static Object[] FindObjectsOfType(Type t) => Engine.FindObjects(t).ToArray();
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal Transform _transform;
		internal bool _activeSelf = true;
		internal bool _keep;      // DontDestroyOnLoad (on roots)
		internal bool _asset;     // a prefab or resource: outside the scene, never runs
		/// <summary>
		/// Any string is accepted. Unity throws when the tag is set to a name that is not defined.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type t in components) AddComponent(t);
		}
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			_asset = asset;
			// Every object gets a RectTransform here, where Unity gives a plain Transform to
			// objects not made for the UI.
			_transform = new RectTransform();
			_transform._gameObject = this;
			_components.Add(_transform);
			if (!asset) Engine.AddRoot(this);
		}

		public Transform transform => _transform;
		public GameObject gameObject => this;
		public bool activeSelf => _activeSelf;
		public bool activeInHierarchy => !_destroyed && _activeSelf && !IsAsset && (_transform._parent == null || _transform._parent.gameObject.activeInHierarchy);
		internal bool IsAsset => _transform.root.gameObject._asset;

		public void SetActive(bool value)
		{
			if (_activeSelf == value || _destroyed) return;
			bool was = activeInHierarchy;
			_activeSelf = value;
			bool now = activeInHierarchy;
			if (was != now) Engine.ActiveChanged(this, now);
		}

		public bool CompareTag(string t) => tag == t;

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type t)
		{
			if (t == typeof(Transform) || t == typeof(RectTransform)) return _transform;
			Component c = (Component)Activator.CreateInstance(Engine.Concrete(t), true);
			c._gameObject = this;
			_components.Add(c);
			Engine.ComponentAdded(c);
			return c;
		}

		internal Component Find(Type t)
		{
			foreach (Component c in _components) if (!c._destroyed && t.IsInstanceOfType(c)) return c;
			return null;
		}
		// A component the unwritten scene or prefab did not give is added blank (the stand-in's rule for missing content).
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type t)
		{
			Component c = Find(t);
			if (c == null && !_destroyed && typeof(Component).IsAssignableFrom(t) && Engine.Concrete(t) != null) c = AddComponent(t);
			return c;
		}
		public T[] GetComponents<T>() => _components.Where(c => !c._destroyed && c is T).Cast<T>().ToArray();
		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			foreach (GameObject g in Engine.Walk(this, includeInactive))
			{
				Component c = g.Find(typeof(T));
				if (c != null) return (T)(object)c;
			}
			// When no object in the walk has the type, this falls back to GetComponent on this
			// object. Under the rule above, that can add a blank component here and return it,
			// where Unity returns null.
			return GetComponent<T>();
		}
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) =>
			Engine.Walk(this, includeInactive).SelectMany(g => g._components).Where(c => !c._destroyed && c is T).Cast<T>().ToArray();

		public void SendMessage(string method) => SendMessage(method, null, SendMessageOptions.RequireReceiver);
		public void SendMessage(string method, object value) => SendMessage(method, value, SendMessageOptions.RequireReceiver);
		public void SendMessage(string method, SendMessageOptions options) => SendMessage(method, null, options);
		public void SendMessage(string method, object value, SendMessageOptions options)
		{
			bool got = false;
			foreach (Component c in _components.ToArray())
				if (c is MonoBehaviour m && !c._destroyed) got |= Engine.Message(m, method, value);
			if (!got && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + method + " has no receiver on " + name);
		}

		// Finds only objects that exist and are active; a path with '/' walks from a root.
		public static GameObject Find(string name)
		{
			if (name.Contains('/'))
			{
				string[] parts = name.Trim('/').Split('/');
				foreach (GameObject r in Engine.Roots())
				{
					if (r.name != parts[0] || !r.activeInHierarchy) continue;
					Transform t = r.transform;
					for (int i = 1; i < parts.Length && t != null; i++) t = t._children.FirstOrDefault(c => c.name == parts[i] && c.gameObject.activeInHierarchy);
					if (t != null) return t.gameObject;
				}
				return null;
			}
			return Engine.Roots().SelectMany(r => Engine.Walk(r, false)).FirstOrDefault(g => g.name == name);
		}
		public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
		public static GameObject[] FindGameObjectsWithTag(string tag) =>
			Engine.Roots().SelectMany(r => Engine.Walk(r, false)).Where(g => g.tag == tag).ToArray();
	}

	public class Component : Object
	{
		internal GameObject _gameObject;
		public GameObject gameObject => _gameObject;
		public Transform transform => _gameObject?._transform;
		public override string name { get => _gameObject?.name; set { if (_gameObject != null) _gameObject.name = value; } }
		public string tag { get => _gameObject.tag; set => _gameObject.tag = value; }
		public bool CompareTag(string t) => _gameObject.tag == t;
		public T GetComponent<T>() => _gameObject.GetComponent<T>();
		public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
		public T GetComponentInChildren<T>() => _gameObject.GetComponentInChildren<T>();
		public T GetComponentInChildren<T>(bool includeInactive) => _gameObject.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>() => _gameObject.GetComponentsInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive) => _gameObject.GetComponentsInChildren<T>(includeInactive);
		public void SendMessage(string method) => _gameObject.SendMessage(method);
		public void SendMessage(string method, object value) => _gameObject.SendMessage(method, value);
		public void SendMessage(string method, object value, SendMessageOptions o) => _gameObject.SendMessage(method, value, o);
		public void SendMessage(string method, SendMessageOptions o) => _gameObject.SendMessage(method, o);
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;
		public bool enabled
		{
			get => _enabled;
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (_gameObject != null && _gameObject.activeInHierarchy && this is MonoBehaviour m && m._awoken)
					Engine.Message(m, value ? "OnEnable" : "OnDisable", null);
			}
		}
		public bool isActiveAndEnabled => _enabled && _gameObject != null && _gameObject.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool _awoken, _started;
		internal int _order;
		internal readonly List<Coroutine> _coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Engine.Method(GetType(), methodName, value == null ? 0 : 1);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started"); return null; }
			return Engine.StartCoroutine(this, (IEnumerator)m.Invoke(this, value == null ? null : new[] { value }), methodName);
		}
		public void StopCoroutine(IEnumerator routine) { foreach (Coroutine c in _coroutines) if (c._root == routine) c.Stop(); }
		public void StopCoroutine(Coroutine routine) => routine?.Stop();
		public void StopCoroutine(string methodName) { foreach (Coroutine c in _coroutines) if (c._name == methodName) c.Stop(); }
		public void StopAllCoroutines() { foreach (Coroutine c in _coroutines.ToArray()) c.Stop(); }

	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float _seconds;
		public WaitForSeconds(float seconds) { _seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour _owner;
		internal IEnumerator _root;
		internal string _name;
		internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
		internal object _wait;        // what the top of the stack yielded
		internal float _until;        // for WaitForSeconds, on the scaled clock
		internal bool _done;
		internal int _frame;

		internal void Stop()
		{
			_done = true;
			_owner?._coroutines.Remove(this);
		}

		internal bool Ready(bool endOfFrame)
		{
			switch (_wait)
			{
				case WaitForEndOfFrame _: return endOfFrame;
				case WaitForSeconds _: return !endOfFrame && Time.time >= _until - 1e-4f;
				case Coroutine c: return !endOfFrame && c._done;
				case AsyncOperation a: return !endOfFrame && a.isDone;
				case WWW w: return !endOfFrame && w.isDone;
				default: return !endOfFrame;
			}
		}

		// Runs the routine up to its next yield.
		internal void Resume()
		{
			_frame = Time.frameCount;
			while (!_done)
			{
				IEnumerator top = _stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Stop(); return; }
				if (_done) return;
				if (!more)
				{
					_stack.Pop();
					if (_stack.Count == 0) { Stop(); return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator e2) { _stack.Push(e2); continue; }
				_wait = y;
				if (y is WaitForSeconds w) _until = Time.time + w._seconds;
				return;
			}
		}
	}
}
