/*
 * Decides whether a ground tile lies on the outside of its shape by probing the grid cells around
 * it on groundLayer. Each time the owning SBlock realigns its section, the tile rechecks itself
 * and raises OnCheckEdge with the result. The check also records which side neighbours are tiles,
 * and one rotation for each open side. That rotation's up vector points out of the tile.
 */
using UnityEngine;
using System;
using Sirenix.OdinInspector;
using System.Collections.Generic;

public class IsEdgeBlock : MonoBehaviour
{
    public LayerMask groundLayer;
    [HideInInspector]
    public IsEdgeBlock[] upRightDownLeftNeighbors = new IsEdgeBlock[4];
    [HideInInspector]
    public List<Quaternion> edgeRotations = new List<Quaternion>();
    public BonePlacer bonePlacer;

    /// <summary>
    /// The first four entries are the side directions, in the same order as
    /// upRightDownLeftNeighbors. The last four are the diagonals.
    /// </summary>
    private Vector3Int[] _checkDirections = new [] {Vector3Int.up, Vector3Int.right, Vector3Int.down, Vector3Int.left,
    new Vector3Int(1, 1, 0), new Vector3Int(1, -1, 0), new Vector3Int(-1, -1, 0), new Vector3Int(-1, 1, 0)};

    public event Action<bool> OnCheckEdge = delegate { };
    public bool isEdgeBlock { get; private set; }

    void Awake()
    {
        GetComponent<SBlock>().OnSectionRealign += HandleSectionAlign;
    }

    void HandleSectionAlign()
    {
        CheckIfEdge();
        OnCheckEdge(isEdgeBlock);
    }

    void CheckIfEdge()
    {
        isEdgeBlock = false;
        edgeRotations.Clear();
        // Example: a tile at (3,2) with nothing at (4,2). It gets a null right neighbour and one
        // rotation whose up is +x.
        for (var i = 0; i < 4; i++)
        {
            var hit = Physics2D.OverlapPoint(transform.position + _checkDirections[i], groundLayer);
            if (hit)
            {
                upRightDownLeftNeighbors[i] = hit.GetComponent<IsEdgeBlock>();
                continue;
            }

            isEdgeBlock = true;
            upRightDownLeftNeighbors[i] = null;
            edgeRotations.Add(Quaternion.LookRotation(Vector3.forward, _checkDirections[i]));
        }

        // Diagonals are probed only when all four sides are filled. They can mark a tile as an
        // edge, but they add no rotations and no neighbours.
        if (isEdgeBlock) return;

        for (var i = 4; i < 8; i++)
        {
            var hit = Physics2D.OverlapPoint(transform.position + _checkDirections[i], groundLayer);
            if (hit) continue;
            isEdgeBlock = true;
            return;
        }
    }
}
