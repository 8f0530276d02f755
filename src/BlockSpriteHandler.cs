/*
 * Picks and rotates a block's sprite from which of its four neighbouring cells hold ground
 * colliders. When the parent SBlock raises its section-ready event, four point checks fill a
 * direction array. TileCalculator turns that array into a sprite type and rotation, and the
 * matching sprite is assigned and copied into the optional sprite mask.
 */
using UnityEngine;

public class BlockSpriteHandler : MonoBehaviour {
    [Header("Assets")]
    public Sprite spriteSide;

    public Sprite spriteCorner;
    public Sprite spriteHorseshoe;
    public Sprite spriteTwoSides;
    public Sprite spriteFourSides;
    public Sprite spriteNone;
    public Sprite spriteInside;
    public LayerMask groundLayer;
    [Header("References")]
    public SpriteRenderer spriteRenderer;

    public  SpriteMask   spriteMask;

    private BlockSpriteType _type;
    /// <summary>
    /// Index 0 is up, 1 left, 2 down, 3 right; this order is what gets passed to TileCalculator.
    /// </summary>
    private bool[]          _blockedDirections;

    private SBlock _sBlock;

    void Awake() {
        _sBlock = GetComponentInParent<SBlock>();
        _sBlock.OnSectionReady += HandleSprite;
        _blockedDirections     =  new[] {false, false, false, false};
    }

    private void HandleSprite() {
        for (var i = 0; i < 4; i++) {
            _blockedDirections[i] = false;
        }

        // Offsets are fixed one-unit world-space steps, independent of this transform's rotation.
        _blockedDirections[0] = Physics2D.OverlapPoint(transform.position + new Vector3(0, 1), groundLayer);
        _blockedDirections[1] = Physics2D.OverlapPoint(transform.position + new Vector3(-1, 0), groundLayer);
        _blockedDirections[2] = Physics2D.OverlapPoint(transform.position + new Vector3(0, -1), groundLayer);
        _blockedDirections[3] = Physics2D.OverlapPoint(transform.position + new Vector3(1, 0), groundLayer);

        UpdateSprite();
    }

    private void UpdateSprite() {
        var tile = TileCalculator.CalcSpriteData(_blockedDirections);

        _type = tile.spriteType;

        switch (_type) {
        case BlockSpriteType.side:
            spriteRenderer.sprite = spriteSide;
            break;
        case BlockSpriteType.corner:
            spriteRenderer.sprite = spriteCorner;
            break;
        case BlockSpriteType.horseshoe:
            spriteRenderer.sprite = spriteHorseshoe;
            break;
        case BlockSpriteType.twoSides:
            spriteRenderer.sprite = spriteTwoSides;
            break;
        case BlockSpriteType.fourSides:
            spriteRenderer.sprite = spriteFourSides;
            break;
        case BlockSpriteType.none:
            spriteRenderer.sprite = spriteNone;
            break;
        case BlockSpriteType.inside:
            spriteRenderer.sprite = spriteInside;
            break;
        // An unlisted type keeps whatever sprite was already there, though the rotation below is
        // still applied.
        default:
            break;
        }

        // The rotation value counts quarter turns about Z; for example, a value cast to 2 gives
        // 180 degrees.
        spriteRenderer.transform.rotation = Quaternion.AngleAxis((int) tile.spriteRotation * 90, Vector3.forward);

        // Copying after the switch keeps the mask matching the renderer's final sprite.
        if (spriteMask) {
            spriteMask.sprite = spriteRenderer.sprite;
        }
    }
}
