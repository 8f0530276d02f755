/*
 * Serializable placement data for one background sprite. Editors change the fields and then call
 * ApplyChanges, so every subscribed BackgroundElement rereads them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class BackgroundElementData
{
    public Action OnApplyChanges;
    
    public Vector2 localPosition;
    public Quaternion localRotation;
    public bool isFlippedX;
    public bool isFlippedY;
    public bool isActive;

    public BackgroundElementData(Vector2 localPosition, Quaternion localRotation, bool isFlippedX, bool isFlippedY, bool isActive)
    {
        this.localPosition = localPosition;
        this.localRotation = localRotation;
        this.isFlippedX = isFlippedX;
        this.isFlippedY = isFlippedY;
        this.isActive = isActive;
    }

    public void ApplyChanges()
    {
        // With no subscriber the call does nothing.
        OnApplyChanges?.Invoke();
    }
}
