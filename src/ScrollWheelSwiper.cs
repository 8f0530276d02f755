/*
 * Rotates a wheel about z in response to drags, arrow keys and tile presses, then lets it coast
 * and settle near a tile. A small state machine drives it. Dragging rotates the wheel directly and
 * records recent speeds; ending a drag hands their average to inMotion. InMotion applies a force
 * proportional to the current tile's angle plus damping, until speed and angle fall below the
 * thresholds and the state becomes relaxed. The current tile, chosen by ScrollWheelTile, supplies
 * the angle each frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class ScrollWheelSwiper : MonoBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public float speedFactor = .1f;
    public float drag;
    public float forceTowardsTiles;
    public float relaxThresholdAngle;
    public float relaxThresholdSpeed;
    public float activateThresholdAngle;
    public float activateThresholdSpeed;
    public float speedForSwitch;
    public float speedForDoubleSwitch;

    [Header("References")]
    public ScrollWheelTilePlacer tilePlacer;
    public RectTransform rectTransform;
    private State _state;

    private enum State
    {
        relaxed,
        dragging,
        inMotion
    }

    private float _beginDragPosition;
    private Vector2 _initiatePotentialDragPosition;
    
    private void Update() {

        if (!ScrollWheelTile.current)
            return;
        float diffAngle = ScrollWheelTile.current.transform.eulerAngles.z;
        // Maps the tile's euler z, which Unity reports in the range 0 to 360, into -180 to 180;
        // for example, 350 becomes -10.
        if (diffAngle > 180) {
            diffAngle = diffAngle % 360 - 360;
        } else if (diffAngle < -180) {
            diffAngle = diffAngle % 360 + 360;
        }
        // Expresses the angle as a fraction of half the tile spacing: with 30 degrees between
        // tiles, an angle of 15 gives 1.
        float normalizedAngle = diffAngle / (tilePlacer.angleBetween / 2);

        if (Input.GetKeyDown(KeyCode.RightArrow)) {
            // Nudges the wheel by the normalized value in degrees and then sets a launch speed; a
            // relaxed wheel is first put into motion.
            rectTransform.eulerAngles -= Vector3.forward * normalizedAngle;
            if (_state == State.relaxed) {
                SetState(State.inMotion);
            }
            _letGoVelocity = speedForSwitch;
        }
        else if (Input.GetKeyDown(KeyCode.LeftArrow)) {
            rectTransform.eulerAngles += Vector3.forward * normalizedAngle;

            if (_state == State.relaxed) {
                SetState(State.inMotion);
            }
            _letGoVelocity = -speedForSwitch;
        }
        
        switch (_state)
        {
            case State.relaxed:

                if (Input.GetMouseButtonUp(0)) {
                    SetState(State.inMotion);
                }
                
                break;
            case State.dragging:

                
                break;
            case State.inMotion:
                
                float force = forceTowardsTiles * diffAngle / (tilePlacer.angleBetween / 2);
                _letGoVelocity += force * Time.deltaTime;
                
                _letGoVelocity *= drag * Mathf.Clamp01(Mathf.Abs(normalizedAngle) + 1);
                rectTransform.eulerAngles -= Vector3.forward * _letGoVelocity * Time.deltaTime;

                // With activate thresholds looser than the relax ones, the tile activates before
                // the wheel relaxes; the tile ignores repeated activation.
                if (Mathf.Abs(_letGoVelocity) < activateThresholdSpeed && Mathf.Abs(diffAngle) < activateThresholdAngle) {
                    ScrollWheelTile.current.Activate(true);
                }

                if (Mathf.Abs(_letGoVelocity) < relaxThresholdSpeed && Mathf.Abs(diffAngle) < relaxThresholdAngle) {
                    SetState(State.relaxed);
                }
                
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private void SetState(State newState) {
        switch (_state) {
            case State.relaxed:
                break;
            case State.dragging:
                break;
            case State.inMotion:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }


        _state = newState;
        
        switch (_state) {
            case State.relaxed:
                // Entering relaxed activates the current tile; entering dragging deactivates it
                // and records the wheel's x position.
                ScrollWheelTile.current.Activate(true);
                break;
            case State.dragging:
                ScrollWheelTile.current.Activate(false);
                _beginDragPosition = rectTransform.anchoredPosition.x;
                break;
            case State.inMotion:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    public void OnInitializePotentialDrag(PointerEventData eventData) {
        // A pointer down stops any coasting at once: velocity is zeroed and a moving wheel becomes
        // relaxed, so a tap holds the wheel where it is.
        _initiatePotentialDragPosition = eventData.position;
        _letGoVelocity = 0;
        if (_state == State.inMotion) {
            SetState(State.relaxed);
        }
    }
    
    public void OnBeginDrag(PointerEventData eventData) {
        // Only a relaxed wheel starts dragging; a pointer down has already relaxed a wheel that
        // was moving.
        if (_state == State.relaxed) {
            SetState(State.dragging);
        }
    }

    List<float> _velocities = new List<float>();
    public void OnDrag(PointerEventData eventData) {
        if (_state == State.dragging) {
            rectTransform.eulerAngles -= Vector3.forward * speedFactor * eventData.delta.x;
            // Keeps the last five per-frame speeds in degrees per second; for example, delta.x 20
            // at speedFactor 0.1 over 0.02 s records 100.
            _velocities.Add(speedFactor * eventData.delta.x / Time.deltaTime);

            if (_velocities.Count > 5) {
                _velocities.RemoveAt(0);
            }
        }
    }

    private float _letGoVelocity;
    public void OnEndDrag(PointerEventData eventData) {
        _letGoVelocity = 0;
        for (int i = 0; i < _velocities.Count; i++)
        {
            _letGoVelocity += _velocities[i];
        }

        // The average of the recorded speeds becomes the launch velocity; with no drag frames
        // recorded it is 0.
        _letGoVelocity = _velocities.Count > 0 ? _letGoVelocity / _velocities.Count : 0;
        _velocities.Clear();
        
        SetState(State.inMotion);
    }

    public void SwipeToTile(int placement) {
        if (_state == State.dragging || placement == 0)
            return;
        float diffAngle = ScrollWheelTile.current.transform.eulerAngles.z;
        if (diffAngle > 180) {
            diffAngle = diffAngle % 360 - 360;
        } else if (diffAngle < -180) {
            diffAngle = diffAngle % 360 + 360;
        }
        float normalizedAngle = diffAngle / (tilePlacer.angleBetween / 2);

        rectTransform.eulerAngles -= Vector3.forward * normalizedAngle;
        SetState(State.inMotion);
        // Placement scales the launch speed: 2 gives twice speedForSwitch, and a negative
        // placement spins the other way.
        _letGoVelocity = -speedForSwitch * placement;
        // The tile is deactivated at once; inMotion reactivates a tile once the wheel slows near
        // one.
        ScrollWheelTile.current.Activate(false);

    }
}
