/*
 * Clicking plays the pause panel's retract animation, then calls SceneLoader's Back.
 */
using UnityEngine;

public class BgButton : MonoBehaviour
{
    [Header("References")]
    public PauseAnimation pauseAnimation;

    public void Click()
    {
        pauseAnimation.Retract(() =>
        {
            SceneLoader.instance.Back(false);
        });
    }
}
