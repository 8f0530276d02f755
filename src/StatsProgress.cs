/*
 * Shows total save progress as an image fill, refreshed on enable and on each save-file change
 * while enabled.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class StatsProgress : MonoBehaviour
{
  [Header("References")]
  public Image statsImage;
  public Localize localize;

  private void OnEnable()
  {
    UpdateFill();
    ProgressLoaderSaver.OnChangeSaveFile += UpdateFill;
  }

  private void OnDisable()
  {
    ProgressLoaderSaver.OnChangeSaveFile -= UpdateFill;
  }

  private void UpdateFill()
  {
    var totalProgress = ProgressLoaderSaver.GetTotalProgress();
    statsImage.fillAmount = totalProgress.totalPercentage;
    // Switching Localize off and on reruns its disable and enable handling after the fill has
    // changed.
    localize.enabled = false;
    localize.enabled = true;
  }
}
