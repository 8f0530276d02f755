using System;

/// <summary>
/// Developer mode opens every level and the level editing buttons; it is off unless set.
/// </summary>
public static class DeveloperMode
{
    public static bool isDevMode;

    public static event Action<bool> OnHideUI;

    public static void HideUI(bool hide)
    {
        OnHideUI?.Invoke(hide);
    }
}
