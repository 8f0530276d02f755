/*
 * Menu echelon for the credits screen that pops a splash image in and out. OnEnable resets the
 * splash to zero scale. Activating grows it to full size over 0.4 s with an overshooting ease,
 * logs a credits screen event and plays a sound. Deactivating shrinks it back to zero with an
 * accelerating ease.
 */
using System.Collections;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class CreditsEchelon : Echelon
{
    [Header("References")]
    public Image splashImage;

    protected override void OnEnable()
    {
        base.OnEnable();
        splashImage.transform.localScale = Vector3.zero;
    }

    public override void SetTransition(float newTransition)
    {
        base.SetTransition(newTransition);
    }

    public override void Activate(bool setActive)
    {
        base.Activate(setActive);
        if (isActive)
        {
            AnalyticsManager.instance.ScreenEvent("credits");
            Audio.Event("ui_select_credits");
            StartCoroutine(AppearCr());
        }
        else
        {
            StartCoroutine(DisappearCr());
        }
    }

    IEnumerator AppearCr()
    {
        splashImage.transform
            .DOScale(Vector3.one, 0.4f)
            .SetEase(Ease.OutBack)
            .WaitForCompletion();
        yield return null;
    }

    IEnumerator DisappearCr()
    {
        splashImage.transform
            .DOScale(Vector3.zero, 0.4f)
            .SetEase(Ease.InExpo)
            .WaitForCompletion();
        yield return null;
    }
}
