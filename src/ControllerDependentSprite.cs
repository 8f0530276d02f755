/*
 * Swaps an Image's sprite to match the kind of controller AppleTvControllerManager reports as last
 * used. While enabled, it listens to the static OnControllerChange event. OnEnable also applies
 * the current lastActiveController right away, so the icon is correct before any change arrives.
 */
using System;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public class ControllerDependentSprite : MonoBehaviour
{
  public Sprite mouseSprite;
  public Sprite controllerSprite;
  public Sprite mfiControllerSprite;
  public Sprite siriRemoteSprite;
  
  private Image _image;

  private void Awake()
  {
    _image = GetComponent<Image>();
  }

  private void OnEnable()
  {
    AppleTvControllerManager.OnControllerChange += HandleControllerTypeChange;
    HandleControllerTypeChange(AppleTvControllerManager.instance.lastActiveController);
  }

  private void OnDisable()
  {
    AppleTvControllerManager.OnControllerChange -= HandleControllerTypeChange;
  }

  private void HandleControllerTypeChange(Controller controller)
  {
    switch (controller.type)
    {
      // Keyboard and Custom leave the sprite as it was.
      case ControllerType.Keyboard:
        break;
      
      case ControllerType.Mouse:
        _image.sprite = mouseSprite;
        break;
      
      case ControllerType.Joystick:
        // The GUID checks read the manager's lastActiveController, not the controller argument. A
        // joystick that matches neither fixed GUID gets controllerSprite.
        var j = AppleTvControllerManager.instance.lastActiveController as Joystick;
        var isSiriRemote = j != null && j.hardwareTypeGuid.Equals(new Guid("bc043dba-df07-4135-929c-5b4398d29579"));
        var isMfiController = j != null && j.hardwareTypeGuid.Equals(new Guid("3d919cfa-468e-49f4-bce9-f6c43f2e7e62"));

        if (isSiriRemote)
        {
          _image.sprite = siriRemoteSprite;
        }
        else if (isMfiController)
        {
          _image.sprite = mfiControllerSprite;
        }
        else
        {
          _image.sprite = controllerSprite;
        }
        
        break;
      
      case ControllerType.Custom:
        break;
      
      default:
        // Any ControllerType not listed above throws.
        throw new ArgumentOutOfRangeException();
    }

    // With no sprite, an Image would draw a plain rectangle, so it is made fully transparent
    // instead. An assigned sprite is drawn untinted.
    if (_image.sprite == null)
    {
      _image.color = Color.clear;
    }
    else
    {
      _image.color = Color.white;
    }
  }
}
