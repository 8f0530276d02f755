/*
 * Handles back navigation from Escape or either Rewired action on player 0. Click does nothing
 * while SceneLoader is busy; otherwise it plays a sound, punches the button's scale and asks
 * SceneLoader to go back.
 */
using DG.Tweening;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BackButton : MonoBehaviour
{
  public bool doTransition;
  public string clickOnButton;
  public string clickOnButton2;

  private Rewired.Player _player;

  private void Awake()
  {
    _player = ReInput.players.GetPlayer(0);
  }
  
  public void Click()
  {
    if (SceneLoader.instance.isWorking)
    {
      return;
    }
    
    Audio.Event("ui_back");
    transform.DOPunchScale(-0.07f * Vector3.one, 0.1f);
    SceneLoader.instance.Back(doTransition);
  }

  private void Update()
  {
    // The else-if chain allows at most one Click per frame, and an empty action name skips its
    // check.
    if(Input.GetKeyDown(KeyCode.Escape))
    {
      Click();
    }
    else if (clickOnButton != string.Empty && _player.GetButtonDown(clickOnButton))
    {
      Click();
    }
    else if (clickOnButton2 != string.Empty && _player.GetButtonDown(clickOnButton2))
    {
      Click();
    }
  }
}
