using UnityEngine;

/// <summary>
/// A physics vehicle: the motion input (0..1) drives its wheels, or pushes the body when it has
/// none.
/// </summary>
public class PVehicle : MonoBehaviour
{
    public Rigidbody mainBodyRB;
    public Rigidbody[] wheels;
    public Transform riderAnchor;
    public Transform lineCrossCheck;
    public Transform arrowAnchor;
    public float dismountForce = 1f;
    public float motorTorque = 50f;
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

        if (wheels != null && wheels.Length > 0)
        {
            // Negative z torque rolls the wheels to the right.
            for (int i = 0; i < wheels.Length; i++)
            {
                wheels[i].AddTorque(new Vector3(0, 0, -motorTorque * motionInput));
            }
        }
        else
        {
            mainBodyRB.AddForce(mainBodyRB.transform.right * motorForce * motionInput);
        }
    }
}
