/*
 * Each frame, claims the current scrollable slot while this object's x is within 300 of the screen
 * centre.
 */
using UnityEngine;

public class VerticalScrollableInView : MonoBehaviour {

    public VerticalScrollable verticalScrollable;
    private void Update() {
        if (Mathf.Abs(transform.position.x - Screen.width / 2) < 300) {
            verticalScrollable.SetCurrent();
        }
    }
}
