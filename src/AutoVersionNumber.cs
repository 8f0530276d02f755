/*
 * Shows Application.version with a "V" prefix in this GameObject's Text on Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutoVersionNumber : MonoBehaviour
{
  private Text _text;

  private void Awake()
  {
    _text = GetComponent<Text>();
    _text.text = "V" + UnityEngine.Application.version;
  }
}
