/*
 * Static helpers for physics: mirroring angle limits, finding the nearest point on a set of
 * colliders, toggling collisions between colliders, testing layer masks and estimating collision
 * damage.
 */
using UnityEngine;

public static class PUtils {

    public const int grabableLayerIndex = 9;

    /// <summary>
    /// Mirrors the limits around zero. Example: min -30 and max 60 become min -60 and max 30.
    /// JointLimits is a struct, so the changed copy must be assigned back.
    /// </summary>
    public static void SwapHingeJointOrientation(ref HingeJoint joint) {
	    JointLimits jlimits = joint.limits;

        float lowerLimit = jlimits.min;
        jlimits.min = -jlimits.max;
        jlimits.max = -lowerLimit;

        joint.limits = jlimits;
	}

    
    /// <summary>
    /// Same mirroring for a plain range: (10, 45) returns (-45, -10).
    /// </summary>
    public static Vector2 SwapWeaponMinMaxAngleOrientation(float min, float max) {

        float lowerLimit = min;
        min = -max;
        max = -lowerLimit;
        return new Vector2(min, max);
        
    }

    public static Vector2 GetClosestColliderPoint(Collider[] colliders, Vector2 point) {

        // Starting at (MinValue, MinValue) makes the first squared distance overflow to infinity,
        // so any finite candidate replaces it; a null or empty array returns this start value.
        Vector2 closestPoint = new Vector2(float.MinValue, float.MinValue);

        if (colliders != null && colliders.Length > 0) {
            for (int i = 0; i < colliders.Length; i++) {
                for (int j = 0; j < colliders.Length; j++) {
                    // The Vector2 point is widened to z = 0 for ClosestPoint.
                    Vector3 closestColliderPoint = colliders[j].ClosestPoint(point);

                    if ((point - (Vector2)closestColliderPoint).sqrMagnitude < (point - closestPoint).sqrMagnitude) {
                        closestPoint = closestColliderPoint;
                    }
                }
            }
        }
        return closestPoint;
    }

    public static void EnableCollision(Collider[] colliders, Collider collider, bool enableCollision) {
        for (int i = 0; i < colliders.Length; i++) {
            // IgnoreCollision takes the inverse flag, so enableCollision true stops ignoring the
            // pair.
            Physics.IgnoreCollision(colliders[i], collider, !enableCollision);
        }
    }

    public static bool LayerIsInLayerMask(int layer, LayerMask layerMask) {
        // True when the layer's bit is already in the mask. Example: layer 9 is bit 512, and a
        // mask that already contains it is unchanged by the OR.
        return layerMask == (layerMask | (1 << layer));
    }

    public static Vector3 GetCollisionDamage(Collision c) {
        return c.relativeVelocity * c.impulse.magnitude;
    }
    
}
