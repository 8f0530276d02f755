/*
 * Draws a three-point trail behind the bubble on a LineRenderer and a matching outline. The front
 * point follows the target. The tail is this transform, which chases a target position each time
 * Bubble raises OnAfterMove. The middle point is the midpoint, or a fixed bend point set on wall
 * and corner hits. Shot starts, bounces, OnEndAir and OnHideAway collapse all three points onto
 * the target.
 */
using DG.Tweening;
using UnityEngine;

public class BubbleTrail : MonoBehaviour
{
    public float lerpSpeed;
    public float bendLerpSpeed;
    public float slideLerpSpeed;
    public float stickToWallness;
    public float frontStickToWallness;
    public float blinkTime;
    public Transform target;

    [Header("References")]
    public ParticleSystem childParticleSystem;
    public LineRenderer trailOutline;

    private LineRenderer _lineRenderer;

    private Vector3[] _positions;
    private Vector3 _targetPosition;

    private bool _hasBend = false;
    private Vector2 _bendPosition;
    private Color _orgColor;
    private void Awake()
    {
        _lineRenderer = GetComponent<LineRenderer>();
        _positions = new Vector3[3]; 

        _orgColor = _lineRenderer.startColor;

        // These events are static, so the handlers stay registered until OnDestroy removes them.
        Bubble.OnStartShot += HandleStartShot;
        Bubble.OnHitWall += HandleHitWall;
        Bubble.OnEndAir += HandleEndAir;
        Bubble.OnAfterMove += HandleMove;
        Bubble.OnBounce += HandleBounce;
        Bubble.OnHideAway += ResetMe;
        Bubble.OnCorner += HandleCorner;

        ShotManager.OnRegainShots += HandleRegainShots;
    }

    private void OnDestroy()
    {
        Bubble.OnStartShot -= HandleStartShot;
        Bubble.OnHitWall -= HandleHitWall;
        Bubble.OnEndAir -= HandleEndAir;
        Bubble.OnAfterMove -= HandleMove;
        Bubble.OnBounce -= HandleBounce;
        Bubble.OnHideAway -= ResetMe;
        Bubble.OnCorner -= HandleCorner;

        ShotManager.OnRegainShots -= HandleRegainShots;
    }

    private void HandleStartShot(Vector2 hit)
    {
        ResetMe();
        
    }

    private void HandleHitWall()
    {
        DoBend();
    }

    private void HandleBounce(Vector2 normal)
    {
        ResetMe();
    }

    private void HandleCorner()
    {
        DoBend();
    }

    private void HandleEndAir()
    {
        ResetMe();
    }

    private void HandleRegainShots()
    {
        // Flashes the line white, then tweens it back over blinkTime to the colour captured in
        // Awake.
        _lineRenderer.DOColor(new Color2(Color.white, Color.white), new Color2(_orgColor, _orgColor), blinkTime).SetUpdate(false);
    }

    private void ResetMe()
    {
        _hasBend = false;
        // All three points collapse onto the target so that no segment from the previous position
        // is drawn.
        transform.position = target.transform.position;
        _positions[0] = target.transform.position;
        _positions[1] = target.transform.position;
        _positions[2] = target.transform.position;
        _lineRenderer.SetPositions(_positions);
        trailOutline.SetPositions(_positions);
    }

    private void DoBend()
    {
        _hasBend = true;
        // The bend point comes from the last tail target, pushed along the negative attach normal
        // by stickToWallness. It stays fixed while _hasBend holds.
        _bendPosition = (Vector2)(_targetPosition - (Vector3)Bubble.instance.attachNormal * stickToWallness);
    }

    private void HandleMove()
    {
        if (_hasBend)
        {
            _targetPosition = _bendPosition;
        }
        else
        {

            // While attached, the tail aims at a point offset from the target along the negative
            // attach normal, scaled by stickToWallness.
            _targetPosition = Bubble.instance.attachedToTransform ? target.transform.position - (Vector3)Bubble.instance.attachNormal * stickToWallness :  target.transform.position;
        }

        Vector3 dif = _targetPosition - transform.position;
        float mag = dif.magnitude;
        Vector3 dir = dif/mag;

        // Once the tail is within 0.1 units of its target, the bend is released and the middle
        // point returns to the midpoint.
        if (mag < .1f)
        {
            _hasBend = false;
        }

        // Gaps over 6 units, or a slippery bubble, snap the tail into place instead of lerping it.
        if (mag > 6 || Bubble.instance.isSlippery)
        {
            transform.position = _targetPosition;
        }
        else
        {
            float lerpSpeed = this.lerpSpeed;
            // Only on a non-sticky block does the speed switch: bendLerpSpeed while bending,
            // slideLerpSpeed otherwise.
            if (Bubble.instance.attachedToTransform && Bubble.instance.attachedToSBlock && !Bubble.instance.attachedToSBlock.isSticky)
            {
                if (_hasBend)
                {
                    lerpSpeed = bendLerpSpeed;
                }
                else
                {
                    lerpSpeed = slideLerpSpeed;
                }
            }
            // The lerp factor is scaled by the shot time scale. For example, lerpSpeed 0.2 at
            // scale 0.5 closes 10% of the gap per move.
            transform.position = Vector2.Lerp(transform.position, _targetPosition, lerpSpeed * ShotTimeManager.instance.currentTimeScale);
        }

        

        if (Bubble.instance.attachedToTransform)
        {
            _positions[0] = target.position - ((Vector3)Bubble.instance.attachNormal * frontStickToWallness);
        }
        else
        {
            _positions[0] = target.position;
        }

        if (_hasBend)
        {
            _positions[1] = _bendPosition;
        }
        else
        {
            _positions[1] = (target.position + transform.position) / 2;
        }

        _positions[2] = transform.position;
        _lineRenderer.SetPositions(_positions);
        trailOutline.SetPositions(_positions);

        childParticleSystem.transform.position = _targetPosition;
        ParticleSystem.EmissionModule emission = childParticleSystem.emission;
        // The child system follows the tail target and emits two particles a second only while
        // attached.
        emission.rateOverTime = Bubble.instance.attachedToTransform ? 2f : 0f;
    }
}
