// Stand-in for the Unity engine (UnityEngine): the player loop that runs one world per process.
// Not a Unity API: the player and the tests use it to load scenes, run frames and start afresh.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class Engine
	{
		public const float Step = 1f / 30f;

		static readonly List<GameObject> roots = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly List<Timer> timers = new List<Timer>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<(string name, Action setup)> scenes = new List<(string, Action)>();
		static readonly Dictionary<Type, int> order = new Dictionary<Type, int>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		static readonly List<(FieldInfo f, object v)> statics = new List<(FieldInfo, object)>();
		internal static readonly List<Action> tickers = new List<Action>();
		internal static readonly List<Action> resets = new List<Action>();
		static bool loading;
		static int pendingScene = -1;
		static AsyncOperation pendingOp;

		/// <summary>Every error the game logged (exceptions included), newest last.</summary>
		public static readonly List<string> Errors = new List<string>();
		/// <summary>Called with each line the game logs (Debug.Log and errors).</summary>
		public static Action<string> Log = s => Console.Error.WriteLine(s);

		class Timer { public float at; public Action action; }

		// ---- starting afresh, scenes, frames ----

		/// <summary>All objects gone, clock at zero, PlayerPrefs from the given file, the game's statics as first loaded.</summary>
		public static void Reset(string prefsFile, params Assembly[] game)
		{
			// objects an OnDestroy creates (a lazy singleton) go too
			while (roots.Count > 0) foreach (GameObject r in roots.ToArray()) DestroyNow(r);
			behaviours.Clear(); destroyQueue.Clear(); timers.Clear(); coroutines.Clear();
			pendingScene = -1; pendingOp = null; loading = false;
			Errors.Clear();
			Time.Reset(); Random.Reset(); Input.Reset();
			Application.loadedLevel = -1; Application.loadedLevelName = "";
			Resources.Reset();
			foreach (Action a in resets) a();
			PlayerPrefs.Open(prefsFile);
			RestoreStatics(game);
		}

		// The game's static fields are put back as they stood when first seen, so each run begins as a fresh process would.
		static void RestoreStatics(Assembly[] game)
		{
			if (statics.Count == 0)
				foreach (Assembly a in game)
					foreach (Type t in a.GetTypes())
					{
						if (t.ContainsGenericParameters) continue;
						try { RuntimeHelpers.RunClassConstructor(t.TypeHandle); } catch { continue; }
						foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
							if (!f.IsLiteral && !f.IsInitOnly) statics.Add((f, Snapshot(f.GetValue(null))));
					}
			else
				foreach ((FieldInfo f, object v) in statics) f.SetValue(null, Snapshot(v));
		}
		static object Snapshot(object v)
		{
			if (v is ICloneable c && !(v is string)) return c.Clone();
			if (v != null && v.GetType().IsGenericType)
			{
				Type g = v.GetType().GetGenericTypeDefinition();
				if (g == typeof(List<>) || g == typeof(Dictionary<,>) || g == typeof(HashSet<>) || g == typeof(Queue<>) || g == typeof(Stack<>))
					return Activator.CreateInstance(v.GetType(), v);
			}
			return v;
		}

		/// <summary>Registers the set-up of the next build scene (index = order of registration).</summary>
		public static void RegisterScene(string name, Action setup) => scenes.Add((name, setup));
		public static void ClearScenes() => scenes.Clear();
		/// <summary>Script execution order, as Unity's project setting: lower runs first.</summary>
		public static void SetOrder(Type t, int value) => order[t] = value;
		internal static int SceneIndex(string name) => scenes.FindIndex(s => s.name == name);

		public static void LoadScene(int index)
		{
			if (index < 0 || index >= scenes.Count) { Debug.LogError("Scene " + index + " is not in the build"); return; }
			foreach (GameObject r in roots.ToArray()) if (!r._keep) DestroyNow(r);
			FlushDestroy();
			Application.loadedLevel = index;
			Application.loadedLevelName = scenes[index].name;
			loading = true;
			try { scenes[index].setup(); }
			finally { loading = false; }
			foreach (MonoBehaviour b in Sorted()) if (!b._awoken && b.gameObject.activeInHierarchy) Awake(b);
		}
		internal static void RequestScene(int index, AsyncOperation op)
		{
			if (index < 0 || index >= scenes.Count) { Debug.LogError("Scene " + index + " couldn't be loaded"); return; }
			pendingScene = index; pendingOp = op;
		}

		/// <summary>Runs one frame.</summary>
		public static void Frame()
		{
			// Every frame adds exactly Step (1/30 s) to the clock, so deltaTime never varies. In
			// Unity it is the real time since the last frame.
			Time.Advance(Step);
			RunStarts();
			foreach (MonoBehaviour b in Sorted()) if (b._started && Live(b)) Call(b, "Update");
			ResumeCoroutines(false);
			RunTimers();
			foreach (Action t in tickers.ToArray()) Guard(t);
			RunStarts();
			foreach (MonoBehaviour b in Sorted()) if (b._started && Live(b)) Call(b, "LateUpdate");
			ResumeCoroutines(true);
			FlushDestroy();
			if (pendingScene >= 0 && (pendingOp == null || pendingOp.allowSceneActivation))
			{
				int s = pendingScene; AsyncOperation op = pendingOp;
				pendingScene = -1; pendingOp = null;
				LoadScene(s);
				if (op != null) { op.progress = 1; op.isDone = true; }
			}
			else if (pendingOp != null) pendingOp.progress = 0.9f;
			Input.EndFrame();
			// PlayerPrefs are written at the end of every frame here. Unity writes them when
			// PlayerPrefs.Save is called and on quitting, not each frame.
			PlayerPrefs.Flush();
		}

		/// <summary>Runs frames for the given seconds of game time.</summary>
		public static void Run(float seconds)
		{
			int n = Mathf.Max(1, Mathf.RoundToInt(seconds / Step));
			for (int i = 0; i < n; i++) Frame();
		}

		static bool Live(MonoBehaviour b) => !b._destroyed && b._enabled && b._gameObject != null && b._gameObject.activeInHierarchy;
		/// <summary>
		/// Behaviours with equal execution order run by ascending _id here. Unity sets no order
		/// among scripts of equal execution order.
		/// </summary>
		static IEnumerable<MonoBehaviour> Sorted() =>
			behaviours.Where(b => !b._destroyed).OrderBy(b => b._order).ThenBy(b => b._id).ToList();
		static void RunStarts()
		{
			foreach (MonoBehaviour b in Sorted())
				if (b._awoken && !b._started && Live(b)) { b._started = true; Call(b, "Start"); }
		}

		static void Guard(Action a) { try { a(); } catch (Exception e) { Debug.LogException(e); } }

		// ---- objects ----

		internal static void AddRoot(GameObject g) { if (!roots.Contains(g)) roots.Add(g); }
		internal static void RemoveRoot(GameObject g) => roots.Remove(g);
		/// <summary>The scene's root objects (those kept across loads included).</summary>
		public static IEnumerable<GameObject> Roots() => roots.Where(r => !r._destroyed).ToList();

		/// <summary>The object and its descendants, depth first; inactive ones only when asked.</summary>
		public static IEnumerable<GameObject> Walk(GameObject g, bool includeInactive)
		{
			if (g._destroyed || (!includeInactive && !g.activeInHierarchy && !g._asset && !g.IsAsset)) yield break;
			yield return g;
			foreach (Transform c in g._transform._children.ToList())
				foreach (GameObject d in Walk(c.gameObject, includeInactive)) yield return d;
		}

		internal static IEnumerable<Object> FindObjects(Type t)
		{
			foreach (GameObject r in Roots())
				foreach (GameObject g in Walk(r, false))
				{
					if (t.IsInstanceOfType(g)) yield return g;
					foreach (Component c in g._components.ToList()) if (!c._destroyed && t.IsInstanceOfType(c)) yield return c;
				}
		}

		/// <summary>A blank prefab: an object outside the scene that never runs; Instantiate makes live copies.</summary>
		public static GameObject Prefab(string name) => new GameObject(name, true);

		static readonly Dictionary<Type, Type> concrete = new Dictionary<Type, Type>();
		/// <summary>Which component to add when the code asks for an abstract one.</summary>
		public static void SetConcrete(Type asked, Type added) => concrete[asked] = added;
		internal static Type Concrete(Type t)
		{
			if (concrete.TryGetValue(t, out Type c)) return c;
			return t.IsAbstract || t.IsInterface || !typeof(Component).IsAssignableFrom(t) ? null : t;
		}

		internal static void ComponentAdded(Component c)
		{
			if (!(c is MonoBehaviour b)) return;
			b._order = order.TryGetValue(b.GetType(), out int o) ? o : 0;
			behaviours.Add(b);
			if (!loading && b.gameObject.activeInHierarchy) Awake(b);
		}

		static void Awake(MonoBehaviour b)
		{
			b._awoken = true;
			FillPlaceholders(b);
			Call(b, "Awake");
			if (b._enabled && !b._destroyed && b.gameObject.activeInHierarchy) Call(b, "OnEnable");
		}

		internal static void ActiveChanged(GameObject g, bool active)
		{
			if (loading && active) return;
			foreach (GameObject d in Walk(g, active ? false : true).ToList())
			{
				if (!active && !d._activeSelf && d != g) continue;
				foreach (MonoBehaviour b in d._components.OfType<MonoBehaviour>().ToList())
				{
					if (b._destroyed) continue;
					if (active)
					{
						if (!b._awoken) Awake(b);
						else if (b._enabled) Call(b, "OnEnable");
					}
					else
					{
						if (b._awoken && b._enabled) Call(b, "OnDisable");
						b.StopAllCoroutines();
					}
				}
			}
		}

		internal static void QueueDestroy(Object o) { if (!destroyQueue.Contains(o)) destroyQueue.Add(o); }
		static void FlushDestroy()
		{
			while (destroyQueue.Count > 0)
			{
				Object[] q = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object o in q) if (!o._destroyed) DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object o)
		{
			if (o._destroyed) return;
			// Destroying a Transform here destroys its whole GameObject. Unity refuses to destroy
			// a Transform component and logs an error instead.
			if (o is Transform t) o = t.gameObject;
			if (o is GameObject g)
			{
				foreach (Transform c in g._transform._children.ToArray()) DestroyNow(c.gameObject);
				bool active = g.activeInHierarchy;
				foreach (Component c in g._components.ToArray()) DestroyComponent(c, active);
				g._destroyed = true;
				if (g._transform._parent != null) g._transform._parent._children.Remove(g._transform);
				roots.Remove(g);
			}
			else if (o is Component c)
			{
				DestroyComponent(c, c.gameObject.activeInHierarchy);
				c.gameObject._components.Remove(c);
			}
			else o._destroyed = true;
		}
		static void DestroyComponent(Component c, bool active)
		{
			if (c is MonoBehaviour b)
			{
				if (b._awoken && active && b._enabled) Call(b, "OnDisable");
				if (b._awoken) Call(b, "OnDestroy");
				b.StopAllCoroutines();
				behaviours.Remove(b);
			}
			c._destroyed = true;
		}

		// ---- unwritten scene content: blank placeholders for serialized fields left empty ----

		static void FillPlaceholders(MonoBehaviour b)
		{
			foreach (FieldInfo f in Fields(b.GetType()))
			{
				// a serialized array the scene left unset is empty, as Unity deserializes it
				if (f.FieldType.IsArray && f.GetValue(b) == null && Serialized(f)) f.SetValue(b, Array.CreateInstance(f.FieldType.GetElementType(), 0));
				if (!typeof(Object).IsAssignableFrom(f.FieldType) || f.GetValue(b) != null) continue;
				bool serialized = f.IsPublic ? f.GetCustomAttribute<HideInInspector>() == null && !f.IsNotSerialized : f.GetCustomAttribute<SerializeField>() != null;
				// Unity leaves an unassigned serialized reference null. This stub fills it with
				// whatever Placeholder returns: a blank prefab, an existing or new component, or a
				// fresh object.
				if (serialized) f.SetValue(b, Placeholder(f.FieldType, f.Name, b.transform));
			}
		}

		internal static Object Placeholder(Type t, string name, Transform holder)
		{
			if (t == typeof(GameObject) || t == typeof(Object)) return Prefab(name);
			if (typeof(Component).IsAssignableFrom(t))
			{
				Type c = Concrete(t);
				if (c == null) return null;
				if (c.Assembly != typeof(Engine).Assembly)
				{
					Object found = FindObjects(c).FirstOrDefault() ?? AllScene().SelectMany(g => g._components).FirstOrDefault(x => !x._destroyed && c.IsInstanceOfType(x));
					if (found != null) return found;
				}
				GameObject g = new GameObject(name);
				if (holder != null) g._transform.SetParent(holder, false);
				return typeof(Transform).IsAssignableFrom(c) ? g.transform : g.AddComponent(c);
			}
			Object o = (Object)Activator.CreateInstance(t, true);
			o.name = name;
			return o;
		}
		static IEnumerable<GameObject> AllScene() => Roots().SelectMany(r => Walk(r, true));

		// ---- Instantiate ----

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent, bool worldPositionStays = true)
		{
			if (IsNullObject(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null)
			{
				// Instantiating an Object that is neither a GameObject nor a component gives a
				// fresh instance with none of the original's field values. Unity's Instantiate
				// copies its serialized data.
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject root = CloneTree(src, map);
			root.name = src.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> p in map.ToList())
				if (p.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)p.Value, map);
			if (parent != null) root._transform.SetParent(parent, worldPositionStays);
			if (position.HasValue) root._transform.position = position.Value;
			if (rotation.HasValue) root._transform.rotation = rotation.Value;
			if (!loading && root.activeInHierarchy)
				foreach (GameObject g in Walk(root, false).ToList())
					foreach (MonoBehaviour b in g._components.OfType<MonoBehaviour>().ToList())
						if (!b._awoken && !b._destroyed && g.activeInHierarchy) Awake(b);
			return map[original];
		}
		static bool IsNullObject(Object o) => Object.IsNull(o);

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject g = new GameObject(src.name) { tag = src.tag, layer = src.layer };
			g._activeSelf = src._activeSelf;
			map[src] = g;
			RectTransform st = (RectTransform)src._transform, gt = (RectTransform)g._transform;
			// Only local position, rotation, scale and sizeDelta are copied to each new transform.
			// Unity's Instantiate also copies the rest of a RectTransform, such as anchors and
			// pivot.
			gt.localPosition = st.localPosition; gt.localRotation = st.localRotation; gt.localScale = st.localScale;
			gt.sizeDelta = st.sizeDelta;
			map[st] = gt;
			foreach (Component c in src._components)
			{
				if (c is Transform || c._destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n._gameObject = g;
				g._components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in src._transform._children)
			{
				if (child._destroyed || child.gameObject._destroyed) continue;
				GameObject cg = CloneTree(child.gameObject, map);
				cg._transform.SetParent(gt, false);
			}
			// registered after the whole tree stands, so nothing wakes half-built
			foreach (Component c in src._components)
				if (map.TryGetValue(c, out Object n) && n is MonoBehaviour b)
				{
					b._order = order.TryGetValue(b.GetType(), out int o) ? o : 0;
					behaviours.Add(b);
				}
			return g;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			if (from is Behaviour fb) ((Behaviour)to)._enabled = fb._enabled;
			foreach (FieldInfo f in Fields(from.GetType()))
				if (Serialized(f)) f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
		}

		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
		// Fields below the engine's own base classes.
		internal static FieldInfo[] Fields(Type t)
		{
			if (fieldCache.TryGetValue(t, out FieldInfo[] r)) return r;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type x = t; x != null && x != typeof(MonoBehaviour) && x != typeof(Behaviour) && x != typeof(Component) && x != typeof(Object); x = x.BaseType)
				list.AddRange(x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
			return fieldCache[t] = list.ToArray();
		}
		static bool Serialized(FieldInfo f)
		{
			if (f.IsNotSerialized || f.IsInitOnly) return false;
			if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
			return SerializableType(f.FieldType);
		}
		static bool SerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return SerializableType(t.GetElementType());
			if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && SerializableType(t.GetGenericArguments()[0]);
			// Any struct counts as serialized here. Unity serializes only primitives, enums, its
			// own built-in structs and structs marked [Serializable].
			if (t.IsValueType) return true;
			return t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && !typeof(IDictionary).IsAssignableFrom(t) && !typeof(ICollection).IsAssignableFrom(t);
		}
		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			switch (v)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out Object n) ? n : o;
				case string _: return v;
				case Array a:
					Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
					return na;
				case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
					IList nl = (IList)Activator.CreateInstance(v.GetType());
					foreach (object e in l) nl.Add(CopyValue(e, map, depth + 1));
					return nl;
			}
			Type t = v.GetType();
			if (t.IsValueType || depth > 7 || !t.IsSerializable || v is Delegate || t.Assembly == typeof(object).Assembly) return v;
			object copy = RuntimeHelpers.GetUninitializedObject(t);
			for (Type x = t; x != null && x != typeof(object); x = x.BaseType)
				foreach (FieldInfo f in x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsNotSerialized) f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
			return copy;
		}

		// ---- messages ----

		internal static MethodInfo Method(Type t, string name, int args)
		{
			if (methods.TryGetValue((t, name, args), out MethodInfo m)) return m;
			for (Type x = t; x != null && m == null; x = x.BaseType)
				m = x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(i => i.Name == name && i.GetParameters().Length == args && !i.ContainsGenericParameters);
			return methods[(t, name, args)] = m;
		}

		static void Call(MonoBehaviour b, string name) => Message(b, name, null);

		/// <summary>Calls the named method of a behaviour, private ones too, as Unity's messages do; true if it has one.</summary>
		public static bool Message(MonoBehaviour b, string name, object arg)
		{
			MethodInfo m = arg != null ? Method(b.GetType(), name, 1) ?? Method(b.GetType(), name, 0) : Method(b.GetType(), name, 0) ?? Method(b.GetType(), name, 1);
			if (m == null) return false;
			object[] args = m.GetParameters().Length == 0 ? null : new[] { arg ?? DefaultOf(m.GetParameters()[0].ParameterType) };
			try
			{
				object r = m.Invoke(b, args);
				// Any message that returns an IEnumerator becomes a coroutine here, Awake and
				// Update included. Unity runs only some messages, such as Start, as coroutines.
				if (r is IEnumerator e) StartCoroutine(b, e, name);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (ArgumentException e) { Debug.LogException(e); }
			return true;
		}
		static object DefaultOf(Type t) => t.IsValueType ? Activator.CreateInstance(t) : null;

		// ---- coroutines and timers ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			Coroutine c = new Coroutine { _owner = owner, _root = routine, _name = name };
			if (routine == null) { c._done = true; return c; }
			if (!owner.gameObject.activeInHierarchy || owner._destroyed)
			{
				Debug.LogWarning("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				c._done = true;
				return c;
			}
			c._stack.Push(routine);
			owner._coroutines.Add(c);
			coroutines.Add(c);
			c.Resume();
			return c;
		}

		static void ResumeCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (!c._done && (endOfFrame || c._frame != Time.frameCount) && c.Ready(endOfFrame)) c.Resume();
			coroutines.RemoveAll(c => c._done);
		}

		internal static void Later(float t, Action a) => timers.Add(new Timer { at = Time.time + t, action = a });

		static void RunTimers()
		{
			foreach (Timer t in timers.OrderBy(x => x.at).ToList())
			{
				if (Time.time < t.at - 1e-4f) continue;
				timers.Remove(t);
				Guard(t.action);
			}
		}
	}
}
