/*
 * Maps each BlockType to a prefab by using the enum's integer value as an index into blockPrefabs.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PrefabsManager", menuName = "SO/PrefabsManager")]
public class BlockPrefabDictionary : ScriptableObject 
{
    public GameObject[] blockPrefabs;

    public GameObject GetPrefab(BlockType type)
    {
        return blockPrefabs[(int)type];
    }
}
