/*
 * Scene whose visibility change does nothing and returns no coroutine.
 */
using UnityEngine;

public class InSceneComplete : InScene {
    public override Coroutine SetVisibility(bool setVisible) {
        return null;
    }
}
