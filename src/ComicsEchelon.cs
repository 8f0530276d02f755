/*
 * Menu echelon for the comics screen, shown as a book that grows and then opens. Start waits one
 * frame, then snaps the book to hideScale in its closed state. Activate lets the base class update
 * isActive and then runs AppearCr or DisappearCr. Appearing scales the book to full size, waits
 * openDuration, then swaps the closed book for the open one. Disappearing closes the book, waits
 * for a short punch tween and shrinks it back to hideScale.
 */
using System.Collections;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class ComicsEchelon : Echelon
{
    public float openDuration;
    public float hideScale;

    [Header("References")]
    public GameObject bookOpen;

    public GameObject bookClosed;

    IEnumerator Start()
    {
        yield return null;
        // A zero-duration tween applies the hidden scale immediately.
        transform.DOScale(Vector3.one * hideScale, 0);
        bookClosed.SetActive(true);
        bookOpen.SetActive(false);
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
            AnalyticsManager.instance.ScreenEvent("comic");
            StartCoroutine(AppearCr());
        }
        else
        {
            StartCoroutine(DisappearCr());
        }
    }

    IEnumerator AppearCr()
    {
        transform
            .DOScale(Vector3.one, 0.2f)
            .SetEase(Ease.OutBack);
        // Uses real time, so the wait is not affected by Time.timeScale.
        yield return new WaitForSecondsRealtime(openDuration);

        bookClosed.SetActive(false);
        Audio.Event("ui_select_comics");
        bookOpen.SetActive(true);
        bookOpen.transform.DOPunchScale(Vector3.one * 0.05f, .2f, 10);
        yield return null;
    }

    IEnumerator DisappearCr()
    {
        bookClosed.SetActive(true);
        bookOpen.SetActive(false);
        yield return bookOpen.transform.DOPunchScale(-Vector3.one * 0.05f, .2f, 10)
            .WaitForCompletion();
        transform
            .DOScale(Vector3.one * hideScale, 0.4f)
            .SetEase(Ease.InExpo);
        yield return null;
    }
}
