/*
 * Fills one world's stats card from a WorldProgress value. Init stores the value and draws the
 * card. Redraw runs again on every localization event while the card is enabled. Click only plays
 * a punch and a sound.
 */
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class StatsCard : MonoBehaviour
{
  public Sprite superGemSprite;
  
  [Header("References")]
  public Text timeText;
  public Text realtimeText;
  public Text jumpText;
  public Text gemsText;
  public Text challengeText;
  public Image organImage;
  public GameObject challengeArea;
  public Image gemImage;

  private ProgressLoaderSaver.WorldProgress _worldProgress;
  
  public void Init(ProgressLoaderSaver.WorldProgress worldProgress)
  {
    _worldProgress = worldProgress;
    Redraw();
  }

  private void Redraw()
  {
    // The gem total counts 3 × 2 per level, so a 10-level world shows, for example, 14/60.
    // Challenges count one per level.
    gemsText.text = string.Format("{0}/{1}", _worldProgress.gems, _worldProgress.levelsInWorld * 3 * 2);
    challengeText.text = string.Format("{0}/{1}", _worldProgress.challengesCompleted, _worldProgress.levelsInWorld);
    timeText.text = TimerManager.TimeToStringLong(_worldProgress.totalTime);
    realtimeText.text = TimerManager.TimeToStringLong(_worldProgress.totalRealtime);
    jumpText.text = string.Format("{0}", _worldProgress.totalJumps);
    organImage.sprite = ColorManager.instance.GetSprite("iconStats", _worldProgress.worldNum);

    challengeArea.SetActive(FeaturesManager.instance.enableChallengeMode);

    // For 10 levels, 20 or more super gems switch to superGemSprite; below that, the current
    // sprite is left unchanged.
    if (_worldProgress.superGems >= _worldProgress.levelsInWorld * 2)
    {
      gemImage.sprite = superGemSprite;
    }
  }

  private void OnEnable()
  {
    LocalizationManager.OnLocalizeEvent += Redraw;
  }

  private void OnDisable()
  {
    LocalizationManager.OnLocalizeEvent -= Redraw;
  }

  public void Click()
  {
    organImage.transform.DOPunchScale(Vector3.one * 0.2f, 0.1f);
    Audio.Event("ui_var_interact");
  }
}
