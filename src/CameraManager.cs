/*
 * Keeps one camera per scene in step with the game. Every LateUpdate puts it back at the position
 * recorded in Awake, or over the bubble in x and y, so any other code that moves the camera is
 * overwritten. Zooms run as unscaled coroutines, and a screenshot is taken only after the frame
 * has been drawn.
 */
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// The game camera: zooms its orthographic size, follows the bubble while doLockToBubble is set,
/// and writes screenshots at the end of the frame they are ordered in.
/// </summary>
public class CameraManager : MonoBehaviour
{
    public static CameraManager instance;

    public Camera cam;
    public float widescreenAspect = 0.75f;
    public float zoomTime = 0.3f;
    public bool doLockToBubble;

    public bool isZooming { get; private set; }

    /// <summary>
    /// Read from the camera in Awake; LateUpdate returns to it whenever doLockToBubble is off or no
    /// bubble exists.
    /// </summary>
    private Vector3 _homePosition;

    private void Awake()
    {
        instance = this;
        _homePosition = cam.transform.position;
    }

    private void LateUpdate()
    {
        var target = _homePosition;
        if (doLockToBubble && Bubble.instance)
        {
            var bubblePosition = Bubble.instance.transform.position;
            // Keeps the home z (for example -10), so the camera follows x and y but stays at its
            // depth.
            target = new Vector3(bubblePosition.x, bubblePosition.y, _homePosition.z);
        }
        cam.transform.position = target;
    }

    public void SetOrthographicSize(float size)
    {
        // Stopping every coroutine makes sure only one zoom runs; it also cancels a screenshot
        // that is still waiting for the end of its frame.
        StopAllCoroutines();
        StartCoroutine(ZoomCr(size));
    }

    private IEnumerator ZoomCr(float size)
    {
        isZooming = true;
        var startSize = cam.orthographicSize;
        // Uses unscaled time, so a zero timeScale does not halt the zoom. With zoomTime 0.3 and
        // steps of 0.1, the fractions are 0, 1/3 and 2/3, and then the size is set exactly after
        // the loop; a zoomTime of 0 or less skips the loop entirely.
        for (var t = 0f; t < zoomTime; t += Time.unscaledDeltaTime)
        {
            cam.orthographicSize = Mathf.Lerp(startSize, size, t / zoomTime);
            yield return null;
        }
        cam.orthographicSize = size;
        isZooming = false;
    }

    public void OrderScreenshot(string path, Rect rect)
    {
        StartCoroutine(ScreenshotCr(path, rect));
    }

    private IEnumerator ScreenshotCr(string path, Rect rect)
    {
        // Waits until the end of the frame so ReadPixels copies the finished frame; the width and
        // height of rect are truncated to whole pixels.
        yield return new WaitForEndOfFrame();
        var texture = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
        texture.ReadPixels(rect, 0, 0);
        texture.Apply();
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, texture.EncodeToPNG());
    }
}
