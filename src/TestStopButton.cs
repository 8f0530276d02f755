/*
 * Swaps the button image between play and pause icons as the builder enters or leaves test play.
 * The pause icon shows during a test.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestStopButton : MonoBehaviour
{
    public Image image;
    public Sprite playSprite;
    public Sprite pauseSprite;

    private void Awake()
    {
        InSceneBuilder.OnChangeTestState += HandleChangeTestState;
    }

    private void OnDestroy()
    {
        InSceneBuilder.OnChangeTestState -= HandleChangeTestState;
    }

    private void HandleChangeTestState(bool doTest)
    {
        image.sprite = doTest ? pauseSprite : playSprite;
    }
}
