/*
 * Sets the local position to the mouse's world position scaled by 0.02.
 */
using UnityEngine;

public class Pupil : MonoBehaviour
{
    void Update()
    {
        Vector2 worldpos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        worldpos *= 0.02f;
        transform.localPosition = worldpos;
    }
}
