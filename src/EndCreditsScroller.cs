/*
 * Runs the end-credits sequence as one Start coroutine. It scrolls the credits up until they leave
 * the viewport, then waits. With the damp audio state on, it swaps the thanks image to the ghost
 * sprite with a shake, punch and sound. It waits again, turns damp off and calls
 * inSceneEnd.HitBottom.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

using DG.Tweening;

public class EndCreditsScroller : MonoBehaviour
{
  public float scrollSpeed;
  public float fastScrollSpeed;
  public float waitBeforeGhost;
  public float waitAfterGhost;
  public Sprite thanksSpriteGhost;

  public RectTransform endCreditsTransform;
  public RectTransform viewportTransform;

  public InSceneEnd inSceneEnd;

  public Image thanksForPlayingImage;

  private IEnumerator Start()
  {
    yield return Scrolling();
    yield return new WaitForSeconds(waitBeforeGhost);
    Audio.State("state_damp", "true");

    thanksForPlayingImage.sprite = thanksSpriteGhost;
    thanksForPlayingImage.transform.DOShakePosition(0.4f, 10f, 20);
    thanksForPlayingImage.transform.DOPunchScale(0.1f * Vector3.one, 0.2f);
    
    Audio.Event("ui_challenge");
    
    yield return new WaitForSeconds(waitAfterGhost);
    Audio.State("state_damp", "false");
    
    inSceneEnd.HitBottom();
  }

  private IEnumerator Scrolling()
  {
    // Scrolling stops once anchored y reaches viewport height plus credits height. For example,
    // 1920 + 3000 = 4920, about 49 s at speed 100. Holding a mouse button, touch or any key
    // switches to fastScrollSpeed.
    while (endCreditsTransform.anchoredPosition.y < viewportTransform.rect.height + endCreditsTransform.rect.height)
    {
      var isTouchingScreen = Input.GetMouseButton(0) || Input.touchCount > 0 || Input.anyKey;
      endCreditsTransform.anchoredPosition += Vector2.up * (isTouchingScreen ? fastScrollSpeed : scrollSpeed) * Time.deltaTime;

      yield return null;
    }
  }
}
