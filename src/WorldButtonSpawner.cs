/*
 * Builds world buttons for the current level slice and redraws them spread over several frames.
 * MakeLevelButtonSpawners instantiates one prefab per allowed world and initializes its
 * LevelButtonSpawner. It keeps both the spawner and the clone so Clear can tear them down. Redraw
 * resets the sprite count, clears and rebuilds the buttons, then redraws each spawner, yielding a
 * frame every spawnRate spawners. It waits two more frames before raising OnDidRedraw.
 * GetLevelButtonSpawner looks up a built spawner by world number.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WorldButtonSpawner : MonoBehaviour {
    public GameObject worldButtonPrefab;
    public SwipeWorlds swipeWorlds;
    public int spawnRate = 5;

    private List<LevelButtonSpawner> _levelButtonSpawners = new List<LevelButtonSpawner>();
    private List<GameObject> _levelButtonSpawnerGameObjects = new List<GameObject>();

    public static event Action OnDidRedraw;

    private void MakeLevelButtonSpawners() {
        var firstWorld = _levelButtonSpawners.Count + CurrentLevel.levelSlice.worlds[0];

        // lastWorld is exclusive. Example: for slice worlds {2, 3, 4} with the current level in
        // world 3, min(5, WORLDS_TO_LOAD, 4) = 4, so only worlds 2 and 3 are built. In developer
        // mode every loaded world below WORLDS_TO_LOAD is built.
        var lastWorld = 0;
        if (DeveloperMode.isDevMode) {
            lastWorld = BlueprintHolder.WORLDS_TO_LOAD;
        } else {
            var currentLevel = ProgressLoaderSaver.GetCurrentLevelInSlice(CurrentLevel.levelSlice);
            var lastWorldCurrentLevelIsOn = currentLevel.worldNum + 1;
            lastWorld = Mathf.Min(
                CurrentLevel.levelSlice.worlds[CurrentLevel.levelSlice.worlds.Length - 1] + 1,
                BlueprintHolder.WORLDS_TO_LOAD,
                lastWorldCurrentLevelIsOn);
        }
        
        foreach (var wn in CurrentLevel.levelSlice.worlds) {
            if (wn >= lastWorld) continue;
            // Worlds without a blueprint are skipped, so the list may have fewer entries than the
            // slice.
            if (!BlueprintHolder.DoesWorldExist(wn)) continue;
            var clone = Instantiate(worldButtonPrefab, transform);
            var lbs = clone.GetComponentInChildren<LevelButtonSpawner>();
            lbs.Initialize(wn, this);
            _levelButtonSpawners.Add(lbs);
            _levelButtonSpawnerGameObjects.Add(clone);
        }
    }

    public LevelButtonSpawner GetLevelButtonSpawner(int worldNum) {
        for (var i = 0; i < _levelButtonSpawners.Count; i++) {
            if (_levelButtonSpawners[i].worldNum == worldNum) {
                return _levelButtonSpawners[i];
            }
        }

        // Returns null when no built world matches, for example a world past lastWorld.
        return null;
    }

    public Coroutine Redraw() {
        return StartCoroutine(RedrawCr());
    }

    private System.Collections.IEnumerator RedrawCr() {
        BlueprintToSprite.ResetCount();
        Clear();
        MakeLevelButtonSpawners();

        for (var i = 0; i < _levelButtonSpawners.Count; i++) {
            var lbs = _levelButtonSpawners[i];
            lbs.Redraw();
            // With spawnRate 5, indexes 0 to 5 redraw in the first frame, then the next five in
            // each later frame.
            if (i > 0 && i % spawnRate == 0) yield return null;
        }

        // The two extra frames pass before listeners are told the redraw is done.
        yield return null;
        yield return null;
        OnDidRedraw?.Invoke();
    }

    public void Clear() {
        foreach (var levelButtonSpawner in _levelButtonSpawners) {
            levelButtonSpawner.Clear();
        }

        _levelButtonSpawners.Clear();
        
        foreach (var levelButtonSpawnerGameObject in _levelButtonSpawnerGameObjects) {
            // Destroy takes effect at the end of the frame, and the lists are emptied immediately.
            Destroy(levelButtonSpawnerGameObject);
        }

        _levelButtonSpawnerGameObjects.Clear();
    }

}
