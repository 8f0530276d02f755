/*
 * Shows or hides a controller hint panel based on the Rewired controller that was last active. Two
 * paths lead to SetControllerType: Rewired's last-active-controller change, and the start of a new
 * level. Keyboard, mouse and custom controllers slide the panel sideways by hideDistance and then
 * deactivate it. A joystick brings the panel back, with a display that matches its hardware, but
 * only on level 0 of world 1 outside challenge play. Level starts apply the result at once, while
 * controller changes animate it.
 */
using DG.Tweening;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AppearOnController : MonoBehaviour
{
    public GameObject objectToControl;

    public GameObject controllerDisplay;
    public GameObject mfiControllerDisplay;
    public GameObject SiriRemoteDisplay;

    public float hideDistance;

    /// <summary>
    /// Recorded in Awake. The shown state moves back to this x, and the hidden state moves to this
    /// x plus hideDistance.
    /// </summary>
    Vector3 _startPos;

    void Awake()
    {
        _startPos = transform.position;
    }

    void OnEnable()
    {
        ReInput.controllers.AddLastActiveControllerChangedDelegate(HandleControllerTypeChange);
        InSceneLevel.OnStartNewLevel += CheckController;
        CheckController();
    }

    void OnDisable()
    {
        // Unregisters only while Rewired reports ready, so disabling after Rewired has shut down
        // does not call into it.
        if (ReInput.isReady)
        {
            ReInput.controllers.RemoveLastActiveControllerChangedDelegate(HandleControllerTypeChange);
        }
        
        InSceneLevel.OnStartNewLevel -= CheckController;
    }

    void CheckController()
    {
        // Passes immediate as true, so a level start snaps the panel into place with no tween.
        SetControllerType(AppleTvControllerManager.instance.lastActiveController, true);
    }

    void HandleControllerTypeChange(Controller controller)
    {
        SetControllerType(controller);
    }

    void SetControllerType(Controller controller, bool immediate = false)
    {
        switch (controller.type)
        {
            case ControllerType.Keyboard:
            case ControllerType.Mouse:
            case ControllerType.Custom:
                if (immediate)
                {
                    objectToControl.SetActive(false);
                }
                else
                {
                    // Killing running tweens first stops a show and a hide from fighting.
                    // SetUpdate(true) makes the slide ignore Time.timeScale.
                    objectToControl.transform.DOKill();
                    objectToControl.transform
                        .DOMoveX(_startPos.x + hideDistance, 0.5f)
                        .SetEase(Ease.InBack)
                        .SetUpdate(true)
                        .OnComplete(() => objectToControl.SetActive(false));
                }

                break;
            case ControllerType.Joystick:
                // For example, world 1 level 0 in normal play shows the panel, while the same
                // level in challenge play, or any other level, hides it at once.
                if (CurrentLevel.levelInfo.levelNum == 0 && CurrentLevel.levelInfo.worldNum == 1 &&
                    CurrentLevel.playType != PlayType.challenge)
                {
                    Joystick joystick = controller as Joystick;

                    bool isSiriRemote = joystick != null &&
                                        joystick.hardwareTypeGuid.Equals(new System.Guid("bc043dba-df07-4135-929c-5b4398d29579"));

                    bool isMfiController = joystick != null &&
                                           joystick.hardwareTypeGuid.Equals(new System.Guid("3d919cfa-468e-49f4-bce9-f6c43f2e7e62"));

                    // All three displays are cleared first so that exactly one ends up active. A
                    // non-Joystick controller leaves both flags false and gets the generic
                    // display.
                    controllerDisplay.SetActive(false);
                    mfiControllerDisplay.SetActive(false);
                    SiriRemoteDisplay.SetActive(false);

                    if (isSiriRemote)
                    {
                        SiriRemoteDisplay.SetActive(true);
                    }
                    else if (isMfiController)
                    {
                        mfiControllerDisplay.SetActive(true);
                    }
                    else
                    {
                        controllerDisplay.SetActive(true);
                    }
                    
                    if (immediate)
                    {
                        objectToControl.SetActive(true);
                        objectToControl.transform.DOKill();
                        Vector3 position = objectToControl.transform.position;
                        // Only x is reset; y and z keep their current values.
                        objectToControl.transform.position = new Vector3(_startPos.x, position.y, position.z);
                    }
                    else
                    {

                        objectToControl.SetActive(true);
                        objectToControl.transform.DOKill();
                        objectToControl.transform
                            .DOMoveX(_startPos.x, 0.5f)
                            .SetEase(Ease.OutBack)
                            .SetUpdate(true);
                    }
                }
                else
                {
                    objectToControl.SetActive(false);
                }

                break;
            default:
                // Any other controller type throws.
                throw new System.ArgumentOutOfRangeException();
        }
    }
}
