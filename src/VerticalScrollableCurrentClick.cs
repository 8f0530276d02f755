/*
 * On each left-click, marks verticalScrollable current if the click lands inside rectTransform as
 * seen by cam. Any left-click outside marks it not current.
 */
using UnityEngine;

public class VerticalScrollableCurrentClick : MonoBehaviour
{
  public VerticalScrollable verticalScrollable;
  public RectTransform rectTransform;
  public Camera cam;

  private void Update()
  {
    if (Input.GetMouseButtonDown(0) && RectTransformUtility.RectangleContainsScreenPoint(rectTransform, Input.mousePosition, cam))
    {
      verticalScrollable.SetCurrent();
    }
    else if (Input.GetMouseButtonDown(0))
    {
      verticalScrollable.SetNotCurrent();
    }
  }
}
