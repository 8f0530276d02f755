/*
 * Grows a child projectile at the cannon and fires it on a timer counted in ShotTimeManager time.
 * Once startNextShotTime has passed, Update holds the projectile in place and enlarges it. Past
 * shootTime it moves the projectile to the spawn point, launches it with an impulse, and plays
 * sound, recoil, squash, particles and a spark flicker. Reset, hooked to the parent SBlock's
 * section reset while the cannon is enabled, hides the projectile and sparks and restarts the
 * timer.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;

public class Cannon : MonoBehaviour {
    public float             shootTime;
    public float             shootForce;
    public TimeScaleResponse timeScaleResponse;

    [Header("Animations")]
    public float recoilAmount;
    public float recoilDuration;
    public float shootSquashAmountX;
    public float shootSquashAmountY;
    public float shootSquashDuration;

    [Header("References")]
    public Projectile projectileInChild;
    public Transform projectileSpawn;
    public Animator animator;
    public SpriteRenderer[] sparks;

    private float _timeSinceLastShot;
    private Rigidbody2D _projectileRigidbody;
    private SBlock _sBlock;

    public           float startNextShotTime = 0.1f;
    public           float maxGrowSize       = 0.7f;

    void Awake() {
        _projectileRigidbody = projectileInChild.GetComponent<Rigidbody2D>();
        _sBlock = GetComponentInParent<SBlock>();
    }

    private void OnEnable() {
        _sBlock.OnSectionReset += Reset;
        // Calling Reset on enable as well starts each activation with a zeroed timer and hidden
        // projectile.
        Reset();
    }

    private void OnDisable() {
        _sBlock.OnSectionReset -= Reset;
    }

    private void Reset() {
        sparks[0].color = Color.clear;
        sparks[1].color = Color.clear;
        _timeSinceLastShot = 0;
        _projectileRigidbody.gameObject.SetActive(false);
        animator.Play("idle");
    }

    // Update is called once per frame
    void Update() {
        if (_timeSinceLastShot > startNextShotTime) {
             // While growing, the projectile is held at the cannon with zero velocity every frame,
             // so physics cannot carry it off.
             _projectileRigidbody.transform.position = transform.position;
            _projectileRigidbody.gameObject.SetActive(true);
            _projectileRigidbody.velocity = Vector2.zero;
            // Scale rises linearly with the elapsed time. With shootTime 1 and maxGrowSize 0.7, it
            // is 0.35 at 0.5 s and nears 0.7 just before firing.
            _projectileRigidbody.transform.localScale = Vector3.one * maxGrowSize * _timeSinceLastShot / shootTime;
        }
        
        _timeSinceLastShot += ShotTimeManager.instance.GetDeltaTime(timeScaleResponse);

        if (_timeSinceLastShot > shootTime) {
            _projectileRigidbody.transform.position = projectileSpawn.position;
            _projectileRigidbody.transform.localScale = Vector3.one;
            StartCoroutine(ShootCr());
            animator.Play("shoot");

            Audio.Event("e_spit_fire");
     
            
            
            
            animator.transform.DOPunchPosition(Vector2.down * recoilAmount, recoilDuration);
            animator.transform.DOPunchScale(new Vector2(shootSquashAmountX, shootSquashAmountY), shootSquashDuration);
            
            _projectileRigidbody.AddForce(transform.up * shootForce, ForceMode2D.Impulse);
            ParticleManager.instance.Emit(10, projectileSpawn.position);

            // After firing, the projectile flies freely until the timer passes startNextShotTime,
            // then it is pulled back to grow again.
            _timeSinceLastShot = 0f;
            
            
            projectileInChild.Fire();
        }
    }

    /// <summary>
    /// Shows the sparks black, then white, for two frames each, then hides them.
    /// </summary>
    IEnumerator ShootCr() {
        sparks[0].color = Color.black;
        sparks[1].color = Color.black;
        yield return null;
        yield return null;
        sparks[0].color = Color.white;
        sparks[1].color = Color.white;
        yield return null;
        yield return null;
        sparks[0].color = Color.clear;
        sparks[1].color = Color.clear;
    }
}
