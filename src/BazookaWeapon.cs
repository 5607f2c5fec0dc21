using System;
using UnityEngine;

/// <summary>
/// Fires a rocket straight along the barrel: an explosive is set off where the shot hits, or at
/// full range when nothing is in the way.
/// </summary>
public class BazookaWeapon : SWeapon
{
    public LayerMask shootMask;
    public float shotDistance = 15f;
    public Explosive explosivePrefab;

    public override bool Shoot()
    {
        if (!base.Shoot()) return false;
        RaycastHit hit;
        Vector3 point = shootPoint.position + shootPoint.right * shotDistance;
        if (Physics.Raycast(shootPoint.position, shootPoint.right, out hit, shotDistance, shootMask))
        {
            point = hit.point;
        }
        Instantiate(explosivePrefab, point, Quaternion.identity).Detonate();
        return true;
    }

    public override Type GetWeaponType()
    {
        return typeof(BazookaWeapon);
    }
}
