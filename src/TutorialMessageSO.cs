/*
 * Asset for one tutorial message: its localization term and the world-space corner and size that
 * TutorialMessage maps to the screen.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Tutorial Message", menuName = "SO/Tutorial Message", order = 0)]
public class TutorialMessageSO : ScriptableObject
{
    [TextArea]
    public string text;
    public Spitkisser spitkisser;
    public Vector2 cornerMin;
    public Vector2 size;
}
