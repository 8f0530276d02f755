/*
 * Opens a web page on a normal click. A click made with more than two touches, with player 0's
 * Start held, or with Left Shift held instead toggles a stored opt-out flag.
 */
using DG.Tweening;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public class PrivacyPolicyButton : MonoBehaviour
{
    private Image _image;
    private Button _button;

    private void Awake()
    {
        _image = GetComponent<Image>();
        _button = GetComponent<Button>();
    }

    public void Click()
    {
        if (Input.touchCount > 2 || ReInput.players.GetPlayer(0).GetButton("Start") || Input.GetKey(KeyCode.LeftShift)) 
        {
            // A flag of 0 becomes 1 with a white flash, 1 becomes 0 with a red flash; either way
            // the image then fades out over half a second.
            if (PlayerPrefs.GetInt("FacebookOptOut", 0) == 0)
            {
                _image.color = Color.white;
                PlayerPrefs.SetInt("FacebookOptOut", 1);
            }
            else
            {
                _image.color = Color.red;
                PlayerPrefs.SetInt("FacebookOptOut", 0);
            }
            _image.DOFade(0, 0.5f);
        }
        else
        {
            Application.OpenURL("http://gamestudio.example/privacy/");
        }
    }
}
