/*
 * Receives grab and ungrab notifications through IGrabListener, keeps a flag of whether it is
 * currently held, and relays each notification to optional delegates after updating the flag.
 */
using UnityEngine;

public class GrabListener : MonoBehaviour, IGrabListener
{
    public bool isGrabed;

    public System.Action<GrabLimb, Rigidbody> OnGrabEvent;
    public System.Action<GrabLimb> OnUngrabEvent;

    public void OnGrab(GrabLimb grabLimb, Rigidbody connectionRb)
    {
        // The flag is set before subscribers run, and it is what HangClimbJump re-reads after its
        // delay.
        isGrabed = true;

        if(OnGrabEvent != null)
        {
            OnGrabEvent.Invoke(grabLimb, connectionRb);
        }
    }

    public void OnUngrab(GrabLimb grabLimb)
    {
        isGrabed = false;

        if(OnUngrabEvent != null)
        {
            OnUngrabEvent.Invoke(grabLimb);
        }
    }
}
