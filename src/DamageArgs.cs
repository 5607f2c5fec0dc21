/*
 * Damage payloads handed to IDamagable.GetDamage: an abstract base carries the amount, each
 * subclass adds what its kind of hit knows, and a serializable group holds multipliers and limits.
 */
using UnityEngine;

public interface IDamagable
{
    void GetDamage(DamageArgs args);
}

public abstract class DamageArgs
{
    public float damage;

    public System.Type GetDamageType()
    {
        // Returns the runtime subclass, e.g. typeof(BulletDamageArgs), so a receiver can branch on
        // the kind of damage.
        return GetType();
    }
}

public class BulletDamageArgs : DamageArgs
{
    public RaycastHit hit;
    public string weaponName;
}

public class CutDamageArgs : DamageArgs
{
    public Collision c;
}

public class ExplosionDamageArgs : DamageArgs
{
    public GameObject detonator;
    public Vector3 explosionPoint;
}

[System.Serializable]
public class DamageBehaviourSettings
{
    public float collisionMultiplier = 1;
    public float playerCollisionMultiplier = 1;
    public float shotMultiplier = 1;
    public float explosionMultiplier = 1;
    public float minCollisionDamageThreshold;
    public float maxCollisionDamage;
    public float skeletonMinDamage;
    public float skeletonMaxDamage;
}
