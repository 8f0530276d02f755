/*
 * Rotates an arrow so its up axis points from itself toward the thumb, or away from it when the
 * shot manager's invert is 1, and shows it only while shooting with the thumb moved off the
 * arrow's exact position.
 */
using UnityEngine;
using UnityEngine.UI;

public class StickArrow : MonoBehaviour
{
    public Transform thumb;
    public Image image;
    private Color _originalColor;

    private void Awake()
    {
        _originalColor = image.color;
    }

    private void Update()
    {
        if (ShotManager.instance.invert == 1)
            transform.up = -thumb.position + transform.position;
        else
            transform.up = thumb.position - transform.position;

        if (ShotManager.instance.isShooting)
        {
            if((-thumb.position + transform.position).sqrMagnitude > 0)
                image.color = _originalColor;
            else
                image.color = Color.clear;
        }
        else
            image.color = Color.clear;
    }
}
