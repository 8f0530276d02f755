/*
 * Switches global time between regular, slow motion and stopped around aiming. A swipe start with
 * normal jumps left and a visible bubble enters slow motion; otherwise Update retries until jumps
 * return. Ending the swipe, or the bubble dying, restores regular time. The stop state is set only
 * through StartStopTime and blocks all of these transitions. GetDeltaTime gives callers time steps
 * that follow, ignore or invert the slow motion.
 */
using UnityEngine;

// ReSharper disable once CheckNamespace
public class ShotTimeManager : MonoBehaviour
{
    public enum TimeScale
    {
        regular, slow, stop
    }
    
    public static ShotTimeManager instance;
    public float slowTimeScale;
    
    private ShotTimeManager.TimeScale _currentTimeScale;
    private float _normalTimeScale;
    private float _normalFixedStep;
    private bool _lookForJumps;
    
    public float currentTimeScale { get; private set; }
    /// <summary>
    /// Equals slowTimeScale in regular time and the normal scale in slow time, so reverse consumers
    /// run slowed outside slow motion and at normal speed inside it.
    /// </summary>
    public float currentReverseTimeScale { get; private set; }
    
    public static event System.Action OnEnterSlomo;
    
    private void Awake()
    {
        instance = this;
        // Captures the starting scale and fixed step so regular mode can restore them exactly.
        _normalTimeScale = Time.timeScale;
        _normalFixedStep = Time.fixedDeltaTime;
        currentTimeScale = _normalTimeScale;
        currentReverseTimeScale = slowTimeScale;
    }

    private void OnEnable()
    {
        ShotManager.OnStartSwipe += CheckForSlomo;
        ShotManager.OnEndSwipe += HandleEndDrag;
        Bubble.OnDie += HandleDie;
    }

    private void OnDisable()
    {
        ShotManager.OnStartSwipe -= CheckForSlomo;
        ShotManager.OnEndSwipe -= HandleEndDrag;
        Bubble.OnDie -= HandleDie;
        // Restores regular time if this component is disabled during slow motion.
        HandleDie();
    }

    private void Update()
    {
        if (_lookForJumps && ShotManager.instance.normalJumps > 0)
            CheckForSlomo();
    }

    private void CheckForSlomo()
    {
        if (_currentTimeScale == TimeScale.stop)
            return;
        if (ShotManager.instance.normalJumps > 0 && !Bubble.instance.isHidden)
        {
            SetTimeScale(TimeScale.slow);
            _lookForJumps = false;
        }
        else
        {
            _lookForJumps = true;
        }
    }

    private void HandleDie()
    {
        if (_currentTimeScale == TimeScale.stop)
            return;
        if (_currentTimeScale == TimeScale.slow)
        {
            SetTimeScale(TimeScale.regular);
            // Resumes polling in Update for available jumps.
            _lookForJumps = true;
        }
    }

    private void HandleEndDrag()
    {
        if (_currentTimeScale == TimeScale.stop)
            return;
        SetTimeScale(TimeScale.regular);
        _lookForJumps = false;
    }
    

    private void SetTimeScale(TimeScale newTimeScale)
    {
        switch (newTimeScale)
        {
            case TimeScale.regular:
                Audio.Event("lvl_slomo_stop");
                Time.timeScale = _normalTimeScale;
                Time.fixedDeltaTime = _normalFixedStep;
                currentTimeScale = Time.timeScale;
                currentReverseTimeScale = slowTimeScale;
                break;
            case TimeScale.slow:
                Audio.Event("lvl_slomo_start");
                Time.timeScale = slowTimeScale;
                // Scales the physics step with time so physics runs the same number of steps per
                // scaled second: slowTimeScale 0.2 turns a 0.02 step into 0.004.
                Time.fixedDeltaTime *= slowTimeScale;
                currentTimeScale = Time.timeScale;
                currentReverseTimeScale = _normalTimeScale;
                OnEnterSlomo?.Invoke();
                break;
            case TimeScale.stop:
                Time.timeScale = 0;
                Time.fixedDeltaTime = 0;
                currentTimeScale = Time.timeScale;
                currentReverseTimeScale = slowTimeScale;
                break;
            default:
                throw new System.ArgumentOutOfRangeException(nameof(newTimeScale), newTimeScale, null);
        }
        _currentTimeScale = newTimeScale;
    }

    public void StartStopTime(bool doStop)
    {
        SetTimeScale(doStop ? TimeScale.stop : TimeScale.regular);
    }

    public float GetDeltaTime(TimeScaleResponse response)
    {
        // Stopped time yields zero for every response kind.
        if (_currentTimeScale == TimeScale.stop)
            return 0;

        switch (response)
        {
            case TimeScaleResponse.regular:
                return Time.deltaTime;
            case TimeScaleResponse.none:
                return Time.unscaledDeltaTime;
            case TimeScaleResponse.reverse:
                // With slowTimeScale 0.2, this returns 0.2 times the unscaled delta in regular
                // time and the full unscaled delta in slow motion.
                return instance.currentReverseTimeScale * Time.unscaledDeltaTime;
            default:
                return 0;
        }
    }
}
