// Stand-in for the maker's game framework: the object pool. Prefabs are pooled by their Resources path
// or by the prefab object itself (then known by its name); free instances wait inactive under a pool
// object of the active scene, so they go with the scene like any other object of it.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TabTale
{
	public class ObjectPool
	{
		public const string RootName = "ObjectPool";

		class Pool
		{
			public string key;
			public GameObject prefab;
			public readonly List<GameObject> free = new List<GameObject>();
			public readonly List<GameObject> allocated = new List<GameObject>();

			public void Prune()
			{
				free.RemoveAll(go => go == null);
				allocated.RemoveAll(go => go == null);
			}
		}

		readonly Dictionary<string, Pool> _pools = new Dictionary<string, Pool>();

		/// <summary>Pools count instances of the prefab at that Resources path (more are added to an existing pool).</summary>
		public bool AddToPool(string path, int count)
		{
			Pool pool;
			if (!_pools.TryGetValue(path, out pool))
			{
				var prefab = ResourceLoader.LoadPrefab(path, "ObjectPool");
				if (prefab == null) return false;
				_pools[path] = pool = new Pool { key = path, prefab = prefab };
			}
			Fill(pool, count);
			return true;
		}

		/// <summary>Pools count instances of the prefab, known by its name.</summary>
		public bool AddToPool(GameObject prefab, int count)
		{
			if (prefab == null) return false;
			Pool pool;
			if (!_pools.TryGetValue(prefab.name, out pool)) _pools[prefab.name] = pool = new Pool { key = prefab.name, prefab = prefab };
			Fill(pool, count);
			return true;
		}

		/// <summary>Whether a pool of that path or prefab name exists.</summary>
		public bool IsInPool(string key) { return key != null && _pools.ContainsKey(key); }

		/// <summary>Whether the object is a pooled prefab or an instance of a pool.</summary>
		public bool IsInPool(GameObject go)
		{
			if (go == null) return false;
			return _pools.Values.Any(p => p.prefab == go || p.free.Contains(go) || p.allocated.Contains(go)) || _pools.ContainsKey(go.name);
		}

		public bool IsInstanceAllocated(GameObject instance)
		{
			return instance != null && _pools.Values.Any(p => p.allocated.Contains(instance));
		}

		/// <summary>A free instance of the pool (a new one when all are in use), active and out of the pool object.</summary>
		public GameObject Allocate(string key)
		{
			Pool pool;
			if (key == null || !_pools.TryGetValue(key, out pool))
			{
				Debug.LogError("ObjectPool: nothing pooled as " + key);
				return null;
			}
			return Allocate(pool);
		}

		public GameObject Allocate(GameObject prefab)
		{
			if (prefab == null) return null;
			var pool = _pools.Values.FirstOrDefault(p => p.prefab == prefab);
			if (pool == null) _pools.TryGetValue(prefab.name, out pool);
			if (pool == null)
			{
				AddToPool(prefab, 0);
				pool = _pools[prefab.name];
			}
			return Allocate(pool);
		}

		/// <summary>Same as Allocate.</summary>
		public GameObject Get(string key) { return Allocate(key); }

		public GameObject Get(GameObject prefab) { return Allocate(prefab); }

		/// <summary>Gives an allocated instance back: deactivated and kept under the pool object. False for an object of no pool.</summary>
		public bool Release(GameObject instance)
		{
			if (instance == null) return false;
			var pool = _pools.Values.FirstOrDefault(p => p.allocated.Contains(instance));
			if (pool == null)
			{
				Debug.LogWarning("ObjectPool: " + instance.name + " was not allocated from a pool");
				return false;
			}
			pool.allocated.Remove(instance);
			instance.SetActive(false);
			instance.transform.SetParent(Root(), false);
			pool.free.Add(instance);
			return true;
		}

		/// <summary>Removes a pool (by path or prefab name) and destroys its free instances; allocated ones are left to their users.</summary>
		public bool RemoveFromPool(string key)
		{
			Pool pool;
			if (key == null || !_pools.TryGetValue(key, out pool)) return false;
			_pools.Remove(key);
			foreach (var go in pool.free) if (go != null) Object.Destroy(go);
			return true;
		}

		/// <summary>For a pooled prefab, removes its pool; for an instance, takes it out of its pool (destroying it when it was free).</summary>
		public bool RemoveFromPool(GameObject go)
		{
			if (go == null) return false;
			var byPrefab = _pools.Values.FirstOrDefault(p => p.prefab == go);
			if (byPrefab != null) return RemoveFromPool(byPrefab.key);
			foreach (var pool in _pools.Values)
			{
				if (pool.allocated.Remove(go)) return true;
				if (pool.free.Remove(go))
				{
					Object.Destroy(go);
					return true;
				}
			}
			return RemoveFromPool(go.name);
		}

		GameObject Allocate(Pool pool)
		{
			pool.Prune();
			GameObject go;
			if (pool.free.Count > 0)
			{
				go = pool.free[pool.free.Count - 1];
				pool.free.RemoveAt(pool.free.Count - 1);
				go.transform.SetParent(null, false);
			}
			else go = Create(pool, null);
			pool.allocated.Add(go);
			go.SetActive(true);
			return go;
		}

		void Fill(Pool pool, int count)
		{
			pool.Prune();
			for (int i = 0; i < count; i++)
			{
				var go = Create(pool, Root());
				go.SetActive(false);
				pool.free.Add(go);
			}
		}

		static GameObject Create(Pool pool, Transform parent)
		{
			var go = parent != null ? Object.Instantiate(pool.prefab, parent, false) : Object.Instantiate(pool.prefab);
			go.name = pool.prefab.name;
			return go;
		}

		/// <summary>The inactive holder of free instances, in the active scene.</summary>
		static Transform Root()
		{
			var root = GameObject.Find(RootName);
			if (root == null) root = new GameObject(RootName);
			return root.transform;
		}
	}
}
