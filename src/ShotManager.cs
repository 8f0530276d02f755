/*
 * Turns touch, mouse or gamepad stick input into aimed jumps for the bubble. Each Update reduces
 * input to start, update and cancel signals. A start records the anchor point. Updates compute a
 * drag vector and ask Trajectory to render and classify the predicted shot. A cancel ends the
 * swipe and calls Bubble.instance.Jump if the last prediction was normal and normal jumps remain.
 * Bubble spawn, bounce, wall-hit and special-stick events refill the jump counters, and static
 * events report swipe and jump-count changes to listeners such as ShotTimeManager.
 */
using System.Collections.Generic;
using Rewired;
using UnityEngine;

// ReSharper disable once CheckNamespace
public class ShotManager : MonoBehaviour
{
    public static readonly bool DEBUG = false;
    #region public fields
    
    public static ShotManager instance;
    public float magnitude;
    [Tooltip("Minimum shot in fraction of screen height")] 
    public float precisionFactor;
    public float maxDistance = 0.5f;
    /// <summary>
    /// -1 means no preference is stored yet; UpdateInteraction replaces it with 1 or 0 on the first
    /// non-zero drag and saves it.
    /// </summary>
    public int invert;
    public float doubleJumpVelocity;
    public int totalNormalJumps;
    public int totalDoubleJumps;
    public float audioDragSpeedFactor;
    public int ignoreRenderFrames;
    public float controllerDedZone = 0.25f;
    public float minShotTime;

    #region serialized fields

    [Header("References")] 
    public TouchInputHandler touchInputHandler;

    [Header("Assets")] 
    public SceneSO mySceneSO;

    [HideInInspector]
    public bool isShooting;

    #endregion
    
    #region getters

    public Vector2 inputStartPosition { get; private set; }
    public Vector2 currentDirection { get; private set; }
    public int normalJumps { get; private set; }
    public int doubleJumps { get; private set; }
    /// <summary>
    /// Read by Trajectory.SetPrecision to hide the line for a short cooldown after each release.
    /// </summary>
    public float timeSinceLastRelease
    {
        get { return Time.unscaledTime - _lastReleaseTime; }
    }

    
    #endregion
    
    #endregion
    
    #region private fields

    private PredictedShotInfo _shotInfo;
    public bool controllerMode;
    private Vector2 _controllerInput;
    /// <summary>
    /// Holds the most recent drag directions, never more than ignoreRenderFrames of them.
    /// </summary>
    private List<Vector2> _renderedDirections = new List<Vector2>();
    private Vector2 _currentDirectionNormalized;
    private float _currentMagnitude;
    private Vector2 _lastFrameDirection;
    private float _dragSpeed;
    /// <summary>
    /// Inches per pixel, so a pixel distance times this gives inches.
    /// </summary>
    private float _ipd;
    private float _startSwipeTime;
    /// <summary>
    /// Consecutive touch swipes that began in the upper half of the screen; any other start resets
    /// it.
    /// </summary>
    public int topSwipeCount;
    /// <summary>
    /// Consecutive releases that came sooner than minShotTime after their start.
    /// </summary>
    public int speedSwipeCount;
    private Player _player;
    private float _lastReleaseTime;
    #endregion

    // static events
    public static event System.Action OnStartSwipe;
    public static event System.Action OnCancelSwipe;
    public static event System.Action OnEndSwipe;
    public static event System.Action OnWrongTap;
    public static event System.Action OnRegainShots;
    public static event System.Action OnUseAllShots;

    private void Awake()
    {
        _ipd = Screen.dpi;
        // Screen.dpi can report 0 or implausible values; anything outside 25 to 1000 falls back to
        // 150.
        if(_ipd < 25 || _ipd > 1000)
            _ipd = 150;
        
        // Stored inverted: at 150 dpi it is about 0.0067, so a 75-pixel drag measures 0.5 inch.
        _ipd = 1 / _ipd;
        if (DEBUG) Debug.Log("DPI is " + 1 / _ipd);
        
        _player = ReInput.players.GetPlayer(0);
        instance = this;
    }

    private void OnEnable()
    {
        ResetJumps();
        Bubble.OnSpawn += ResetJumps;
        Bubble.OnBounce+=HandleBounce;
        Bubble.OnHitWall+=HandleBirdieEndTurn;
        Bubble.OnStickSpecial+=HandleBirdieEndTurn;
        invert = PlayerPrefs.GetInt("invert", -1);
    }

    private void OnDisable()
    {
        Bubble.OnSpawn-=ResetJumps;
        Bubble.OnBounce-=HandleBounce;
        Bubble.OnHitWall-=HandleBirdieEndTurn;
        Bubble.OnStickSpecial-=HandleBirdieEndTurn;
    }

