/// <summary>
/// A write-only bool property that forwards each assigned value to DeveloperMode.HideUI.
/// </summary>
public class DevUIToggle : UnityEngine.MonoBehaviour
{
  public bool Change
  {
    set
    {
      DeveloperMode.HideUI(value);
    }
  }
}
