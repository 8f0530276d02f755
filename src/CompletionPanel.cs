/*
 * Attaches a behaviour whose only method, Start, is empty, so it does no work.
 */
using UnityEngine;
using UnityEngine.UI;

public class CompletionPanel : MonoBehaviour {
    private void Start() {
    }
}
