/*
 * On click, punches the button smaller on unscaled time so that it also plays while time is
 * paused, plays a sound and forwards the press to its tile.
 */
using DG.Tweening;
using UnityEngine;

public class ScrollWheelTileButton : MonoBehaviour
{
    public ScrollWheelTile scrollWheelTile;


    public void Click()
    {
        transform.DOPunchScale(-.1f * Vector3.one, .2f, 3, 0).SetUpdate(true);
        Audio.Event("ui_pop_up");
        scrollWheelTile.ScrollToThis();
    }
}
