using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One pool per prefab. Spawn reuses an inactive instance or makes a new one, and places it before
/// it becomes active so that its OnEnable sees where it is; Despawn only deactivates it.
/// </summary>
public static class SimplePool
{
    private static readonly Dictionary<GameObject, List<GameObject>> _pools = new Dictionary<GameObject, List<GameObject>>();

    public static void Preload(GameObject prefab, Transform parent, int count)
    {
        var pool = GetPool(prefab);
        for (var i = 0; i < count; i++)
        {
            var go = Object.Instantiate(prefab, parent);
            go.SetActive(false);
            pool.Add(go);
        }
    }

    public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        return Spawn(prefab, position, rotation, null);
    }

    /// <summary>
    /// With keepPoolParent the instance stays under the parent it was preloaded in; without, it is
    /// spawned at the root like the plain Spawn, for the caller to parent.
    /// </summary>
    public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation, bool keepPoolParent)
    {
        var free = GetPool(prefab).Find(g => !g.activeSelf);
        return Spawn(prefab, position, rotation, keepPoolParent && free ? free.transform.parent : null);
    }

    public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation, Transform parent)
    {
        var pool = GetPool(prefab);
        var go = pool.Find(g => !g.activeSelf);
        if (!go)
        {
            go = Object.Instantiate(prefab, position, rotation, parent);
            pool.Add(go);
            go.SetActive(true);
            return go;
        }

        go.transform.SetParent(parent, false);
        go.transform.position = position;
        go.transform.rotation = rotation;
        go.SetActive(true);
        return go;
    }

    public static void Despawn(GameObject go)
    {
        go.SetActive(false);
    }

    private static List<GameObject> GetPool(GameObject prefab)
    {
        if (!_pools.TryGetValue(prefab, out var pool))
        {
            pool = new List<GameObject>();
            _pools.Add(prefab, pool);
        }
        pool.RemoveAll(g => !g);
        return pool;
    }
}
