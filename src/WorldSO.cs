/*
 * Editor asset that holds a list of text assets for one world.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "World00", menuName = "SO/WorldSO")]
public class WorldSO : ScriptableObject
{
    public TextAsset[] rawBlueprints;
}
