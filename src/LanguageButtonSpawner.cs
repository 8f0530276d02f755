/*
 * At start, creates one child button for each language the localization manager reports and passes
 * that language string to the button's Init. The prefab must carry a ChooseLanguageButton.
 */
using I2.Loc;
using UnityEngine;

public class LanguageButtonSpawner : MonoBehaviour
{
    public GameObject languageButtonPrefab;
    void Start()
    {
        string[] languages = LocalizationManager.GetAllLanguages(true);
        foreach (var language in languages)
        {
            ChooseLanguageButton lanButton = Instantiate(languageButtonPrefab, transform).GetComponent<ChooseLanguageButton>();
            lanButton.Init(language);

        }
    }
}
