/*
 * Shows one emoji, described by an EmojiSequenceSO, in a say or think bubble. Init must be called
 * after instantiation: it places the container by positioning mode, either offset beside the
 * creator or at the bubble with a physics body for spitRelease. It then picks sprites, scales in
 * and starts a coroutine. The coroutine plays the sequence's sound a frame later, and after
 * holdTime closes every container except start ones. Pre-level start containers instead close when
 * the spitkisser spawn animation event fires. Close flies the container to the bubble start
 * position or shrinks it in place, then destroys it.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class EmojiContainer : MonoBehaviour
{
    public float scaleTime;
    public float holdTime;
    public float spawnWaitTime;

    public Ease scaleDownEase;
    public float scaleDownTime;
    
    public Ease moveToSpitEase;
    public float moveToSpitTime;

    public Vector2 emojiOffset;

    public float releaseFadeTime;
    public float releaseSizeTime;
    public AnimationCurve releaseFade;
    public float releaseDrag;
    public float releaseAngularDrag;
    public float releaseGravity;
    
    [Header("References")] public SpriteRenderer emojiRenderer;
    public SpriteRenderer containerRenderer;
    [Header("Assets")] public Sprite saySprite;
    public Sprite thinkSprite;
    public Sprite releaseSprite;

    private EmojiSequenceSO _sequence;
    private EmojiPositioning _emojiPositioning;

    public void Init(EmojiSequenceSO sequence, EmojiPositioning emojiPositioning, SpitkisserController creator)
    {
        Vector3 pos;
        switch (emojiPositioning)
        {
            case EmojiPositioning.start:
                // The y offset flips when isDown and the x offset flips when isRight is false. For
                // example, emojiOffset (1,2) with isRight false and isDown true gives (-1,-2).
                var offset =
                    Vector2.up * emojiOffset.y * (sequence.isDown ? -1 : 1)
                    + Vector2.right * emojiOffset.x * (sequence.isRight ? 1 : -1);
                pos = creator.transform.position + (Vector3)offset;
                break;
            case EmojiPositioning.end:
                // Placement for end is identical to start; the two modes differ only in the
                // coroutine and in Close.
                offset =
                    Vector2.up * emojiOffset.y * (sequence.isDown ? -1 : 1)
                    + Vector2.right * emojiOffset.x * (sequence.isRight ? 1 : -1);
                pos = creator.transform.position + (Vector3)offset;
                break;
            case EmojiPositioning.spitRelease:
                pos = Bubble.instance.transform.position;
                // The emoji flies off with the bubble's pre-collision velocity and spins against
                // its horizontal motion. For example, x velocity 2 gives an angular velocity of
                // -200 degrees per second, which is clockwise.
                var rb = gameObject.AddComponent<Rigidbody2D>();
                rb.velocity = Bubble.instance.velocityBeforeCollision;
                rb.angularVelocity = -Bubble.instance.velocityBeforeCollision.x * 100f;
                rb.drag = releaseDrag;
                rb.angularDrag = releaseAngularDrag;
                rb.gravityScale = releaseGravity;
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(emojiPositioning), emojiPositioning, null);
        }

        transform.position = pos;
        _emojiPositioning = emojiPositioning;

        emojiRenderer.sprite = sequence.emoji;
        containerRenderer.sprite = sequence.isThink ? thinkSprite : saySprite;
        if (_emojiPositioning == EmojiPositioning.spitRelease)
        {
            // A released emoji is drawn without a container, only the emoji sprite.
            containerRenderer.sprite = null;
        }
        // The flips mirror the container to the side chosen for the offset above.
        containerRenderer.flipX = !sequence.isRight;
        containerRenderer.flipY = sequence.isDown;

        transform.localScale = Vector3.zero;
        if (_emojiPositioning == EmojiPositioning.spitRelease)
        {
            transform.DOScale(Vector3.one * 0.9f, releaseSizeTime);
        }
        else
        {
            transform.DOScale(Vector3.one, scaleTime).SetEase(Ease.OutBack);
        }

        // Stored before the coroutine starts, because the coroutine and the spawn-animation
        // handler read it.
        _sequence = sequence;
        StartCoroutine(DelayedActionsCr());
    }

    private void OnEnable()
    {
        SpitkisserController.OnStartSpawnAnimation += HandleStartSpawnAnimation;
    }

    private void OnDisable()
    {
        SpitkisserController.OnStartSpawnAnimation -= HandleStartSpawnAnimation;
    }

    private IEnumerator DelayedActionsCr()
    {
        // Waits one frame before playing the sound.
        yield return null;
        Audio.Event(_sequence.soundCode.ToString());
        if (_emojiPositioning == EmojiPositioning.spitRelease)
        {
            transform.DOScale(0f, releaseFadeTime).SetEase(releaseFade);
        }
        yield return new WaitForSeconds(holdTime);
        // Start containers stay up until HandleStartSpawnAnimation closes them.
        if (_emojiPositioning == EmojiPositioning.start)
        {
            yield break;
        }
        Close();
    }

    private void HandleStartSpawnAnimation()
    {
        // Only pre-level sequences react to the spawn animation.
        if (!_sequence.isPreLevel)
        {
            return;
        }

        StartCoroutine(HandleStartSpawnAnimationCr());
    }

    private IEnumerator HandleStartSpawnAnimationCr()
    {
        yield return new WaitForSeconds(spawnWaitTime);
        Close();
    }

    private void Close()
    {
        Vector2 targetPos;
        if (_emojiPositioning == EmojiPositioning.start)
        {
            // Start containers fly to the current bubble start position; the others stay where
            // they are while shrinking.
            targetPos = BubbleSpawnController.instance.currentStartPosition.startPosition.transform.position;
        }
        else
        {
            targetPos = transform.position;
        }
        
        transform.DOMove(targetPos, moveToSpitTime).SetEase(moveToSpitEase);
        // The object is destroyed when the scale tween ends, independent of how long the move
        // takes.
        transform.DOScale(Vector3.zero, scaleDownTime).SetEase(scaleDownEase).OnComplete(() =>
        {
            Destroy(gameObject);
        });
    }
}
