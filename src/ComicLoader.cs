/*
 * Works out where the current level sits between the comic strips of its world, and holds the
 * strip to show. Whenever a level scene becomes visible or a comic ends, MakeReady finds the
 * nearest strip level at or before the current level and the nearest one after it, then raises
 * OnComicProgressionReady. TrySetCurrentComic stores its pick in the static currentComic, which
 * Book reads on Awake.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ComicLoader : MonoBehaviour
{
    private static readonly bool DEBUG = false;

    public static ComicStripSO currentComic;
    public static ComicLoader instance;
    public static event Action OnComicProgressionReady;

    [Header("Assets")]
    public ComicStripSO[] comicStrips;

    public int previousComicLevel { get; private set; }
    public int nextComicLevel { get; private set; }
    public int numberOfLevelsInSequence { get; private set; }
    
    private void Awake()
	    {
	        instance = this;
		    InSceneLevel.OnEndComic += MakeReady;
		    InSceneLevel.OnSceneVisible += MakeReady;
	    }

    private void OnDestroy()
    {
        InSceneLevel.OnEndComic -= MakeReady;
        InSceneLevel.OnSceneVisible -= MakeReady;
    }

    private void MakeReady()
    {
        previousComicLevel = -1;
        nextComicLevel = -1;
        numberOfLevelsInSequence = -1;
        
        int previousLevelDiff = -999;
        int nextComicLevelDiff = 999;

        int currentLevelNum = CurrentLevel.levelInfo.levelNum;

        for (int i = 0; i < comicStrips.Length; i++)
        {
            ComicStripSO comic = comicStrips[i];
            int comicLevelNum = comic.levelInfo.levelNum;
            int levelDiff = comicLevelNum - currentLevelNum;
            
            if (comic.levelInfo.worldNum != CurrentLevel.levelInfo.worldNum) continue;

            // Strict comparisons keep the first of several strips with the same level. For
            // example, strips at 3 and 8 with current level 5 give previous 3 and next 8.
            if (levelDiff  <= 0 && levelDiff > previousLevelDiff)
            {
                previousLevelDiff = levelDiff;
                previousComicLevel = comicLevelNum;
            }
            else if (levelDiff > 0 && levelDiff < nextComicLevelDiff)
            {
                nextComicLevelDiff = levelDiff;
                nextComicLevel = comicLevelNum; 
            }
        }

        if (nextComicLevel < 0)
        {
            // With no later strip, the world's level count closes the range, and with no earlier
            // strip the range opens at 0. For example, current level 10, one strip at 8 and a
            // count of 12 give 8, 12 and a sequence of 4.
            nextComicLevel = BlueprintHolder.levelCount[CurrentLevel.levelInfo.worldNum];
        }

        if (previousComicLevel < 0)
        {
            previousComicLevel = 0;
        }
        
        numberOfLevelsInSequence = nextComicLevel - previousComicLevel;

        if (DEBUG) Debug.LogFormat("num {0}, next {1}, previous {2}", numberOfLevelsInSequence, nextComicLevel, previousComicLevel);
        
        OnComicProgressionReady?.Invoke();
    }

    public bool TrySetCurrentComic(LevelInfo levelInfo)
    {
        foreach (var comicStripSO in comicStrips)
        {
            if (comicStripSO.levelInfo.Equals(levelInfo))
            {
                currentComic = comicStripSO;
                return true;
            }
        }

        return false;
    }
}
