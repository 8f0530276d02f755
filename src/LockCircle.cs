/*
 * Wanders the lock sprite around its parent at a constant speed. It steers back toward the local
 * origin whenever it goes past moveRadius. It also emits lock-coloured particles at a fixed
 * interval and takes on the lock colour when its section becomes ready.
 */
using UnityEngine;

public class LockCircle : MonoBehaviour
{
    [Header("Movement")]
    public float startSpeed;
    public float angleChange;
    public float moveRadius;

    [Header("Concerning Particles")]
    public float particleFreq;
    public float emissionDiameter;

    [Header("References")]
    public SpriteRenderer spriteRenderer;
    public SBlock sBlock;

    Vector2 _velocity;
    float _particleTimer;

    void Awake()
    {
        sBlock.OnSectionReady += HandleSectionReady;
    }

    void Start()
    {
        // Picks a random starting direction. normalized keeps the speed at exactly startSpeed.
        _velocity = Random.insideUnitCircle.normalized * startSpeed;
    }

    void HandleSectionReady()
    {
        spriteRenderer.color = ColorManager.instance.GetCurrentColor("lock");
    }

    void Update()
    {
        if (transform.localPosition.magnitude > moveRadius)
        {
            // Aims back at the origin, rotated by 0 to angleChange degrees, always in the same
            // direction. Example: localPosition (2,0) with moveRadius 1.5 gives a heading of
            // (-1,0) turned by up to angleChange, times startSpeed.
            _velocity = (Quaternion.AngleAxis(Random.value * angleChange, Vector3.forward) * -transform.localPosition).normalized * startSpeed;
        }
        transform.Translate(_velocity * Time.deltaTime);

        _particleTimer += Time.deltaTime;
        if (_particleTimer > particleFreq)
        {
            LockParticles.instance.Emit(1,
                (Vector2) transform.position + Random.insideUnitCircle * emissionDiameter,
                ColorManager.instance.GetCurrentColor("lock"));
            _particleTimer = 0f;
        }         
    }
}
