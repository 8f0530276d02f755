/*
 * A level button hidden unless Valentines levels are enabled. Each time it is enabled, it shows
 * itself as locked or unlocked.
 */
using UnityEngine;
using UnityEngine.UI;

public class ValentinesLevelButton : MonoBehaviour
{
  public Button button;
  public Image heartImage;
  public Image lockImage;

  private void Awake()
  {
    if (!FeaturesManager.instance.enableValentinesLevels)
    {
      gameObject.SetActive(false);
    }
  }

  private void OnEnable()
  {
    // Unlocks at 16 or more levels completed in world 1, or in developer mode. While locked, the
    // button cannot be clicked.
    if (ProgressLoaderSaver.GetWorldProgress(1).levelsCompleted > 15 || DeveloperMode.isDevMode)
    {
      heartImage.enabled = true;
      lockImage.gameObject.SetActive(false);
      button.interactable = true;
    }
    else
    {
      heartImage.enabled = false;
      lockImage.gameObject.SetActive(true);
      button.interactable = false;
    }
  }
}
