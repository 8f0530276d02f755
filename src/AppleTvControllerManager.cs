using System;
using Rewired;
using UnityEngine;

/// <summary>
/// Follows the controller the player used last and tells the sprites and hints that depend on it.
/// </summary>
public class AppleTvControllerManager : MonoBehaviour
{
    public static AppleTvControllerManager instance;
    public static event Action<Controller> OnControllerChange;

    public Controller lastActiveController { get; private set; }

    private void Awake()
    {
        instance = this;
        lastActiveController = ReInput.controllers.GetLastActiveController();
        ReInput.controllers.AddLastActiveControllerChangedDelegate(HandleControllerChange);
    }

    private void OnDestroy()
    {
        ReInput.controllers.RemoveLastActiveControllerChangedDelegate(HandleControllerChange);
    }

    private void HandleControllerChange(Controller controller)
    {
        lastActiveController = controller;
        OnControllerChange?.Invoke(controller);
    }
}
