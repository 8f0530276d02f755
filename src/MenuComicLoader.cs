/*
 * Plays a comic strip from the menu. It swaps the current level for the strip's level, hands the
 * strip to the comic loader, and loads the comic scene behind transitions. It then waits until
 * that scene is unloaded again and restores the previous level.
 */
using System.Collections;
using UnityEngine;

public class MenuComicLoader : MonoBehaviour
{
    public static MenuComicLoader instance;

    public SceneSO comicSceneSo;

    private bool _isplayingComic;

    private void Awake()
    {
        instance = this;
    }

    public void LoadComic(ComicStripSO stripToLoad) 
    {
        // A request that arrives while a comic is playing or a scene is loading is dropped.
        if (_isplayingComic || SceneLoader.instance.isWorking)
            return;
        
        StartCoroutine(PlayComic(stripToLoad));
    }

    private IEnumerator PlayComic(ComicStripSO stripToLoad) 
    {
        _isplayingComic = true;
        LevelInfo oldLevel = CurrentLevel.levelInfo;
        CurrentLevel.SetLevel(stripToLoad.levelInfo);
        ComicLoader.currentComic = stripToLoad;
        yield return TransitionCanvas.instance.ActivateTransition(true, false);
        yield return SceneLoader.instance.LoadScene(comicSceneSo, false);
        yield return TransitionCanvas.instance.ActivateTransition(false, false);
        yield return new WaitUntil(() => !SceneLoader.instance.IsLoaded(comicSceneSo));
        yield return TransitionCanvas.instance.ActivateTransition(false, false);
        CurrentLevel.SetLevel(oldLevel);
        _isplayingComic = false;
    }
}
