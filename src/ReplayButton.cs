/*
 * Handles a replay or next-level click on the pause panel. A click is ignored while SceneLoader is
 * working or after this button has already been clicked once. It turns off audio damping and
 * punches the button's scale. It then either advances to the next level or schedules a bubble
 * respawn, and leaves through SceneLoader.Back after the pause panel retracts.
 */
using DG.Tweening;
using UnityEngine;

public class ReplayButton : MonoBehaviour {
    public bool doGotoNextLevel;
    public PauseAnimation pauseAnimation;
    
    public void Click() {
        if (SceneLoader.instance.isWorking) return;
        // _isClicked is never reset here, so each instance acts on one click only.
        if (_isClicked) return;
        _isClicked = true;
        Audio.State("state_damp", "false");
        Audio.Event("ui_pop_up");
        transform.DOPunchScale(-0.07f * Vector3.one, 0.1f, 10, 1).SetUpdate(true);
        
        if (doGotoNextLevel) {
            if (InSceneLevel.instance) {
                InSceneLevel.instance.GotoNextLevel();
            }
                
        } else {
            if (BubbleSpawnController.instance) {
                Audio.Event("lvl_begin");
                BubbleSpawnController.instance.ScheduleRespawn();
            }
        }
        
        // Back runs as the retract animation's completion callback, so the panel finishes hiding
        // first.
        pauseAnimation.Retract(() => SceneLoader.instance.Back());
    }

    private bool _isClicked;
}
