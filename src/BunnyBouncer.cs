/*
 * Loops a squash to 0.9 × 1.1 scale over 0.4 s, then back to normal scale in 0.2 s.
 */
using UnityEngine;
using DG.Tweening;

public class BunnyBouncer : MonoBehaviour
{
  private Sequence _sequence;

  private void Start()
  {
    _sequence = DOTween.Sequence();
    _sequence.Append(transform.DOScale(new Vector3(0.9f, 1.1f, 1f), 0.4f));
    _sequence.Append(transform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.2f));
    _sequence.SetLoops(-1);
    _sequence.Play();
  }
}
