/*
 * A single physics-driven bubble that is launched by impulses, flies along a predicted trajectory
 * and sticks to ground surfaces, where it runs along floors or ceilings and slides along walls
 * until it falls, jumps or dies. Static events announce its state changes to other systems.
 * Collisions route through HitWall, which either reflects off SuperBounce surfaces or attaches
 * through AttachSilent. While attached, FixedUpdateMove moves the bubble by editing a position
 * stored in the attached transform's local space. EnterWater and ExitWater switch gravity scale
 * and drag together. SoftReset stops motion, HardReset also clears death, win and attachment
 * before Spawn, and HideAway parks the bubble 100 units to the right.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Bubble : MonoBehaviour {
    
    /// <summary>
    /// Set by Awake; other code reaches the bubble through this static.
    /// </summary>
    public static Bubble instance;

    private static readonly bool DEBUG = false;

    public static event Action OnHitWall;
    public static event Action OnAttach;
    public static event Action OnEndAir;
    public static event Action OnCorner;
    public static event Action OnStickSpecial;
    public static event Action<Vector2> OnStartShot;
	public static event Action OnAfterMove;
    public static event Action OnPreDie;
    public static event Action OnDie;
    public static event Action OnPostDie;
    public static event Action OnSpawn;
    public static event Action OnHideAway;
    public static event Action OnFall;
    public static event Action OnUnattach;
    public static event Action<Vector2> OnBounce;
    public static event Action<Vector2> OnLookTowards;

    public Rigidbody2D rb { get; private set; }
    public float actualRadius { get; private set; }
    public bool isDead { get; private set; }
    public bool isWinning { get; private set; }
    public bool isHidden { get; private set; }
    public Water isInWater { get; private set; }
    public int totalShots { get; private set; }
    /// <summary>
    /// Captured every physics step before contacts resolve, so bounces, one-way checks and the
    /// death burst use the pre-impact velocity; while attached it is a smoothed blend of run and
    /// slide speed.
    /// </summary>
    public Vector2 velocityBeforeCollision { get; private set; }

    public Transform attachedToTransform { get; private set; }
    public SBlock attachedToSBlock { get; private set; }
    /// <summary>
    /// Setting the normal also snaps it to its dominant axis, e.g. (0.3, -0.9) gives
    /// roundedAttachNormal (0, -1); equal components go to the vertical axis.
    /// </summary>
    public Vector2 attachNormal {
        get {
            return _attachNormal;
        }
        private set {
            _attachNormal = value;
            if (Mathf.Abs (_attachNormal.x) > Mathf.Abs (_attachNormal.y))
                roundedAttachNormal = Vector2Int.right * (int) Mathf.Sign (_attachNormal.x);
            else
                roundedAttachNormal = Vector2Int.up * (int) Mathf.Sign (_attachNormal.y);
        }
    }
    public Vector2Int roundedAttachNormal { get; private set; }
    public Vector2Int roundedBounceNormal { get; private set; }
    public bool isSlippery { get; private set; }

    public float gravityScale = 1f;
    /// <summary>
    /// Gravity given to the rigidbody whenever it is released; zero in water and replaced by power
    /// items and StickySpecial.
    /// </summary>
    public float currentGravityScale { get; private set; }

    // Inspector
    public LayerMask bubbleLayer;
    public LayerMask groundLayer;
    public LayerMask waterLayer;
    public LayerMask upLayer;
    public float shakeAmountOnHit = 0.01f;
    public float shakeAmountOnJump = 0.01f;
    public float audioJumpSpeedFactor;
    public float gotHitSpeed;
    public int gotHitFrameDelay;

    public float slideSpeed = 2f;
    public float slideLerpUp = 5f;
    public float slideLerpDown = 10f;
    public float runSpeed = 2f;
    public float runLerp = 10f;
    public float overEdgeThreshold = 1f;
    public float upAffectedCyoteTime = 0.5f;
    public float audioSlideSpeedFactor;
    public float winForce = 10f;
    public TimeScaleResponse timeScaleResponse;
    /// <summary>
    /// LateUpdate removes one sample when the count exceeds this, then adds one, so the history
    /// holds positionHistoryCount + 1 points at steady state.
    /// </summary>
    public int positionHistoryCount;

    public bool doCourseCorrection = true;

    public float swimCooldown = 0.5f;
    public float enterWaterDrag = 0.5f;
    public Color waterSplashParticleColor;

    [Header("Prefabs")]
    public GameObject jumpJuice;
    public GameObject landJuice;
    public GameObject bounceJuice;

    // Components attached
    private CircleCollider2D _circleCollider;
    private AnimateBubble _animateBubble;

    // Movement
    private List<Vector2> _positionHistory = new List<Vector2> ();
    /// <summary>
    /// Stored in the attached transform's local space, so a moving or rotating surface carries the
    /// bubble with it.
    /// </summary>
    private Vector2 _localPositionOnAttach;

    // Attach
    private Vector2 _attachNormal;
    /// <summary>
    /// Contacts within 0.05 s of this time are ignored unless the collider is a rejumpable
    /// RegisterTrajectory.
    /// </summary>
    private float _timeOfUnattach;
    /// <summary>
    /// Either 1 or -1; the horizontal sign of running along a floor or ceiling.
    /// </summary>
    private int _runDirection;
    /// <summary>
    /// Signed vertical speed along a wall; negative means moving down.
    /// </summary>
    private float _slideSpeed;
    private float _runSpeed;

    // Jumping
    private bool _didAttachOrBounceThisFrame;
    private float _lastTimeInWater;
    /// <summary>
    /// While false, FixedUpdateMove snaps flight onto the Trajectory curve; many events set it
    /// true, and only Jump clears it.
    /// </summary>
    private bool _isOffCourse;
    private bool _isJumping;
    /// <summary>
    /// Scaled time since the last Jump, growing until EndAir clears _isJumping; compared with
    /// swimCooldown in water.
    /// </summary>
    private float _airTime;

    // Awake
    void Awake () {
        instance = this;
        _animateBubble = GetComponent<AnimateBubble>();
        rb = GetComponent <Rigidbody2D> ();
        _circleCollider = GetComponent <CircleCollider2D> ();
        // World radius; uses only the x scale, so it presumes uniform scaling.
        actualRadius = _circleCollider.radius * transform.lossyScale.x;

        currentGravityScale = gravityScale;

        // The bubble starts hidden and does nothing until Spawn is called.
        HideAway ();
    }

    // Update
    private void Update () {
        // Motion and audio updates stop while dead, winning or hidden.
        if (isDead || isWinning || isHidden)
            return;

        if (_isJumping)
            _airTime += ShotTimeManager.instance.GetDeltaTime (timeScaleResponse);

        if (!attachedToTransform) {
            Audio.Rtpc ("rtpc_bub_velocity", rb.velocity.magnitude * audioJumpSpeedFactor);
        }
    }

    // Late update
    private void LateUpdate () {
        _didAttachOrBounceThisFrame = false;

        if (_positionHistory.Count > positionHistoryCount) {
            _positionHistory.RemoveAt (0);
        }

        _positionHistory.Add (transform.position);

        if (!isWinning && _positionHistory.Count > 2) {
            // Sharp angle
            if (_positionHistory[_positionHistory.Count - 1].y < _positionHistory[_positionHistory.Count - 2].y) {
                if (_positionHistory[_positionHistory.Count - 2].y > _positionHistory[_positionHistory.Count - 3].y) {
                    Audio.Event("bub_max_height");
                }
            }
        }
    }

    private void FixedUpdate () {
        FixedUpdateMove ();
		// Fires even when FixedUpdateMove returned early.
		if(OnAfterMove != null)
            OnAfterMove();
    }
    
    private void FixedUpdateMove () {
        if (isDead || isWinning || isHidden)
            return;
        
        if (attachedToTransform) {
            // Moves 10% per step toward the current run and slide speeds, so the stored velocity
            // changes smoothly while attached.
            velocityBeforeCollision = Vector2.Lerp (
                velocityBeforeCollision,
                new Vector2 (_runDirection * _runSpeed, _slideSpeed),
                0.1f
            );
        } else {
            velocityBeforeCollision = rb.velocity;
        }

        if (_isJumping) {
            // While a shot is in flight, run direction follows horizontal velocity so a landing
            // keeps going the same way; Mathf.Sign(0) returns 1.
            _runDirection = (int) Mathf.Sign (velocityBeforeCollision.x);
        }

        // If flying and not offcourse, correct bubble
        if (doCourseCorrection && !attachedToTransform && !_isOffCourse) {
            Vector2 expectedPos = transform.position;
            expectedPos.y = Trajectory.instance.GetExpectedYPosition (expectedPos.x);
            if (!float.IsNaN (expectedPos.y)) {
                if (Mathf.Abs (expectedPos.y - transform.position.y) < 1f) {
                    transform.position = expectedPos;
                } else {
                    _isOffCourse = true;
                }
            } else {
                _isOffCourse = true;
            }
        }

        // If flying and off course, check wall left
        if (!attachedToTransform && _isOffCourse && !_isJumping) {
            // A free, off-course bubble that is not in a shot casts 1 unit against its run
            // direction and treats any non-SuperBounce ground found as a wall hit.
            RaycastHit2D rayToFront = Physics2D.Raycast (transform.position, -Vector2.right * _runDirection, 1f, groundLayer);
            if (rayToFront) {
                SuperBounce bounce = rayToFront.collider.GetComponent<SuperBounce>();
                if (!bounce) {
                    HitWall (rayToFront.collider, rayToFront.point, rayToFront.normal);
                }
            }
        }

        bool isSticky = attachedToSBlock && attachedToSBlock.isSticky;
        isSlippery = attachedToSBlock && attachedToSBlock.isSlippery;

        // If inside water collectible, just do that
        Collider2D overlapWater = Physics2D.OverlapPoint (transform.position, waterLayer);
        if (overlapWater) {
            // EnterWater runs before isInWater is assigned, so it fires once per entry.
            if (!isInWater) {
                EnterWater ();
            }
            isInWater = overlapWater.GetComponent <Water> ();

            _isOffCourse = true;
            _lastTimeInWater = Time.time;
            // Jumps refill in water only after more than swimCooldown of air time, e.g. with 0.5 a
            // shot fired 0.3 s earlier does not get them back yet.
            if (_airTime > swimCooldown) {
                ShotManager.instance.ResetJumps ();
            }

            if (!attachedToTransform) {
                rb.AddForce (isInWater.GetCurrent () * Time.deltaTime);
            }
            
            // Inside water none of the surface movement below runs.
            return;
        } else if (isInWater) {
            ExitWater ();
        } else if (Physics2D.OverlapCircle (transform.position, actualRadius, waterLayer)) {
            // If bubble touches water but is not inside, load jump
            ShotManager.instance.ResetJumps ();
        }

        // Sticky blocks skip all running and sliding; the bubble only follows the block.
        if (attachedToTransform && !isSticky) {
            float slideSpeedDif = slideSpeed - _slideSpeed;
            if (!isSlippery) {
                // When the current slide speed is below slideSpeed, slideLerpDown is the rate,
                // otherwise slideLerpUp; e.g. slideSpeed 2, _slideSpeed -3, rate 10, dt 0.02 gives
                // -3 + 0.2 × 5 = -2.
                _slideSpeed = Mathf.Lerp (_slideSpeed, slideSpeed,
                    slideSpeedDif > 0f ? slideLerpDown * Time.deltaTime : slideLerpUp * Time.deltaTime
                );
                _runSpeed = Mathf.Lerp (_runSpeed, runSpeed, runLerp * Time.deltaTime);
            } else {
                // If slippery, keep building momentum
                _slideSpeed = _slideSpeed + currentGravityScale * Physics2D.gravity.y * Time.deltaTime;
            }

            // Surface is not up
            if (Mathf.Abs (Vector2.Dot (attachNormal, Vector2.up)) < 0.5f) {
                _runSpeed = 0f;

                Vector2 slideUnitVector = (Vector2) (-attachedToTransform.InverseTransformDirection (Vector2.up));

                // Drop if no wall behind
                RaycastHit2D rayToBack = Physics2D.Raycast (transform.position, -attachNormal, 1f, groundLayer);
                if (!rayToBack) {
                    Fall ();
                    return;
                } else if (rayToBack.transform != attachedToTransform) {
                    AttachSilent (rayToBack.collider, rayToBack.point, rayToBack.normal);
                }
                // Points away from the wall, so reaching a floor or ceiling continues outward.
                _runDirection = (int) Mathf.Sign (attachNormal.x);

                // If wall right then, attach up
                rayToBack = Physics2D.Raycast (transform.position,
                    Vector2.up * _slideSpeed,
                    actualRadius + (Math.Abs(_slideSpeed) * Time.deltaTime * 1.5f),
                    groundLayer
                );
                if (rayToBack) {
                    AttachSilent (rayToBack.collider, rayToBack.point, rayToBack.normal);
                    if(OnCorner != null)
                        OnCorner();

                    if(isSlippery) {
                        // On slippery surfaces slide speed carries over into run speed around the
                        // corner.
                        _runSpeed = Math.Abs(_slideSpeed);
                    }
                }

                // Uses ShotTimeManager's delta so attached motion follows its time scale, while
                // the speed lerps above use Time.deltaTime.
                _localPositionOnAttach -= slideUnitVector * ShotTimeManager.instance.GetDeltaTime (timeScaleResponse) * _slideSpeed;

                Audio.Rtpc ("rtpc_slide_velocity", Mathf.Abs(_slideSpeed * audioSlideSpeedFactor));
            } else {
                _slideSpeed = 0f;

                // Drop if reaching edge
                RaycastHit2D bubbleRay = Physics2D.CircleCast (transform.position, actualRadius, -attachNormal, 1f, groundLayer);
                if (!bubbleRay) {
                    // A run speed far from runSpeed launches the bubble off the edge instead of
                    // dropping it, e.g. runSpeed 2, threshold 1, current 4; multiplying by mass
                    // makes the impulse give exactly that velocity.
                    if (Mathf.Abs (_runSpeed - runSpeed) > overEdgeThreshold) {
                        JumpSilent (new Vector2 (_runDirection * _runSpeed, 0f) * rb.mass);
                        _isOffCourse = true;
                    } else {
                        // if slippery, start with negative slide speed
                        if(isSlippery) {
                            // Slippery drops start already moving down at runSpeed.
                            _slideSpeed = -Math.Abs(runSpeed);
                        }
                        Fall ();
                    }
                    return;
                } else if (bubbleRay.transform != attachedToTransform) {
                    AttachSilent (bubbleRay.collider, bubbleRay.point, bubbleRay.normal);
                }
                
                // Not reaching edge, continue
                RaycastHit2D rayToFront = Physics2D.Raycast (transform.position,
                    Vector2.right * _runDirection,
                    actualRadius + (_runSpeed * Time.deltaTime * 1.5f),
                    groundLayer
                );
                if (rayToFront) {
                    // If corner reached
                    if (attachNormal.y < 0f) {
                        if(isSlippery) {
                            _slideSpeed = -Math.Abs(_runSpeed);
                        }
                        AttachSilent (rayToFront.collider, rayToFront.point, rayToFront.normal);
                        if(OnCorner != null)
                            OnCorner();
                    } else {
                        if(isSlippery) {
                            // bounce in opposite direction
                            AttachSilent(rayToFront.collider, rayToFront.point, rayToFront.normal);
                            // On slippery floors, forward speed becomes upward slide along the
                            // wall ahead.
                            _slideSpeed = _runSpeed;
                        } else {
                            // If wall in front, change direction
                            Audio.Switch ("switch_surface", "wall");
                            Audio.Event ("bub_hit_object");

                            SBlock b = rayToFront.collider.GetComponent<SBlock> ();
                            if (b) {
                                b.MarkBubbleKiss ();
                            }

                            // Non-slippery floors reverse running when blocked.
                            _runDirection *= -1;
                        }
                    }
                    // Skips MovePosition this step, so the bubble stays where the attach or
                    // reversal left it.
                    return;
                }
                
                _localPositionOnAttach += (Vector2)attachedToTransform.InverseTransformDirection (Vector2.right) * _runDirection * ShotTimeManager.instance.GetDeltaTime (timeScaleResponse) * _runSpeed;

                Audio.Rtpc ("rtpc_slide_velocity", Mathf.Abs(_runSpeed * audioSlideSpeedFactor));
            }

            // World position is rebuilt from the local one each step.
            rb.MovePosition (attachedToTransform.TransformPoint (_localPositionOnAttach));
        } else if (attachedToTransform && isSticky) {
            Audio.Rtpc ("rtpc_slide_velocity", 0f);
            rb.MovePosition (attachedToTransform.TransformPoint (_localPositionOnAttach));
        }


    }

    private void EnterWater () {
        Audio.Event ("bub_water_in");
        Audio.State ("state_inwater", "true");
        Audio.Rtpc ("rtpc_slide_velocity", 0f);
        Audio.Rtpc ("rtpc_bub_velocity", 0f);
        WaterSplashParticles.instance.Emit (4, transform.position, transform.eulerAngles, waterSplashParticleColor);
        // Velocity is scaled by enterWaterDrag on entry; gravity then goes to zero and drag to 5
        // until ExitWater.
        rb.velocity *= enterWaterDrag;
        
        currentGravityScale = 0f;
        rb.gravityScale = currentGravityScale;
        rb.drag = 5f;

        ShotManager.instance.ResetJumps ();
    }

    private void ExitWater () {
        Audio.Event ("bub_water_out");
        Audio.State ("state_inwater", "false");
        WaterSplashParticles.instance.Emit (4, transform.position, transform.eulerAngles, waterSplashParticleColor);
        // ShotManager is checked here, unlike the other ResetJumps calls.
        if(ShotManager.instance)
            ShotManager.instance.ResetJumps ();
        _isOffCourse = true;
        isInWater = null;
        
        // Restores the base gravityScale, dropping any power-item scale, and drag 0.
        currentGravityScale = gravityScale;
        rb.gravityScale = currentGravityScale;
        rb.drag = 0f;
    }

    // Action methods
    public bool Jump (Vector2 hit) {
        // Returns false and does nothing while dead; otherwise hit is the launch impulse.
        if (isDead)
            return false;
        
        _isJumping = true;
        _airTime = 0;
        totalShots++;
        JumpSilent (hit);
        // Cleared after JumpSilent so trajectory snapping resumes for this shot.
        _isOffCourse = false;

        BubbleParticles.instance.Emit (5, (Vector2) transform.position, Quaternion.LookRotation (Vector3.forward, -hit).eulerAngles, -1, 0.5f);
        SimplePool.Spawn (jumpJuice, transform.position, Quaternion.LookRotation (Vector3.forward, hit), false);


        if(OnStartShot != null)
            OnStartShot(hit);
        Audio.Event("i_drag_launch");
        Audio.Event("bub_fly_loop_start");

        HapticsManager.instance.Haptic(MyHapticTypes.LightImpact);

        return true;
    }

    private void JumpSilent (Vector2 hit) {
        // The surface's rigidbody, if any, receives the opposite impulse; velocity is zeroed first
        // so earlier motion does not add to the shot.
        UnAttach (-hit);
        rb.gravityScale = currentGravityScale;
        rb.velocity = Vector2.zero;
        rb.AddForce (hit, ForceMode2D.Impulse);
    }

    public bool SetInAirVelocityY (float yVel) {
        if (isDead)
            return false;
        
        // Replaces only vertical velocity and leaves the predicted path, so snapping stops.
        BubbleParticles.instance.Emit (10, (Vector2) transform.position);

        Vector2 vel = rb.velocity;
        vel.y = yVel;
        rb.velocity = vel;
        _isOffCourse = true;
        return true;
    }

    public void Kill () {
        StartCoroutine (Die ());
    }

    private IEnumerator Die () {
        // The isDead guard makes repeated kills no-ops.
        if (!isDead) {
            isDead = true;
            SoftReset ();

            if(OnPreDie != null)
                OnPreDie();

            // Waits one frame after OnPreDie before the burst and hiding.
            yield return null;

            float velMag = velocityBeforeCollision.magnitude;
            BubbleSmokeParticles.instance.Emit (5, (Vector2)transform.position, Color.white);
            BubbleParticles.instance.Emit (20, (Vector2)transform.position, Quaternion.LookRotation (Vector3.forward, velocityBeforeCollision).eulerAngles, velMag, 0.5f);
            HideAway ();

            if(OnDie != null)
                OnDie();

            // Shitty Reminder
            if(ShittyReminder.instance) {
                // The reminder appears only in world 1 outside challenge play, once a swipe count
                // reaches 3; top swipes take precedence.
                if(CurrentLevel.levelInfo.worldNum == 1 && CurrentLevel.playType != PlayType.challenge) {
                    if(ShotManager.instance.topSwipeCount >= 3) {
                        ShittyReminder.instance.ActivateTop();
                    } else if(ShotManager.instance.speedSwipeCount >= 3) {
                        ShittyReminder.instance.ActivateSpeed();
                    }
                }
            }

            // Realtime wait, so OnPostDie comes one real second later regardless of time scale.
            yield return new WaitForSecondsRealtime (1f);

            if(OnPostDie != null)
                OnPostDie();
            
            yield return null;
        }
    }

    public void Pickup (PowerItem powerItem) {
        // Only the stored scale changes; the rigidbody picks it up on the next JumpSilent or Fall.
        currentGravityScale = powerItem.gravityScale;
    }

    // Collision methods
    private void OnTriggerEnter2D (Collider2D col) {
        if (col.CompareTag ("StickySpecial")) {
            // Stops the bubble, centres it on the trigger and takes its gravity, overriding the
            // base scale SoftReset may have restored.
            SoftReset ();
            transform.position = col.transform.position;
            currentGravityScale = col.GetComponent <StickySpecial> ().gravity;
            if(OnStickSpecial != null)
                OnStickSpecial();
        }
    }

    private void OnCollisionEnter2D (Collision2D col) {
        // If already winning, don't do anything
        if (isDead || isWinning)
            return;

        if (DEBUG) {
            Debug.Log ("Spitkiss hit something: " + col.gameObject.name, col.gameObject);
        }

        // COLLIDER TAG: Deadly
        // Kill on collision
        if (col.collider.tag.StartsWith ("Deadly")) {
            _isOffCourse = true;

            if (col.collider.CompareTag ("Deadly/Ghost")) {
                Audio.Event ("e_ghost_despawn");
            }
            else {
                Audio.Event ("bub_burst");
            }
            
            HapticsManager.instance.Haptic (MyHapticTypes.MediumImpact);
            StartCoroutine (Die ());
            return;
        }

        float speedOnCollide = velocityBeforeCollision.magnitude;

        // COMPONENT: Bouncy
        // Trigger on proper direction
        Bouncy bouncy = col.gameObject.GetComponent <Bouncy>();
        // Bouncy only reacts when the first contact normal lies within inAngleFromDirection
        // degrees of its direction.
        if (bouncy && col.contacts.Length > 0 && Vector2.Angle (col.contacts[0].normal, bouncy.direction) < bouncy.inAngleFromDirection) {
            _isOffCourse = true;
            bouncy.TriggerBouncy ();
            return;
        }

        // COLLIDER TAG: Ground and One-way Ground
        // Don't do anything in RegisterTrajectory starpad
        RegisterTrajectory trajectory = col.collider.GetComponent <RegisterTrajectory> ();
        bool isRejumpable = trajectory && trajectory.isRejumpable;
        // Contacts within 0.05 s of leaving a surface are ignored, so the launch does not
        // immediately reattach.
        if (!isRejumpable && Time.time - _timeOfUnattach < 0.05f) {
            return;
        }

        // Only collision that are on a proper normal
        if(col.contacts.Length == 0) {
            return;
        }

        bool isValidOneWay = false;
        if (col.gameObject.CompareTag ("One-way Ground")) {
            Vector2 oneWayDirection = col.transform.up;
            // One-way ground counts only when moving against its up, e.g. falling with velocity
            // (0, -3) onto up (0, 1) gives a dot of -3.
            isValidOneWay = Vector2.Dot (velocityBeforeCollision, oneWayDirection) < 0;
        }
        if (col.gameObject.CompareTag ("Ground") || col.gameObject.tag.StartsWith ("Deadly") || isValidOneWay) {
            HitWall (col.collider, col.contacts[0].point, col.contacts[0].normal);
        }
    }

    private void HitWall (Collider2D col, Vector2 contactPoint, Vector2 contactNormal) {
        // Only the first wall contact per frame is handled.
        if (_didAttachOrBounceThisFrame)
            return;
        _didAttachOrBounceThisFrame = true;

        bool wasAttached = attachedToTransform;

        SuperBounce bounce = col.GetComponent <SuperBounce> ();
        if (bounce) {
            if (DEBUG) {
                Debug.Log ("contact: " + contactPoint + " normal: " + contactNormal);
            }

            // Snaps the contact normal to one axis, e.g. (0.7, 0.71) becomes (0, 1).
            if (Mathf.Abs (contactNormal.x) > Mathf.Abs (contactNormal.y))
                roundedBounceNormal = Vector2Int.right * (int) Mathf.Sign (contactNormal.x);
            else
                roundedBounceNormal = Vector2Int.up * (int) Mathf.Sign (contactNormal.y);

            bounce.Trigger ();
            ParticleManager.instance.Emit (1, contactPoint);
            SimplePool.Spawn (bounceJuice, contactPoint, Quaternion.LookRotation (Vector3.forward, contactNormal), false);
            // Reflects the pre-impact velocity about the snapped normal, e.g. (3, -4) off (0, 1)
            // becomes (3, 4), then places the bubble one radius out from the contact.
            rb.velocity = Vector2.Reflect (velocityBeforeCollision, roundedBounceNormal);
            transform.position = contactPoint + (Vector2) roundedBounceNormal * actualRadius;
            
            _isOffCourse = true;

            Audio.Switch ("switch_surface", "bounce");
            Audio.Event ("bub_hit_object");

            HapticsManager.instance.Haptic (MyHapticTypes.LightImpact);

            if(OnBounce != null)
                OnBounce(roundedBounceNormal);
        } else {
            AttachSilent (col, contactPoint, contactNormal);

            SimplePool.Spawn (landJuice, contactPoint, Quaternion.LookRotation (Vector3.forward, contactNormal), false);
            // Zeroes velocity and rigidbody gravity; from here movement is driven by MovePosition.
            SoftReset ();

            Audio.Switch ("switch_surface", "wall");
            Audio.Event ("bub_hit_object");
            Audio.Event ("bub_slide_start");
            Audio.Event ("bub_fly_loop_stop");

            HapticsManager.instance.Haptic (MyHapticTypes.LightImpact);

            if(OnHitWall != null)
                OnHitWall();

            // EndAir fires only on the landing from flight, not on corner reattachments.
            if(!wasAttached)
                EndAir();
        }
    }

    private void EndAir () {
        if (DEBUG) {
            Debug.Log ("EndAir");
        }

        // Stops _airTime from growing.
        _isJumping = false;
        _isOffCourse = true;
        if(OnEndAir != null)
            OnEndAir();
    }

    /// <summary>
    /// Attaches with parameters, but doesn't trigger any attach event
    /// </summary>
    private void AttachSilent (Collider2D col, Vector2 contactPoint, Vector2 contactNormal) {
        if (DEBUG) {
            Debug.LogFormat (col.gameObject, "Spitkiss attached to something: {0} at point {1} and normal {2}",
                col.gameObject.name, contactPoint, contactNormal);
        }

        // Initial speeds come from flight velocity only when attaching from the air; corner and
        // surface switches keep the current speeds.
        if (!attachedToTransform) {
            _slideSpeed = Vector2.Dot (velocityBeforeCollision, Vector2.up);
            _runSpeed = Mathf.Abs (Vector2.Dot (velocityBeforeCollision, Vector2.right));
        }

        attachedToTransform = col.transform;
        attachNormal = contactNormal;

        // Placement axis comes from the bubble's offset to the contact, replacing the snapped
        // normal the setter computed; the bubble sits radius + 0.05 out from the contact.
        Vector2 delta = (Vector2) transform.position - contactPoint;
        if (Mathf.Abs (delta.x) > Mathf.Abs (delta.y))
            roundedAttachNormal = Vector2Int.right * (int) Mathf.Sign (delta.x);
        else
            roundedAttachNormal = Vector2Int.up * (int) Mathf.Sign (delta.y);
        transform.position = contactPoint + (Vector2) roundedAttachNormal * (actualRadius + 0.05f);

        _localPositionOnAttach = (Vector2) attachedToTransform.InverseTransformPoint (transform.position);

        // An SBlock on the collider's transform is preferred, otherwise its parent's.
        attachedToSBlock = attachedToTransform.GetComponent <SBlock> ();
        if (!attachedToSBlock) {
            attachedToSBlock = attachedToTransform.parent.GetComponent <SBlock> ();
        }
        if(attachedToSBlock) {
            attachedToSBlock.MarkBubbleAttach (true);
        }

        if(OnAttach != null)
            OnAttach();
    }

    private void UnAttach (Vector2 hitAttachBlock) {
        // Does nothing when not attached; records the time used by the collision grace window.
        if (attachedToTransform) {
            if(attachedToSBlock) {
                attachedToSBlock.MarkBubbleAttach (false);
            }

			Rigidbody2D body = attachedToTransform.GetComponent <Rigidbody2D> ();
            if (body) {
                body.AddForce (hitAttachBlock, ForceMode2D.Impulse);
            }

            attachedToTransform = null;
            attachedToSBlock = null;
            _timeOfUnattach = Time.time;

            if(OnUnattach != null)
                OnUnattach();
            Audio.Event ("bub_slide_stop");
        }
    }

    private void Fall () {
        UnAttach (Vector2.zero);
        _isOffCourse = true;
        // Leaves with purely vertical velocity equal to the slide speed; run speed is dropped.
        rb.velocity = _slideSpeed * Vector2.up;
        rb.gravityScale = currentGravityScale;

        Audio.Event ("bub_slide_fall_off");

        if(OnFall != null)
            OnFall();
    }

    // Zero gravity methods
    public void Spawn (Vector2 position) {
        // HardReset first so death, win and attachment state clear before the bubble becomes
        // visible.
        HardReset ();
        _animateBubble.Fade (true);
        transform.position = position;
        isHidden = false;
        ParticleManager.instance.Emit (5, transform.position);

        Audio.Event ("bub_spawn");

        HapticsManager.instance.Haptic (MyHapticTypes.LightImpact);

        // Resets the current section of the in-scene level, or else that of the in-scene builder.
        if (InSceneLevel.instance && InSceneLevel.instance.levelGenerator.currentSection) {
            InSceneLevel.instance.levelGenerator.currentSection.ResetSection ();
        } else if (InSceneBuilder.instance) {
            InSceneBuilder.instance.levelGenerator.currentSection.ResetSection ();
        }

        if(OnSpawn != null)
            OnSpawn();
    }

    private void SoftReset () {
        Audio.Rtpc ("rtpc_bub_velocity", 0f);
        
        rb.angularVelocity = 0f;
        rb.velocity = Vector2.zero;
        // Rigidbody gravity zero leaves the bubble hanging until JumpSilent or Fall restores it;
        // water keeps its zero currentGravityScale.
        rb.gravityScale = 0f;

        if (!isInWater) {
            currentGravityScale = gravityScale;
        }
        // Don't reset drag (for now)
    }

    private void HardReset () {
        isWinning = false;
        // Clears attachment directly without UnAttach, so no unattach event or SBlock mark
        // happens.
        attachedToTransform = null;
        attachedToSBlock = null;
        totalShots = 0;
        isDead = false;
        _isOffCourse = true;
        SoftReset ();
    }

    public void Win (Vector2 position) {
        Audio.Event ("bub_suck_begin");
        // Released from any surface without pushing it.
        if (attachedToTransform) {
            UnAttach (Vector2.zero);
        }
        _animateBubble.Fade (false);

        StartCoroutine (AnimateWin (position));
    }

    private IEnumerator AnimateWin (Vector2 position) {
        // Set before the first yield so movement stops at once.
        isWinning = true;
        _isOffCourse = true;

        yield return null;

        SoftReset ();

        // Allow for animations
        yield return new WaitForSeconds (0.1f);

        HapticsManager.instance.Haptic (MyHapticTypes.LightImpact);

        BubbleParticles.instance.Emit (10, (Vector2) transform.position);

        HideAway ();
    }

    public void HideAway () {
        UnAttach (Vector2.zero);
        SoftReset ();
        // Moved 100 units right while the GameObject stays active, so coroutines keep running.
        transform.position = transform.position + Vector3.right * 100f;
        // Leaving water here restores gravity and drag for the next spawn.
        if (isInWater) {
            ExitWater ();
        }
        isHidden = true;

        if(OnHideAway != null)
            OnHideAway();
    }
}
