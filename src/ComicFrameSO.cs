/*
 * Asset holding the texture shown on one comic page.
 */
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "ComicFrame", menuName = "SO/ComicFrame")]
public class ComicFrameSO : ScriptableObject
{
    public Texture2D texture;
}
