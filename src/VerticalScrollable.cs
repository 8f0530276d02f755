/*
 * A controller-selectable vertical list with inertia, springy edges, optional autoscroll and a
 * periodic scroll sound. The static currentVerticalScrollable marks the instance that SwipeWorlds
 * drives through Grab, Move and Release. Grab stops motion and Move drags while recording recent
 * deltas. Release sets the coasting velocity to the average of the last
 * pointsToAverageVelocityOver deltas. In every state, Update multiplies the velocity by drag each
 * frame. While coasting, it applies that velocity and eases the content back inside its bounds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class VerticalScrollable : Selectable {
    public static VerticalScrollable currentVerticalScrollable;
    
    enum State {
        relaxed,
        dragging,
        inMotion,
    }

    /// <summary>
    /// The list starts coasting, so autoscroll and edge correction run before it is ever grabbed.
    /// </summary>
    private State _state = State.inMotion;
    public System.Action OnHitBottom;

    public float drag = 0.95f;
    public float autoscroll = 0;
    public int pointsToAverageVelocityOver = 5;
    public float scrollToTriggerBlub = 100f;
    List<float> deltaYs = new List<float>();

    public RectTransform viewport;
    [HideInInspector]
    public RectTransform rectTransform;
    private float _deltay;
    private bool _didMoveThisFrame;
    private float _scrollDistanceSinceLastBlub;
    public float controllerScrollSpeed = 10;

    private void Awake() {
        rectTransform = GetComponent<RectTransform>();
    }

    private void Update() {
        // This is frame-dependent decay; a drag of 0.95 removes 5% of the velocity each frame.
        _deltay *= drag;
        if (_state == State.inMotion) {
            _scrollDistanceSinceLastBlub += _deltay;
            if (transform.position.x > 0) {
                // Autoscroll eases the velocity 1% per frame toward autoscroll, but only while the
                // object's world x lies between 0 and Screen.width.
                if (transform.position.x < Screen.width && Mathf.Abs(autoscroll) > 0.01f) {
                    _deltay = Mathf.Lerp(_deltay, autoscroll, 0.01f);
                }
            }

            rectTransform.anchoredPosition += Vector2.up * _deltay;
            var viewportHeight = viewport.rect.height;

            // Past the top, the velocity is zeroed and the content eases 10% per frame back to 0.
            if (rectTransform.anchoredPosition.y < 0) {
                _deltay = 0;
                var targetPosition = new Vector2(rectTransform.anchoredPosition.x, 0);
                rectTransform.anchoredPosition = Vector2.Lerp(rectTransform.anchoredPosition, targetPosition, 0.1f);
            } else if (rectTransform.anchoredPosition.y > rectTransform.sizeDelta.y - viewportHeight) {
                _deltay = 0;
                var maxScrollY = Mathf.Clamp(rectTransform.sizeDelta.y - viewportHeight, 0, float.PositiveInfinity);
                var targetPosition = new Vector2(rectTransform.anchoredPosition.x, maxScrollY);
                rectTransform.anchoredPosition = Vector2.Lerp(rectTransform.anchoredPosition, targetPosition, 0.1f);
                OnHitBottom?.Invoke();
            }
        }

        // Once the scrolled distance exceeds scrollToTriggerBlub, a sound plays if the speed beats
        // autoscroll. The counter resets either way.
        if (Mathf.Abs(_scrollDistanceSinceLastBlub) > scrollToTriggerBlub) {
            if (Mathf.Abs(_deltay) - autoscroll > float.Epsilon) {
                Audio.Event("ui_lvl_scroll");
            }
            _scrollDistanceSinceLastBlub = 0;
        }

        // A frame without a Move pushes a zero sample, so holding still before release lowers the
        // coasting speed.
        if (!_didMoveThisFrame) {
            AddMovement(0);
        }

        _didMoveThisFrame = false;
    }

    public void Grab() {
        if (_state == State.inMotion) {
            SetState(State.relaxed);
        }
    }

    public void Move(float amount) {
        if (_state == State.relaxed) {
            SetState(State.dragging);
        }
        
        // The largest-magnitude move is kept as the velocity during the drag.
        if (Mathf.Abs(amount) > Mathf.Abs(_deltay)) {
            _deltay = amount;
        }

        _scrollDistanceSinceLastBlub += amount;
        AddMovement(amount);
        
        rectTransform.anchoredPosition += Vector2.up * amount;
        _didMoveThisFrame = true;
    }

    public void Release() {
        if (_state == State.dragging) {
            SetState(State.inMotion);
        }
    }

    public void SetPosition(LevelInfo levelInfo, bool instant = false) {
        
        // Example: levelNum 3 of 10 on a 2000-unit list with an 800-unit viewport gives 600 - (400
        // - 100) = 300. That centres the level's slot, and the result is clamped to 0..1200.
        var position = (float)levelInfo.levelNum / BlueprintHolder.levelCount[levelInfo.worldNum] * rectTransform.sizeDelta.y;
        position -= viewport.rect.height / 2 - 1f / BlueprintHolder.levelCount[levelInfo.worldNum] * rectTransform.sizeDelta.y / 2;
        position = Mathf.Clamp(position, 0, rectTransform.sizeDelta.y - viewport.rect.height);
        rectTransform.DOAnchorPosY(position, 0.2f);
        if (instant) rectTransform.DOComplete();
    }

    public override void OnMove(AxisEventData eventData) {
        base.OnMove(eventData);
        switch (eventData.moveDir) {
            case MoveDirection.Left:
            case MoveDirection.Right: 
                break;
            case MoveDirection.Up:
            case MoveDirection.Down:
                // Pressing up gives a negative amount and lowers anchored y by
                // controllerScrollSpeed; pressing down raises it by the same amount.
                Move(-Mathf.Sign(eventData.moveVector.y) * controllerScrollSpeed);
                break;
            default: 
                break;
        }
    }

    private void SetState(State newState) {
        _state = newState;
        switch (_state) {
            case State.relaxed:
                _deltay = 0;
                break;
            case State.dragging:
                // do nothing
                break;
            case State.inMotion:
                // Average needs at least one sample; Update adds one every frame.
                _deltay = deltaYs.Average();
                deltaYs.Clear();
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private void AddMovement(float amount) {
        deltaYs.Add(amount);
        // The history holds at most pointsToAverageVelocityOver samples, and the oldest is dropped
        // first.
        if (deltaYs.Count > pointsToAverageVelocityOver) {
            deltaYs.RemoveAt(0);
        }
    }

    public void SetCurrent() {
        currentVerticalScrollable = this;
    }

    public void SetNotCurrent() {
        // The shared reference is cleared only if this instance holds it, so another instance's
        // claim survives.
        if (this == currentVerticalScrollable) {
            currentVerticalScrollable = null;
        }
    }
}
