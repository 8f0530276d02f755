/*
 * Tracks one pointer, either the mouse or the first touch, as a per-frame state of down, touching,
 * up or none. Pointer events set down and up, and LateUpdate advances them to touching and none,
 * so each lasts a single frame. Left Shift also simulates a press and release.
 */
using UnityEngine;
using UnityEngine.EventSystems;

// ReSharper disable once CheckNamespace
public class TouchInputHandler : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public enum TouchState { none, down, touching, up }

    public TouchState touchState;

    private int pointerID;
    
    /// <summary>
    /// Negative ids read the mouse and id 0 reads the first touch.
    /// </summary>
    public Vector2 touchPosition
    {
        get
        {
            if (pointerID < 0)
                return Input.mousePosition;
            else if (pointerID == 0)
            {
                return Input.touchCount > 0 ? Input.touches[0].position : Vector2.zero;
            }
            return Vector2.zero;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Mouse pointers have negative ids and the first touch has id 0; all other touches are
        // ignored.
        if (eventData.pointerId <= 0)
        {
            pointerID = eventData.pointerId;
            touchState = TouchState.down;
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (eventData.pointerId <= 0)
        {
            touchState = TouchState.up;
        }
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.LeftShift))
            touchState = TouchState.down;
        else if (Input.GetKeyUp(KeyCode.LeftShift))
            touchState = TouchState.up;
    }

    private void LateUpdate()
    {
        // Runs after every Update, so the down and up states stay readable for the rest of the
        // frame they were set in.
        if (touchState == TouchState.down)
            touchState = TouchState.touching;
        else if (touchState == TouchState.up)
            touchState = TouchState.none;
    }
}
