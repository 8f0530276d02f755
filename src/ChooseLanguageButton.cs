/*
 * Init stores a language name and shows it as the label; clicking makes it I2's current language,
 * with a brief squash and sound.
 */
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class ChooseLanguageButton : MonoBehaviour
{
    public Text text;
    private string _language;
    
    public void Init(string language)
    {
        _language = language;
        text.text = language;
    }

    public void Click()
    {
        LocalizationManager.CurrentLanguage = _language;
        transform.DOPunchScale(-0.07f * Vector3.one, 0.1f, 10);
        Audio.Event("ui_select_general");
    }
}
