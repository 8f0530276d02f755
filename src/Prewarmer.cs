/*
 * Fills the object pool at start with a set number of copies of each listed prefab, parented under
 * this object.
 */
using UnityEngine;

public class Prewarmer : MonoBehaviour
{
    public static Prewarmer instance;
    
    public PrewarmThis[] prewarmThese;

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        for (int i = 0; i < prewarmThese.Length; i++)
        {
            SimplePool.Preload(prewarmThese[i].prefab,
                transform, prewarmThese[i].count);
        }
    }
}

/// <summary>
/// One prefab and the number of copies to preload.
/// </summary>
[System.Serializable]
public class PrewarmThis
{
    public GameObject prefab;
    public int count;
}
