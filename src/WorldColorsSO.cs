/*
 * Asset holding a list of colors under a string key, creatable from the asset menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "WorldColors", menuName = "SO/WorldColors")]
public class WorldColorsSO : ScriptableObject
{
    public string key;
    public Color[] worldColors;
}
