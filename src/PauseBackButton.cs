/*
 * Closes the pause panel when clicked or when player 0 presses Start: it plays a sound and a press
 * bounce in unscaled time, waits for the panel's exit slide, then calls SceneLoader's Back.
 */
using System.Collections;
using DG.Tweening;
using Rewired;
using UnityEngine;

public class PauseBackButton : MonoBehaviour
{
    public PauseAnimation pauseAnimation;
    private Player _player;

    private void Awake()
    {
        _player = ReInput.players.GetPlayer(0);
    }

    public void Click()
    {
        StartCoroutine(ClickCr());
    }

    private IEnumerator ClickCr()
    {
        Audio.Event("ui_pop_up");
        transform.DOPunchScale(-0.1f * Vector3.one, 0.2f, 3, 0f).SetUpdate(true);
        yield return pauseAnimation.AnimateOutCr();
        SceneLoader.instance.Back(false);
    }

    private void Update()
    {
        if (_player.GetButtonDown("Start"))
            Click();
    }
}
