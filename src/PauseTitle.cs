/*
 * Writes the pause heading on each enable, showing the zero-based level number plus one.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseTitle : MonoBehaviour
{
    private Text _text;

    private void Awake()
    {
        _text = GetComponent<Text>();
    }

    private void OnEnable()
    {
        _text.text = "LEVEL " + (CurrentLevel.levelInfo.levelNum + 1) + " PAUSE";
    }
}
