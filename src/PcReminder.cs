using UnityEngine;

/// <summary>
/// The reminder panel of the main menu; InSceneMenu shows its object each time the menu appears.
/// </summary>
public class PcReminder : MonoBehaviour
{
}
