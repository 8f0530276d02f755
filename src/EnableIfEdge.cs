/*
 * Shows or hides a target object each time the linked IsEdgeBlock reports its edge check.
 */
using UnityEngine;

public class EnableIfEdge : MonoBehaviour {
    public IsEdgeBlock isEdgeBlock;
    public GameObject  enableOnEdge;

    void Awake() {
        isEdgeBlock.OnCheckEdge += HandleEdgeCheck;
    }

    private void HandleEdgeCheck(bool isEdge) {
        enableOnEdge.SetActive(isEdge);
    }
}
