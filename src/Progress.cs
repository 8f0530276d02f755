/*
 * Builds a row of progress dots and broadcasts a progress value every frame through the static
 * OnProgress event, which each dot listens to. When ComicLoader reports a level sequence ready,
 * one dot is made per level, numbered from previousComicLevel, and progress tracks the current
 * level number. When an InSceneComic becomes visible, one dot is made per comic frame and progress
 * tracks the book's transition value. Each rebuild destroys the previous dots first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Progress : MonoBehaviour
{
    public static event Action<float> OnProgress;
    public GameObject progressDotPrefab;
    [Header("References")]
    public Transform progressDotParent;
    private State _state = State.none;
    private Book _book;
    private float _progress;
    private List<ProgressionDot> _progressionDots = new List<ProgressionDot>();

    private void Awake()
    {
        ComicLoader.OnComicProgressionReady += HandleComicProgressionReady;
        InSceneComic.OnSetVisible += HandleLoadComic;
    }

    private void OnDestroy()
    {
        ComicLoader.OnComicProgressionReady -= HandleComicProgressionReady;
        InSceneComic.OnSetVisible -= HandleLoadComic;
    }

    private void Update()
    {
        switch (_state)
        {
            case State.none:
                break;
            case State.level:
                _progress = CurrentLevel.levelInfo.levelNum;
                break;
            case State.comic:
                _progress = _book.transition;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        
        // Fires in every state, including none, where the last stored value is sent again.
        if (OnProgress != null)
            OnProgress(_progress);
    }

    private void HandleComicProgressionReady()
    {
        MakeLevelProgressionDots();
    }

    private void MakeLevelProgressionDots()
    {
        Clear();
        for (int i = 0; i < ComicLoader.instance.numberOfLevelsInSequence; i++)
        {
            // Dot placements share the progress scale, level numbers here and frame indices below,
            // so the dot whose placement equals the current value is fully active.
            var progressionDot = Instantiate(progressDotPrefab, progressDotParent).GetComponent<ProgressionDot>();
            progressionDot.Init(ComicLoader.instance.previousComicLevel + i);
            _progressionDots.Add(progressionDot);
        }
        SetState(State.level);
    }

    private void HandleUnloadInSceneLevel()
    {
        Clear();
        SetState(State.none);
    }

    private void HandleLoadComic(InSceneComic inSceneComic)
    {
        Clear();
        _book = inSceneComic.book;
        _progress = 0;
        for (var i = 0; i < _book.currentComic.frames.Length; i++)
        {
            var progressionDot = Instantiate(progressDotPrefab, progressDotParent).GetComponent<ProgressionDot>();
            progressionDot.Init(i);
            _progressionDots.Add(progressionDot);
        }
        SetState(State.comic);
    }

    private void HandleUnloadComic()
    {
        Clear();
        SetState(State.none);
    }

    private void Clear()
    {
        foreach (var progressionDot in _progressionDots)
        {
            Destroy(progressionDot.gameObject);
        }
        _progressionDots.Clear();
    }

    private void SetState(State newState)
    {
        _state = newState;
    }

    private enum State
    {
        none,
        level, 
        comic
    }
}
