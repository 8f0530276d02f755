/*
 * Shows or hides a left or right arrow by switching its image colour between clear and white. It
 * reacts to drag-state changes, world-button redraws and completed swipes.
 */
using UI = UnityEngine.UI;
using UnityEngine;

public class ArrowHider : MonoBehaviour {
    public bool isRightArrow;
    public UI.Image image;
    public SwipeWorlds swipeWorlds;

    private void OnEnable() {
        SwipeWorlds.OnChangeState += HandleDragStateChange;
        WorldButtonSpawner.OnDidRedraw += CheckLeftRightArrow;
        SwipeWorlds.OnSwipeTo += CheckLeftRightArrow;
    }

    private void OnDisable() {
        SwipeWorlds.OnChangeState -= HandleDragStateChange;
        WorldButtonSpawner.OnDidRedraw -= CheckLeftRightArrow;
        SwipeWorlds.OnSwipeTo -= CheckLeftRightArrow;
    }

    private void HandleDragStateChange(SwipeWorlds.State newState) {
        if (newState == SwipeWorlds.State.relaxed) {
            CheckLeftRightArrow();
        } else {
            // Any state other than relaxed, such as mid-drag, hides the arrow.
            image.color = Color.clear;
        }
    }

    /// <summary>
    /// Hides first, then reveals only if there is somewhere to go. The left arrow stays hidden at
    /// index 0. The right arrow stays hidden at the last index or when there is one position.
    /// Example: positionCount 3 and index 2 give 2 - 3 = -1, so it stays hidden.
    /// </summary>
    private void CheckLeftRightArrow() {
        image.color = Color.clear;
        if (!isRightArrow && swipeWorlds.positionIndex == 0) return;
        if (isRightArrow) {
            if (swipeWorlds.positionIndex - swipeWorlds.positionCount == -1 || swipeWorlds.positionCount == 1) return;
        }
        
        image.color = Color.white;
    }
}
