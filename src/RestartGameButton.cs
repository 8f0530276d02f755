/*
 * Reloads the scene named Main when clicked, restarting the game.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RestartGameButton : MonoBehaviour
{
    public void Click()
    {
        SceneManager.LoadScene("Main");
    }
}
