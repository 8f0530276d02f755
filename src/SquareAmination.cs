/*
 * Drives local scale and position from four curves sampled at _time / lifetime. The position
 * offset is rotated by the object's rotation and added to the local position captured on enable.
 * Once _time passes lifetime, the object is unparented and returned to SimplePool; the reset in
 * OnEnable lets a pooled object replay the animation.
 */
using UnityEngine;

public class SquareAmination : MonoBehaviour
{
    public AnimationCurve xScale;
    public AnimationCurve yScale;
    public AnimationCurve xPos;
    public AnimationCurve yPos;
    public float lifetime = 1;
    private float _time;

    private Vector3 _startPosition;

    private void OnEnable()
    {
        _startPosition = transform.localPosition;
        _time = 0f;
    }

    private void Update()
    {
        _time += Time.deltaTime;
        var scale = transform.localScale;
        scale.x = xScale.Evaluate(_time / lifetime);
        scale.y = yScale.Evaluate(_time / lifetime);
        transform.localScale = scale;

        var pos = new Vector3(xPos.Evaluate(_time / lifetime), yPos.Evaluate(_time / lifetime), 0f);
        pos = transform.rotation * pos;
        transform.localPosition = _startPosition + pos;

        if (_time > lifetime)
        {
            transform.SetParent(null);
            SimplePool.Despawn(gameObject);
        }
    }
}
