/*
 * Holds a single gravity value and has no behaviour of its own.
 */
using UnityEngine;

public class StickySpecial:MonoBehaviour
{
    public float gravity;
}
