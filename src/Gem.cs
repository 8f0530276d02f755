/*
 * Runs a collectible gem that is numbered per section, styled by whether its slot is already
 * collected, and picked up once by the Bubble. On realign, the early handler clears a shared
 * static counter and each gem then takes the next number, so ids follow the order of the realign
 * calls. Reset and realign redraw the gem. A Bubble-tagged trigger hit reports the id through
 * OnPickup and hides the gem.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class Gem : MonoBehaviour {
    public static Action<int> OnPickup;
    
    public Color collectedColor;

    public float collectedScale;

    public Color particleColor;
    
    [Header("References")]
    public GameObject theGem;

    public SpriteRenderer[] renderersToColor;
    
    private SBlock _sBlock;
   
    private int _myId;
    private bool _hasBeenPickedUp;


    /// <summary>
    /// Static, so all gems share one counter.
    /// </summary>
    static int _idGenerator = 0;
    
    void Awake() {
        _sBlock = GetComponent<SBlock>();
        _sBlock.OnSectionRealignEarly += HandleSectionRealignEarly;
        _sBlock.OnSectionRealign += HandleSectionRealign;
        _sBlock.OnSectionReset   += HandleReset;
    }

    void HandleSectionRealignEarly() {
        _idGenerator = 0;
    }

    void HandleSectionRealign() {
        _myId = _idGenerator;
        _idGenerator++;
        UpdateShow();
    }

    void HandleReset() {
        UpdateShow();
    }

    void UpdateShow() {
        theGem.transform.DOKill();
        theGem.transform.localScale = Vector3.one;
        _hasBeenPickedUp            = false;
        {
            theGem.SetActive(true);

            // With exactly three stored flags, a false entry at this id shows the gem white at
            // full size. Otherwise it gets the collected colour and scale.
            if (CurrentLevel.currentStats.gems.Length == 3) {
                if (!CurrentLevel.currentStats.gems[_myId]) {
                    foreach (var r in renderersToColor) {
                        r.color = Color.white;
                    }

                    transform.localScale = Vector3.one;
                    return;
                }
            }
            foreach (var r in renderersToColor) {
                r.color = collectedColor;
            }
            transform.localScale = collectedScale * Vector3.one;

        }
    }

    private void OnTriggerEnter2D(Collider2D col) {
        // Blocks repeat pickups until the next reset or realign clears the flag.
        if (_hasBeenPickedUp) {
            return;
        }

        if (col.CompareTag("Bubble")) {
            OnPickup?.Invoke(_myId);
            theGem.SetActive(false);
            ParticleManager.instance.Emit(10, transform.position, particleColor);
            Audio.Event("heart_collect");
            HapticsManager.instance.Haptic(MyHapticTypes.LightImpact);
            _hasBeenPickedUp = true;
        }
    }
}
