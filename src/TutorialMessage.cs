/*
 * Popup for one tutorial message. Initialize sets the localized term, then places and sizes the
 * rect by mapping the message's world-space corner and size to the screen through the main camera.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class TutorialMessage : MonoBehaviour
{
    public float openTime;
    public float closeTime;
    
    [Header("References")]
    public Localize text;

    public LayoutElement layoutElement;
    public Image profileImage;
    
    LayoutGroup _layoutGroup;
    RectTransform _rectTransform;
    
    void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();
        // References are cached in Awake, which Instantiate runs before TutorialManager calls
        // Initialize.
        _layoutGroup = GetComponent<LayoutGroup>();    
    }
    
    public void Initialize(TutorialMessageSO message)
    {
        text.SetTerm(message.text);
        _rectTransform.position = CameraManager.instance.cam.WorldToScreenPoint(message.cornerMin);
        // The size is converted as an offset from the world origin's screen point, then divided by
        // the canvas scale. Example: 200 screen pixels at a lossyScale.x of 2 gives a sizeDelta of
        // 100.
        _rectTransform.sizeDelta = (RectTransformUtility.WorldToScreenPoint(CameraManager.instance.cam, message.size) -
                                   RectTransformUtility.WorldToScreenPoint(CameraManager.instance.cam, Vector2.zero)) / transform.lossyScale.x;
    }

    public void Close()
    {
        Destroy(gameObject);
    }
}
