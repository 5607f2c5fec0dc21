/*
 * Explosive subclass whose overrides simply defer to the base; Explosive.Detonate looks for this
 * type when chaining explosions.
 */
using ValdatixUtils.Common;
using UnityEngine;

public class ExplosiveBarrel : Explosive
{
    public override void Detonate()
    {
        base.Detonate();
    }

    public override void GetDamage(DamageArgs args)
    {
        base.GetDamage(args);
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, explosionRadius);
    }
}
