using UnityEngine;

/// <summary>
/// Spawns one configured PoolBoss item (e.g. the crusher's junk cube) at a spawn point.
/// </summary>
public class PoolBossHelper : MonoBehaviour
{
    public string itemName;
    [Tooltip("Where to spawn; this object's transform if empty.")]
    public Transform spawnPoint;

    public Transform SpawnConfiguredObject()
    {
        Transform point = spawnPoint != null ? spawnPoint : transform;
        return PoolBoss.SpawnInPool(itemName, point.position, point.rotation);
    }
}
