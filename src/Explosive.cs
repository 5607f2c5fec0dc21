/*
 * Makes an object that explodes once, when hit by a bullet or when called directly, pushing and
 * damaging what lies within explosionRadius and setting off nearby barrels. Detonate gathers
 * colliders on explosionMask and skips force and damage for any shielded by explosionBlockMask. It
 * then chains to ExplosiveBarrel components within explosionChainRadius, plays effects and
 * destroys itself.
 */
using ValdatixUtils.Common;
using UnityEngine;

public class Explosive : MonoBehaviour, IDamagable
{
    public float explosionDamage = 5f;
    public float explosionForce;
    public float explosionRadius;
    public float explosionChainRadius = 3f;
    public float explosionUpwardsModifier;
    public AnimationCurve explosionForceCurve;
    public LayerMask explosionMask;
    public LayerMask explosionBlockMask;

    bool detonated;

    public virtual void GetDamage(DamageArgs args)
    {
        // Only an exact BulletDamageArgs type detonates; other damage is ignored.
        if (args.GetDamageType() == typeof(BulletDamageArgs))
        {
            Detonate();
        }
    }

    public virtual void Detonate()
    {
        // The flag stops repeat or recursive detonation when barrels chain into each other,
        // including when this object appears in its own overlap.
        if (detonated == true) return;
        detonated = true;
        Collider[] colliders = Physics.OverlapSphere(transform.position, explosionRadius, explosionMask);
        for (int i = 0; i < colliders.Length; i++)
        {
            RaycastHit hit;
            // A ray from the centre toward each collider's transform. Any explosionBlockMask hit
            // before the collider's transform shields that collider from force and damage.
            if (!Physics.Raycast(transform.position, ((colliders[i].transform.position - transform.position)).normalized, out hit, (colliders[i].transform.position - transform.position).magnitude, explosionBlockMask))
            {
                if ((colliders[i]).GetComponent<Rigidbody>())
                {
                    (colliders[i]).GetComponent<Rigidbody>().AddExplosionForce(explosionForce, transform.position, explosionRadius, explosionUpwardsModifier, ForceMode.Impulse);
                }
                if ((colliders[i]).GetComponent<IDamagable>() != null)
                {
                    // Damage falls linearly to zero at the radius: with explosionDamage 5, a
                    // distance of 2 within a radius of 8 gives 5 * 0.75 = 3.75.
                    var distance = (colliders[i].transform.position - transform.position).magnitude;
                    (colliders[i]).GetComponent<IDamagable>().GetDamage(new ExplosionDamageArgs()
                    {
                        detonator = this.gameObject,
                        damage = Mathf.Lerp(0f, explosionDamage, 1f - Mathf.Clamp01(distance / explosionRadius)),
                        explosionPoint = transform.position
                    });
                }
            }
            // Chaining sits outside the line-of-sight test, so a barrel behind a blocker still
            // detonates if it is within explosionChainRadius.
            if ((colliders[i]).GetComponent<ExplosiveBarrel>())
            {
                if (Vector3.Distance(colliders[i].transform.position, transform.position) < explosionChainRadius
                && (colliders[i]).GetComponent<ExplosiveBarrel>().detonated == false)
                {
                    (colliders[i]).GetComponent<ExplosiveBarrel>().Detonate();
                }
            }
        }

        EffectsManager.instance.PlayExplosionSound(transform.position);
        EffectsManager.instance.SummonParticle<ExplosionParticle>(transform.position, Quaternion.identity);
        // Destruction comes after the effects are summoned at this position.
        Destroy(gameObject);
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, explosionRadius);
    }
}
