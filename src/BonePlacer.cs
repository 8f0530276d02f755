/*
 * Lays bone sprites along chains of edge blocks so each edge tile shows a top, mid or single piece
 * facing along its chain. On a section realign every block falls back to its blob look with
 * placement none. On the late realign, each unplaced edge block picks an unplaced edge neighbour,
 * trying up, down, right, then left, and places toward it and then toward the opposite side.
 * PlaceInternal recurses through the neighbour's PlaceDirection in the same direction, so a run
 * gets mid pieces and the block where it stops gets a top piece. The placement field stops a block
 * from being placed twice.
 */
using System;
using UnityEngine;

public class BonePlacer : MonoBehaviour {
    public SpriteRenderer spriteRenderer;

    public SpriteRenderer blobRenderer;

    public SpriteRenderer outlineRenderer;

    public Sprite[]       topSprite;
    public Sprite[]       midSprite;
    public Sprite[]       singleSprite;

    private IsEdgeBlock _isEdgeBlock;

    /// <summary>
    /// The first four entries match the up, right, down, left indices used for neighbours and
    /// placement directions.
    /// </summary>
    private Vector2[] _vectorDirections = {
            new Vector2(0, 1), new Vector2(1, 0), new Vector2(0, -1), new Vector2(-1, 0),
            new Vector2(1, 1), new Vector2(1, -1), new Vector2(-1, -1), new Vector2(-1, 1)
    };

    /// <summary>
    /// Filled by CheckDirection in the late pass and cleared on each realign; it only decides which
    /// direction is chosen.
    /// </summary>
    private BonePlacer[] _unassignedEdgeNeighbors = new BonePlacer[4];

    public Placement placement;

    public enum Placement {
        none,
        top,
        mid,
        single
    }

    void Awake() {
        _isEdgeBlock = GetComponent<IsEdgeBlock>();
        GetComponent<SBlock>().OnSectionRealign += HandleSectionRealign;
        GetComponent<SBlock>().OnSectionRealignLate += HandleSectionRealignLate;
    }

    private void HandleSectionRealign() {
        spriteRenderer.enabled = false;
        outlineRenderer.enabled = false;
        blobRenderer.enabled    = true;
        // Clearing placement here lets the late pass place every block again after a realign.
        placement               = Placement.none;
        for (var i = 0; i < _unassignedEdgeNeighbors.Length; i++) {
            _unassignedEdgeNeighbors[i] = null;
        }
    }

    private void HandleSectionRealignLate() {
        if (placement != Placement.none) {
            return; // already placed
        }

        if (!_isEdgeBlock.isEdgeBlock) {
            return; // not an edge tile
        }

        // first, add all the possible outer neighbors
        for (var i = 0; i < 4; i++) {
            _unassignedEdgeNeighbors[i] = CheckDirection(i);
        }

        // Vertical neighbours win over horizontal ones, so a block touching runs both ways joins
        // the vertical one.
        if (_unassignedEdgeNeighbors[0]) {
            ChosenDirection(0);
        } else if (_unassignedEdgeNeighbors[2]) {
            ChosenDirection(2);
        } else if (_unassignedEdgeNeighbors[1]) {
            ChosenDirection(1);
        } else if (_unassignedEdgeNeighbors[3]) {
            ChosenDirection(3);
        }

        // No eligible neighbour in any direction, so the block gets a single piece pointing right
        // (index 1).
        if (placement == Placement.none) {
            SetSprite(Placement.single, 1);
        }
    }

    public void ChosenDirection(int direction) {
        // The second call sets this block's own sprite again, so the opposite side decides its
        // final look. For example, choosing up with nothing below extends the run upward but
        // leaves this block as a top piece facing down.
        PlaceInternal(direction);
        PlaceInternal(GetOppositeDirection(direction));
    }

    /// <summary>
    /// Called by a neighbour extending a run into this block; it returns false and changes nothing
    /// when the block is already placed or is not an edge.
    /// </summary>
    public bool PlaceDirection(int direction) {
        if (placement != Placement.none)
            return false;
        if (!_isEdgeBlock.isEdgeBlock) {
            return false;
        }

        PlaceInternal(direction);
        return true;
    }

    bool PlaceInternal(int direction) {
        if (_isEdgeBlock.upRightDownLeftNeighbors[direction]
                && _isEdgeBlock.upRightDownLeftNeighbors[direction].isEdgeBlock
                && _isEdgeBlock.upRightDownLeftNeighbors[direction].bonePlacer
                && _isEdgeBlock.upRightDownLeftNeighbors[direction].bonePlacer.placement == Placement.none) {
            // The neighbour is handled first and carries the run on in the same direction; this
            // block then becomes a mid piece in both branches.
            if (_isEdgeBlock.upRightDownLeftNeighbors[direction].GetComponent<BonePlacer>().PlaceDirection(direction)) {
                SetSprite(Placement.mid, direction);
            }
            else {
                SetSprite(Placement.mid, direction);
            }
        }
        else {
            // No eligible neighbour this way, so this block ends the run and its top piece faces
            // outward.
            SetSprite(Placement.top, direction);
            return false;
        }

        return true;
    }

    private void SetSprite(Placement newPlacement, int direction) {
        switch (newPlacement) {
        case Placement.top:

            // The integer Random.Range excludes its upper bound, so any entry of the array can be
            // picked.
            spriteRenderer.sprite = topSprite[UnityEngine.Random.Range(0, topSprite.Length)];
            break;
        case Placement.mid:

            spriteRenderer.sprite = midSprite[UnityEngine.Random.Range(0, midSprite.Length)];
            break;
        case Placement.single:

            spriteRenderer.sprite = singleSprite[UnityEngine.Random.Range(0, singleSprite.Length)];
            break;
        default:
            throw new ArgumentOutOfRangeException(nameof(newPlacement), newPlacement, null);
        }

        // Points the sprite's up axis along the direction; for example, index 2 turns it upside
        // down.
        spriteRenderer.transform.up = _vectorDirections[direction];
        spriteRenderer.enabled      = true;
        outlineRenderer.enabled     = true;
        blobRenderer.enabled        = false;

        placement = newPlacement;
    }

    private int GetOppositeDirection(int dir) {
        // Maps 0 (up) to 2 (down), 1 (right) to 3 (left), and back.
        return (dir + 2) % 4;
    }

    /// <summary>
    /// Uses the same test as PlaceInternal: the neighbour exists, is an edge block, has a
    /// BonePlacer and is still unplaced.
    /// </summary>
    private BonePlacer CheckDirection(int direction) {
        if (_isEdgeBlock.upRightDownLeftNeighbors[direction]
                && _isEdgeBlock.upRightDownLeftNeighbors[direction].isEdgeBlock
                && _isEdgeBlock.upRightDownLeftNeighbors[direction].bonePlacer
                && _isEdgeBlock.upRightDownLeftNeighbors[direction].bonePlacer.placement == Placement.none) {
            return _isEdgeBlock.upRightDownLeftNeighbors[direction].bonePlacer;
        }

        return null;
    }
}