    public void ResetJumps()
    {
        // The regain event fires only if at least one normal jump had been spent before the
        // refill.
        bool doWarning = normalJumps < totalNormalJumps;
        doubleJumps = totalDoubleJumps;
        normalJumps = totalNormalJumps;
        if (doWarning)
            OnRegainShots?.Invoke();
    }

    private void HandleBirdieEndTurn()
    {
        ResetJumps();
    }

    private void Update()
    {
        _controllerInput = new Vector2(_player.GetAxisRaw("X"), _player.GetAxisRaw("Y"));

        Joystick joystick = AppleTvControllerManager.instance.lastActiveController as Joystick;
        // Compared against one fixed hardware type GUID; that controller's touch surface is then
        // read through Input.touches.
        bool isAppleTvController = joystick != null &&
                                   joystick.hardwareTypeGuid.Equals(new System.Guid("bc043dba-df07-4135-929c-5b4398d29579"));

        
        // Pushing the stick past the dead zone switches to controller mode only when the feature
        // flag allows it; a new touch press switches back.
        if (!controllerMode && _controllerInput.magnitude > controllerDedZone)
            controllerMode = FeaturesManager.instance.allowControllerInput;
        else if (controllerMode && touchInputHandler.touchState == TouchInputHandler.TouchState.down)
            controllerMode = false;
        
        // In controller mode a pushed stick both starts and updates a swipe while A is not held.
        // Pressing A, or letting the stick fall back into the dead zone, counts as a release.
        bool startSwipe =     (!controllerMode && touchInputHandler.touchState == TouchInputHandler.TouchState.down) ||
                              (controllerMode && _controllerInput.magnitude > controllerDedZone && !_player.GetButton("A"));
        startSwipe = startSwipe || (isAppleTvController  && Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Began);
                              
        bool updateSwipe = (!controllerMode && touchInputHandler.touchState == TouchInputHandler.TouchState.touching) ||
                           (controllerMode && _controllerInput.magnitude > controllerDedZone && !_player.GetButton("A")) ;
        updateSwipe = updateSwipe || (isAppleTvController  && Input.touchCount > 0 && Input.touches[0].phase != TouchPhase.Ended) ;
        
        bool cancelSwipe = (!controllerMode && touchInputHandler.touchState == TouchInputHandler.TouchState.up) ||
                           (controllerMode && (_player.GetButton("A") || _controllerInput.magnitude < controllerDedZone));
        
        cancelSwipe = cancelSwipe || (isAppleTvController && Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Ended ) ;
        cancelSwipe = cancelSwipe || (isAppleTvController && isShooting && Input.touchCount == 0) ;
        
        // Starts only when no swipe is running and the active scene is this manager's scene.
        if (startSwipe && !isShooting && SceneBehaviour.current.mySceneSO == mySceneSO)
        {
            OnStartSwipe?.Invoke();
            // Controller aiming never reads this anchor, because UpdateInteraction uses the stick
            // vector directly.
            inputStartPosition = controllerMode ? -1000 * Vector2.one : touchInputHandler.touchPosition;
            _lastFrameDirection = Vector2.zero;
            if (DEBUG) Debug.Log(AppleTvControllerManager.instance.lastActiveController.name);
            if (DEBUG && joystick != null) Debug.Log(joystick.hardwareTypeGuid);
            
            UpdateInteraction();
            
            isShooting = true;
            Audio.Event("i_drag_begin");
            HapticsManager.instance.Haptic(MyHapticTypes.Selection);
            
            // Until a render replaces this, a release cannot jump.
            _shotInfo = new PredictedShotInfo() {shotType = ShotType.notLegal};
            _startSwipeTime = Time.unscaledTime;
            
            if (!controllerMode && inputStartPosition.y > Screen.height / 2f)
                topSwipeCount++;
            else
                topSwipeCount = 0;
        }
        // Checked before the cancel branch with else-if, so a frame that satisfies both conditions
        // keeps aiming rather than releasing.
        if (updateSwipe && isShooting)
        {
            UpdateInteraction();

            if (_currentMagnitude > 0)
            {
                // Precision is drag length over precisionFactor times screen width, clamped to
                // 0..1; with factor 0.1 on a 1000-pixel-wide screen it reaches 1 at a 100-pixel
                // drag.
                Trajectory.instance.SetPrecision(Mathf.Clamp01(_currentMagnitude / (precisionFactor * Screen.width)));
                _shotInfo = Trajectory.instance.Render(Bubble.instance.transform.position,
                    _currentDirectionNormalized * magnitude);
                _renderedDirections.Add(_currentDirectionNormalized);
                if (_renderedDirections.Count > ignoreRenderFrames)
                {
                    _renderedDirections.RemoveAt(0);
                }
            }
            else
            {
                Trajectory.instance.StopRender();
            }
        }
        else if(cancelSwipe && isShooting)
        {
            if (_renderedDirections.Count > 0)
            {
                // The oldest stored direction replaces the latest, so movement in the final frames
                // before lift-off is ignored. Re-rendering reclassifies the shot with that
                // direction.
                _currentDirectionNormalized = _renderedDirections[0];
                _renderedDirections.Clear();
                _shotInfo = Trajectory.instance.Render(Bubble.instance.transform.position,
                    _currentDirectionNormalized * magnitude);
            }
            
            // OnEndSwipe fires here, before the jump is attempted.
            EndSwipe();
            bool shotIsSuccesful = false;
            // Letting the stick fall back into the dead zone is a silent cancel; pressing A while
            // the stick is held goes on to the normal-shot check.
            if (controllerMode && _controllerInput.magnitude < controllerDedZone && !isAppleTvController)
            {
                shotIsSuccesful = false;
            }
            else if (_shotInfo.shotType == ShotType.normal && normalJumps > 0)
            {
                shotIsSuccesful = Bubble.instance.Jump(_currentDirectionNormalized * magnitude);
                // The counter drops whether or not Jump reports success.
                normalJumps--;
                if (normalJumps == 0)
                    OnUseAllShots?.Invoke();
            }

            Trajectory.instance.StopRender(shotIsSuccesful);
            if (!shotIsSuccesful)
            {
                // The error sound is skipped only for the silent stick cancel above.
                if(!controllerMode || _controllerInput.magnitude >= controllerDedZone)
                    Audio.Event("i_drag_error");
                OnCancelSwipe?.Invoke();
            }

            _lastReleaseTime = Time.unscaledTime;
            if(DEBUG) Debug.LogFormat("Aimtime {0}", Time.unscaledTime - _startSwipeTime);
            // With minShotTime 0.2, releases after 0.1 s, 0.15 s and then 0.3 s leave the count at
            // 1, 2, then 0.
            if (Time.unscaledTime - _startSwipeTime < minShotTime)
                speedSwipeCount++;
            else
                speedSwipeCount = 0;
        }
    }

