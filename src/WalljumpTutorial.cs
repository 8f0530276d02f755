/*
 * Sends message1 when started, then message2 on the first wall hit reported by Bubble.OnHitWall.
 * _isDone limits message2 to one showing.
 */
using UnityEngine;

public class WalljumpTutorial : LevelTutorial
{
    public TutorialMessageSO message1;
    public TutorialMessageSO message2;

    bool _isDone;

    public override void StartTutorial()
    {
        tutorialManager.SendMessage(message1);
    }

    void OnEnable()
    {
        // Subscribes for as long as this object is enabled; EndTutorial destroys the object, which
        // unsubscribes it.
        Bubble.OnHitWall += HandleHitWall;
    }

    void OnDisable()
    {
        Bubble.OnHitWall -= HandleHitWall;
    }

    void HandleHitWall()
    {
        if (_isDone)
        {
            return;
        }

        tutorialManager.SendMessage(message2);
        _isDone = true;
    }
}
