using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class InScenePcReminder : InScene
{
    public Selectable defaultSelected;

    public override Coroutine SetVisibility(bool setVisible)
    {
        return StartCoroutine(SetVisibleCr(setVisible));
    }

    IEnumerator SetVisibleCr(bool setVisible)
    {
        // Need to wait one frame because EventSystemSelector clears EventSystem on update event.
        // That means if InScenePcReminder.SetVisible() happens before EventSystemSelector.Update()
        //  EventSystemSelector.firstSelected will be overridden to null
        yield return null;

        if (setVisible)
        {
            defaultSelected.Select();
        }
    }
}
