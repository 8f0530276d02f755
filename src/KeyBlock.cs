/*
 * Shows or hides one GameObject for the key system. With isInverted set, the object shows only
 * while keys are gone.
 */
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;

public class KeyBlock : MonoBehaviour
{
    public bool isInverted;

    [Header("References")] public GameObject objectToSetActive;

    public void Appear()
    {
        objectToSetActive.SetActive(!isInverted);
    }

    public void Disappear()
    {
        objectToSetActive.SetActive(isInverted);
    }
}
