/*
 * Holds a bounce direction and entry angle, and lets callers raise the OnBouncy event.
 */
using System;
using UnityEngine;

public class Bouncy : MonoBehaviour {
    public Vector2 direction = new Vector2(0, -1);

    public float inAngleFromDirection = 90;

    public event Action OnBouncy;

    public void TriggerBouncy() {
        OnBouncy?.Invoke();
    }
}
