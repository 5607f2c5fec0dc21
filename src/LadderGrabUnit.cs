/*
 * Grab target that destroys its own GameObject once a limb releases it.
 */
using UnityEngine;

public class LadderGrabUnit : MonoBehaviour, IGrabListener
{
    public void OnGrab(GrabLimb grabLimb, Rigidbody connectionRb)
    {
    }

    public void OnUngrab(GrabLimb grabLimb)
    {
        Destroy(gameObject);
    }
}
