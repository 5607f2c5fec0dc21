using UnityEngine;

/// <summary>
/// Marks the stickman that can ride a vehicle: which pose it rides in and which limbs hold on to
/// the vehicle.
/// </summary>
public class VehicleRider : MonoBehaviour
{
    public string ridePoseName = "vehicle_ride";
    public string[] attachLimbNames = new string[] { "spine1", "larm2", "rarm2" };
}
