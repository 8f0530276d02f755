/*
 * Click gives the lock image a 30-degree punch rotation and plays the locked sound.
 */
using DG.Tweening;
using UnityEngine;

public class StatsLock : MonoBehaviour
{
  public Transform lockImageTransform;

  public void Click()
  {
    lockImageTransform.DOPunchRotation(30f * Vector3.forward, 0.5f);
    Audio.Event("ui_lock_locked");
  }
}
