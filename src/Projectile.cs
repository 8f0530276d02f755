/*
 * Makes a spit projectile that stretches with its speed while flying and squashes when fired. It
 * remembers its velocity each physics step. On its first collision it sets the Wwise surface
 * switch from the tag of what it hit, plays the hit event, bursts particles along its incoming
 * path and deactivates itself.
 */
using DG.Tweening;
using UnityEngine;

public class Projectile : MonoBehaviour
{
    public float airVelocityStretchX;
    public float airVelocityStretchY;
    public float jumpSquashAmountX;
    public float jumpSquashAmountY;
    public float jumpSquashDuration;
    public float particleSpeed;
    public float particleSpread;

    [Header("References")]
    public SpriteRenderer spriteRenderer;

    Rigidbody2D _rigidbody;
    Collider2D _collider;
    Vector2 _velocityBeforeCollision;

    void Awake()
    {
        _rigidbody = GetComponent<Rigidbody2D>();
        _collider = GetComponent<Collider2D>();
        // The projectile starts inactive until a shooter activates and fires it.
        gameObject.SetActive(false);
    }

    void Update()
    {
        // The collider is on only while there is any velocity. Example: velocity (0,0) gives a sum
        // of 0, so the collider is off.
        _collider.enabled = Mathf.Abs(_rigidbody.velocity.x) + Mathf.Abs(_rigidbody.velocity.y) > 0f;
        var targetScale = Vector3.one;
        // Speed stretch is skipped while a tween targets the sprite's transform. The target then
        // stays at one.
        if (!DOTween.IsTweening(spriteRenderer.transform))
        {
            float velocity = _rigidbody.velocity.magnitude;
            targetScale = new Vector3(1f + airVelocityStretchX * velocity, 1f + airVelocityStretchY * velocity, 1f);
        }
        // Each frame covers half the remaining gap. Example: a scale of 1 with a target of 2 goes
        // 1.5, then 1.75, and so on, so the smoothing depends on frame rate.
        spriteRenderer.transform.localScale = Vector3.Lerp(spriteRenderer.transform.localScale, targetScale, 0.5f);
    }

    void FixedUpdate()
    {
        // Stored every physics step because velocity read inside OnCollisionEnter2D already
        // includes the collision response.
        _velocityBeforeCollision = _rigidbody.velocity;
    }

    public void Fire()
    {
        // Points local up along the travel direction, so the Y stretch lies along the flight path.
        transform.up = _rigidbody.velocity;
        spriteRenderer.transform.DOPunchScale(new Vector3(jumpSquashAmountX, jumpSquashAmountY, 0f), jumpSquashDuration, 10, 1f);
    }

    void OnCollisionEnter2D(Collision2D col)
    {
        switch (col.gameObject.tag)
        {
            case "Bubble":
                // The surface switch is set before the hit event is posted, so the event plays the
                // matching surface variant.
                Audio.Switch("switch_surface", "spit", gameObject);
                break;
            default:
                Audio.Switch("switch_surface", "wall", gameObject);
                break;
        }
        Audio.Event("e_spit_fire_hit", gameObject);
        BubbleParticles.instance.Emit(10, (Vector2) transform.position,
            Quaternion.LookRotation(Vector3.forward, _velocityBeforeCollision).eulerAngles, particleSpeed, particleSpread);
        _collider.enabled = false;
        gameObject.SetActive(false);
    }
}
