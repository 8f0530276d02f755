/*
 * Shows the block's enemy only in challenge play, checking on Awake, section reset and realign.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class EnemyBlock : MonoBehaviour {
    [Header("References")]
    public GameObject theEnemy;

    private SBlock _sBlock;

    void Awake() {
        _sBlock              =  GetComponent<SBlock>();
        _sBlock.OnSectionReset += HandleReset;
        _sBlock.OnSectionRealign += HandleSectionRealign;
        UpdateVisible();
    }

    void HandleReset() {
        UpdateVisible();
    }

    private void HandleSectionRealign() {
        UpdateVisible();
    }

    private void UpdateVisible() {
        // Any other play type hides the enemy, so the same block serves both modes.
        if (CurrentLevel.playType == PlayType.challenge) {
            theEnemy.SetActive(true);
        }
        else {
           theEnemy.SetActive(false);
        }
    }
}
