/*
 * Two-step tutorial: message1 appears message1Time seconds after StartTutorial, and the first
 * swipe after that sends message2. Swipes before the first message, or before the tutorial starts,
 * are ignored, and _isDone blocks any later swipe.
 */
using System.Collections;
using UnityEngine;

public class JumpTutorial : LevelTutorial
{
    public TutorialMessageSO message1;
    public TutorialMessageSO message2;
    public float message1Time;

    bool _didFirstMessage;
    bool _isDone;
    bool _isStarted;

    public override void StartTutorial()
    {
        StartCoroutine(FirstTwoMessagesCr());
        _isStarted = true;
    }

    IEnumerator FirstTwoMessagesCr()
    {
        // WaitForSeconds uses scaled time, so a paused game delays the first message.
        yield return new WaitForSeconds(message1Time);
        _didFirstMessage = true;
        tutorialManager.SendMessage(message1);
    }

    void OnEnable()
    {
        ShotManager.OnStartSwipe += HandleStartSwipe;
    }

    void OnDisable()
    {
        ShotManager.OnStartSwipe -= HandleStartSwipe;
    }

    void HandleStartSwipe()
    {
        if (_isDone || !_isStarted || !_didFirstMessage)
        {
            return;
        }

        tutorialManager.SendMessage(message2);
        _isDone = true;
    }
}
