/*
 * Drives a chasing enemy that appears when the Bubble spawns and is parked at local 9999 when the
 * Bubble dies or a level is about to be won. FixedUpdate bounces its heading off avoided surfaces
 * and steers it toward the Bubble while the Bubble is alive. It also plays a sound after the enemy
 * has stayed close long enough, and moves it by ShotTimeManager's scaled time. Despawning turns
 * the trail into black particles.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Enemy : MonoBehaviour {
    public float             speed;
    public float             lerpSpeed;
    public float             lookStart;
    public float             lookDistance;
    public LayerMask         avoidLayer;
    public TimeScaleResponse timeScaleResponse;
    public float             screamDistance;
    public float             screamTime;

    private Vector2       _direction;
    private SBlock       _sBlock;
    private TrailRenderer _trailRenderer;
    private float          _timeCloseToSpit;

    private Vector3[] _positions = new Vector3[100];

    /// <summary>
    /// Fully transparent gradient, swapped in for one frame on spawn so the jump back from the
    /// parked position draws no trail.
    /// </summary>
    private Gradient _clearGradient = new Gradient() {
            alphaKeys = new GradientAlphaKey[] {
                    new GradientAlphaKey(0, 0),
                    new GradientAlphaKey(0, 1),
            },
    };

    void Awake() {
        _sBlock = transform.parent.GetComponent<SBlock>();
        transform.localPosition = Vector3.one * 9999;
        _trailRenderer = GetComponent<TrailRenderer>();
    }

    private void OnEnable() {
        Bubble.OnDie   += DespawnMe;
        Bubble.OnSpawn += SpawnMe;
        WinZone.OnPreWinLevel += DespawnMe;
    }

    private void OnDisable() {
        Bubble.OnDie   -= DespawnMe;
        Bubble.OnSpawn -= SpawnMe;
        WinZone.OnPreWinLevel -= DespawnMe;
    }

    private void SpawnMe() {
        transform.localPosition = Vector3.zero;
        _direction              = Vector2.zero;
        Audio.Event("e_ghost_spawn");
        _trailRenderer.Clear();
        LonelynessParticles.instance.Emit(5, transform.position, Color.black);
        StartCoroutine(SpawnCr());
    }

    IEnumerator SpawnCr() {
        var cg = _trailRenderer.colorGradient;

        _trailRenderer.colorGradient = _clearGradient;
        yield return null;
        _trailRenderer.Clear();
        _trailRenderer.colorGradient = cg;
    }

    private void DespawnMe() {
        transform.localPosition = Vector3.one * 9999;
        _direction              = Vector2.zero;
        if (_trailRenderer.positionCount > _positions.Length) {
            // Ten spare slots avoid growing the buffer again for slightly longer trails.
            _positions = new Vector3[_trailRenderer.positionCount + 10];
        }
        _trailRenderer.GetPositions(_positions);
        
        // Every second trail point emits a particle; for example, 20 points give 10 particles.
        for (int i = 0; i < _trailRenderer.positionCount; i+=2) {
            LonelynessParticles.instance.Emit(1, _positions[i], Color.black);
        }

        LonelynessParticles.instance.Emit(1, transform.position, Color.black);

        _trailRenderer.Clear();
    }

    void FixedUpdate() {
        if (Bubble.instance.isHidden) {
            return;
        }

        var hit = Physics2D.Raycast(transform.position + (Vector3)_direction.normalized * lookStart, _direction, lookDistance, avoidLayer);
        if (hit) {
            // Mirrors the heading about the hit normal, so the enemy bounces off avoided layers.
            _direction = Vector2.Reflect(_direction, hit.normal);
        }

        Vector2 direction = _direction;
        if (!Bubble.instance.isDead) {
            // The raw offset to the Bubble is blended into the heading below. Only the normalized
            // result moves the enemy, so distance affects turning weight but not speed.
            direction = (Bubble.instance.transform.position - transform.position);
            float distance = direction.magnitude; 
            if (distance < screamDistance) {
                // Inside FixedUpdate, Time.deltaTime is the fixed step, not ShotTimeManager's
                // scaled time.
                _timeCloseToSpit += Time.deltaTime;
                if (_timeCloseToSpit > screamTime) {
                    _timeCloseToSpit = 0;
                    Audio.Event("e_ghost_close");
                }
            }
            else {
                // Setting it high makes the first fixed step back within screamDistance exceed
                // screamTime, so the sound plays at once when screamTime is below 99.
                _timeCloseToSpit = 99;
            }

        }

        _direction = Vector2.Lerp(_direction, direction, lerpSpeed);
        var       dt                = ShotTimeManager.instance.GetDeltaTime(timeScaleResponse);
        // Any scaled step above 0.1 s is replaced with 0.01 s, so a large time jump moves the
        // enemy only a little.
        if (dt > 0.1f) {
            dt = 0.01f;
        }
        transform.Translate(_direction.normalized * speed * dt);
    }
}
