/*
 * Menu panel for the wheel. When activated it plays a sound, logs a screen event, flashes its
 * inner glass white before fading back, and punches a magnifier. A click punches the magnifier
 * again and then loads the configured scene.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GameEchelon : Echelon
{
    public SceneSO sceneSO;
    public Image innerGlassImage;
    public RectTransform magnifyingThingy;
    private Color _innerColor;
    private bool _isClicked; 
    private void Awake()
    {
        // Stores the colour set up in the scene so that Activate can tween back to it after the
        // white flash.
        _innerColor = innerGlassImage.color;
    }

    public override void SetTransition(float newTransition)
    {
        base.SetTransition(newTransition);

    }
    
    public override void Activate(bool setActive) 
    {
        base.Activate(setActive);
        if (setActive) {
            Audio.Event("ui_select_play");

            AnalyticsManager.instance.ScreenEvent("ymer");
            
            innerGlassImage.color = Color.white;
            innerGlassImage.DOColor(_innerColor, .3f);
            magnifyingThingy.DOPunchScale(-.1f * Vector3.one, 1.3f, 7, .3f).WaitForCompletion();
        }
    }

    public void Click()
    {
        // Clicks are ignored while a scene is loading or while an earlier click's coroutine still
        // runs, so the scene is requested only once.
        if (SceneLoader.instance.isWorking || _isClicked)
            return;
        StartCoroutine(ClickCr());
    }

    private IEnumerator ClickCr()
    {
        _isClicked = true;
        Audio.Event("ui_select_general_bird");
        // The scene load starts only after the 0.3 second punch has finished.
        yield return magnifyingThingy.DOPunchScale(-.1f * Vector3.one, .3f, 10, 1).WaitForCompletion();
        SceneLoader.instance.LoadScene(sceneSO, true);
        yield return null;
        _isClicked = false;
    }
}
