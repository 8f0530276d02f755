/*
 * Chooses the starting level and the active level slice each time the scene loader is about to
 * load other scenes.
 */
using UnityEngine;

public class SetInitialCurrentLevel : MonoBehaviour
{
    private void Awake()
    {
        SceneLoader.OnBeforeOtherScenesLoaded += HandleBeforeOtherScenesLoaded;
    }

    void HandleBeforeOtherScenesLoaded(int scenesLoaded)
    {
        // The saved current level is restored only on the first load. Later loads keep whatever
        // level is already set.
        if (scenesLoaded == 1)
        {
            CurrentLevel.SetLevel(ProgressLoaderSaver.GetCurrentLevel());
        }

        // The feature flag selects which slice of levels is active.
        if (FeaturesManager.instance.enableValentinesLevels)
        {
            CurrentLevel.SetLevelSlice(FeaturesManager.instance.valentinesLevelSlice);


            // Jumps to level (10, 0) only when level (5, 15) is completed and (10, 0) is not yet
            // completed.
            LevelProgress valentineProgressLevel = ProgressLoaderSaver.GetLevelProgress(new LevelInfo(5, 15));
            if (valentineProgressLevel.levelStats.isCompleted &&
                !ProgressLoaderSaver.GetLevelProgress(new LevelInfo(10, 0)).levelStats.isCompleted)
            {
                CurrentLevel.SetLevel(new LevelInfo(10, 0));
            }
        }
        else
        {
            CurrentLevel.SetLevelSlice(FeaturesManager.instance.mainLevelSlice);
        }
    }
}
