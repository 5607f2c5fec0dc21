using System;
using UnityEngine;

/// <summary>
/// A rocket launcher an enemy may carry: EnemyWeaponController sets its shoot mask.
/// </summary>
public class BazookaWeapon : SWeapon
{
    public LayerMask shootMask;

    public override Type GetWeaponType()
    {
        return typeof(BazookaWeapon);
    }
}
