/*
 * Draws a custom on-screen pointer that follows either the mouse or, when a gamepad was used last,
 * the UI element the EventSystem has selected. Rewired's last-active-controller callback switches
 * the mode, and Update moves the pointer image and swaps its pressed or neutral sprite each frame.
 * Showing the pointer hides and confines the system cursor; Init hides the pointer again on wake,
 * one frame after start and one frame after the app resumes.
 */
using System;
using System.Collections;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Pointer : MonoBehaviour
{
    public static Pointer instance;
    public float lerpSpeed = 0.1f;
    public Image pointerImage;
    public RectTransform pointerRectTransform;
    public Sprite pointerNeutral;
    public Sprite pointerPress;
    private bool _isVisible;
    /// <summary>
    /// Reused buffer for GetWorldCorners, which fills it in the order bottom-left, top-left,
    /// top-right, bottom-right.
    /// </summary>
    private Vector3[] corners = new Vector3[4];
    private State _state;
    /// <summary>
    /// Last frame's selection, compared each frame so that a change of selection plays a sound.
    /// </summary>
    private GameObject _currentSelectedObject;

    private void Awake()
    {
        instance = this;
        Init();
        ReInput.controllers.AddLastActiveControllerChangedDelegate(OnLastControllerChanged);
    }

    private void OnDestroy()
    {
        // Rewired may already be shut down when this object is destroyed, so the delegate is only
        // removed while it is ready.
        if (ReInput.isReady)
        {
            ReInput.controllers.RemoveLastActiveControllerChangedDelegate(OnLastControllerChanged);
        }
    }

    private IEnumerator  Start()
    {
        // The pointer is hidden once more after one frame has passed.
        yield return null;
        
        Init();
    }

    private void OnApplicationPause(bool doPause)
    {
        if(!doPause)
            StartCoroutine(UnpauseCr());
    }

    private IEnumerator UnpauseCr()
    {
        yield return null;
        
        Init();
    }

    private void Init()
    {
        SetVisible(false);
    }

    private void Update()
    {
        switch (_state)
        {
            case State.mouse:
                pointerImage.transform.position = Input.mousePosition;
                pointerImage.sprite = Input.GetMouseButton(0) ? pointerPress : pointerNeutral;
                var pivot = pointerImage.sprite.pivot;
                // Sprite pivots are in pixels; dividing by the sprite size gives the 0 to 1 pivot
                // a RectTransform expects, e.g. pivot (16, 48) on a 64×64 sprite gives (0.25,
                // 0.75), so the sprite's hotspot sits on the mouse.
                var normalizedPivot = new Vector2(pivot.x / pointerImage.sprite.rect.width, pivot.y / pointerImage.sprite.rect.height);
                pointerRectTransform.pivot = normalizedPivot;
                break;
            case State.controller:
            {
                if (!EventSystem.current)
                    return;
                var currentSelectedObject = EventSystem.current.currentSelectedGameObject;
                
                if (_currentSelectedObject != currentSelectedObject)
                    Audio.Event("ui_back");

                _currentSelectedObject = currentSelectedObject;

                if (!currentSelectedObject)
                {
                    // With nothing selected the pointer is parked far off screen rather than
                    // deactivated.
                    pointerRectTransform.position = Vector2.up * 100000;
                    return;
                }

                var selectedArea = currentSelectedObject.GetComponent<SelectedArea>();
                RectTransform target;
                if (!selectedArea)
                    target = currentSelectedObject.GetComponent<RectTransform>();
                else
                    target = selectedArea.area;
                target.GetWorldCorners(corners);
                // Eases toward the target's bottom-right corner; with lerpSpeed 0.1 it closes a
                // tenth of the remaining gap each frame.
                pointerImage.transform.position = Vector3.Lerp(pointerImage.transform.position, corners[3], lerpSpeed);
                pointerImage.sprite = ReInput.players.GetPlayer(0).GetButton("A") ? pointerPress : pointerNeutral;
                var controllerPivot = pointerImage.sprite.pivot;
                var normalizedControllerPivot = new Vector2(controllerPivot.x / pointerImage.sprite.rect.width, controllerPivot.y / pointerImage.sprite.rect.height);
                pointerRectTransform.pivot = normalizedControllerPivot;
                break;
            }
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    public void ToggleVisible()
    {
        SetVisible(!_isVisible);
    }

    private void SetVisible(bool setVisible)
    {
        _isVisible = setVisible;
        gameObject.SetActive(_isVisible);
        // The system cursor is the inverse of the custom pointer and is kept inside the window
        // while the custom one shows.
        Cursor.visible = !_isVisible;
        Cursor.lockState = _isVisible ? CursorLockMode.Confined: CursorLockMode.None;
    }

    private void OnLastControllerChanged(Controller controller)
    {
        // Any controller type not listed here throws.
        switch (controller.type)
        {
            case ControllerType.Joystick:
            case ControllerType.Custom:
                SetState(State.controller);
                break;
            case ControllerType.Mouse:
            case ControllerType.Keyboard:
                SetState(State.mouse);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private void SetState(State newState)
    {
        _state = newState;
    }

    private enum State
    {
        mouse,
        controller
    }
}
