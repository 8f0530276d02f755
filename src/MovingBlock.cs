/*
 * Slides a block in a straight line until it meets the next collider when the bubble attaches. The
 * next attach sends it back. The move runs as a coroutine in fixed steps with an eased curve, and
 * the arrow fades in while it moves. On arrival the arrow squashes and turns 180 degrees.
 * Initialize and section reset cancel everything and put the block back where it was when enabled.
 */
using System.Collections;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;

public class MovingBlock : MonoBehaviour
{
    public float raycastOffset;
    public float stopDistance;
    public LayerMask collideMask;
    public float moveTime;
    public AnimationCurve moveCurve;
    
    public SpriteRenderer activeArrowSpriteRenderer;
    public Transform arrowTransform;

    bool _isMoving;
    Vector2 _up;
    Vector3 _startLocation;
    Vector3 _startUp;
    Color _clearWhite = new Color(1f, 1f, 1f, 0f);

    void Awake()
    {
        GetComponent<SBlock>().OnBubbleAttach += HandleAttach;
        GetComponent<SBlock>().OnInitialize += HandleInitialize;
        GetComponent<SBlock>().OnSectionReset += HandleReset;
    }

    void OnEnable()
    {
        // The enable position is the home that ResetMe restores.
        _startLocation = transform.position;   
    }

    void HandleReset()
    {
        ResetMe();
    }

    void HandleInitialize()
    {
        ResetMe();       
    }

    /// <summary>
    /// Finishing the tweens and stopping the coroutine first keeps an interrupted move from writing
    /// the position again after the reset.
    /// </summary>
    void ResetMe()
    {
        activeArrowSpriteRenderer.DOComplete();
        arrowTransform.DOComplete();
        StopAllCoroutines();
        _isMoving = false;
        transform.position = _startLocation;
        // The travel direction is taken again from the block's rotation on every reset.
        _up = transform.up;
        activeArrowSpriteRenderer.color = _clearWhite;
        arrowTransform.localRotation = Quaternion.identity;
    }

    void HandleAttach(bool didAttach)
    {
        if (didAttach && !_isMoving)
            StartCoroutine(MoveCr());
    }

    IEnumerator MoveCr()
    {
        _isMoving = true;
        activeArrowSpriteRenderer.DOFade(1f, 0.2f);
        var hit = Physics2D.Raycast(transform.position + (Vector3)_up * raycastOffset, _up, Mathf.Infinity, collideMask);
        // A wall closer than half a unit means the block is already against it, so it flips and
        // casts the other way. The flipped _up is kept, which is why direction alternates on each
        // attach.
        if (hit.distance < 0.5f)
        {
            _up = -_up;
            hit = Physics2D.Raycast(transform.position + (Vector3)_up * raycastOffset, _up, Mathf.Infinity, collideMask);
        }

        var moveStart = (Vector2)transform.position;
        // The block stops stopDistance short of the hit point.
        var moveto = hit.point - _up * stopDistance;
        // Duration scales with distance. Example: moveTime 0.1 and distance 4 give 0.4 s, about 20
        // fixed steps at 0.02 s each.
        var totalTime = moveTime * hit.distance;
        var wait = new WaitForFixedUpdate();
        for (var t = 0f; t < totalTime; t+= Time.fixedDeltaTime)
        {
            transform.position = (Vector3) Vector2.Lerp(moveStart, moveto, moveCurve.Evaluate(t / totalTime));
            yield return wait;
        }

        // The loop ends before t reaches totalTime, so the position is snapped to the exact
        // target.
        transform.position = moveto;

        arrowTransform.DOComplete();
        activeArrowSpriteRenderer.DOComplete();
        activeArrowSpriteRenderer.DOFade(0f, 0.2f);
        arrowTransform.DOPunchScale(-0.7f * Vector3.one, 0.3f, 1, 0f);
        // The arrow turns half a turn to point the way the next move will go.
        arrowTransform.DORotateQuaternion(Quaternion.AngleAxis(180f, Vector3.forward) * arrowTransform.rotation, 0.3f);
        Audio.Event("ui_back");
        _isMoving = false;
    }
}
