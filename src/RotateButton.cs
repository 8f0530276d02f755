/*
 * Rotates this UI element to match the editor's block rotation, listening only while enabled.
 */
using UnityEngine;

public class RotateButton : MonoBehaviour
{
    private void OnEnable()
    {
        LevelEditor.OnRotate += HandleRotate;
    }

    private void OnDisable()
    {
        LevelEditor.OnRotate -= HandleRotate;
    }

    void HandleRotate(float angle)
    {
        // Rotate UI
        transform.eulerAngles = Vector3.forward * angle;
    }
}
