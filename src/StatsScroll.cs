/*
 * Tracks a drag through the relaxed, dragging and inMotion states. On release, it computes a
 * target y snapped to multiples of yIntervals. A drag counts as vertical only if a
 * VerticalScrollable is current and the pointer moved more in y than in x since the press. Only
 * vertical drags move the content or get a snapped target.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class StatsScroll : MonoBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
  [Header("References")]
  public RectTransform content;
  public RectTransform viewport;
  public int startPosition = 0;
  
  public float yIntervals = 1080f;
  public float speedFactor = 300f;
  
  private State _state;

  private Vector2 _initiatePotentialDragPosition;
  private bool _isVerticalSwipe;
  private Vector2 _targetPosition;

  private float _deltay;
  
  public enum State
  {
    relaxed,
    dragging,
    inMotion
  }

  private void SetState(State newState)
  {
    _state = newState;
    switch (_state)
    {
      case State.relaxed:
        break;
      case State.dragging:
        break;
      case State.inMotion:
        if (_isVerticalSwipe)
        {
          var originalTargetY = _targetPosition.y;
          var newTargetY = originalTargetY;

          // Takes the page index from content y plus the flick (_deltay × deltaTime ×
          // speedFactor), rounds it, keeps it within one page of the previous target, then clamps
          // to [-sizeDelta.y, 0]. For example, yIntervals 1080, y = -1000, no flick and target 0
          // give round(-0.93) = -1, so -1080.
          newTargetY = Mathf.Clamp(Mathf.Round((content.anchoredPosition.y / yIntervals) + (_deltay * Time.deltaTime) * speedFactor), originalTargetY / yIntervals - 1, originalTargetY / yIntervals + 1) * yIntervals;
          newTargetY = Mathf.Clamp(newTargetY, -content.sizeDelta.y, 0);

          _targetPosition = new Vector2(content.anchoredPosition.x, newTargetY);
        }
        break;
      default:
        throw new ArgumentOutOfRangeException();
    }

    _deltay = 0;
  }
  
  public void OnInitializePotentialDrag(PointerEventData eventData)
  {
    _initiatePotentialDragPosition = eventData.position;
    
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
    // Keeps the largest-magnitude vertical delta of the drag as the flick strength; SetState
    // resets it to 0.
    if (Mathf.Abs(eventData.delta.y) > Mathf.Abs(_deltay))
    {
      _deltay = eventData.delta.y;
    }
    
    if (_state == State.dragging && _isVerticalSwipe)
    {
      content.anchoredPosition += Vector2.right * eventData.delta.x / transform.lossyScale.x;
    }
  }

  public void OnEndDrag(PointerEventData eventData)
  {
    SetState(State.inMotion);
  }
}
