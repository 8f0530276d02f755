/*
 * Update maps a world x of 0, half and full screen width to position -1, 0 and 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class ComicFrame : MonoBehaviour
{
    [Header("References")]
    public Image image;
    public float position;

    public void Init(ComicFrameSO comicFrameSO)
    {
    }

    private void Update()
    {
        position = (transform.position.x / (Screen.width * 0.5f)) - 1;
    }
}
