/*
 * Starts an endlessly looping scale punch on this transform when the object starts, using the
 * inspector's strength, duration, vibrato and elasticity.
 */
using DG.Tweening;
using UnityEngine;

public class ExtraSpitAnimation : MonoBehaviour {
    public int vibrato = 1;
    public float scalePunch = 0.1f;
    public float time = 0.6f;
    public float elasticity = 1f;

    private Sequence _sequence;
    
    void Start() {

        _sequence = DOTween.Sequence();
        
        _sequence.Append(transform.DOPunchScale(scalePunch * Vector3.one, time, vibrato, elasticity));
        _sequence.SetLoops(-1);
        _sequence.Play();
    }

   
}
