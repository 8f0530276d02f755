/*
 * An echelon for the stats screen. On activation it tweens individualArea open or closed; when
 * opening, it also sends an analytics event, plays a sound and punches.
 */
using DG.Tweening;
using UnityEngine;

public class StatsEchelon : Echelon
{
  public RectTransform individualArea;

  private void Awake()
  {
    // individualArea starts closed with anchorMin y at 1. Activate tweens it to 0 or back to 1
    // over 0.15 s.
    individualArea.anchorMin = new Vector2(0f, 1f);
  }

  public override void Activate(bool setActive)
  {
    base.Activate(setActive);
    individualArea.DOAnchorMin(new Vector2(0f, setActive ? 0 : 1f), 0.15f);

    if (setActive)
    {
      AnalyticsManager.instance.ScreenEvent("stats");
      Audio.Event("ui_select_progress");
      transform.DOPunchScale(new Vector3(-0.03f, 0.03f), 0.2f);
    }
  }
}
