/*
 * Swaps the image to completeSprite on enable once the level given by LevelInfo(5, 15) is
 * completed; otherwise the sprite is left unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class ComicSecret : MonoBehaviour
{
    public Image image;
    public Sprite completeSprite;

    void OnEnable()
    {
        if (ProgressLoaderSaver.GetLevelProgress(new LevelInfo(5, 15)).levelStats.isCompleted)
        {
            image.sprite = completeSprite;
        }
    }
}
