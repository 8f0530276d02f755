/*
 * Main-menu scene that waits one frame, then toggles its canvas and extra objects. When shown, it
 * sets music and audio state, starts the transition, fires OnSetVisible and activates the
 * reminder. When hidden, it clears the UI selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class InSceneMenu : InScene {
    public static Action OnSetVisible;
    public GameObject canvas;
    public GameObject ymerStuff;
    public PcReminder pcReminder;
    
    public override Coroutine SetVisibility(bool setVisible) {
        return StartCoroutine(SetVisibilityCr(setVisible));
    }

    private IEnumerator SetVisibilityCr(bool setVisible) {
        yield return null;
        canvas.SetActive(setVisible);
        ymerStuff.SetActive(setVisible);
        if (setVisible) {
            Audio.State("state_world", "ymers_garden");
            Audio.SetMusic(true);
            // The transition is not yielded, so OnSetVisible fires while it is still running.
            TransitionCanvas.instance.ActivateTransition(false, false);
            OnSetVisible?.Invoke();
            pcReminder.gameObject.SetActive(true);
        } else {
            // Clearing the selection keeps hidden buttons from holding focus.
            EventSystem.current.SetSelectedGameObject(null);
        }
    }
}
