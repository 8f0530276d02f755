/*
 * Drives the character's animator and win zone from an emoji sequence. SetStartEnd must run before
 * a win, because the win handler reads the stored sequence to pick the trigger. The win zone is
 * shown and set up only for sequences that are not pre-level.
 */
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;

public class SpitkisserAnimationController : MonoBehaviour
{
    public StartPosition startPosition;

    public Animator animator;
    public WinZone winZone;
    public Face face;

    EmojiSequenceSO _currentEmojiSequenceSo;

    void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable keeps disabled characters from reacting
        // to a win.
        WinZone.OnPreWinLevel += HandleWinLevel;
    }

    void OnDisable()
    {
        WinZone.OnPreWinLevel -= HandleWinLevel;
    }

    public void SetStartEnd(EmojiSequenceSO emojiSequence)
    {
        _currentEmojiSequenceSo = emojiSequence;
        // The idle blend is 0 for pre-level sequences and 1 otherwise.
        animator.SetFloat("IdleBlend", emojiSequence.isPreLevel ? 0 : 1);
        winZone.gameObject.SetActive(!_currentEmojiSequenceSo.isPreLevel);
        face.SetIdleExpression(emojiSequence.expressionType);
        if (!_currentEmojiSequenceSo.isPreLevel)
        {
            winZone.SetCurrent(_currentEmojiSequenceSo);
        }
    }

    public void Spit()
    {
        // Spawning happens only while the object is active in the hierarchy.
        if (gameObject.activeInHierarchy)
        {
            startPosition.Spawn();
        }
    }

    void HandleWinLevel()
    {
        // The trigger name comes from the enum value's name, so each value must match a trigger on
        // the animator.
        animator.SetTrigger(_currentEmojiSequenceSo.deliverReceiveAnimation.ToString());
    }
}
