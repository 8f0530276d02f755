/*
 * Drives a horizontal, page-snapping menu strip from pointer drags, tile presses and selection
 * swipes. A drag moves from relaxed to dragging and then to inMotion. At inMotion, SetState picks
 * a snapped target and Update lerps toward it until the strip settles back to relaxed. Mostly
 * vertical drags go to the current VerticalScrollable instead. Every frame, x divided by the page
 * width is pushed to the tile placer, and each state change is broadcast on OnChangeState.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class SwipeMenus : MonoBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
  [Header("References")]
  public ScrollWheelTilePlacer scrollWheelTilePlacer;
  public WideScreenToggle wideScreenToggle;
  public RectTransform rootCanvasRectTransform;

  public float xIntervals = 1080f;
  public float speedFactor = 300f;
  public int startPosition = 1;
  
  private State _state;
  private Vector2 _targetPosition;
  private float _beginDragPosition;
  private RectTransform _rectTransform;
  
  public float transitionPosition { get; private set; }
  /// <summary>
  /// Holds the largest-magnitude horizontal delta of the current drag. It decays while dragging, is
  /// reset on every state change, and serves as the flick strength.
  /// </summary>
  private float _deltax;
  
  public enum State
  {
    relaxed,
    dragging,
    inMotion
  }

  public static event Action<State> OnChangeState;
  
  private float _lastControllerInputTime;
  private Vector2 _initiatePotentialDragPosition;
  private bool _isVerticalSwipe;
  
  private void Awake()
  {
    ScrollWheelTile.OnPress += HandleTilePress;
    SelectableSwiper.OnSelected += IncreasePosition;
    wideScreenToggle.OnInit += HandleWideScreenToggleInit;
  }

  private void OnDestroy()
  {
    ScrollWheelTile.OnPress -= HandleTilePress;
    SelectableSwiper.OnSelected -= IncreasePosition;
  }

  private void HandleWideScreenToggleInit()
  {
    // The page width follows the toggle's rect width, so startPosition 1 with width 1080 places
    // the strip at x = -1080. _rectTransform is first assigned here, so Update relies on OnInit
    // having fired.
    xIntervals = wideScreenToggle.GetComponent<RectTransform>().rect.width;
    _rectTransform = GetComponent<RectTransform>();
    
    _targetPosition = new Vector2(-startPosition * xIntervals, _rectTransform.anchoredPosition.y);
    _rectTransform.anchoredPosition = _targetPosition;
  }

  private void HandleTilePress(int placement)
  {
    // SetState may compute its own snap target, which the next line overrides. For example, a
    // placement of -2 with 1080-wide pages targets x = -2160.
    SetState(State.inMotion);
    _targetPosition.x = xIntervals * placement;
  }

  private void IncreasePosition(int change)
  {
    SetState(State.inMotion);
    var originalTargetX = _targetPosition.x;
    var newTargetX = originalTargetX + change * xIntervals;
    // Targets are clamped between -sizeDelta.x and 0. When the clamp leaves the target almost
    // unchanged, as at either end, the strip is nudged 20 units instead and inMotion lerps it
    // back.
    newTargetX = Mathf.Clamp(newTargetX, -_rectTransform.sizeDelta.x, 0);

    if(Mathf.Abs(newTargetX - _targetPosition.x) < 10f)
    {
      _rectTransform.anchoredPosition += Vector2.right * change * 20f;
    }
    else
    {
      _targetPosition.x = newTargetX;
    }

    _lastControllerInputTime = Time.unscaledTime;
    Audio.Event("ui_swipe_belly");
  }
  
  private void Update()
  {
    switch (_state)
    {
      case State.relaxed:
        if (Input.GetMouseButtonUp(0))
        {
          SetState(State.inMotion);
        }
        break;
      
      case State.dragging:
        // The flick loses 5% per frame, so holding still before release gives a gentler snap.
        _deltax = Mathf.Lerp(_deltax, 0, 0.05f);
        break;
      
      case State.inMotion:
        // Covers 13% of the remaining distance each frame and settles once within 1 unit on x.
        _rectTransform.anchoredPosition = Vector2.Lerp(_rectTransform.anchoredPosition, _targetPosition, 0.13f);
        if (Mathf.Abs(_rectTransform.anchoredPosition.x - _targetPosition.x) < 1f)
        {
          SetState(State.relaxed);
        }
        break;
      
      default:
        throw new ArgumentOutOfRangeException();
    }

    // For example, x = -1620 with 1080-wide pages gives -1.5. This runs in every state.
    transitionPosition = _rectTransform.anchoredPosition.x / xIntervals;
    scrollWheelTilePlacer.SetTransition(transitionPosition);
  }

  private void SetState(State newState)
  {
    _state = newState;
    switch (_state)
    {
      case State.relaxed:
        break;
      case State.dragging:
        _beginDragPosition = _rectTransform.anchoredPosition.x;
        break;
      case State.inMotion:
        if (_isVerticalSwipe && VerticalScrollable.currentVerticalScrollable)
        {
          VerticalScrollable.currentVerticalScrollable.Release();
        }
        else
        {
          var originalTargetX = _targetPosition.x;
          var newTargetX = originalTargetX;

          // Converts x to a page count, adds the flick, rounds, and keeps the result within one
          // page of the old target. For example, width 1080, x = -1500, _deltax = -20, deltaTime
          // 0.016 and speedFactor 300 give -1.39 - 96, which rounds to -97. That is clamped to
          // [-2, 0] around target -1080, giving -2160.
          newTargetX = Mathf.Clamp(Mathf.Round((_rectTransform.anchoredPosition.x / xIntervals) + (_deltax * Time.deltaTime) * speedFactor), originalTargetX / xIntervals - 1, originalTargetX / xIntervals + 1) * xIntervals;
          newTargetX = Mathf.Clamp(newTargetX, -_rectTransform.sizeDelta.x, 0);

          _targetPosition = new Vector2(newTargetX, _rectTransform.anchoredPosition.y);

          if (Mathf.Abs(_targetPosition.x - originalTargetX) > 0.1f)
          {
            Audio.Event("ui_swipe_belly");
          }
        }
        break;
      default:
        throw new ArgumentOutOfRangeException();
    }

    _deltax = 0;

    if (OnChangeState != null)
    {
      OnChangeState(_state);
    }
  }
  
  public void OnInitializePotentialDrag(PointerEventData eventData)
  {
    _initiatePotentialDragPosition = eventData.position;
    
    // A press grabs the current vertical scrollable and halts any snap in progress, so the strip
    // stops where it was caught.
    if (VerticalScrollable.currentVerticalScrollable)
    {
      VerticalScrollable.currentVerticalScrollable.Grab();
    }
    
    if (_state == State.inMotion)
    {
      SetState(State.relaxed);
    }
  }

  public void OnBeginDrag(PointerEventData eventData)
  {
    if (_state == State.relaxed)
    {
      var difference = eventData.position - _initiatePotentialDragPosition;
      _isVerticalSwipe = VerticalScrollable.currentVerticalScrollable && Mathf.Abs(difference.x) < Mathf.Abs(difference.y);
      
      SetState(State.dragging);
    }
  }

  public void OnDrag(PointerEventData eventData)
  {
    if (Mathf.Abs(eventData.delta.x) > Mathf.Abs(_deltax))
    {
      _deltax = eventData.delta.x;
    }
    
    if (_state == State.dragging)
    {
      if (_isVerticalSwipe)
      {
        if (VerticalScrollable.currentVerticalScrollable)
        {
          VerticalScrollable.currentVerticalScrollable.Move(eventData.delta.y / transform.lossyScale.y);
        }
      }
      else
      {
        _rectTransform.anchoredPosition += Vector2.right * eventData.delta.x / transform.lossyScale.x;
      }
    }
  }

  public void OnEndDrag(PointerEventData eventData)
  {
    SetState(State.inMotion);
  }
}
