/*
 * Comic view that swaps the main camera for a comic camera when shown and broadcasts visibility
 * through static events. On exit it folds out the arm, zooms in, waits, runs a transition,
 * despawns the pages and goes back through the scene loader.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class InSceneComic : InScene {
    public ComicCam comicCam;
    public ArmTarget robotArmTarget;
    public Transform foldOutTarget;
    public GameObject cutsceneStuff;
    public Transform zoomInTransform;
    public Book book;
    public Canvas backButtonCanvas;

    [Header("Properties")]
    public float timeToLoadGame;

    public static event Action<InSceneComic> OnSetVisible;
    public static event Action OnSetInvisible;
    
    public override Coroutine SetVisibility(bool setVisible) {
        if (setVisible) {
            cutsceneStuff.SetActive(false);
            comicCam.ZoomOut();
            CameraManager.instance.cam.enabled = false;
            OnSetVisible?.Invoke(this);
        }
        else {
            cutsceneStuff.SetActive(false);
            CameraManager.instance.cam.enabled = true;
            OnSetInvisible?.Invoke();
        }
        
        // Returns null, so callers have nothing to wait on.
        return null;
    }

    public void ExitComic() {
        StartCoroutine(ExitComicCr());
    }

    private IEnumerator ExitComicCr() {
        cutsceneStuff.SetActive(true);
        backButtonCanvas.gameObject.SetActive(false);
        // Each step waits for the previous one; the zoom starts only after FoldOut finishes.
        yield return robotArmTarget.FoldOut();
        Audio.Event("ui_ymer_dive_in");
        comicCam.ZoomIn(zoomInTransform.position);
        // Realtime wait, so Time.timeScale does not affect it.
        yield return new WaitForSecondsRealtime(timeToLoadGame);
        yield return TransitionCanvas.instance.ActivateTransition(true, true);
        book.DespawnPages();
        // One frame passes after DespawnPages before going back.
        yield return null;
        SceneLoader.instance.Back(false);
    }
}
