// Stand-in for Unity's events (UnityEngine.Events). A persistent call (a scene's wiring: target, method, argument)
// is data and is copied, retargeted, with its object by Instantiate; listeners added by code are not.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 a);
	public delegate void UnityAction<T0, T1>(T0 a, T1 b);

	[Serializable]
	public class PersistentCall
	{
		public Object target;
		public string method;
		public object argument;
		public bool hasArgument;

		internal void Invoke(object dynamicArg, bool hasDynamic)
		{
			if (Object.IsNull(target)) return;
			object arg = hasArgument ? argument : dynamicArg;
			bool withArg = hasArgument || hasDynamic;
			for (Type t = target.GetType(); t != null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					if (m.Name != method) continue;
					ParameterInfo[] p = m.GetParameters();
					if (p.Length == 1 && withArg) { m.Invoke(target, new[] { Convert(arg, p[0].ParameterType) }); return; }
					if (p.Length == 0 && !hasArgument) { m.Invoke(target, null); return; }
				}
			Debug.LogError("The scene's call " + method + " has no receiver on " + target.name);
		}
		static object Convert(object v, Type t)
		{
			if (v == null || t.IsInstanceOfType(v)) return v;
			if (t.IsEnum) return Enum.Parse(t, v.ToString());
			return System.Convert.ChangeType(v, t, System.Globalization.CultureInfo.InvariantCulture);
		}
	}

	[Serializable]
	public abstract class UnityEventBase
	{
		public List<PersistentCall> persistentCalls = new List<PersistentCall>();
		[NonSerialized] internal List<Delegate> listeners = new List<Delegate>();

		/// <summary>What a scene's inspector wiring does: call that public method of the target on each Invoke.</summary>
		public void AddPersistentListener(Object target, string method) =>
			persistentCalls.Add(new PersistentCall { target = target, method = method });
		public void AddPersistentListener(Object target, string method, object argument) =>
			persistentCalls.Add(new PersistentCall { target = target, method = method, argument = argument, hasArgument = true });

		public void RemoveAllListeners() => listeners?.Clear();

		protected void Fire(object arg, bool hasArg, Action<Delegate> call)
		{
			foreach (PersistentCall p in persistentCalls.ToArray())
			{
				// An exception from a wired method is logged and the remaining calls still run,
				// while an exception from a code listener below is not caught; in Unity an
				// exception from any listener leaves Invoke and skips the listeners after it.
				try { p.Invoke(arg, hasArg); }
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			}
			foreach (Delegate d in (listeners ??= new List<Delegate>()).ToArray()) call(d);
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction a) => (listeners ??= new List<Delegate>()).Add(a);
		public void RemoveListener(UnityAction a) => listeners?.Remove(a);
		public void Invoke() => Fire(null, false, d => ((UnityAction)d)());
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> a) => (listeners ??= new List<Delegate>()).Add(a);
		public void RemoveListener(UnityAction<T0> a) => listeners?.Remove(a);
		public void Invoke(T0 v) => Fire(v, true, d => ((UnityAction<T0>)d)(v));
	}
}
