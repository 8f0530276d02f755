/*
 * Keeps the game area and its side borders only on screens wider than the camera's widescreen
 * aspect, and deactivates itself otherwise.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class WidescreenGameArea : MonoBehaviour
{
    public UnityEngine.UI.Image borderLeft;
    public UnityEngine.UI.Image borderRight;
    
    private RectTransform _rectTransform;

    void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();
        
    }

    void Start()
    {
        // The float cast avoids integer division; 1920 by 1080 gives about 1.78.
        float aspectRatio = (float) Screen.width / Screen.height;

        if (aspectRatio <= CameraManager.instance.widescreenAspect)
        {
            gameObject.SetActive(false);
        }
        else
        {
            borderLeft.enabled = true;
            borderRight.enabled = true;
        }
    }
}
