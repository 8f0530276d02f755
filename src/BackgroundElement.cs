/*
 * Shows one background sprite and keeps its transform and renderer in step with a
 * BackgroundElementData. Each editing method changes the data and then calls ApplyChanges, whose
 * callback reapplies the data here and raises the static OnUpdate, which Background relays as
 * OnChange.
 */
using System;
using UnityEngine;

public class BackgroundElement : MonoBehaviour
{
    public static Action OnUpdate;

    public SpriteRenderer spriteRenderer;

    private BackgroundElementData _backgroundElementData;

    public void Init(Sprite sprite, int index, BackgroundElementData data)
    {
        // Pooled objects are initialised again on reuse, so the handler is unhooked from the
        // previous data first; otherwise edits to old data would still move this element.
        if (_backgroundElementData != null)
        {
            _backgroundElementData.OnApplyChanges -= HandleUpdate;
        }
        
        spriteRenderer.sprite = sprite;
        spriteRenderer.sortingOrder = index;
        _backgroundElementData = data;
        UpdateTransform();

        _backgroundElementData.OnApplyChanges += HandleUpdate;
    }

    private void HandleUpdate()
    {
        // Inactive elements skip the update and raise nothing.
        if (gameObject.activeInHierarchy)
        {
            UpdateTransform();
            OnUpdate?.Invoke();
        }
    }

    private void UpdateTransform()
    {
        spriteRenderer.flipX = _backgroundElementData.isFlippedX;
        spriteRenderer.flipY = _backgroundElementData.isFlippedY;
        transform.localPosition = _backgroundElementData.localPosition;
        transform.localRotation = _backgroundElementData.localRotation;
        // isActive only toggles the renderer, so a hidden element keeps its GameObject and still
        // receives updates.
        spriteRenderer.enabled = _backgroundElementData.isActive;
    }

    public void Move(Vector2 delta)
    {
        _backgroundElementData.localPosition += delta;
        _backgroundElementData.ApplyChanges();
    }

    public void Rotate(float delta)
    {
        // The rotation is rebuilt from the z angle alone, so any x or y rotation in the data is
        // dropped; 350° plus 20 gives 370°, which is 10°.
        _backgroundElementData.localRotation = Quaternion.Euler(0, 0, _backgroundElementData.localRotation.eulerAngles.z + delta);
        _backgroundElementData.ApplyChanges();
    }

    public void SetActive(bool isActive)
    {
        _backgroundElementData.isActive = isActive;
        _backgroundElementData.ApplyChanges();
    }
    
    public bool ToggleActive()
    {
        SetActive(!_backgroundElementData.isActive);
        return _backgroundElementData.isActive;
    }
    
    public bool GetActive()
    {
        return _backgroundElementData.isActive;
    }

    public void FlipX()
    {
        _backgroundElementData.isFlippedX = !_backgroundElementData.isFlippedX;
        _backgroundElementData.ApplyChanges();
    }
    
    public void FlipY()
    {
        _backgroundElementData.isFlippedY = !_backgroundElementData.isFlippedY;
        _backgroundElementData.ApplyChanges();
    }

    public void Rotate(Quaternion rotDelta)
    {
        _backgroundElementData.localRotation *= rotDelta;
        _backgroundElementData.ApplyChanges();
    }
}
