/*
 * Finds the emoji sequence for a level in an asset list.
 */
using Sirenix.OdinInspector;
using UnityEngine;

[CreateAssetMenu(fileName = "EmojiSet", menuName = "SO/EmojiSequenceSet")]
public class EmojiSequenceSetSO : ScriptableObject
{
    public EmojiSequenceSO[] emojiSequences;

    /// <summary>
    /// With isPreLevel true, it returns the first pre-level entry whose levelInfo equals the
    /// argument. If there is none, or isPreLevel is false, it returns the first non-pre-level
    /// match, otherwise null.
    /// </summary>
    public EmojiSequenceSO GetSequence(LevelInfo levelInfo, bool isPreLevel)
    {
        if (isPreLevel)
        {
            foreach (var s in emojiSequences)
            {
                if (!s.isPreLevel)
                {
                    continue;
                }
                if (s.levelInfo.Equals(levelInfo))
                {
                    return s;
                }
            }
        }
        foreach (var s in emojiSequences)
        {
            if (s.isPreLevel)
            {
                continue;
            }
            if (s.levelInfo.Equals(levelInfo))
            {
                return s;
            }
        }
        
        return null;
    }
}
