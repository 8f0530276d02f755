/*
 * Registers each instance in a static lookup by name on wake; a later object with the same name
 * replaces the earlier entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class NamedTarget : MonoBehaviour
{
    public static Dictionary<string, NamedTarget> namedTargets = new Dictionary<string, NamedTarget>();
    public string myName;
    public bool isInWorldSpace;

    private void Awake() {
        namedTargets[myName] = this;
    }
}
