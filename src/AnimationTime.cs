/*
 * Advances the sibling Animator each frame by ShotTimeManager's delta time for the chosen
 * time-scale response.
 */
using UnityEngine;

public class AnimationTime : MonoBehaviour {
    public TimeScaleResponse animationTimeScale;

    private Animator _animator;

    void Awake() {
        _animator = GetComponent<Animator>();
    }

    void Update() {
        _animator.Update(ShotTimeManager.instance.GetDeltaTime(animationTimeScale));
    }
}
