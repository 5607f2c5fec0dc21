/*
 * SetMotionInput stores the value that each physics step turns into a force on the main body.
 */
using UnityEngine;

/// <summary>
/// A physics vehicle: the motion input (0..1) pushes its body.
/// </summary>
public class PVehicle : MonoBehaviour
{
    public Rigidbody mainBodyRB;
    public Transform riderAnchor;
    public Transform lineCrossCheck;
    public Transform arrowAnchor;
    public float dismountForce = 1f;
    public float motorForce = 20f;

    private float motionInput;

    public void SetMotionInput(float input)
    {
        motionInput = input;
    }

    void FixedUpdate()
    {
        if (motionInput == 0f)
        {
            return;
        }

        // The force runs along the body's own right axis: input 0.5 with motorForce 20 gives a
        // force of 10.
        mainBodyRB.AddForce(mainBodyRB.transform.right * motorForce * motionInput);
    }
}
