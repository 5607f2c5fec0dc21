/*
 * Weapon enums and serializable data: controller states, the clock used for delays, arm IK anchor
 * offsets per IK unit name, a maximum thickness per layer name, and glass pieces with their joint,
 * collider and broken flag.
 */
using UnityEngine;

public enum SWeaponControllerState
{
    none,
    shoot
}

public enum EnemyWeapnControllerState
{
    none,
    attacking
}

/// <summary>
/// Clock of shoot and reload delays: scaledTime (Time.time) or realTime (Time.unscaledTime).
/// </summary>
public enum WeaponTimingType
{
    scaledTime,
    realTime
}

[System.Serializable]
public struct WeaponLimbIKAnchor
{
    public string ikUnitName;
    public Vector3 armsIKLocalPosition;
    public Quaternion armsIKLocalRotation;
}

[System.Serializable]
public class LayerPenetration
{
    public string layerName;
    public float maxThickness;
}

[System.Serializable]
public class GlassPiece
{
    public Transform piece;
    public bool isBroken;
    public FixedJoint joint;
    public Collider collider;
}
