/*
 * On every enable, grows from zero to full scale after 0.2 s with overshoot.
 */
using DG.Tweening;
using UnityEngine;

public class WorldImage : MonoBehaviour {
    void OnEnable() {
        transform.localScale = Vector3.zero;
        transform.DOScale(Vector3.one, 0.3f).SetDelay(0.2f).SetEase(Ease.OutBack);
    }
}
