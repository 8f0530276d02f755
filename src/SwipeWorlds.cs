/*
 * Pages horizontally between worlds, where one page is the width of wideScreenToggle. A
 * three-state machine tracks relaxed, dragging and inMotion. Pointer handlers move the content
 * during a drag, or pass vertical swipes to the current VerticalScrollable. On release, SetState
 * turns the strongest recent horizontal drag delta into a target page. That target is rounded,
 * kept at most one page from the previous target and clamped to the content. Update then eases
 * toward it. ChangeScreen and SwipeTo move pages from code, and static events report state changes
 * and completed swipes.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class SwipeWorlds : MonoBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler {
    [Header("References")]
    public RectTransform rootCanvasRectTransform;
    public RectTransform wideScreenToggle;

    public enum State {
        relaxed,
        dragging,
        inMotion,
    }

    private State _state;
    private Vector2 _targetPosition;
    private float _beginDragPosition;
    private RectTransform _rectTransform;
    private float _deltax;
    private Vector2 _initiatePotentialDragPosition;
    private bool _isVerticalSwipe;
    public float speedFactor = 300f;
    public int startPosition = 1;
    /// <summary>
    /// Page width, refreshed every frame in Update from wideScreenToggle.
    /// </summary>
    private float _xIntervals = 1080f;

    #region Accessed by Other Classes

    public static event Action<State> OnChangeState;
    public static event Action OnSwipeTo;

    public int positionIndex { get; private set; }
    public int positionCount { get; private set; }

    #endregion

    private void Awake() {
        _rectTransform = GetComponent<RectTransform>();
    }

    public void UpdatePosition() {
        // With a width of 3240 and pages of 1080, positionCount is 3. An anchored x of -2160 gives
        // positionIndex 2.
        positionCount = Mathf.RoundToInt(_rectTransform.sizeDelta.x / _xIntervals);
        positionIndex = Mathf.RoundToInt(-_rectTransform.anchoredPosition.x / _xIntervals);
    }

    private void Update() {
        _xIntervals = wideScreenToggle.rect.width;
        UpdatePosition();
        switch (_state) {
            case State.relaxed:
                // Releasing the mouse while relaxed also starts inMotion, which re-snaps the
                // content to a page.
                if (Input.GetMouseButtonUp(0)) {
                    SetState(State.inMotion);
                }
                break;
            case State.dragging:
                // While dragging, the fling velocity decays 5% per frame, so pausing before
                // letting go weakens the fling.
                _deltax = Mathf.Lerp(_deltax, 0, 0.05f);
                break;
            case State.inMotion:
                // Each frame closes 13% of the remaining gap, and the state returns to relaxed
                // once within 1 unit.
                _rectTransform.anchoredPosition = Vector2.Lerp(_rectTransform.anchoredPosition, _targetPosition, 0.13f);
                
                if (Mathf.Abs(_rectTransform.anchoredPosition.x - _targetPosition.x) < 1) {
                    SetState(State.relaxed);
                }
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private void SetState(State newState) {
        _state = newState;

        switch (_state) {
            case State.relaxed:
                // do nothing
                break;
            case State.dragging:
                _beginDragPosition = _rectTransform.anchoredPosition.x;
                break;
            case State.inMotion:
                // A vertical swipe ends by releasing the scrollable's inertia and leaves the
                // horizontal target unchanged.
                if (_isVerticalSwipe && VerticalScrollable.currentVerticalScrollable) {
                    VerticalScrollable.currentVerticalScrollable.Release();
                } else {
                    var oldTargetPosition = _targetPosition.x;
                    // Example with pages of 1080 and a previous target of 0: at x = -1000, with
                    // _deltax = -20, deltaTime = 0.016 and speedFactor = 300, the value is -0.93 -
                    // 96, which rounds to -97. The clamp limits it to -1, giving -1080.
                    var newTargetPosition = Mathf.Clamp(Mathf.Round(_rectTransform.anchoredPosition.x / _xIntervals + _deltax * Time.deltaTime * speedFactor), oldTargetPosition / _xIntervals - 1, oldTargetPosition / _xIntervals + 1) * _xIntervals;
                    // The target stays between the last page and 0.
                    newTargetPosition = Mathf.Clamp(newTargetPosition, -_rectTransform.sizeDelta.x + _xIntervals, 0);
                    _targetPosition = new Vector2(newTargetPosition, _rectTransform.anchoredPosition.y);
                    if (Mathf.Abs(_targetPosition.x - oldTargetPosition) > 0.1f) {
                        Audio.Event("ui_swipe_belly");
                    }
                }
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        // The fling value is cleared on every state change, so only the motion since the latest
        // change counts.
        _deltax = 0;
        OnChangeState?.Invoke(_state);
    }

    //==============================================
    // INPUT
    //==============================================

    public void OnInitializePotentialDrag(PointerEventData eventData) {
        // The press position is stored so OnBeginDrag can classify the drag direction.
        _initiatePotentialDragPosition = eventData.position;

        if (VerticalScrollable.currentVerticalScrollable) {
            // Grabbing stops the scrollable's inertia as soon as a finger touches down.
            VerticalScrollable.currentVerticalScrollable.Grab();
        }

        // A press during a snap freezes the content where it is.
        if (_state == State.inMotion) {
            SetState(State.relaxed);
        }
    }

    public void OnBeginDrag(PointerEventData eventData) {
        if (_state == State.relaxed) {
            var delta = eventData.position - _initiatePotentialDragPosition;
            // A drag is vertical only when a scrollable exists and the vertical movement exceeds
            // the horizontal; a tie counts as horizontal.
            _isVerticalSwipe = VerticalScrollable.currentVerticalScrollable && Mathf.Abs(delta.x) < Mathf.Abs(delta.y);
            SetState(State.dragging);
        }
    }

    public void OnDrag(PointerEventData eventData) {
        // The largest-magnitude horizontal delta is kept as the fling velocity, even outside the
        // dragging state.
        if (Mathf.Abs(eventData.delta.x) > Mathf.Abs(_deltax)) {
            _deltax = eventData.delta.x;
        }
        if (_state == State.dragging) {
            if (_isVerticalSwipe) {
                if (VerticalScrollable.currentVerticalScrollable) {
                    VerticalScrollable.currentVerticalScrollable.Move(eventData.delta.y / transform.lossyScale.y);
                }
            } else {
                // Dividing by lossyScale converts screen-pixel deltas into local anchored units.
                _rectTransform.anchoredPosition += Vector2.right * eventData.delta.x / transform.lossyScale.x;
            }
            
        }
    }

    public void OnEndDrag(PointerEventData eventData) {
        SetState(State.inMotion);
    }

    //==============================================
    // NOT USER INPUT
    //==============================================

    public void ChangeScreen(int direction) {
        _isVerticalSwipe = false;
        // This fakes a strong fling so that the one-page clamp decides the result. A direction of
        // 1 moves the target one page right in anchored x (one lower index), and -1 moves it one
        // page left, unless the content is already at that end.
        _deltax = 100 * direction;
        SetState(State.inMotion);
    }

    public void SwipeTo(LevelInfo levelInfo, bool doInstantWorld = false, bool doInstantLevel = false) {
        StartCoroutine(SwipeToCr(levelInfo, doInstantWorld, doInstantLevel));
    }

    private System.Collections.IEnumerator SwipeToCr(LevelInfo levelInfo, bool doInstantWorld, bool doInstantLevel) {
        var worldIndex = CurrentLevel.levelSlice.GetWorldIndex(levelInfo.worldNum);
        // Setting _targetPosition also makes this page the reference for the next snap's one-page
        // limit.
        _targetPosition = new Vector2(-_xIntervals * worldIndex, _rectTransform.anchoredPosition.y);
        _rectTransform.DOAnchorPos(_targetPosition, 0.2f);
        if (doInstantWorld) _rectTransform.DOComplete();
        yield return null;
        // Waiting one frame lets the world tween start before every VerticalScrollable scrolls to
        // the level. A further 0.2 s later, OnSwipeTo is raised.
        foreach (var verticalScrollable in FindObjectsOfType<VerticalScrollable>()) {
            verticalScrollable.SetPosition(levelInfo, doInstantLevel);
        }
        yield return new WaitForSeconds(0.2f);

        OnSwipeTo?.Invoke();
    }
}
