/*
 * Forwards collisions from layers in touchMask to the linked Grab as a player touch.
 */
using UnityEngine;

public class GrabRod : MonoBehaviour
{
    public Grab grab;
    public LayerMask touchMask;

    void OnCollisionEnter(Collision collision)
    {
        if (touchMask.value == (touchMask.value | (1 << collision.gameObject.layer)))
        {
            grab.OnPlayerTouch();
        }
    }
}
