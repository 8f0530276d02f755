/*
 * Forwards a button click to SwipeWorlds.ChangeScreen, passing this arrow's configured direction.
 */
using UI = UnityEngine.UI;
using UnityEngine;

public class ArrowClicker : MonoBehaviour {
    public int direction;
    public SwipeWorlds swipeWorlds;

    public void Click() {
        swipeWorlds.ChangeScreen(direction);
    }
}
