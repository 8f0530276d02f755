using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Swaps a tile between a plain blob look and a bordered edge sprite across a section realign. The
/// early handler restores the blob look with the collider on. The late handler reads the
/// IsEdgeBlock result and either keeps the blob with the collider off for interior tiles, or shows
/// a random single sprite and outline for edge tiles.
/// </summary>
public class SimpleBlockPlacer : MonoBehaviour
{
    public SpriteRenderer spriteRenderer;
    public SpriteRenderer blobRenderer;
    public SpriteRenderer outlineRenderer;
    public Collider2D disableCollider;
    public Sprite[] singleSprites;

    IsEdgeBlock _isEdgeBlock;

    void Awake()
    {
        _isEdgeBlock = GetComponent<IsEdgeBlock>();
        GetComponent<SBlock>().OnSectionRealignEarly += HandleSectionRealignEarly;
        GetComponent<SBlock>().OnSectionRealignLate += HandleSectionRealignLate;
    }

    /// <summary>
    /// Every tile returns to the same starting state before edges are worked out. Enabling the
    /// collider lets neighbouring tiles detect this one.
    /// </summary>
    void HandleSectionRealignEarly()
    {
        disableCollider.enabled = true;
        spriteRenderer.enabled = false;
        outlineRenderer.enabled = false;
        blobRenderer.enabled = true;
    }

    void HandleSectionRealignLate()
    {
        // This relies on isEdgeBlock having been recomputed by the time this late handler runs.
        if (!_isEdgeBlock.isEdgeBlock)
        {
            spriteRenderer.enabled = false;
            disableCollider.enabled = false;
            return;
        }
        spriteRenderer.sprite = singleSprites[Random.Range(0, singleSprites.Length)];
        spriteRenderer.enabled = true;
        outlineRenderer.enabled = true;
        blobRenderer.enabled = false;
    }
}
