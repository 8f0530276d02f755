/*
 * Each frame, tints an image from the clear colour toward the overlay colour by the absolute sum
 * of the swipe menu's transition and start positions, reaching full overlay at 1 or more.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuOverlay : MonoBehaviour
{
    public Color overlayColor;
    public Color clearColor;

    [Header("References")] public SwipeMenus swipeMenus;
    public Image myImage;
    private void Update()
    {
        myImage.color = Color.Lerp(clearColor, overlayColor, Mathf.Abs(swipeMenus.transitionPosition + swipeMenus.startPosition));
        
    }
}
