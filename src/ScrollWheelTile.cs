/*
 * One tile of the menu wheel. SetTransition takes a wheel position, subtracts the tile's placement
 * and passes the result to an optional panel. A tile whose offset and rate of change are both
 * small becomes the single static current tile, and the previous current tile is deactivated.
 * Update sizes and tints the tile from that offset. Pressing the tile loads its scene if it is
 * current; otherwise it raises OnPress with its placement.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ScrollWheelTile : MonoBehaviour
{
    public static ScrollWheelTile current;
    public static Action<int> OnPress;
    
    public Color currentColor;
    public Color otherColor;
    public AnimationCurve scaleCurve;

    public float maxSpeedToSetCurrent;
    public float maxPositionToSetCurrent;
    
    [Header("References")]
    public Image tileImage;
    public Image highlightedTileImage;
    public Image itemImage;
    public Button tileButton;
    public LayoutElement layoutElement;
    
    private MenuItemSO _menuItemSO;
    private Echelon _myEchelon;
    private int _placement;
    private ScrollWheelTilePlacer _scrollWheelTilePlacer;
    private float _myTransition;
    private float _transitionVelocity;
    private Color _clearWhite = new Color(1, 1, 1, 0);
    
    public float maxWidth = 150;
    
    
    public void Init(MenuItemSO menuItemSO, Transform echelonParent, ScrollWheelTilePlacer scrollWheelTilePlacer, int placement, float width)
    {
        _placement = placement;
        _menuItemSO = menuItemSO;
        itemImage.sprite = _menuItemSO.itemSprite;
        tileButton.interactable = menuItemSO.isInteractable;
        _scrollWheelTilePlacer = scrollWheelTilePlacer;
        if (menuItemSO.echelonPrefab) {
            _myEchelon = Instantiate(menuItemSO.echelonPrefab, echelonParent).GetComponent<Echelon>();
            _myEchelon.Init(width);
        }
    }

    public void SetTransition(float newTransition) 
    {
        // For example, a transition of 2.2 for placement 2 gives 0.2; if the offset was 0.5 last
        // frame and a frame takes 0.02 s, the velocity is -15.
        float thisTrans = newTransition - _placement;
        _transitionVelocity = (thisTrans - _myTransition) / Time.deltaTime;
        _myTransition = thisTrans;

        if (current != this && Mathf.Abs(_myTransition) < maxPositionToSetCurrent && Mathf.Abs(_transitionVelocity) < maxSpeedToSetCurrent) 
        {
            if (current)
                current.Activate(false);
            
            current = this;
            Activate(true);
        }
        if (_myEchelon)
        {
            _myEchelon.SetTransition(_myTransition);
        }
    }

    public void Activate(bool setActive) 
    {
        // Passes on only real changes, so repeated calls from the swiper and from SetTransition
        // don't reselect the panel's default object.
        if(_myEchelon && setActive != _myEchelon.isActive)
            _myEchelon.Activate(setActive);
        
    }
    
    private void Update()
    {
        // The curve turns the absolute offset into a scale that drives width, icon colour and
        // highlight opacity; the colour lerps clamp it to 0..1.
        float scale = scaleCurve.Evaluate(Mathf.Abs(_myTransition));
        layoutElement.preferredWidth = maxWidth * scale;

        itemImage.color = Color.Lerp(otherColor, currentColor, scale);

        highlightedTileImage.color = Color.Lerp(_clearWhite, Color.white, scale);
    }

    public void ScrollToThis() {

        if (current == this && _menuItemSO.associatedScene) {
            if (SceneLoader.instance.isWorking)
                return;
            SceneLoader.instance.LoadScene(_menuItemSO.associatedScene, true);
            return;
        }
            
        OnPress?.Invoke(_placement);
    }
}
