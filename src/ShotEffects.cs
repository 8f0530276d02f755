/*
 * Fades a canvas group toward ShotTimeManager's current reverse time scale every frame, using
 * lerpSpeed as a fixed per-frame fraction.
 */
using UnityEngine;

public class ShotEffects : MonoBehaviour
{
    public float effectIntensity;
    public float lerpSpeed;
    public CanvasGroup canvasGroup;

    // Update is called once per frame
    void Update()
    {
        canvasGroup.alpha = Mathf.Lerp(canvasGroup.alpha, ShotTimeManager.instance.currentReverseTimeScale, lerpSpeed);
    }
}
