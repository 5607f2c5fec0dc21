using System.Collections.Generic;
using UnityEngine;

public class VehicleSpawnArgs
{
    public string compositionName;
    public string vehicleName;
    public Vector3 spawnPosition;
}

[System.Serializable]
public class VehicleComposition
{
    public string compositionName;
    public List<PVehicle> vehicles;
}

/// <summary>
/// Spawns the vehicle of a vehicle stage from its named composition and joins the rider's ragdoll
/// to it.
/// </summary>
public class VehicleManager : MonoBehaviour
{
    public List<VehicleComposition> compositions;
    public PVehicle currentVehicle;

    private List<FixedJoint> riderJoints = new List<FixedJoint>();

    public void EquipStickmanWithVehicle(VehicleSpawnArgs args, VehicleRider rider)
    {
        ClearPlayerRiderJoints();
        if (currentVehicle != null)
        {
            Destroy(currentVehicle.gameObject);
        }

        currentVehicle = Instantiate(GetVehiclePrefab(args.compositionName, args.vehicleName), args.spawnPosition, Quaternion.identity);

        // The rider is posed on the seat, its ragdoll built from that pose, then held to the body.
        SController controller = rider.GetComponent<SController>();
        controller.animationController.transform.position = currentVehicle.riderAnchor.position;
        // The ragdoll is turned back on: an in-game restart turns it off (kinematic, colliders off, hidden).
        controller.EnableSPhysicsObject(true);
        controller.InitializeForVehicle(rider.ridePoseName);

        for (int i = 0; i < rider.attachLimbNames.Length; i++)
        {
            SPhysicsLimb limb = controller.physicsController.physicsLimbs[SUtils.GetLimb(rider.attachLimbNames[i])];
            FixedJoint joint = limb.rb.gameObject.AddComponent<FixedJoint>();
            joint.connectedBody = currentVehicle.mainBodyRB;
            riderJoints.Add(joint);
        }

        CameraFollow.instance.TrackSLimbsHolder(controller.physicsController);
    }

    public void ClearPlayerRiderJoints()
    {
        for (int i = 0; i < riderJoints.Count; i++)
        {
            if (riderJoints[i] != null)
            {
                Destroy(riderJoints[i]);
            }
        }
        riderJoints.Clear();
    }

    PVehicle GetVehiclePrefab(string compositionName, string vehicleName)
    {
        for (int i = 0; i < compositions.Count; i++)
        {
            if (compositions[i].compositionName != compositionName)
            {
                continue;
            }
            for (int j = 0; j < compositions[i].vehicles.Count; j++)
            {
                if (compositions[i].vehicles[j].name == vehicleName)
                {
                    return compositions[i].vehicles[j];
                }
            }
        }
        Debug.LogError("No vehicle " + vehicleName + " in composition " + compositionName);
        return null;
    }
}
