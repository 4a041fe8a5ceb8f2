// Stand-in for PathologicalGames' PoolManager: spawn pools that reuse despawned instances. Spawning takes a
// despawned instance of the prefab (activated again) or instantiates a new one under the pool; despawning
// deactivates it. Instances get the OnSpawned/OnDespawned messages as PoolManager sends them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public static class PoolManager
	{
		/// <summary>The pools by name (a pool enters at its Awake and leaves when destroyed).</summary>
		public static readonly Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();
	}

	/// <summary>The instances of one prefab: the spawned (active) ones and the despawned ones kept for reuse.</summary>
	[Serializable]
	public class PrefabPool
	{
		public Transform prefab;
		public int preloadAmount;
		public List<Transform> spawned = new List<Transform>();
		public List<Transform> despawned = new List<Transform>();
		public PrefabPool() { }
		public PrefabPool(Transform prefab) { this.prefab = prefab; }
		public int totalCount { get { return spawned.Count + despawned.Count; } }
	}

	public sealed class SpawnPool : MonoBehaviour
	{
		public string poolName = "";
		public bool dontDestroyOnLoad;
		/// <summary>The inspector's per-prefab options: the prefabs this pool holds from the start.</summary>
		public List<PrefabPool> _perPrefabPoolOptions = new List<PrefabPool>();
		readonly List<PrefabPool> pools = new List<PrefabPool>();
		readonly List<Transform> spawnedAll = new List<Transform>();

		public Transform group { get { return transform; } }
		public Dictionary<string, Transform> prefabs
		{
			get
			{
				var d = new Dictionary<string, Transform>();
				foreach (PrefabPool p in pools) d[p.prefab.name] = p.prefab;
				return d;
			}
		}
		public Dictionary<string, PrefabPool> prefabPools
		{
			get
			{
				var d = new Dictionary<string, PrefabPool>();
				foreach (PrefabPool p in pools) d[p.prefab.name] = p;
				return d;
			}
		}
		public int Count { get { return spawnedAll.Count; } }
		public Transform this[int index] { get { return spawnedAll[index]; } }

		void Awake()
		{
			if (dontDestroyOnLoad) DontDestroyOnLoad(gameObject);
			if (poolName == "") poolName = gameObject.name.Replace("Pool", "").Replace("(Clone)", "");
			foreach (PrefabPool options in _perPrefabPoolOptions)
				if (options.prefab != null)
				{
					var pool = new PrefabPool(options.prefab) { preloadAmount = options.preloadAmount };
					pools.Add(pool);
					for (int i = 0; i < pool.preloadAmount; i++) { Transform t = make(pool); t.gameObject.SetActive(false); pool.despawned.Add(t); }
				}
			PoolManager.Pools[poolName] = this;
		}
		void OnDestroy() { if (PoolManager.Pools.TryGetValue(poolName, out SpawnPool p) && p == this) PoolManager.Pools.Remove(poolName); }

		Transform make(PrefabPool pool)
		{
			var t = (Transform)Instantiate(pool.prefab, group);
			t.name = pool.prefab.name + (pool.totalCount + 1).ToString("000");
			return t;
		}

		public Transform Spawn(Transform prefab) { return Spawn(prefab, Vector3.zero, Quaternion.identity); }
		public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
		{
			PrefabPool pool = pools.Find(p => p.prefab == prefab);
			if (pool == null) { pool = new PrefabPool(prefab); pools.Add(pool); }
			Transform inst;
			if (pool.despawned.Count > 0) { inst = pool.despawned[0]; pool.despawned.RemoveAt(0); }
			else inst = make(pool);
			inst.SetParent(group, false);
			inst.position = pos;
			inst.rotation = rot;
			inst.gameObject.SetActive(true);
			pool.spawned.Add(inst);
			spawnedAll.Add(inst);
			inst.gameObject.BroadcastMessage("OnSpawned", this, SendMessageOptions.DontRequireReceiver);
			return inst;
		}
		public void Despawn(Transform instance)
		{
			PrefabPool pool = pools.Find(p => p.spawned.Contains(instance));
			if (pool == null) { Debug.LogError("SpawnPool " + poolName + ": " + instance.name + " was not spawned by this pool"); return; }
			instance.gameObject.BroadcastMessage("OnDespawned", this, SendMessageOptions.DontRequireReceiver);
			pool.spawned.Remove(instance);
			spawnedAll.Remove(instance);
			pool.despawned.Add(instance);
			instance.gameObject.SetActive(false);
			instance.SetParent(group, false);
		}
	}
}
