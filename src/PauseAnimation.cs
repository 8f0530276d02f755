/*
 * Slides a pause panel in from hideY to its placed position and back out, using unscaled time so
 * the tweens run while the game is paused. Retract and AnimateOutCr play the exit slide, and
 * Retract then runs its callback. Dragging records recent vertical deltas, and an upward release,
 * when backOnDrag is set, retracts the panel and calls SceneLoader's Back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;

public class PauseAnimation : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    public Action OnAppeared;
    public float hideY;
    public float animateInDuration;
    public Ease animatInEase;
    public float animateOutDuration;
    public Ease animatOutEase;

    private RectTransform _rectTransform;
    private Vector2 _startPosition;
    public bool backOnDrag = true;
    private List<float> dragDeltas = new List<float>();

    private void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();
        _startPosition = _rectTransform.anchoredPosition;
        // Moved to the hidden height at once, so the panel is not seen in place before the
        // slide-in.
        _rectTransform.anchoredPosition = new Vector2(_startPosition.x, hideY);
    }

    private IEnumerator Start()
    {
        yield return null;
        
        _rectTransform.DOAnchorPosY(_startPosition.y, animateInDuration, false)
            .SetEase(animatInEase)
            .SetUpdate(true)
            .OnComplete(() =>
            {
                if(OnAppeared != null) OnAppeared();
            });
    }

    public void Retract(Action callback)
    {
        StartCoroutine(RetractCr(callback));
    }
    
    public IEnumerator AnimateOutCr()
    {
        // Kills a slide-in that is still running so two tweens never drive the position together.
        _rectTransform.DOKill();
        Audio.Event("ui_back");
        yield return _rectTransform.DOAnchorPosY(hideY, animateOutDuration, false)
            .SetEase(animatOutEase).SetUpdate(true).WaitForCompletion();
    }

    private IEnumerator RetractCr(Action callback)
    {
        yield return AnimateOutCr();

        callback.Invoke();
    }

    public void OnDrag(PointerEventData eventData)
    {
        dragDeltas.Add(eventData.delta.y);
        // Only the last five deltas are kept, so the release is judged by the end of the drag.
        if(dragDeltas.Count > 5)
            dragDeltas.RemoveAt(0);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        dragDeltas.Clear();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if(!backOnDrag)
            return;
        
        float totalDrag = 0;
        foreach (var dragDelta in dragDeltas)
	    {
            totalDrag += dragDelta;
        }

        // With no recorded deltas this is 0/0, which gives NaN; NaN > 0 is false, so nothing
        // happens.
        totalDrag /= dragDeltas.Count;

        // Screen-space y grows upward, so for example deltas 4, 6 and -1 average 3 and retract the
        // panel.
        if (totalDrag > 0)
        {
            StartCoroutine(RetractCr(() =>
            {
                SceneLoader.instance.Back(false);
            }));
        }
    }
}
