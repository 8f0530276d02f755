/*
 * Each LateUpdate copies position and rotation from the NamedTarget registered under targetName,
 * and does nothing while no such target is registered.
 */
using UnityEngine;
using UnityEngine.UI;

public class StayOnTarget : MonoBehaviour
{
  public string targetName;

  private void LateUpdate()
  {
    if(!NamedTarget.namedTargets.ContainsKey(targetName))
    {
      return;
    }

    NamedTarget namedTarget = NamedTarget.namedTargets[targetName];

    Transform target = namedTarget.transform;

    if(namedTarget.isInWorldSpace)
    {
      // World-space targets are converted to screen coordinates with the main camera.
      transform.position = Camera.main.WorldToScreenPoint(target.position);
    }
    else
    {
      transform.position = target.position;
    }

    transform.rotation = target.rotation;
  }
}
