/*
 * Makes the button pulse in scale between 1.05 and 0.95, 0.3 s each way, looping forever while
 * enabled. A new sequence is built on each enable and killed on disable.
 */
using DG.Tweening;
using UnityEngine;

public class ReminderOkButton : MonoBehaviour
{
    Sequence _sequence;
    void OnEnable()
    {
        _sequence = DOTween.Sequence();
        _sequence.Append(transform.DOScale(1.05f, 0.3f)).SetEase(Ease.InOutSine);
        _sequence.Append(transform.DOScale(0.95f, 0.3f)).SetEase(Ease.InOutSine);
        _sequence.SetLoops(-1);
        _sequence.Play();
    }

    void OnDisable()
    {
        _sequence.Kill();
    }
}
