// Stand-in for Core GameKit (Dark Tonic): PoolBoss, PoolBossItem and TimedDespawner. Pools are real: an item is
// registered from its prefab (or, for an unregistered name, from Resources.Load(name) or a blank object of that
// name), spawning reactivates a despawned instance or instantiates a new one, despawning deactivates it and
// keeps it under the PoolBoss object for reuse.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PoolBossItem
{
    public Transform prefabTransform;
    public int instancesToPreload = 1;
}

public class PoolBoss : MonoBehaviour
{
    static PoolBoss _instance;

    class Pool
    {
        public Transform prefab;
        public readonly List<Transform> despawned = new List<Transform>();
    }

    readonly Dictionary<string, Pool> _pools = new Dictionary<string, Pool>();
    readonly Dictionary<Transform, Pool> _poolOf = new Dictionary<Transform, Pool>();

    /// <summary>The scene's PoolBoss; one is made when there is none.</summary>
    public static PoolBoss Instance
    {
        get
        {
            if (_instance == null) _instance = FindObjectOfType<PoolBoss>();
            if (_instance == null) _instance = new GameObject("PoolBoss").AddComponent<PoolBoss>();
            return _instance;
        }
    }

    void Awake()
    {
        if (_instance == null) _instance = this;
    }

    /// <summary>Registers each item's prefab under its name and preloads its instances.</summary>
    public void AddPoolingGroup(List<PoolBossItem> items)
    {
        foreach (var item in items)
        {
            if (item == null || item.prefabTransform == null) continue;
            Pool pool = GetPool(item.prefabTransform.name, item.prefabTransform);
            for (int i = pool.despawned.Count; i < item.instancesToPreload; i++)
            {
                Transform t = Create(pool, item.prefabTransform.name);
                t.gameObject.SetActive(false);
                pool.despawned.Add(t);
            }
        }
    }

    Pool GetPool(string itemName, Transform prefab)
    {
        if (_pools.TryGetValue(itemName, out var pool) && pool.prefab != null) return pool;
        if (prefab == null)
        {
            GameObject loaded = Resources.Load(itemName) as GameObject;
            prefab = loaded != null ? loaded.transform : null;
            if (prefab == null)
            {
                prefab = new GameObject(itemName).transform;
                prefab.SetParent(transform, false);
                prefab.gameObject.SetActive(false);
            }
        }
        _pools[itemName] = pool = new Pool { prefab = prefab };
        return pool;
    }

    Transform Create(Pool pool, string itemName)
    {
        GameObject go = Instantiate(pool.prefab.gameObject, transform);
        go.name = itemName;
        _poolOf[go.transform] = pool;
        return go.transform;
    }

    Transform DoSpawn(string itemName, Transform prefab, Vector3 position, Quaternion rotation, Transform parent)
    {
        Pool pool = GetPool(itemName, prefab);
        pool.despawned.RemoveAll(x => x == null);
        Transform t;
        if (pool.despawned.Count > 0)
        {
            t = pool.despawned[pool.despawned.Count - 1];
            pool.despawned.RemoveAt(pool.despawned.Count - 1);
        }
        else t = Create(pool, itemName);
        t.SetParent(parent, true);
        t.position = position;
        t.rotation = rotation;
        t.gameObject.SetActive(true);
        return t;
    }

    public static Transform SpawnInPool(string itemName, Vector3 position, Quaternion rotation) =>
        Instance.DoSpawn(itemName, null, position, rotation, Instance.transform);

    public static Transform SpawnInPool(Transform transToSpawn, Vector3 position, Quaternion rotation) =>
        Instance.DoSpawn(transToSpawn.name, transToSpawn, position, rotation, Instance.transform);

    public static Transform SpawnOutsidePool(string itemName, Vector3 position, Quaternion rotation) =>
        Instance.DoSpawn(itemName, null, position, rotation, null);

    public static Transform Spawn(string itemName, Vector3 position, Quaternion rotation, Transform parentTransform) =>
        Instance.DoSpawn(itemName, null, position, rotation, parentTransform);

    /// <summary>Deactivates the instance and returns it to its pool (under the PoolBoss object).</summary>
    public static void Despawn(Transform transToDespawn)
    {
        if (transToDespawn == null || !transToDespawn.gameObject.activeSelf) return;
        PoolBoss boss = Instance;
        transToDespawn.gameObject.SetActive(false);
        transToDespawn.SetParent(boss.transform, true);
        if (boss._poolOf.TryGetValue(transToDespawn, out var pool) && !pool.despawned.Contains(transToDespawn))
            pool.despawned.Add(transToDespawn);
    }
}

/// <summary>Despawns its object through PoolBoss LifeSeconds after each spawn (activation).</summary>
public class TimedDespawner : MonoBehaviour
{
    public float LifeSeconds = 5f;
    float _elapsed;

    void OnEnable() => _elapsed = 0f;

    void Update()
    {
        _elapsed += Time.deltaTime;
        if (_elapsed >= LifeSeconds) PoolBoss.Despawn(transform);
    }

    public Transform GetTransform() => transform;
}
