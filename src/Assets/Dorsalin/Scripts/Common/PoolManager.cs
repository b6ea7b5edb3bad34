//Pools of prefab clones: Spawn reuses a despawned clone or makes a new one, Despawn deactivates it for later.
using UnityEngine;
using System.Collections.Generic;

namespace Dorsalin
{
	public static class PoolManager
	{
		public static readonly PoolGroups groups = new PoolGroups();
	}

	public class PoolGroups
	{
		/// <summary>
		/// Its group object is made only on the first CreatePool.
		/// </summary>
		public readonly SpawnPool common = new SpawnPool("common");
	}

	public class PrefabPool
	{
		public Transform prefab;
		public int preloadAmount = 1;
		public bool preloadTime;
		public int preloadFrames = 2;
		public float preloadDelay;
		public bool limitInstances;
		public bool dontDestroyOnLoad;
		public bool limitFIFO;
		public bool cullDespawned;
		public bool logMessages;

		/// <summary>
		/// Inactive clones kept as a stack: Spawn takes from the end, Despawn adds there.
		/// </summary>
		internal List<Transform> _despawned = new List<Transform>();
	}

	public class SpawnPool
	{
		string _name;
		Transform _group;
		Dictionary<Transform, PrefabPool> _pools = new Dictionary<Transform, PrefabPool>();
		/// <summary>
		/// Maps each live clone to its pool, which is how Despawn finds where to return it.
		/// </summary>
		Dictionary<Transform, PrefabPool> _spawned = new Dictionary<Transform, PrefabPool>();

		public SpawnPool(string name)
		{
			_name = name;
		}

		public void CreatePool(PrefabPool pool)
		{
			if (_group == null)
			{
				_group = new GameObject("Pool_" + _name).transform;
				// Only the first CreatePool's dontDestroyOnLoad decides whether the shared group
				// survives scene loads.
				if (pool.dontDestroyOnLoad) Object.DontDestroyOnLoad(_group.gameObject);
			}
			// A second CreatePool for the same prefab replaces its entry in _pools.
			_pools[pool.prefab] = pool;
			for (int i = 0; i < pool.preloadAmount; ++i)
				pool._despawned.Add(newInstance(pool));
		}

		public Transform Spawn(Transform prefab)
		{
			// Throws KeyNotFoundException for a prefab that never went through CreatePool.
			PrefabPool pool = _pools[prefab];
			Transform inst = null;
			// Entries Unity has destroyed compare equal to null and are thrown away until a live
			// one or none is left.
			while (inst == null && pool._despawned.Count > 0)
			{
				inst = pool._despawned[pool._despawned.Count - 1];
				pool._despawned.RemoveAt(pool._despawned.Count - 1);
			}
			if (inst == null) inst = newInstance(pool);
			_spawned[inst] = pool;
			inst.gameObject.SetActive(true);
			return inst;
		}

		public void Despawn(Transform inst)
		{
			PrefabPool pool;
			// An unknown or already despawned clone is ignored, so a double Despawn cannot put it
			// in the stack twice.
			if (!_spawned.TryGetValue(inst, out pool)) return;
			_spawned.Remove(inst);
			inst.gameObject.SetActive(false);
			inst.parent = _group;
			pool._despawned.Add(inst);
		}

		public void DespawnAll()
		{
			// The keys are copied because Despawn removes from _spawned while the loop runs;
			// destroyed clones are just dropped.
			foreach (Transform inst in new List<Transform>(_spawned.Keys))
			{
				if (inst != null) Despawn(inst);
				else _spawned.Remove(inst);
			}
		}

		Transform newInstance(PrefabPool pool)
		{
			Transform inst = Object.Instantiate(pool.prefab) as Transform;
			inst.parent = _group;
			inst.gameObject.SetActive(false);
			return inst;
		}
	}
}
