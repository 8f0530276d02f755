/*
 * Moves the object vertically with the mouse: its world y is multiplied by 20 and x is pinned to
 * zero.
 */
using UnityEngine;

public class Hair : MonoBehaviour
{
    void Update()
    {
        Vector2 worldpos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        worldpos.x = 0f;
        worldpos *= 20f;
        transform.localPosition = worldpos;
    }
}
