//Lazily created singleton component, on its own object (named after T) kept across scene loads.
using UnityEngine;

public class Glb<T> where T : Component
{
	static T _inst;

	public static T Inst
	{
		get
		{
			if (_inst == null)
			{
				GameObject go = new GameObject(typeof(T).Name);
				Object.DontDestroyOnLoad(go);
				_inst = go.AddComponent<T>();
			}
			return _inst;
		}
	}
}
