/*
 * Handles the Escape key, which is also the Android back button: on tile 2 of the scroll wheel it
 * quits the app, and on any other tile it scrolls back to tile 2.
 */
using UnityEngine;

public class AndroidExit : MonoBehaviour
{
    public ScrollWheelTilePlacer scrollWheelTilePlacer;

    void Awake()
    {
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (scrollWheelTilePlacer.GetCurrentTile() == 2)
            {
                Application.Quit();
            }
            else
            {
                scrollWheelTilePlacer.ScrollToTile(2);
            }
        }
    }
}
