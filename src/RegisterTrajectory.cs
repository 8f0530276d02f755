/*
 * Marker on trajectory pads that raises register and deregister events; registering also plays the
 * max-height sound. Bubble skips its short post-release collision grace for pads flagged
 * rejumpable.
 */
using System;
using UnityEngine;

public class RegisterTrajectory : MonoBehaviour {
    public event Action OnRegister;
    public event Action OnDeregister;

    // LAYER: Starpad
    // Register timings with star pad (except rejumpable)
    public bool isRejumpable;

    public void Register () {
        Audio.Event ("traj_max_height");
        if(OnRegister != null)
            OnRegister();
    }

    public void Deregister () {
        if(OnDeregister != null)
            OnDeregister();
    }
}
