/*
 * An echelon for the settings screen whose panel slides vertically with the menu transition.
 * Activating it plays a sound and sends a settings analytics event.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class SettingsEchelon : Echelon
{
  [Header("References")]
  public RectTransform panelTransform;
  public float disappearY;
  
  private Vector2 _startPosition;

  private void Awake()
  {
    _startPosition = panelTransform.anchoredPosition;
  }

  private void Start()
  {
  }

  public override void SetTransition(float newTransition)
  {
    base.SetTransition(newTransition);
    
    var anchoredPosition = panelTransform.anchoredPosition;
    // A transition of 0 keeps the start y, and ±1 reaches disappearY; 0.5 lands halfway. Lerp
    // clamps values beyond 1 to disappearY.
    anchoredPosition.y = Mathf.Lerp(_startPosition.y, disappearY, Mathf.Abs(newTransition));
    panelTransform.anchoredPosition = anchoredPosition;
  }

  public override void Activate(bool setActive)
  {
    base.Activate(setActive);

    // isActive is the base class state, read after base.Activate has run.
    if (isActive)
    {
      Audio.Event("ui_select_options");
      AnalyticsManager.instance.ScreenEvent("settings");
    }
  }

  private IEnumerator AppearCr()
  {
    panelTransform.DOAnchorPosY(_startPosition.y, 0.4f).SetEase(Ease.OutBack);
    yield return null;
  }

  private IEnumerator DisappearCr()
  {
    panelTransform.DOAnchorPosY(disappearY, 0.4f).SetEase(Ease.InBack);
    yield return null;
  }
}
