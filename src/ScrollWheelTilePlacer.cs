/*
 * Builds and drives the menu's wheel tiles. When wideScreenToggle raises OnInit, it spawns one
 * pooled tile per MenuItemSO and initialises it with its item, placement and the toggle's width.
 * After that, SetTransition passes the menu position on to every tile, and the remaining methods
 * map between list indices and tiles.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScrollWheelTilePlacer : MonoBehaviour
{
  [Header("Properties")]
  public float angleBetween;
  public float wrapAngle;
  
  [Header("References")]
  public Transform echelonParent;
  public RectTransform rootCanvasRectTransform;
  public WideScreenToggle wideScreenToggle;

  [Header("Assets")]
  public GameObject tilePrefab;
  public MenuItemSO[] menuItemSOs;

  private List<ScrollWheelTile> _scrollWheelTiles = new List<ScrollWheelTile>();

  private void Awake ()
  {
    wideScreenToggle.OnInit += HandleWideScreenToggleInit;
  }

  private void HandleWideScreenToggleInit()
  {
    for (var menuItemSOIndex = 0; menuItemSOIndex < menuItemSOs.Length; menuItemSOIndex++)
    {
      // Placement is the negative index, so the third item gets -2.
      var placement = -menuItemSOIndex;
      
      var scrollWheelTile = SimplePool.Spawn(tilePrefab, transform.position, Quaternion.identity).GetComponent<ScrollWheelTile>();
      // With worldPositionStays false, the tile keeps its local layout under this transform
      // instead of its spawn world position.
      scrollWheelTile.transform.SetParent(transform, false);
      scrollWheelTile.Init(menuItemSOs[menuItemSOIndex], echelonParent, this, placement, wideScreenToggle.GetComponent<RectTransform>().rect.width);
      
      _scrollWheelTiles.Add(scrollWheelTile);
    }
  }

  public void SetTransition(float transitionPosition)
  {
    foreach (var scrollWheelTile in _scrollWheelTiles)
    {
      scrollWheelTile.SetTransition(transitionPosition);
    }
  }

  public void ScrollToTile(int i)
  {
    // Indices at or past the tile count are ignored, and the list stays empty until OnInit has
    // fired.
    if (_scrollWheelTiles.Count > i)
    {
      _scrollWheelTiles[i].ScrollToThis();
    }
  }

  public int GetCurrentTile()
  {
    // Returns -1 when no tile is current. IndexOf also returns -1 if the current tile is not in
    // this list.
    if (ScrollWheelTile.current == null)
    {
      return -1;
    }
    
    return _scrollWheelTiles.IndexOf(ScrollWheelTile.current);
  }
}
