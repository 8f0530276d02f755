/*
 * A Selectable that broadcasts its direction through the static OnSelected action whenever it
 * gains selection.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SelectableSwiper : Selectable
{
  public int direction = 1;
  public static Action<int> OnSelected;
  
  public override void OnSelect(BaseEventData eventData)
  {
    if (OnSelected != null)
    {
      OnSelected(direction);
    }
  }
}
