/*
 * Builds a block's look from four corner quarters or one full sprite, based on which surrounding
 * cells hold colliders on checkLayer. On the SBlock's late ready event, it samples eight
 * neighbouring points in the block's own rotated frame. A quarter gets the corner sprite when its
 * two sides and its diagonal are all empty. The full sprite replaces the quarters when no quarter
 * is a corner. It may also spawn one pooled decoration on an open side, which goes back to the
 * pool on disable.
 */
using System;
using UnityEngine;

public class FourSlice : MonoBehaviour {
    public LayerMask checkLayer;

    [Header("Assets")]
    public Sprite cornerSprite;

    public Sprite regularSprite;

    public float checkLengthSides = 1;

    public float decoChance = 0.2f;
    public GameObject decoPrefab;

    [Header("References")]
    public SpriteRenderer upperRightSpriteRenderer;

    public SpriteRenderer lowerRightSpriteRenderer;
    public SpriteRenderer lowerLeftSpriteRenderer;
    public SpriteRenderer upperLeftSpriteRenderer;
    public SpriteRenderer fullSpriteRenderer;
    
    bool _UR;
    bool _LR;
    bool _LL;
    bool _UL;

    bool _up;
    bool _right;
    bool _down;
    bool _left;

    private GameObject _deco;
    
    private SBlock _sBlock;


    void Awake() {
        // Works on the block itself or on a child of one.
        _sBlock = GetComponent<SBlock>();
        if (!_sBlock) {
            _sBlock = GetComponentInParent<SBlock>();
        }
        _sBlock.OnSectionReadyLate += OnReadyLate;
    }

    private void OnDisable() {
        // Returning the decoration on disable clears _deco, so the next ready event may spawn a
        // new one.
        if (_deco) {
            SimplePool.Despawn(_deco);
            _deco = null;
        }
    }

    private void OnReadyLate() {
        // Sides are checked checkLengthSides along the rotated axes, while diagonals always use
        // one unit on each axis.
        _up = Physics2D.OverlapPoint(transform.position + transform.up * checkLengthSides, checkLayer);
        _right = Physics2D.OverlapPoint(transform.position + transform.right * checkLengthSides, checkLayer);
        _down = Physics2D.OverlapPoint(transform.position - transform.up * checkLengthSides, checkLayer);
        _left = Physics2D.OverlapPoint(transform.position - transform.right * checkLengthSides, checkLayer);

        _UR = Physics2D.OverlapPoint(transform.position + transform.up + transform.right, checkLayer);
        _LR = Physics2D.OverlapPoint(transform.position - transform.up + transform.right, checkLayer);
        _LL = Physics2D.OverlapPoint(transform.position - transform.up - transform.right, checkLayer);
        _UL = Physics2D.OverlapPoint(transform.position + transform.up - transform.right, checkLayer);

        // For example, with right, up and upper-right empty and every other cell filled, only the
        // upper-right quarter is a corner and the split quarters are shown.
        bool isCorner = false;

        // the upper right
        if (!_right && !_up && !_UR) {
            upperRightSpriteRenderer.sprite = cornerSprite;
            isCorner                        = true;
        }
        else {
            upperRightSpriteRenderer.sprite = regularSprite;
        }

        // the lower right
        if (!_right && !_down && !_LR) {
            lowerRightSpriteRenderer.sprite = cornerSprite;
            isCorner                        = true;
        }
        else {
            lowerRightSpriteRenderer.sprite = regularSprite;
        }

        // the lower left
        if (!_left && !_down && !_LL) {
            lowerLeftSpriteRenderer.sprite = cornerSprite;
            isCorner                       = true;
        }
        else {
            lowerLeftSpriteRenderer.sprite = regularSprite;
        }

        // the upper left
        if (!_left && !_up && !_UL) {
            upperLeftSpriteRenderer.sprite = cornerSprite;
            isCorner                       = true;
        }
        else {
            upperLeftSpriteRenderer.sprite = regularSprite;
        }

        // The full sprite shows whenever every quarter has at least one of its three cells filled.
        SetFull(!isCorner);


        // An existing decoration is kept across repeated ready events, so a block has at most one.
        if (_deco) {
            return;
        }
        
        // Sides are tried up, down, right, then left, each with its own roll. With decoChance 0.2
        // and all sides open, up has a 20% chance and left 0.8³ × 0.2 ≈ 10%.
        if (!_up && UnityEngine.Random.value < decoChance) {
            _deco           = SimplePool.Spawn(decoPrefab, transform.position + transform.up, Quaternion.identity, transform);
        }
        else if (!_down && UnityEngine.Random.value < decoChance) {
            _deco           = SimplePool.Spawn(decoPrefab, transform.position - transform.up, Quaternion.identity, transform);
            // The position follows the block's rotated axes, but the facing is set in world axes.
            _deco.transform.up = Vector2.down;
        }
        else if (!_right && UnityEngine.Random.value < decoChance) {
            _deco           = SimplePool.Spawn(decoPrefab, transform.position + transform.right, Quaternion.identity, transform);
            _deco.transform.up = Vector2.right;
        }
        else if (!_left && UnityEngine.Random.value < decoChance) {
            _deco           = SimplePool.Spawn(decoPrefab, transform.position - transform.right, Quaternion.identity, transform);
            _deco.transform.up = Vector2.left;
        }
    }

    private void SetFull(bool isFullTile) {
        upperRightSpriteRenderer.enabled = !isFullTile;
        lowerRightSpriteRenderer.enabled = !isFullTile;
        lowerLeftSpriteRenderer.enabled  = !isFullTile;
        upperLeftSpriteRenderer.enabled  = !isFullTile;
        fullSpriteRenderer.enabled       = isFullTile;
    }
}
