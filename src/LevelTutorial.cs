/*
 * Base class for per-level tutorials, matched to a level by levelInfo. Init must supply the
 * TutorialManager before StartTutorial runs, and EndTutorial stops the tutorial's coroutines and
 * destroys its object.
 */
using UnityEngine;

public abstract class LevelTutorial : MonoBehaviour
{
    public LevelInfo levelInfo;
    protected TutorialManager tutorialManager;

    public void Init(TutorialManager tutorialManager)
    {
        this.tutorialManager = tutorialManager;
    }

    public abstract void StartTutorial();

    public virtual void EndTutorial()
    {
        StopAllCoroutines();
        Destroy(gameObject);
    }
}
