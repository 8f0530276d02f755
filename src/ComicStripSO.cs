/*
 * Asset describing one comic: its level, its page frames and a closing frame.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ComicStrip", menuName = "SO/ComicStrip")]
public class ComicStripSO : ScriptableObject
{
    public LevelInfo levelInfo;
    
    public ComicFrameSO[] frames;
    public ComicFrameSO lastFrame;
}
