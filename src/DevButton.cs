/*
 * On Awake, hides the dev panel, its label and this button's own GameObject. Click toggles the
 * panel and enables the label only while the panel is open.
 */
using UnityEngine;
using UnityEngine.UI;

public class DevButton : MonoBehaviour
{
    [Header("References")]
    public GameObject devPanel;
    public Text buttonText;

    private void Awake()
    {
        devPanel.SetActive(false);
        buttonText.enabled = false;
        
        gameObject.SetActive(false);
    }

    public void Click()
    {
        devPanel.SetActive(!devPanel.activeInHierarchy);
        buttonText.enabled = devPanel.activeInHierarchy;
    }
}
