/*
 * Squashes on each traveler turn, then eases back to unit scale.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;

public class TravelerSpots : MonoBehaviour
{
    public float squishAmount;
    public float squishDuration;
    public float unSquishDuration;

    [Header("References")]
    public Traveler traveler;

    private Sequence _sequence;

    private void Awake()
    {
        traveler.OnTurn += HandleTurn;
    }

    private void HandleTurn(Vector2 direction)
    {
        // An axis of 1 maps to `+squishAmount` and an axis of 0 to `-squishAmount`. For example, a
        // turn to (1, 0) with amount 0.2 scales toward (1.2, 0.8).
        direction.x = (Mathf.Abs(direction.x) - 0.5f) * 2 * squishAmount;
        direction.y = (Mathf.Abs(direction.y) - 0.5f) * 2 * squishAmount;
        _sequence = DOTween.Sequence();
        _sequence.Append(transform.DOScale(Vector3.one + (Vector3) direction, squishDuration));
        _sequence.Append(transform.DOScale(new Vector3(1, 1, 1), unSquishDuration));
        _sequence.Play();
    }
}
