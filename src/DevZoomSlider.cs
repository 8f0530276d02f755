/// <summary>
/// A write-only float property that forwards each assigned value to
/// CameraManager.SetOrthographicSize.
/// </summary>
public class DevZoomSlider : UnityEngine.MonoBehaviour
{
  public float Change
  {
    set
    {
      CameraManager.instance.SetOrthographicSize(value);
    }
  }
}
