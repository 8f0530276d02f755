/*
 * Turns a spike so its base rests on neighbouring ground, then chooses a corner or straight sprite
 * from the ground beside it. It runs on enable and on every section realign.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class SpikeAlign : MonoBehaviour
{
    public Sprite[] cornerSprites;
    public Sprite[] normalSprites;
    public Sprite cornerOutlineSprite;
    public Sprite normalOutlineSprite;

    public LayerMask groundLayer;
    public LayerMask otherAlignedLayer;

    [Header("References")]
    public SpriteRenderer spriteRenderer;
    public SpriteRenderer outlineSpriteRenderer;

    void Awake()
    {
        GetComponent<SBlock>().OnSectionRealign += Align;
        GetComponent<SBlock>().OnSectionRealign += Align;
    }

    void OnEnable()
    {
        Align();
    }

    void Align()
    {
        var raycastDirection = Vector2.up;
        var upVector = Vector2.up;
        // Probes up, left, down, then right. Each pass rotates the direction 90 degrees
        // counterclockwise. Ground in a direction makes the spike face away from it. A side whose
        // opposite cell already holds another aligned object is only kept as a fallback while the
        // search continues. Example: ground below and an empty cell above make the spike face up.
        for (var i = 0; i < 4; i++)
        {
            var hit = Physics2D.OverlapPoint((Vector2)transform.position + raycastDirection, groundLayer);
            if (hit)
            {
                var negativeHit = Physics2D.OverlapPoint((Vector2)transform.position - raycastDirection, otherAlignedLayer);
                if (!negativeHit)
                {
                    upVector = -raycastDirection;
                    break;
                }
                upVector = -raycastDirection;
            }
            raycastDirection = Quaternion.AngleAxis(90f, Vector3.forward) * raycastDirection;
        }

        // With no ground on any side, the spike stays facing world up.
        transform.up = upVector;

        // After rotating, ground on the spike's local left gives an unflipped corner sprite, and
        // ground on its right gives a flipped one. Otherwise a straight sprite is used.
        if (Physics2D.OverlapPoint((Vector2)(transform.position - transform.right), groundLayer))
        {
            spriteRenderer.sprite = cornerSprites[Random.Range(0, cornerSprites.Length)];
            spriteRenderer.flipX = false;
            outlineSpriteRenderer.sprite = cornerOutlineSprite;
            outlineSpriteRenderer.flipX = false;
        }
        else if (Physics2D.OverlapPoint((Vector2)(transform.position + transform.right), groundLayer))
        {
            spriteRenderer.sprite = cornerSprites[Random.Range(0, cornerSprites.Length)];
            spriteRenderer.flipX = true;
            outlineSpriteRenderer.sprite = cornerOutlineSprite;
            outlineSpriteRenderer.flipX = true;
        }
        else
        {
            spriteRenderer.sprite = normalSprites[Random.Range(0, normalSprites.Length)];
            spriteRenderer.flipX = false;
            outlineSpriteRenderer.sprite = normalOutlineSprite;
            outlineSpriteRenderer.flipX = false;
        }
    }
}
