/*
 * Shows the game's global and level times on a canvas that is visible only while the timer setting
 * is on, refreshing both texts every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class Timer : MonoBehaviour
{
    public Canvas canvas;
    public Text globalTimerText;
    public Text levelTimerText;
    
    private void OnEnable()
    {
        TimerManager.OnChangeEnabled += HandleTimerChangeEnable;
        // Applies the current setting at once, since the event fires only on later changes.
        HandleTimerChangeEnable(TimerManager.enableTimer);
    }
    
    private void OnDisable()
    {
        TimerManager.OnChangeEnabled -= HandleTimerChangeEnable;
    }

    private void HandleTimerChangeEnable(bool isOn)
    {
        canvas.enabled = isOn;
    }

    void Update()
    {
        float gTime = TimerManager.globalTimer;
        globalTimerText.text = TimerManager.TimeToStringLong(gTime);
        
        float lTime = TimerManager.levelTimer;
        levelTimerText.text = TimerManager.TimeToStringShort(lTime);
    }
}   
