/*
 * Turns the collider off each frame while the object's world X scale is at or below threshold.
 */
using UnityEngine;

public class DisableColliderOnSmall : MonoBehaviour {
    private Collider2D _collider;

    public float threshold = 0.5f;

    private void Awake() {
        _collider = GetComponent<Collider2D>();
    }

    // Update is called once per frame
    void Update() {
        _collider.enabled = transform.lossyScale.x > threshold;
    }
}
