/*
 * Blinks a pair of eyes in step. Each Eye points at the other, and whichever Update runs first in
 * a frame advances the timers and states of both. Open periods last 0.3 to 3.3 seconds, and a
 * blink lasts 0.1 seconds.
 */
using UnityEngine;

public class Eye : MonoBehaviour
{
    public int frameCount;
    public Eye otherEye;
    bool blink;
    float blinkTime;
    public SpriteRenderer pupil;
    [HideInInspector] public SpriteRenderer spriteRenderer;

    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        // Stamping both frameCount fields makes the second eye skip the timer step, so time isn't
        // subtracted twice in one frame.
        if (frameCount != Time.frameCount)
        {
            frameCount = Time.frameCount;
            otherEye.frameCount = frameCount;
            blinkTime -= Time.deltaTime;
            otherEye.blinkTime -= Time.deltaTime;
            if (blinkTime < 0)
            {
                if (blink)
                {
                    blink = false;
                    otherEye.blink = false;
                    blinkTime = 0.3f + Random.value * 3f;
                    otherEye.blinkTime = 0.3f + Random.value * 3f;
                }
                else
                {
                    blink = true;
                    otherEye.blink = true;
                    blinkTime = 0.1f;
                    otherEye.blinkTime = 0.1f;
                }
            }
        }
        // Visibility follows this eye's flag for both eyes and both pupils. The flags are always
        // set together.
        spriteRenderer.enabled = !blink;
        otherEye.spriteRenderer.enabled = !blink;
        if (pupil)
        {
            pupil.enabled = !blink;
        }
        if (otherEye.pupil)
        {
            otherEye.pupil.enabled = !blink;
        }
    }
}
