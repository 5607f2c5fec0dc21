/*
 * Tracks magazine and reserve counts and gates firing by time. Shoot returns true only when it
 * spends a round. Reload starts a timed reload, and Update finishes it once reloadDelay has passed
 * by moving rounds out of the reserve. All these time checks read the clock that timingType
 * selects.
 */
using System;
using UnityEngine;

/// <summary>
/// Ammo, fire rate and reload of a gun. Shoot is polled every frame while the trigger is held: it
/// fires only after shootDelay, and an empty magazine starts the reload on its own.
/// </summary>
public class Weapon : MonoBehaviour
{
    public string weaponName;
    public int ammoCount = 10;
    public int maxAmmoCount = 10;
    public int totalAmmoCount = 30;
    public float shootDelay = 0.1f;
    public float reloadDelay = 1f;
    public float kickBackForce = 10f;
    public WeaponTimingType timingType;

    public event Action OnReloadStart;
    public event Action OnReloadEnd;
    public event Action OnNoAmmo;

    protected bool isReloading;
    /// <summary>
    /// Starts at float.MinValue so that shootDelay never holds back the first shot.
    /// </summary>
    protected float lastShotTime = float.MinValue;
    protected float reloadStartTime;

    protected float CurrentTime()
    {
        return timingType == WeaponTimingType.realTime ? Time.unscaledTime : Time.time;
    }

    protected virtual void Update()
    {
        if (isReloading)
        {
            if (CurrentTime() >= reloadStartTime + reloadDelay)
            {
                // Moves only what the magazine lacks and the reserve holds. For example, ammo 3,
                // max 10 and reserve 4 moves 4 rounds, leaving 7 and 0.
                int moved = Mathf.Min(maxAmmoCount - ammoCount, totalAmmoCount);
                ammoCount += moved;
                totalAmmoCount -= moved;
                isReloading = false;
                if (OnReloadEnd != null) OnReloadEnd();
            }
        }
        else if (ammoCount <= 0 && totalAmmoCount > 0)
        {
            Reload();
        }
    }

    public virtual bool Shoot()
    {
        if (isReloading) return false;
        if (ammoCount <= 0)
        {
            // OnNoAmmo fires only when no reload could start, for example when the reserve is
            // empty.
            if (!Reload() && OnNoAmmo != null) OnNoAmmo();
            return false;
        }
        if (CurrentTime() < lastShotTime + shootDelay) return false;
        lastShotTime = CurrentTime();
        ammoCount--;
        return true;
    }

    public virtual bool Reload()
    {
        // Refused while already reloading, with a full magazine, or with an empty reserve. The
        // start time uses the same clock that Update compares against.
        if (isReloading || ammoCount >= maxAmmoCount || totalAmmoCount <= 0) return false;
        isReloading = true;
        reloadStartTime = CurrentTime();
        if (OnReloadStart != null) OnReloadStart();
        return true;
    }
}
