/*
 * Gives a selectable an alternative rectangle for Pointer and Selector to target.
 */
using UnityEngine;

public class SelectedArea : MonoBehaviour
{
    public RectTransform area;
}
