/*
 * Hitscan rifle on top of SWeapon. Shoot lets base.Shoot decide whether a shot happens, then casts
 * one ray along shootPoint.right up to shotDistance, damages and pushes what it hits, animates a
 * trail and refreshes the ShootModeCanvas ammo display. OnStickmanEquip subscribes handlers for
 * reload and empty-ammo events, which update the canvas and play sounds. Sounds go through
 * EffectsManager at shootPoint, with pitch and volume picked at random from the given ranges.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RifleWeapon : SWeapon
{
    public LineRenderer bulletLine;
    public LayerMask shootMask;
    private Coroutine bulletLineCoroutine;
    [Header("Sound")]
    public string shotSoundName;
    public string reloadSoundName = "rifle_reload";
    public string noAmmoSoundName = "dry_fire";

    /// <summary>
    /// Trail seconds per unit of shot length.
    /// </summary>
    public float shotTrailTime = 0.5f;
    public float shotDistance = 15f;
    public float damage = 10f;
    /// <summary>
    /// Fraction of damage lost at full shotDistance, falling linearly to none at the muzzle.
    /// </summary>
    public float damageReductionPercent = .5f;
    /// <summary>
    /// Random ranges from x to y for the shot sound.
    /// </summary>
    public Vector2 shotVolume = new Vector2(.03f, .06f);
    public Vector2 shotPitch = new Vector2(.7f, 1f);

    public void PlayShotSound()
    {
        SinglentonMonoBehaviour<EffectsManager>.instance.
             PlaySoundOnce(shotSoundName, new SoundPlaySettings
             {
                 pitch = UnityEngine.Random.Range(shotPitch.x, shotPitch.y),
                 volume = UnityEngine.Random.Range(shotVolume.x, shotVolume.y),
                 position = this.shootPoint.position,
                 unscaledTime = true
             }, shootDelay * .5f);
    }

    public void PlayReloadSound()
    {
        SinglentonMonoBehaviour<EffectsManager>.instance.
             PlaySoundOnce(reloadSoundName, new SoundPlaySettings
             {
                 pitch = UnityEngine.Random.Range(.8f, 1f),
                 volume = UnityEngine.Random.Range(.03f, .06f),
                 position = this.shootPoint.position,
                 unscaledTime = true
             }, shootDelay * .5f);
    }

    public void PlayNoAmmoSound()
    {
        SinglentonMonoBehaviour<EffectsManager>.instance.
             PlaySoundOnce(noAmmoSoundName, new SoundPlaySettings
             {
                 pitch = UnityEngine.Random.Range(.8f, 1f),
                 volume = UnityEngine.Random.Range(.03f, .06f),
                 position = this.shootPoint.position,
                 unscaledTime = true
             }, 1f, "noammo_player_sound");
    }

    override protected void Update()
    {
        base.Update();
    }

    public override void OnStickmanEquip()
    {
        base.OnStickmanEquip();
        this.OnReloadStart += OnReloadStartEvent;
        this.OnReloadEnd += OnReloadEndEvent;
        this.OnNoAmmo += OnNoAmmoEvent;
        // Shows the current ammo as soon as the weapon is equipped.
        ShootModeCanvas.instance.SetAmmoCount(ammoCount, totalAmmoCount, this);
    }

    public void OnReloadStartEvent()
    {
        ShootModeCanvas.instance.SetReloading(true);
    }

    public void OnReloadEndEvent()
    {
        ShootModeCanvas.instance.SetAmmoCount(ammoCount, totalAmmoCount, this);
        this.PlayReloadSound();
    }

    public void OnNoAmmoEvent()
    {
        // Shows zero for both counts once ammo runs out.
        ShootModeCanvas.instance.SetAmmoCount(0, 0, this);
        this.PlayNoAmmoSound();
    }

    public override bool Shoot()
    {
        if (base.Shoot())
        {
            RaycastHit raycastHit;
            // On a miss the ray returns false and the trail goes to full range instead.
            if (Physics.Raycast(this.shootPoint.position, this.shootPoint.right, out raycastHit, this.shotDistance, shootMask))
            {
                GameObject hitObject = raycastHit.collider.gameObject;
                if (raycastHit.collider.GetComponent<IDamagable>() != null)
                {
                    // For example, damage 10, reduction 0.5 and a hit at 7.5 of 15 units gives a
                    // lerp of 0.25, so 7.5 damage.
                    raycastHit.collider.GetComponent<IDamagable>().GetDamage(new BulletDamageArgs
                    {
                        hit = raycastHit,
                        weaponName = weaponName,
                        damage = damage * (1 - Mathf.Lerp(0f, damageReductionPercent, (shootPoint.position - raycastHit.point).magnitude/ shotDistance))
                    });
                }
                if (hitObject.GetComponent<Rigidbody>())
                {
                    // Pushes the hit body along the shot direction at the hit point, scaled by
                    // kickBackForce.
                    hitObject.GetComponent<Rigidbody>().AddForceAtPosition(this.shootPoint.right * this.kickBackForce, raycastHit.point);
                }
                this.ShowBulletTrails(raycastHit.point);
            }
            else
            {
                this.ShowBulletTrails(this.shootPoint.position + this.shootPoint.right * this.shotDistance);
            }
            ShootModeCanvas.instance.SetAmmoCount(this.ammoCount, this.totalAmmoCount, this);
            this.PlayShotSound();
            return true;
        }
        else
        {
            // The dry-fire sound plays only when both magazine and reserve are empty, not when
            // base.Shoot refuses for another reason.
            if (totalAmmoCount == 0 && ammoCount == 0)
            {
                this.PlayNoAmmoSound();
            }
        }
        return false;
    }

    public void ShowBulletTrails(Vector3 endPosition)
    {
        // Stops the previous trail animation, so only one coroutine drives bulletLine at a time.
        if (this.bulletLineCoroutine != null)
        {
            base.StopCoroutine(this.bulletLineCoroutine);
        }
        this.bulletLineCoroutine = base.StartCoroutine(this.animateBulletLine(this.shootPoint.position, endPosition));
    }

    public override bool Reload()
    {
        return base.Reload();
    }
    
    private IEnumerator animateBulletLine(Vector3 origin, Vector3 hitPoint)
    {
        this.bulletLine.gameObject.SetActive(true);
        // Duration scales with distance. The loop advances t from 0.2 to 1, so, for example,
        // shotTrailTime 0.5 over 10 units lasts 0.8 × 5 = 4 unscaled seconds.
        float totalAnimationTime = this.shotTrailTime * (origin - hitPoint).magnitude;
        float startDelay = .2f;
        this.bulletLine.SetPosition(0, origin);
        this.bulletLine.SetPosition(1, hitPoint);

        float t = startDelay;
        while (t < 1)
        {
            // Subtracting startDelay makes the first fraction 0. The line's start slides toward
            // the hit point while its end stays fixed, shrinking the trail.
            this.bulletLine.SetPosition(0, Vector3.Lerp(origin, hitPoint, (t - startDelay) / (1 - startDelay)));
            t += Time.unscaledDeltaTime / totalAnimationTime;
            yield return new WaitForEndOfFrame();
        }
        this.bulletLine.gameObject.SetActive(false);
        this.bulletLineCoroutine = null;
        yield break;
    }

    /// <summary>
    /// ConfigureWeaponForEnemy compares this value to pick which cast receives weaponMask.
    /// </summary>
    public override Type GetWeaponType()
    {
        return typeof(RifleWeapon);
    }
}
