using UnityEngine;

/// <summary>
/// Sends screen events to the analytics service unless the player opted out with the privacy
/// button (PlayerPrefs "FacebookOptOut").
/// </summary>
public class AnalyticsManager : MonoBehaviour
{
    public static AnalyticsManager instance;

    private void Awake()
    {
        instance = this;
    }

    public void ScreenEvent(string screenName)
    {
        if (PlayerPrefs.GetInt("FacebookOptOut", 0) == 1) return;
        AnalyticsService.ScreenEvent(screenName);
    }
}
