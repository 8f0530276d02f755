/*
 * Gives a foreground decoration a random sprite from randomSprites and a random offset within
 * randomRadius each time it is enabled.
 */
using UnityEngine;

// ReSharper disable once CheckNamespace
public class ForegroundObject : MonoBehaviour
{
    /// <summary>
    /// Static, so every instance draws from one bag, sized by the sprite count of whichever
    /// instance wakes first.
    /// </summary>
    private static GrabBag grabbag;
    public float randomRadius;
    public SpriteRenderer spriteRenderer;
    public Sprite[] randomSprites;

    void Awake()
    {
        if (grabbag == null)
        {
            grabbag = new GrabBag(randomSprites.Length);
        }
    }
    
    void OnEnable()
    {
        Draw();
    }

    public void Draw()
    {
        spriteRenderer.transform.localPosition = Random.insideUnitCircle * randomRadius;
        spriteRenderer.sprite = randomSprites[grabbag.Grab()];
    }
}
