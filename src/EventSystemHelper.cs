/*
 * Keeps UI selection from being lost. Each frame it remembers the selected object and, when the
 * selection becomes empty, restores the last one. Clear forgets it, so nothing is restored.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EventSystemHelper : MonoBehaviour {
    /// <summary>
    /// Assigned in Awake, so the last instance to wake is the one kept.
    /// </summary>
    public static EventSystemHelper instance;
    private GameObject _lastSelectedGameObject;

    private void Awake() {
        instance = this;
    }

    public void Clear() {
        _lastSelectedGameObject = null;
    }

    private void Update() {
        if (!EventSystem.current) {
            return;
        }

        if (EventSystem.current.currentSelectedGameObject) {
            _lastSelectedGameObject = EventSystem.current.currentSelectedGameObject;
        } else if (_lastSelectedGameObject) {
            EventSystem.current.SetSelectedGameObject(_lastSelectedGameObject);
        }
    }
}
