/*
 * Predicts and draws the bubble's jump as a parabola. Render samples positions at fixed time steps
 * and circle-casts each segment with the bubble's radius. It stops at the first hit, or at a
 * length cap that SetPrecision grows from zero. It then classifies the shot as normal or not
 * legal, and as dangerous or not. RegisterTrajectory components along the path stay registered
 * while the path touches them. StopRender hides the line, shrinks the shadow marker and can freeze
 * the parabola for GetExpectedYPosition.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// ReSharper disable once CheckNamespace
public class Trajectory : MonoBehaviour
{
    public static Action<float> OnSetPrecision;
    public static Trajectory instance;
    
    public int vertexCount;
    /// <summary>
    /// Seconds of flight between successive vertices.
    /// </summary>
    public float timeScale;
    public float maxLength;
    public LayerMask groundLayerUp;
    public LayerMask groundLayerDown;
    public LayerMask registerOnlyLayer;
    public float minimumShot = 0.1f;
    public float minimumLegalLengthWhileAttached;
    public float maximumEndWidth;
    public float minimumEndWidth;
    public Transform shadowBirdie;
    public Color activeColor;
    public Color inactiveColor;
    public float waterMaxLength = 3f;
    public float showTrajectoryCooldown = 0.35f;
    
    [HideInInspector] public Vector3[] positions;
    [HideInInspector] public bool isShowingTrajectory;

    private LineRenderer _lineRenderer;
    /// <summary>
    /// Half the effective gravity, used as the t-squared coefficient; refreshed each Update from
    /// the bubble's gravity scale.
    /// </summary>
    private float _gravity;
    /// <summary>
    /// Current length cap: SetPrecision eases it toward maxLength or waterMaxLength, and StopRender
    /// resets it to 0.
    /// </summary>
    private float _actualMaxLength;
    private Material _material;
    private float _currentPrecision;
    private bool _didMaxHeight;
    private float _x0;
    private float _x1;
    private float _y0;
    private float _y1;
    private float _y2;
    /// <summary>
    /// Snapshot taken by StopRender(true) and read by GetExpectedYPosition.
    /// </summary>
    private float _x0Locked;
    private float _x1Locked;
    private float _y0Locked;
    private float _y1Locked;
    private float _y2Locked;
    /// <summary>
    /// The current list holds the components now registered, the render list collects those touched
    /// by the latest render, and UpdateRegisterTrajectory reconciles the two.
    /// </summary>
    private List<RegisterTrajectory> _currentRegisterTrajectories = new List<RegisterTrajectory>();
    private List<RegisterTrajectory> _renderRegisterTrajectories = new List<RegisterTrajectory>();

    private void Awake()
    {
        instance = this;
        _lineRenderer = GetComponent<LineRenderer>();
        positions = new Vector3[vertexCount];
        for (int i = 0; i < vertexCount; i++)
        {
            positions[i] = Vector3.zero;
        }
        _lineRenderer.SetPositions(positions);
        _lineRenderer.positionCount = vertexCount;
        _lineRenderer.sortingOrder = 10;
        _material = _lineRenderer.sharedMaterial;
    }

    private void Start()
    {
        StopRender();
    }

    private void Update()
    {
        _gravity = Physics2D.gravity.y * Bubble.instance.currentGravityScale / 2;
    }

    private void OnEnable()
    {
        shadowBirdie.position = 100 * Vector2.one;
    }

    public void StopRender(bool lockParameters = false)
    {
        _currentPrecision = 0;
        _actualMaxLength = 0;
        _lineRenderer.positionCount = 0;
        StartCoroutine(AnimateShadowCr());
        // Clearing before the update deregisters every currently registered component.
        _renderRegisterTrajectories.Clear();
        UpdateRegisterTrajectory();
        _didMaxHeight = false;
        if(lockParameters)
        {
            _x0Locked = _x0;
            _y2Locked = _y2;
            _x1Locked = _x1;
            _y0Locked = _y0;
            _y1Locked = _y1;
        }
    }

    public PredictedShotInfo Render(Vector2 startPosition, Vector2 impulse)
    {
        // Cancels any shadow shrink started by StopRender so the marker keeps full size.
        StopAllCoroutines();
        _renderRegisterTrajectories.Clear();
        PredictedShotInfo shotInfo = new PredictedShotInfo() {shotType = ShotType.normal, isDangerous = false};
        shadowBirdie.localScale = Vector3.one;
        float totalLength = 0;
        #region calculating x and y

        _x0 = startPosition.x;
        // Velocity is impulse over mass; the position at time t is x0 + x1·t, y0 + y1·t + y2·t².
        _x1 = impulse.x / Bubble.instance.rb.mass;

        _y0 = startPosition.y;
        _y1 = impulse.y / Bubble.instance.rb.mass;
        _y2 = _gravity;

        shadowBirdie.position = 100 * Vector2.one;
        
        int i = 0;
        for (; i < vertexCount; i++)
        {
            // With timeScale 0.05 and vertexCount 40, this samples about two seconds of flight.
            float t = i* timeScale;
            positions[i] = new Vector2(_x0 + _x1* t, _y0 + _y1*t + _y2*t*t);

            if (i > 0)
            {
                Vector2 diff = positions[i] - positions[i - 1];
                float diffMagnitude = diff.magnitude;
                totalLength += diffMagnitude;
                // Separate masks for rising and falling segments let surfaces block from one side
                // only.
                LayerMask currentMask = diff.y > 0 ? groundLayerUp : groundLayerDown;
                
                RaycastHit2D hit =
                    Physics2D.CircleCast(positions[i - 1], Bubble.instance.actualRadius, diff,
                        diffMagnitude, currentMask);
                
                #region registertrajectory

                // Register-only colliders are probed separately, and only while a normal jump
                // remains.
                if (ShotManager.instance.normalJumps > 0)
                {
                    RaycastHit2D registerHit =
                        Physics2D.CircleCast(positions[i - 1], Bubble.instance.actualRadius, diff,
                            diffMagnitude, registerOnlyLayer);
                    
                    if (registerHit)
                    {
                        RegisterTrajectory rt = registerHit.collider.GetComponent<RegisterTrajectory>();
                        if (rt)
                            AddRegisterTrajectory(rt);
                    }
                }
                

                #endregion registertrajectory

                if (totalLength > _actualMaxLength || hit)
                {
                    Vector3 normalized = diff / diffMagnitude;
                    
                    // A hit counts only if the contact lies inside the length cap; otherwise the
                    // segment is trimmed like a plain overrun.
                    if (hit && totalLength - diffMagnitude + hit.distance < _actualMaxLength)
                    {

                        #region register trajectory

                        if (ShotManager.instance.normalJumps > 0)
                        {
                            shotInfo.registerTrajectory = hit.collider.GetComponent<RegisterTrajectory>();
                            if (shotInfo.registerTrajectory)
                                AddRegisterTrajectory(shotInfo.registerTrajectory);
                        }

                        #endregion register trajectory
                        
                        #region deadly

                        if (LayerMask.LayerToName(hit.collider.gameObject.layer).StartsWith("Deadly"))
                        {
                            shotInfo.isDangerous = true;
                        }

                        #endregion deadly


                        #region double jumping

                        float dotDegree = Vector2.Dot(hit.normal, Bubble.instance.attachNormal);
                        bool isRejumpable = shotInfo.registerTrajectory && shotInfo.registerTrajectory.isRejumpable;
                        // Hitting a surface facing the same way as the bubble's attach surface,
                        // within half a unit horizontally of the start, while attached to a
                        // wall-like surface, is not legal. The end vertex is then pushed 3 units
                        // past the contact.
                        if (!isRejumpable && ShotManager.instance.normalJumps > 0 && dotDegree > 0.9f &&
                            Mathf.Abs(positions[i].x - _x0) < 0.5f &&
                            Mathf.Abs(Bubble.instance.attachNormal.x) > 0.5f)
                        {
                            positions[i] += normalized * 3;
                            shotInfo.shotType = ShotType.notLegal;
                        }
                        else if (!isRejumpable && i == 1 && hit.distance < minimumLegalLengthWhileAttached &&
                                 Bubble.instance.attachedToTransform)
                        {
                            // A first-segment hit closer than minimumLegalLengthWhileAttached,
                            // while attached to a transform, is also not legal.
                            positions[1] += normalized * 3;
                            shotInfo.shotType = ShotType.notLegal;
                        }
                        else
                        {
                            // Legal hits place the shadow bubble at the contact point and end the
                            // line there.
                            shadowBirdie.position = hit.distance * normalized +
                                                    positions[i - 1];
                            positions[i] = shadowBirdie.position;
                        }

                        #endregion double jumping
                        
                    }
                    else
                    {
                        // Pulls the last vertex back by the excess: with a cap of 5 and 5.3
                        // reached, it moves back 0.3 along the segment.
                        positions[i] = positions[i] - normalized * (totalLength - _actualMaxLength);
                    }

                    break;
                }
            }
        }

        #endregion

        UpdateRegisterTrajectory();
        // Moves the first vertex one unit toward the second so the line starts off the bubble;
        // this reads positions[1], so vertexCount must be at least 2.
        positions[0] += (positions[1] - positions[0]).normalized;

        // Any path longer than 20 units is flagged dangerous, whatever it hits.
        if (totalLength > 20)
            shotInfo.isDangerous = true;

        if (_currentPrecision < minimumShot)
            shotInfo.shotType = ShotType.notLegal;

        
        if (shotInfo.shotType == ShotType.normal)
        {
            _material.color = ShotManager.instance.normalJumps > 0 ? activeColor : inactiveColor;
            // i is the vertex where the loop broke, or vertexCount if it ran to the end, so only
            // vertices up to the stop are drawn.
            _lineRenderer.positionCount = Mathf.Min(i+1, vertexCount);
            _lineRenderer.SetPositions(positions);
            return shotInfo;
        }
        else
        {
            _material.color = inactiveColor;
            _lineRenderer.positionCount = Mathf.Min(i+1, vertexCount);
            _lineRenderer.SetPositions(positions);
            shadowBirdie.position = 100 * Vector3.one;
            return shotInfo;
        }
    }

    public void SetPrecision(float precision)
    {
        _currentPrecision = precision;
        _lineRenderer.endWidth = minimumEndWidth;
        // Below minimumShot, or within showTrajectoryCooldown seconds of the last release, the cap
        // resets to 0, so the line regrows from nothing.
        if (precision < minimumShot || showTrajectoryCooldown > ShotManager.instance.timeSinceLastRelease)
        {
            isShowingTrajectory = false;
            _actualMaxLength = 0;
        }
        else if (Bubble.instance.isInWater)
        {
            isShowingTrajectory = true;
            _actualMaxLength = Mathf.Lerp(_actualMaxLength, waterMaxLength, 0.25f);
        }

        else
        {
            isShowingTrajectory = true;
            // Closes 10% of the remaining gap per call: with maxLength 10 the cap goes 1, 1.9,
            // 2.71 over three calls. In water it closes 25% toward waterMaxLength instead.
            _actualMaxLength = Mathf.Lerp(_actualMaxLength, maxLength, 0.1f);
        }

        OnSetPrecision?.Invoke(precision);
    }

    public float GetExpectedYPosition(float x)
    {
        // Converts x to flight time using the locked coefficients, then evaluates y at that time.
        float t = (x - _x0Locked) / _x1Locked;
        return _y0Locked + _y1Locked * t + _y2Locked * t * t;
    }

    private void AddRegisterTrajectory(RegisterTrajectory rt)
    {
        if (!_renderRegisterTrajectories.Contains(rt))
            _renderRegisterTrajectories.Add(rt);
    }

    private void UpdateRegisterTrajectory()
    {
        // Walks backwards so RemoveAt does not skip entries.
        for (int i = _currentRegisterTrajectories.Count-1; i >= 0; i--)
        {
            if (!_renderRegisterTrajectories.Contains(_currentRegisterTrajectories[i]))
            {
                _currentRegisterTrajectories[i].Deregister();
                _currentRegisterTrajectories.RemoveAt(i);
            }
        }

        for (int i = 0; i < _renderRegisterTrajectories.Count; i++)
        {
            if (!_currentRegisterTrajectories.Contains(_renderRegisterTrajectories[i]))
            {
                _renderRegisterTrajectories[i].Register();
                _currentRegisterTrajectories.Add(_renderRegisterTrajectories[i]);
            }
        }
    }

    IEnumerator AnimateShadowCr()
    {
        // Shrinks the marker over half a second of scaled time, then parks it at (100,100).
        float time = 0, totalTime = 0.5f;
        while (time < totalTime)
        {
            shadowBirdie.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, time / totalTime);
            yield return null;
            time += Time.deltaTime;
        }

        shadowBirdie.position = 100 * Vector2.one;
    }
}
