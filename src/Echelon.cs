/*
 * Base for a menu panel that shows its canvas only while its transition value is near zero, and
 * that focuses a default selectable when it is activated or re-enabled while active. Init must run
 * before SetTransition, since SetTransition reads the canvas that Init fetches.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class Echelon : MonoBehaviour
{
    public bool isActive { get; protected set; }
    protected float _transition;

    public Selectable defaultSelectedObject;

    protected RectTransform _rectTransform;
    private Canvas _canvas;

    public void Init(float width) 
    {
        _canvas = GetComponent<Canvas>();
        _rectTransform = GetComponent<RectTransform>();
        
        _rectTransform.sizeDelta = new Vector2(width, _rectTransform.sizeDelta.y);

    }

    public virtual void SetTransition(float newTransition) 
    {
        _transition = newTransition;

        // The visible band is open at both ends: 1.39 keeps the canvas on, while 1.4 or -1.4 turns
        // it off.
        bool setEnabled = _transition > -1.4f && _transition < 1.4f;

        if (_canvas.enabled != setEnabled) {
            _canvas.enabled = setEnabled; 
        }
    }
    
    public virtual void Activate(bool setActive) 
    {
        isActive = setActive;
        
        if (defaultSelectedObject)
            defaultSelectedObject.Select();
    }

    protected virtual void OnEnable()
    {
        if (isActive) {
            if (defaultSelectedObject)
                defaultSelectedObject.Select();
        }
    }
}
