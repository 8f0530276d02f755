/*
 * A level button that exists only when FeaturesManager enables it. It unlocks after enough world 1
 * progress; clicks while locked shake the lock.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SonyLevelButton : MonoBehaviour
{
  public Button button;
  public Image heartImage;
  public Image lockImage;

  private void Awake()
  {
    if (!FeaturesManager.instance.showSonyLevel)
    {
      gameObject.SetActive(false);
    }
    else
    {
      button.onClick.AddListener(HandleClick);
    }
  }

  private void OnEnable()
  {
    // Unlocks at 16 or more levels completed in world 1. The button stays interactable either way,
    // so clicks while locked still reach HandleClick.
    if (ProgressLoaderSaver.GetWorldProgress(1).levelsCompleted > 15)
    {
      heartImage.enabled = true;
      lockImage.enabled = false;
      button.interactable = true;
    }
    else
    {
      heartImage.enabled = false;
      lockImage.enabled = true;
      button.interactable = true;
    }
  }

  private void HandleClick()
  {
    // Unlocked clicks do nothing in this handler.
    if (!lockImage.enabled) return;
    lockImage.transform.DOPunchRotation(30f * Vector3.forward, 0.5f);
    Audio.Event("ui_lock_locked");
  }
}
