/*
 * Moves an object around the outline of ground colliders. It turns at inner walls and wraps over
 * outer edges. On section ready it probes one unit right, left, up and down from `_startPosition`
 * to find a wall. It sets the wall-facing "up" and a travel direction 90 degrees from it, then
 * tweens next to the wall. Each FixedUpdate translates by the ShotTimeManager delta. It then
 * checks for a wall ahead, to turn away from it, and for a wall at the side, to cling to it or
 * wrap around its edge. While the corner coroutine rotates `movingChild`, `_isLerping` pauses all
 * movement. Bubble death and section reset redo the section-ready setup.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;

public class TravelAlongEdges : MonoBehaviour
{
    public event Action OnCorner;

    private readonly bool DEBUG;
    
    public float speed;
    public float distanceToWall = 0.01f;
    public float lookAhead = 0.5f;
    public LayerMask groundLayer;
    public bool travelsClockwise;
    public TimeScaleResponse timeScaleResponse;

    public Transform movingChild;
    public float cornerDuration;
    public MonoBehaviour disableOnCorner;

    /// <summary>
    /// World-space travel direction. It stays down until a section is ready.
    /// </summary>
    private Vector2 _direction = Vector2.down;
    /// <summary>
    /// Set once the object has touched a wall. An outer-edge wrap needs it, and the wrap clears it,
    /// so each edge wraps only once before contact is found again.
    /// </summary>
    private bool _hasHitFirstWall;
    private bool _isLerping;

    private bool _simulate;
    private SBlock _sblock;
    private Vector3 _startPosition;
    private Vector2 _startUp;
    /// <summary>
    /// Counts `Time.deltaTime`, not the ShotTimeManager delta. It gates the forward check for 0.1 s
    /// after each turn.
    /// </summary>
    private float _timeSinceRotate;

    private void Awake()
    {
        _sblock = GetComponentInParent<SBlock>();
        _sblock.OnSectionReady += HandleSectionReady;
        _sblock.OnSectionReset += HandleSectionReset;
    }

    private void OnEnable()
    {
        _simulate = false;
        // The position at enable becomes the origin for the start probes on every later section
        // ready or reset.
        _startPosition = transform.position;
        Bubble.OnDie += HandleSectionReset;
    }

    private void OnDisable()
    {
        StopAllCoroutines();
        Bubble.OnDie -= HandleSectionReset;
    }

    private void HandleSectionReady()
    {
        StopAllCoroutines();

        _simulate = true;
        _hasHitFirstWall = false;
        _isLerping = false;
        disableOnCorner.enabled = true;
        _startUp = Vector2.zero;

        // Probes run in the order right, left, up, down, and the first hit wins. Up is the
        // opposite of the probe that hit. If nothing hits, `_startUp` and therefore `_direction`
        // stay zero and the object is not moved.
        RaycastHit2D hit = Physics2D.Raycast(_startPosition, Vector2.right, 1, groundLayer);
        if (hit)
        {
            _startUp = -Vector2.right;
        }
        else
        {
            hit = Physics2D.Raycast(_startPosition, Vector2.left, 1, groundLayer);
            if (hit)
            {
                _startUp = -Vector2.left;
            }
            else
            {
                hit = Physics2D.Raycast(_startPosition, Vector2.up, 1, groundLayer);
                if (hit)
                {
                    _startUp = -Vector2.up;
                }
                else
                {
                    hit = Physics2D.Raycast(_startPosition, Vector2.down, 1, groundLayer);
                    if (hit)
                    {
                        _startUp = -Vector2.down;
                    }
                }
            }
        }

        // Example: a wall on the right gives `_startUp` (-1, 0). Counter-clockwise rotates it +90
        // degrees to (0, -1), moving down. Clockwise gives (0, 1).
        _direction = Quaternion.AngleAxis(travelsClockwise ? -90 : 90, Vector3.forward) * _startUp;

        if (hit)
        {
            transform.DOMove(hit.point + hit.normal * distanceToWall, 0.2f);
        }

        if (movingChild)
        {
            movingChild.rotation = Quaternion.LookRotation(Vector3.forward, _startUp);
        }
    }

    private void HandleSectionReset()
    {
        StopAllCoroutines();
        HandleSectionReady();
    }

    private void FixedUpdate()
    {
        if (_isLerping || !_simulate)
        {
            return;
        }
        
        // Movement pauses while the bubble is hidden. `Bubble.instance` must exist here.
        if (Bubble.instance.isHidden)
        {
            return;
        }


        _timeSinceRotate += Time.deltaTime;

        float deltaSpeed = speed * ShotTimeManager.instance.GetDeltaTime(timeScaleResponse);

        transform.Translate(_direction * deltaSpeed);

        if (_timeSinceRotate < 0.1f)
        {
            return;
        }

        // A hit ahead is an inner corner. The child's up turns away from the wall ahead, and the
        // direction rotates away from the side wall. The position snaps off the new wall and 0.4
        // along the new direction. Example, counter-clockwise: moving down (0, -1) with a wall on
        // the right, then a floor ahead, gives new direction (-1, 0).
        RaycastHit2D forwardHit = Physics2D.Raycast(transform.position, _direction, lookAhead, groundLayer);
        if (forwardHit)
        {
            if (DEBUG)
            {
                Debug.Log("hit forward");
            }

            _timeSinceRotate = 0;

            movingChild.rotation = Quaternion.LookRotation(Vector3.forward, -_direction);

            _direction = Quaternion.AngleAxis(travelsClockwise ? 90 : -90, Vector3.forward) * _direction;

            transform.position = forwardHit.point + forwardHit.normal * distanceToWall + _direction * 0.4f;
            _hasHitFirstWall = true;
            return;
        }

        // Probes half a unit toward the wall side. That side is the travel direction rotated by
        // the same sign used for the start direction.
        RaycastHit2D sideHit = Physics2D.Raycast(transform.position,
            Quaternion.AngleAxis(travelsClockwise ? -90 : 90, Vector3.forward) * _direction, 0.5f, groundLayer);
        if (sideHit == false)
        {
            if (_hasHitFirstWall)
            {
                if (DEBUG)
                {
                    Debug.Log("went over edge");
                }

                // The wall has ended, so the object turns toward the wall side and takes its old
                // direction as the new up. Example, counter-clockwise: moving down past the end of
                // a wall on the right gives direction (1, 0) and up (0, -1).
                SetDirection(Quaternion.AngleAxis(travelsClockwise ? -90 : 90, Vector3.forward) * _direction,
                    _direction);
                _hasHitFirstWall = false;
            }
        }
        else
        {
            if (DEBUG)
            {
                Debug.Log("keep clinging to wall");
            }

            // The normal is snapped to its larger axis so the offset is axis-aligned. For example,
            // a normal of (0.8, 0.6) becomes (1, 0).
            Vector2 oppositeDirection = Mathf.Abs(sideHit.normal.x) > Mathf.Abs(sideHit.normal.y)
                ? Vector2Int.right * (int) Mathf.Sign(sideHit.normal.x)
                : Vector2Int.up * (int) Mathf.Sign(sideHit.normal.y);
            transform.position = sideHit.point + oppositeDirection * distanceToWall;
            _hasHitFirstWall = true;
        }
    }

    /// <summary>
    /// Calls made during a corner rotation are ignored. Otherwise the direction changes at once,
    /// and the child's rotation eases toward `nor` in a coroutine.
    /// </summary>
    private void SetDirection(Vector2 dir, Vector2 nor)
    {
        if (_isLerping)
        {
            return;
        }

        _direction = dir;

        StopAllCoroutines();

        StartCoroutine(GoToRotationCr(nor));
    }

    /// <summary>
    /// Raises `OnCorner` and disables `disableOnCorner`. It lerps the child's rotation over
    /// `cornerDuration` in fixed steps, then snaps to the target and re-enables. Resetting
    /// `_timeSinceRotate` makes the forward check wait another 0.1 s.
    /// </summary>
    private IEnumerator GoToRotationCr(Vector3 newUp)
    {
        if (OnCorner != null) OnCorner();


        Quaternion newRot = Quaternion.LookRotation(Vector3.forward, newUp);
        _isLerping = true;
        disableOnCorner.enabled = false;

        if (movingChild)
        {
            Quaternion startRot = movingChild.rotation;
            for (float t = 0; t < cornerDuration; t += Time.fixedDeltaTime)
            {
                movingChild.rotation = Quaternion.Lerp(startRot, newRot, t / cornerDuration);
                yield return new WaitForFixedUpdate();
            }
        }

        movingChild.rotation = newRot;
        disableOnCorner.enabled = true;

        _timeSinceRotate = 0;
        _isLerping = false;
    }

    /// <summary>
    /// The green line is the forward look-ahead ray. The blue line is one unit toward the wall
    /// side.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawLine(transform.position, transform.position + (Vector3) _direction * lookAhead);

        Gizmos.color = Color.blue;
        Gizmos.DrawLine(transform.position,
            transform.position + Quaternion.AngleAxis(travelsClockwise ? -90 : 90, Vector3.forward) *
            (Vector3) _direction);
    }
}
