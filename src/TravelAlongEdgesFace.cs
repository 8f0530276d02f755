/*
 * Loops a squash-and-stretch while enabled and stays upright each frame. It sits offset from its
 * parent along `movingChild`'s right axis by `lookFactor`.
 */
using DG.Tweening;
using UnityEngine;

public class TravelAlongEdgesFace : MonoBehaviour
{
    public float lookFactor;
    
    [Header("References")]
    public TravelAlongEdges travelAlongEdges;

    private Sequence _sequence;

    private void OnEnable()
    {
        _sequence = DOTween.Sequence();
        
        _sequence.Append(transform.DOScale(new Vector3(0.9f, 1.1f, 1), 0.4f));
        
        _sequence.Append(transform.DOScale(new Vector3(1, 1, 1), 0.2f));

        // A loop count of -1 repeats forever: 0.4 s to (0.9, 1.1), then 0.2 s back. `OnDisable`
        // kills it.
        _sequence.SetLoops(-1);
        _sequence.Play();
    }

    private void OnDisable()
    {
        _sequence.Kill();
    }

    private void LateUpdate()
    {
        transform.up = Vector2.up;
        transform.position = transform.parent.position + travelAlongEdges.movingChild.right * lookFactor;
    }
}
