/// <summary>
/// A write-only bool property; each assignment sets CameraManager.instance.doLockToBubble.
/// </summary>
public class CamFollowSpitButton : UnityEngine.MonoBehaviour
{
  public bool Change
  {
    set
    {
      CameraManager.instance.doLockToBubble = value;
    }
  }
}
