/*
 * A chapter button in a menu that opens a comic strip once its world is fully completed. OnEnable
 * recomputes the unlocked state each time the button is shown and tints the image white or black.
 * Click either shakes the button and plays a locked sound, or punches its scale and hands the
 * strip to MenuComicLoader.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ChapterButton : MonoBehaviour
{
    public ComicStripSO stripToLoad;
    public Button button;
    public Image chapterImage;
    public Transform shakeWhenLockedTransform;

    private bool _isUnlocked;

    void OnEnable()
    {
        // With no strip assigned, _isUnlocked keeps its previous value, which starts as false.
        if (!stripToLoad)
        {
            return;
        }

        var worldNum = stripToLoad.levelInfo.worldNum;

        // Example: in a world with 10 levels, the chapter unlocks only when levelsCompleted is
        // exactly 10.
        _isUnlocked = BlueprintHolder.levelCount[worldNum] ==
                      ProgressLoaderSaver.GetWorldProgress(worldNum).levelsCompleted;
        chapterImage.color = _isUnlocked ? Color.white : Color.black;
    }

    public void Click()
    {
        if (!_isUnlocked)
        {
            shakeWhenLockedTransform.DOPunchRotation(10f * Vector3.forward, .5f, 10);
            Audio.Event("ui_lock_locked");
            return;
        }

        shakeWhenLockedTransform.DOPunchScale(-Vector3.one * 0.1f, .2f, 10);
        Audio.Event("ui_select_general_bird");
        MenuComicLoader.instance.LoadComic(stripToLoad);
    }
}
