/*
 * Shows or hides its objects by setting each one's active state, one object per frame, as a
 * coroutine the caller can yield on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InSceneLevelBase : InScene
{
    public GameObject[] objectsToEnable;

    public override Coroutine SetVisibility(bool setVisible)
    {
        return StartCoroutine(SetVisibilityCr(setVisible));
    }

    private IEnumerator SetVisibilityCr(bool setVisible)
    {
        foreach (var objectToEnable in objectsToEnable)
        {
            objectToEnable.SetActive(setVisible);
            yield return null;
        }
    }
}
