/*
 * Filters Unity trigger enter and exit callbacks by layer mask. For a collider on a matching layer
 * it records whether the trigger is active and forwards that collider, plus this component, to any
 * subscribed delegate.
 */
using System;
using UnityEngine;

public class ColliderTrigger : MonoBehaviour
{
    public ColliderTriggerState state;
    public LayerMask layerMask;

    public Action<Collider, ColliderTrigger> OnTriggerEnterEvent;
    public Action<Collider, ColliderTrigger> OnTriggerExitEvent;

    void OnTriggerEnter(Collider other)
    {
        // The layer is in the mask exactly when OR-ing its bit changes nothing. For example, layer
        // 3 gives bit 8, and the test passes only if the mask already has bit 8 set.
        if(layerMask == (layerMask | (1 << other.gameObject.layer)))
        {
            state = ColliderTriggerState.active;

            if (OnTriggerEnterEvent != null)
            {
                OnTriggerEnterEvent(other, this);
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        // Same layer test as on enter, so exits from layers outside the mask leave the state
        // unchanged.
        if (layerMask == (layerMask | (1 << other.gameObject.layer)))
        {
            state = ColliderTriggerState.unactive;

            if (OnTriggerExitEvent != null)
            {
                OnTriggerExitEvent(other, this);
            }
        }
    }
}
