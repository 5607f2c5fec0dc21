/*
 * Plain serializable data types for the stickman controllers: they only hold values and have no
 * behaviour of their own, so what each field does depends on the code that reads it.
 */
using UnityEngine;

[System.Serializable]
public class SPControllerSettings
{
    public bool useAutoGrab = true;
    public bool useActiveAnimation = true;
    public bool useStabilization = true;
}

[System.Serializable]
public struct PInitSettings
{
    public SOrientation orientation;
    public bool applyAnimationControllerPose;
    public bool kinematic;
    public JointsParamsState jointParamsState;
}

[System.Serializable]
public struct SLerpSettings
{
    public float lerpTime;
    public AnimationCurve lerpCurve;
}

[System.Serializable]
public class SPtoAConvert
{
    public string limbName;
    public Vector3 relativePosition;
    /// <summary>
    /// Starts as the identity rotation, so an entry whose rotation is never set adds no turn.
    /// </summary>
    public Quaternion fromToRotation = Quaternion.identity;
}

[System.Serializable]
public class SPLProperties
{
}

[System.Serializable]
public struct LimbAngleLimits
{
    public float min;
    public float max;
}

/// <summary>
/// Not marked Serializable, unlike the types above, so Unity does not save or show its fields in
/// the Inspector.
/// </summary>
public struct LimbCollisionInfo
{
    public SPhysicsLimb limb;
    public Collision c;
}

[System.Serializable]
public class JointParams
{
    public float spring;
    public float damp;
}

public struct AimLimb
{
    public SController controller;
    public string limbName;
    public System.Type limbType;
    public Transform t;
}
