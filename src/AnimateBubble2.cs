/*
 * Drives the bubble's visible body from Bubble, ShotManager and ShotTimeManager events, all
 * subscribed in Awake and removed in OnDestroy. It swaps idle, jump and ground sprites, and aligns
 * and sinks the body against the wall normal while attached. It punches the scale on jumps,
 * landings and bounces. In flight it stretches by speed, times a breathing factor that Update
 * computes and HandleMove applies after each bubble move. The highlight, a colour flash and a jump
 * indicator react to shots being regained or used up, and slow motion spawns a pooled blink
 * effect.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class AnimateBubble2 : MonoBehaviour
{
    public float stickToWallness;
    public float outlineStickToWallness;

    public float airVelocityStretchX;
    public float airVelocityStretchY;
    
    public float breatheAmount;
    public float breatheFreq;
    
    public float blinkTime;

    [Header("Squash and Stretch")]
    public float landSquashAmountX;
    public float landSquashAmountY;
    public float landSquashDuration;
    public float jumpSquashAmountX;
    public float jumpSquashAmountY;
    public float jumpSquashDuration;
    public float bounceSquashDuration;

    [Header("Assets")] public Sprite idleSprite;

    public Sprite jumpSprite;
    public Sprite groundSprite;
    public GameObject blinkJuice;

    [Header("References")] public SpriteRenderer secondarySpriteRenderer;
    public SpriteRenderer highlight;
    public SpriteRenderer jumpIndicator;

    private SpriteRenderer _spriteRenderer;
    private Color _orgColor;
    /// <summary>
    /// Set by an unattached bounce and cleared at the end of HandleMove, so exactly one following
    /// move keeps the attach-normal orientation instead of facing the velocity.
    /// </summary>
    private bool _bounceFrame;
    
    /// <summary>
    /// A multiplier around 1; for example, breatheAmount 0.05 makes it swing between 0.95 and 1.05.
    /// </summary>
    private float _breatheScale = 1;
    private GameObject _currentBlink;

    private void Awake()
    {
        _spriteRenderer = GetComponent<SpriteRenderer>();
        _orgColor = _spriteRenderer.color;
        Bubble.OnSpawn += ResetMe;
        Bubble.OnStartShot += HandleStartShot;
        Bubble.OnUnattach += StartBeingInAir;
        Bubble.OnEndAir += HandleEndAir;
        Bubble.OnHitWall += UpdateAttachPosition;
        Bubble.OnAttach += UpdateAttachPosition;
        Bubble.OnAfterMove += HandleMove;
        Bubble.OnHideAway += ResetMe;
        Bubble.OnBounce += HandleBounce;
        ShotManager.OnRegainShots += HandleRegainShots;
        ShotManager.OnUseAllShots += HandleUseShots;
        ShotTimeManager.OnEnterSlomo += HandleSlomo;
    }

    private void OnDestroy()
    {
        Bubble.OnSpawn -= ResetMe;
        Bubble.OnStartShot -= HandleStartShot;
        Bubble.OnUnattach -= StartBeingInAir;
        Bubble.OnEndAir -= HandleEndAir;
        Bubble.OnHitWall -= UpdateAttachPosition;
        Bubble.OnAttach -= UpdateAttachPosition;
        Bubble.OnAfterMove -= HandleMove;
        Bubble.OnHideAway -= ResetMe;
        Bubble.OnBounce -= HandleBounce;
        ShotManager.OnRegainShots -= HandleRegainShots;
        ShotManager.OnUseAllShots -= HandleUseShots;
        ShotTimeManager.OnEnterSlomo -= HandleSlomo;
    }

    private void ResetMe()
    {
        // Both renderers get the same sprite so the outline renderer always matches the body.
        _spriteRenderer.sprite = secondarySpriteRenderer.sprite = idleSprite;
        UpdateAttachPosition();
    }
    
    private void HandleStartShot(Vector2 hit)
    {
        StartBeingInAir();
        
        // Removes a blink left over from slow motion, since HandleSlomo parents it to this
        // transform.
        if (_currentBlink)
        {
            SimplePool.Despawn(_currentBlink);
        }

        // DOComplete jumps any running tweens on the transform to their end before the new punch,
        // so punches do not stack.
        transform.DOComplete();
        transform.DOPunchScale(new Vector3(jumpSquashAmountX, jumpSquashAmountY, 0), jumpSquashDuration);
        
        // Sends the indicator to the bubble position offset by the negated hit vector while
        // shrinking it to zero over 0.4 s. HandleRegainShots brings it back.
        jumpIndicator.transform.DOMove(-hit + (Vector2)transform.position, .4f);
        jumpIndicator.transform.DOScale(0f, .4f);
    }

    private void StartBeingInAir()
    {
        _spriteRenderer.sprite = secondarySpriteRenderer.sprite = jumpSprite;
        UpdateAttachPosition();
    }
    
    
    private void HandleEndAir()
    {
        _spriteRenderer.sprite = secondarySpriteRenderer.sprite = groundSprite;
        UpdateAttachPosition();

        // Clears any in-flight stretch so the landing punch starts from unit scale.
        transform.localScale = Vector3.one;

        SquashAndStretch(Bubble.instance.roundedAttachNormal, landSquashDuration);
    }

    private void UpdateAttachPosition()
    {
        if (Bubble.instance.attachedToTransform)
        {
            // Turns local up to the attach normal and pushes the body against it by
            // stickToWallness. For example, normal (0,1) and stickToWallness 0.2 give
            // localPosition (0,-0.2).
            transform.up = (Vector2)Bubble.instance.roundedAttachNormal;
            transform.localPosition = -(Vector2)Bubble.instance.roundedAttachNormal * stickToWallness;
            secondarySpriteRenderer.transform.localPosition = Vector2.up * outlineStickToWallness;
        }
        else
        {
            transform.up = Vector2.up;
            transform.localPosition = Vector2.zero;
            secondarySpriteRenderer.transform.localPosition = Vector2.zero;
        }
        
        
    }

    private void HandleRegainShots()
    {
        highlight.enabled = true;
        _spriteRenderer.color = Color.white;
        // SetUpdate(true) runs these tweens on unscaled time, so they keep full speed when
        // Time.timeScale is lowered.
        _spriteRenderer.DOColor(_orgColor, blinkTime).SetUpdate(true);
        // Kills the shrink and move started by HandleStartShot first, otherwise they would keep
        // fighting the reset.
        jumpIndicator.transform.DOKill();
        jumpIndicator.transform.localPosition = Vector3.zero;
        jumpIndicator.transform.DOScale(Vector3.one * 0.33f, .3f).SetUpdate(true);
    }

    private void HandleUseShots()
    {
        highlight.enabled = false;
    }

    private void HandleBounce(Vector2 normal)
    {
        // Only a free-flying bounce squashes and faces the bounce normal; an attached bubble just
        // re-aligns to its wall.
        if (!Bubble.instance.attachedToTransform)
        {
            SquashAndStretch(normal, bounceSquashDuration);
            transform.up = normal;
            _bounceFrame = true;
        }
        else
        {
            UpdateAttachPosition();
        }
    }

    private void SquashAndStretch(Vector2 normal, float duration)
    {
        transform.DOComplete();
        // The punch scales with the speed along the normal, taken before the collision. For
        // example, velocity (3,-4) against normal (0,1) gives 4, so the punch is
        // landSquashAmountX*4 by landSquashAmountY*4. Bounces reuse the landing amounts with their
        // own duration.
        var normalSpeed = Mathf.Abs(Vector2.Dot(Bubble.instance.velocityBeforeCollision, normal));
        transform.DOPunchScale(new Vector3(landSquashAmountX * normalSpeed, landSquashAmountY * normalSpeed, 0), duration);
    }

    private void Update()
    {
        _breatheScale = 1 + Mathf.Sin(breatheFreq * Time.time) * breatheAmount;
    }

    private void HandleMove()
    {
        var newScale = Vector3.one;
        if (Bubble.instance.attachedToTransform)
        {
            transform.up = (Vector2)Bubble.instance.roundedAttachNormal;
        }
        else if (_bounceFrame)
        {
            transform.up = (Vector2)Bubble.instance.roundedAttachNormal;
        }
        else
        {
            // In flight the body faces its direction of motion.
            transform.up = Bubble.instance.rb.velocity;

            var speed = Bubble.instance.rb.velocity.magnitude;
            // While any tween such as a punch is running, the target stays at unit scale instead
            // of the speed stretch.
            if (!DOTween.IsTweening(transform))
            {
                // For example, airVelocityStretchX 0.02 at speed 10 gives an x target of 1.2.
                newScale = new Vector3(
                    1 + (airVelocityStretchX * speed),
                    1 + (airVelocityStretchY * speed),
                    1f);
            }
        }
        
        
        // Each move closes 10% of the gap to the target, so the scale eases rather than jumps;
        // from 1.0 toward 1.2 the first step gives 1.02. The breathing factor multiplies every
        // target.
        transform.localScale = Vector3.Lerp(transform.localScale, newScale * _breatheScale, 0.1f);
        
        _bounceFrame = false;
    }

    public void HandleSlomo()
    {
        // Parenting makes the blink follow the bubble. When attached, moving it up by
        // stickToWallness cancels the inward offset from UpdateAttachPosition and places it at the
        // parent's origin.
        _currentBlink = SimplePool.Spawn(blinkJuice, transform.position, Quaternion.identity);
        _currentBlink.transform.SetParent(transform);
        if (Bubble.instance.attachedToTransform)
        {
            _currentBlink.transform.position = transform.position + transform.up * stickToWallness;
        }
    }
}
