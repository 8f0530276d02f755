/*
 * Asset holding a list of sprites under a string key, creatable from the asset menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "WorldSprites", menuName = "SO/WorldSprites")]
public class WorldSpritesSO : ScriptableObject
{
    public string key;
    public Sprite[] worldSprites;
}
