/*
 * Sends each message after its own delay, counted from the previous message. For example, delays
 * {2, 3} send message 0 at 2 s and message 1 at 5 s after start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TimedTutorial : LevelTutorial
{
    public TutorialMessageSO[] messages;
    public float[] timeBetweenMessages;

    public override void StartTutorial()
    {
        StartCoroutine(RunTutorialCr());
    }

    public override void EndTutorial()
    {
        base.EndTutorial();
    }

    IEnumerator RunTutorialCr()
    {
        for (var i = 0; i < messages.Length; i++)
        {
            // timeBetweenMessages needs at least as many entries as messages, and uses scaled
            // time.
            yield return new WaitForSeconds(timeBetweenMessages[i]);
            tutorialManager.SendMessage(messages[i]);
        }
    }
}
