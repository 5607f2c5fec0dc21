/*
 * Fires bulletsSplitCount rays fanned across shootArcAngle around shootPoint.right, but only when
 * the base Shoot succeeds. Each ray damages and pushes what it hits, and the shot also pushes the
 * player's limbs back. Each pellet gets its own line renderer, animated by a single coroutine. On
 * equip, the base class's reload and no-ammo events are hooked up to update the ammo display and
 * play sounds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

public class ShotgunWeapon : SWeapon
{
    public LayerMask shootMask;
    public LineRenderer[] bulletLines;
    public float shotTrailTime = .5f;
    public float shotDistance = 15;
    public float totalDamage = 10;
    public float damageReductionPercent = 0.5f;
    [Header("Features")]
    public int bulletsSplitCount = 4;
    public float shootArcAngle = 10;
    public float maxPlayerKickbackVelocity = 10;
    [Header("Sound")]
    public string shotSoundName;
    public string reloadSoundName = "rifle_reload";
    public string noAmmoSoundName = "dry_fire";
    public Vector2 shotVolume =  new Vector2(0.03f,0.06f);
    public Vector2 shotPitch =  new Vector2(0.7f,1f);

    /// <summary>
    /// Only one trail coroutine runs at a time; a new shot stops the previous one first.
    /// </summary>
    private Coroutine bulletLineCoroutine;
    public void PlayShotSound()
    {
        SinglentonMonoBehaviour<EffectsManager>.instance.PlaySoundOnce(shotSoundName, new SoundPlaySettings()
        {
            pitch = UnityEngine.Random.Range(shotPitch.x, shotPitch.y),
            volume = UnityEngine.Random.Range(shotVolume.x, shotVolume.y),
            position = shootPoint.position,
            unscaledTime = true
        }, shootDelay*0.5f);
    }

    public void PlayReloadSound()
    {
        SinglentonMonoBehaviour<EffectsManager>.instance.PlaySoundOnce(reloadSoundName, new SoundPlaySettings()
        {
            pitch = UnityEngine.Random.Range(0.8f, 1),
            volume = UnityEngine.Random.Range(0.03f, 0.06f),
            position = shootPoint.position,
            unscaledTime = true
        }, shootDelay * 0.5f);
    }

    public void PlayNoAmmoSound()
    {
        SinglentonMonoBehaviour<EffectsManager>.instance.PlaySoundOnce(noAmmoSoundName, new SoundPlaySettings()
        {
            pitch = UnityEngine.Random.Range(0.8f, 1),
            volume = UnityEngine.Random.Range(0.03f, 0.06f),
            position = shootPoint.position,
            unscaledTime = true
        }, 1,"noammo_player_sound");
    }
    protected override void Update()
    {
        base.Update();
    }
    public override void OnStickmanEquip()
    {
        base.OnStickmanEquip();
        // Each call adds another subscription. SWeaponController calls it once for each weapon it
        // spawns.
        OnReloadStart += OnReloadStartEvent;
        OnReloadEnd += OnReloadEndEvent;
        OnNoAmmo += OnNoAmmoEvent;
        ShootModeCanvas.instance.SetAmmoCount(this.ammoCount, this.totalAmmoCount,this);
    }

    public void OnReloadStartEvent()
    {
        ShootModeCanvas.instance.SetReloading(true);
    }
    public void OnReloadEndEvent()
    {
        ShootModeCanvas.instance.SetAmmoCount(this.ammoCount, this.totalAmmoCount,this);
        PlayReloadSound();
    }
    public void OnNoAmmoEvent()
    {
        ShootModeCanvas.instance.SetAmmoCount(0,0,this);
        PlayNoAmmoSound();
    }
    public override bool Shoot()
    {
        
        if (base.Shoot())
        {
            RaycastHit hit;
            Vector3[] HitPositions = new Vector3[bulletsSplitCount];
            for (int i = 0; i < bulletsSplitCount; i++)
            {
                // Spreads the pellets evenly across the arc about the Z axis. With 4 pellets and a
                // 10 degree arc, i/3 gives angles of -5, -1.67, 1.67 and 5 degrees from
                // shootPoint.right.
                Vector3 dir = Quaternion.Euler(0, 0, Mathf.Lerp(-shootArcAngle * 0.5f, shootArcAngle * 0.5f, i / (float)(bulletsSplitCount - 1))) * shootPoint.right;
                if (Physics.Raycast(shootPoint.position, dir,out hit, shotDistance, shootMask))
                {
                    var go = hit.collider.gameObject;
                    
                    if (hit.collider.GetComponent<IDamagable>() != null)
                    {
                        // Splits totalDamage evenly and reduces it linearly with distance, by up
                        // to damageReductionPercent at full range. With 10 damage, 4 pellets and
                        // 0.5 reduction, a hit 7.5 of 15 units away takes 2.5 × (1 − 0.25) =
                        // 1.875. Rays are capped at shotDistance, so the reduction never exceeds
                        // the percent.
                        hit.collider.GetComponent<IDamagable>().GetDamage(new BulletDamageArgs()
                        {
                            hit = hit,
                            weaponName = this.weaponName,
                            damage = totalDamage/bulletsSplitCount * (1-Mathf.Lerp(0,damageReductionPercent,((shootPoint.position - hit.point).magnitude/shotDistance)))
                        });
                    }
                    // The force acts along the aim direction, not the pellet's own angled
                    // direction.
                    if (go.GetComponent<Rigidbody>())
                    {
                        go.GetComponent<Rigidbody>().AddForceAtPosition(shootPoint.right * this.kickBackForce,hit.point);
                    }
                    HitPositions[i] = hit.point;
                }
                else
                {
                    // A miss ends at full range along the pellet's direction, so its trail is
                    // still drawn.
                    HitPositions[i] = shootPoint.position + dir * shotDistance;
                }
            }
            // Recoil pushes each limb against the aim direction. Limbs moving against the push (angle
            // above 90 degrees) always get it; otherwise the push stops once a limb reaches
            // maxPlayerKickbackVelocity, which caps how fast recoil alone can throw the body.
            currentController.physicsController.LimbsRbAction((r) =>
            {
                float angle = Vector3.SignedAngle(r.velocity, -shootPoint.right, new Vector3(0, 0, 1));
                if (Mathf.Abs(angle) > 90)
                {
                    r.AddForce(-shootPoint.right * this.kickBackForce * 0.5f);
                }
                else
                {
                    if (r.velocity.magnitude < maxPlayerKickbackVelocity)
                        r.AddForce(-shootPoint.right * this.kickBackForce * 0.5f);
                }
            });
            ShowBulletTrails(HitPositions);
            ShootModeCanvas.instance.SetAmmoCount(this.ammoCount,this.totalAmmoCount,this);
            PlayShotSound();
            return true;
        }
        else
        {

            // The dry-fire sound plays only when the magazine and the reserve are both empty;
            // other failed shots stay silent.
            if (totalAmmoCount == 0 && ammoCount == 0)
            {
                PlayNoAmmoSound();
            }
        }
        return false;
    }

    public void ShowBulletTrails(Vector3[] endPositions)
    {
        if (bulletLineCoroutine != null)
        {
            StopCoroutine(bulletLineCoroutine);
        }
        bulletLineCoroutine = StartCoroutine(animateBulletLine(shootPoint.position,endPositions));
    }

    public override bool Reload()
    {
        return base.Reload();
    }

    IEnumerator animateBulletLine(Vector3 origin, Vector3[] endPositions)
    {
        // Distance to the farthest end point, which scales the trail duration. With every pellet
        // at 15 units and shotTrailTime 0.5, totalAnimationTime is 7.5. Since t only travels from
        // 0.2 to 1, the trails last 0.8 × 7.5 = 6 real seconds.
        float maxMagnitude = (origin - endPositions.OrderBy(d => ( origin - d).magnitude).Last()).magnitude;
        Debug.Log(maxMagnitude);
        float totalAnimationTime = shotTrailTime * maxMagnitude;
        float startDelay = 0.2f;
        // bulletLines needs at least bulletsSplitCount entries.
        for (int i = 0; i < bulletsSplitCount; i++)
        {
            bulletLines[i].gameObject.SetActive(true);
            bulletLines[i].SetPosition(0, origin);
            bulletLines[i].SetPosition(1, endPositions[i]);
        }

        for (float t = startDelay; t < 1;)
        {
            for (int i = 0; i < bulletsSplitCount; i++)
            {
                // Each line's start slides from the muzzle toward its fixed end point. Subtracting
                // startDelay makes the slide begin at the origin.
                bulletLines[i].SetPosition(0,Vector3.Lerp(origin, endPositions[i], (t-startDelay)/(1-startDelay)));
            }
            // Advances with unscaled time, so trails run at real speed during slowmotion.
            t += Time.unscaledDeltaTime/totalAnimationTime;
            yield return new WaitForEndOfFrame();
        }
        for (int i = 0; i < bulletsSplitCount; i++)
        {
            bulletLines[i].gameObject.SetActive(false);
        }
        bulletLineCoroutine = null;
    }


    public override Type GetWeaponType()
    {
        return typeof(ShotgunWeapon);
    }
}
