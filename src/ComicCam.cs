/*
 * Zooms the comic camera. ZoomIn restores the default field of view captured in Awake, then tweens
 * toward position and narrows to endZoomSize, returning a handle that completes with the
 * field-of-view tween. ZoomOut jumps to endZoomSize and eases back to the default.
 */
using DG.Tweening;
using UnityEngine;

public class ComicCam : MonoBehaviour
{
    [Header("Properties")]
    public float endZoomSize;
    public float zoomOutTime = 2f;
    public float zoomInTime = 1.5f;
    public float zoomInMoveTime = 1f;
    public float zoomInZPosition = -20f;

    public AnimationCurve zoomOutAnimation;
    public AnimationCurve zoomInAnimation;
    
    public Camera cam;
    private float _defaultFov;

    private void Awake()
    {
        _defaultFov = cam.fieldOfView;
    }

    public YieldInstruction ZoomIn(Vector2 position)
    {
        cam.fieldOfView = _defaultFov;
        
        transform.DOMove(new Vector3(position.x, position.y, transform.position.z), zoomInMoveTime);
        // Depth and field of view share zoomOutTime and its curve, while the x-y move uses
        // zoomInMoveTime.
        transform.DOMoveZ(zoomInZPosition, zoomOutTime).SetEase(zoomOutAnimation);
        return cam.DOFieldOfView(endZoomSize, zoomOutTime).SetEase(zoomOutAnimation).WaitForCompletion();
    }

    public void ZoomOut()
    {
        cam.fieldOfView = endZoomSize;
        cam.DOFieldOfView(_defaultFov, zoomInTime).SetEase(zoomInAnimation);
    }
}
