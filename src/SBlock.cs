/*
 * Component on a placed block that stores its section and tile data and lets the section signal
 * lifecycle moments to it through C# events. Each Mark method raises its matching event only when
 * something has subscribed. Initialize sets both fields before raising OnInitialize, so handlers
 * can read them.
 */
using System;
using UnityEngine;

public class SBlock : MonoBehaviour
{
    public LevelSection levelSection;
    public TileData tileData;
    public bool acceptEditorRotation;
    
    public bool isSticky;
	public bool isSlippery;

	//Events
	public event Action OnSectionReady;
	public event Action OnSectionReadyLate;
	public event Action OnInitialize;
	public event Action<bool> OnBubbleAttach;
	public event Action OnBubbleKiss;
	public event Action OnSectionReset;
	public event Action OnSectionRealignEarly;
	public event Action OnSectionRealign;
	public event Action OnSectionRealignLate;

	public void Initialize(LevelSection levelSection, TileData tileData)
	{
		this.levelSection = levelSection;
		this.tileData = tileData;
		if (OnInitialize != null) OnInitialize();
	}
	public void MarkReady()
	{
		if (OnSectionReady != null) OnSectionReady();
	}

	public void MarkReadyLate()
	{
		if (OnSectionReadyLate != null) OnSectionReadyLate();
	}

	public void MarkBubbleAttach(bool didAttach)
	{
		// Passes the caller's didAttach flag through unchanged to subscribers.
		if (OnBubbleAttach != null) OnBubbleAttach(didAttach);
	}

	public void MarkBubbleKiss()
	{
		if (OnBubbleKiss != null) OnBubbleKiss();
	}

	public void MarkReset()
	{
		if (OnSectionReset != null) OnSectionReset();
	}

	public void MarkRealignEarly()
	{
		if (OnSectionRealignEarly != null) OnSectionRealignEarly();
	}

	public void MarkRealign()
	{
		if (OnSectionRealign != null) OnSectionRealign();
	}

	public void MarkRealignLate()
	{
		if (OnSectionRealignLate != null) OnSectionRealignLate();
	}
}
