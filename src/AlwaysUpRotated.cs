/*
 * After its block's late realign, resets this object's up to world up, so it stays upright however
 * the block is rotated.
 */
using UnityEngine;

public class AlwaysUpRotated : MonoBehaviour
{
    [Header("References")]
    public SBlock sBlock;
    
    private void Awake()
    {
        sBlock.OnSectionRealignLate += HandleRealignLate;
    }

    void HandleRealignLate()
    {
        transform.up = Vector2.up;
    }
}
