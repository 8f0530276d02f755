/*
 * Remembers the current start point and, after a scaled delay of respawnTime, asks it to spit out
 * the bubble once its animation finishes. Without a start point it only logs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BubbleSpawnController : MonoBehaviour
{
    public static BubbleSpawnController instance;

    public SpitkisserController currentStartPosition { get; private set; }
    public float respawnTime;

    private void Awake() {
        instance = this;
    }

    public void SetStartPosition (SpitkisserController newStartPosition) {
        currentStartPosition = newStartPosition;
    }

    public void ScheduleRespawn() {
        StartCoroutine(ScheduleRespawnCr());
    }

    private IEnumerator ScheduleRespawnCr() {
        // Scaled seconds, so paused time delays the respawn.
        yield return new WaitForSeconds(respawnTime);

        Spawn();
    }

    private void Spawn () {
        if (!currentStartPosition) {
            Debug.Log ("Missing start position for spawn");
            return;
        }

        currentStartPosition.SpitWhenDoneWithAnimation();
    }
}