    private void UpdateInteraction()
    {
        if (!controllerMode)
        {
            currentDirection = touchInputHandler.touchPosition - inputStartPosition;
        }
        else
        {
            // Scales the unit-range stick to pixel-like magnitudes so the same precision and
            // distance math applies.
            currentDirection = _controllerInput * 1000;
        }

        _currentMagnitude = currentDirection.magnitude;
        
        if (invert == -1 && _currentMagnitude > 0)
        {
            // The first drag decides inversion: a drag toward the lower left (both components
            // negative) stores 1, and anything else stores 0.
            invert = (currentDirection.x < 0 && currentDirection.y < 0) ? 1 : 0;
            PlayerPrefs.SetInt("invert", invert);
        }

        if (invert == 1)
        {
            currentDirection *= -1;
        }
        
        _currentDirectionNormalized = currentDirection / _currentMagnitude;

        // A drag longer than maxDistance inches pulls the anchor along so the drag stays exactly
        // that long. At 150 dpi with maxDistance 0.5, the anchor trails the touch by 75 pixels.
        // The sign term undoes inversion so the anchor stays on the correct side.
        if (_currentMagnitude * _ipd > maxDistance)
        {
            if(DEBUG) Debug.Log("Dragging startposition along.");
            inputStartPosition = touchInputHandler.touchPosition - _currentDirectionNormalized * maxDistance/_ipd * (invert == 1 ? -1 : 1);
        }
                
        // Drag speed is the change in the direction vector since the last frame; it is sent to
        // audio unless the bubble is hidden.
        _dragSpeed = (currentDirection - _lastFrameDirection).magnitude;
        if (Bubble.instance.isHidden)
            Audio.Rtpc("rtpc_drag_velocity", 0);
        else
            Audio.Rtpc("rtpc_drag_velocity", _dragSpeed * audioDragSpeedFactor);
        _lastFrameDirection = currentDirection;
    }

    private void HandleBounce(Vector2 normal)
    {
        ResetJumps();
    }

    public void EndSwipe()
    {
        Audio.Rtpc("rtpc_drag_velocity", 0);
        OnEndSwipe?.Invoke();
        isShooting = false;
    }
}
