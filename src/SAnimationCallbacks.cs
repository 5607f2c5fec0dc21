/*
 * Relays two parameterless calls: one starts the controller's physics jump from its cached
 * arguments, and the other raises OnHangToRunAnimation when a handler is attached.
 */
using UnityEngine;

public class SAnimationCallbacks : MonoBehaviour {

    public System.Action OnHangToRunAnimation;

    public SController controller;

    public void JumpFinalAnimationEvent() {
        controller.PerformJumpCallback();
    }

    public void OnHangToRunAnimationCallback() {
        if(OnHangToRunAnimation != null)
            OnHangToRunAnimation();
    }
}
