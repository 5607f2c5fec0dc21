/*
 * Fires one ray that can pierce up to `penetration` colliders, but only when the base Shoot
 * succeeds. Hits are walked nearest first. For each one, a second ray cast back from the far end
 * of range finds where the same collider is exited. If the span between entry and exit is under
 * that layer's max thickness, the bullet goes on; otherwise it stops there. Every processed hit,
 * including the one that stops the bullet, takes damage scaled by distance and by its order, and
 * its rigidbody velocity is set along the shot. The trail is drawn to the last processed hit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SniperRifleWeapon : SWeapon
{
    public LineRenderer bulletLine;
    public LayerMask shootMask;
    public float shotTrailTime = .025f;
    public float shotDistance = 50;
    public float damage = 200;
    /// <summary>
    /// Used as r in the damage factor 1 − r × d, where d is the hit distance over shotDistance.
    /// With the default -0.5, damage rises from 1× at the muzzle to 1.5× at full range.
    /// </summary>
    public float damageReductionPercent = -0.5f;

    [Header("Features")]
    public int penetration;
    public float penetrationCheckSkinWidth = 0.05f;
    public float defaultMaxThickness = 0.2f;
    public List<LayerPenetration> penetrationLayers;
    public float shotDamageVelocity = 40;

    [Header("Sound")]
    public string shotSoundName;
    public string reloadSoundName = "rifle_reload";
    public string noAmmoSoundName = "dry_fire";

    public Vector2 shotVolume = new Vector2(0.03f, 0.06f);
    public Vector2 shotPitch = new Vector2(0.7f, 1f);

    private Coroutine bulletLineCoroutine;

    public void PlayShotSound()
    {
        SinglentonMonoBehaviour<EffectsManager>.instance.PlaySoundOnce(shotSoundName, new SoundPlaySettings()
        {
            pitch = UnityEngine.Random.Range(shotPitch.x, shotPitch.y),
            volume = UnityEngine.Random.Range(shotVolume.x, shotVolume.y),
            position = shootPoint.position,
            unscaledTime = true
        }, shootDelay * 0.5f);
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
        }, 1, "noammo_player_sound");
    }

    protected override void Update()
    {
        base.Update();
    }
    public override void OnStickmanEquip()
    {
        base.OnStickmanEquip();
        OnReloadStart += OnReloadStartEvent;
        OnReloadEnd += OnReloadEndEvent;
        OnNoAmmo += OnNoAmmoEvent;
        ShootModeCanvas.instance.SetAmmoCount(this.ammoCount, this.totalAmmoCount, this);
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
        ShootModeCanvas.instance.SetAmmoCount(0, 0,this);
        PlayNoAmmoSound();
    }

    public override bool Shoot()
    {
        
        if (base.Shoot())
        {
            bool checkContinue = true;
            // Stays 0 when no hit is processed, as with penetration 0, so the trail then ends at
            // the nearest hit.
            int furthestHit = 0;
            Vector3 dir = shootPoint.right;
            RaycastHit[] hits = Physics.RaycastAll(shootPoint.position, shootPoint.right, shotDistance, shootMask);
            if (hits != null && hits.Length > 0)
            {
                // RaycastAll gives no order, so the hits are sorted nearest first and walked so.
                // checkContinue goes false at the first hit that cannot be pierced, and the
                // remaining hits are then skipped.
                Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
                for (int i = 0; i < hits.Length; i++)
                {
                    Debug.Log(hits[i].collider.gameObject.name);
                    // Processes at most the first `penetration` hits, and none after the first hit
                    // that cannot be pierced.
                    if (i < penetration && checkContinue)
                    {
                        Vector3 startBackHitPos;
                        if (i < hits.Length - 1)
                        {
                            startBackHitPos = shootPoint.position + dir * shotDistance;
                        }
                        else
                        {
                            startBackHitPos = shootPoint.position + dir * shotDistance;
                        }
                        float layerMaxThickness = GetMaxThickness(hits[i].collider.gameObject);
                        SinglentonMonoBehaviour<GizmosHelper>.instance.DrawSphere(startBackHitPos, 0.1f, Color.white, "backHitOrigin" + i);
                        // Casts back over the full shot length toward the muzzle. The back hit on
                        // the same collider marks where the bullet would leave it.
                        RaycastHit[] backHits = Physics.RaycastAll(startBackHitPos, -dir, shotDistance, shootMask);
                        RaycastHit exitHit = new RaycastHit();
                        if (backHits != null)
                        {
                            bool foundSame = false;
                            for (int j = 0; j < backHits.Length; j++)
                            {
                                // Matches by collider identity, so the back hit must belong to the
                                // exact collider that was entered.
                                if (backHits[j].collider == hits[i].collider)
                                {
                                    foundSame = true;
                                    exitHit = backHits[j];
                                    break;
                                }
                            }
                            if (foundSame)
                            {
                                // Compares squared lengths to avoid a square root. With max
                                // thickness 0.2 the limit is 0.04, so a 0.15 thick span (0.0225)
                                // is pierced.
                                if ((exitHit.point - hits[i].point).sqrMagnitude < layerMaxThickness * layerMaxThickness)
                                {
                                    SinglentonMonoBehaviour<GizmosHelper>.instance.DrawSphere(exitHit.point, 0.1f, Color.black, "backHit" + i);
                                    furthestHit = i;
                                }
                                else
                                {
                                    furthestHit = i;
                                    checkContinue = false;
                                }
                            }
                            else
                            {
                                furthestHit = i;
                                checkContinue = false;
                            }
                        }
                        else
                        {
                            furthestHit = i;
                            checkContinue = false;
                        }
                        SinglentonMonoBehaviour<GizmosHelper>.instance.DrawSphere(hits[i].point, 0.1f, Color.red, "hit" + i);
                        var go = hits[i].collider.gameObject;

                        if (hits[i].collider.GetComponent<IDamagable>() != null)
                        {
                            // The last factor lowers damage for each collider already passed. With
                            // penetration 3, hits 0, 1 and 2 get 1, 0.67 and 0.33. With the
                            // default reduction, a first hit 25 of 50 units away takes 200 × 1.25
                            // = 250. The loop guard keeps i below penetration, so the division
                            // never uses zero.
                            hits[i].collider.GetComponent<IDamagable>().GetDamage(new BulletDamageArgs()
                            {
                                hit = hits[i],
                                weaponName = this.weaponName,
                                damage = damage * (1 - Mathf.Lerp(damageReductionPercent,0,1-Mathf.Clamp01((shootPoint.position - hits[i].point).magnitude / shotDistance))) * (1-i/(float)penetration)
                            });
                        }
                        if (go.GetComponent<Rigidbody>())
                        {
                            // Overwrites the body's velocity instead of adding force, giving 32 to
                            // 48 units per second with the default 40.
                            go.GetComponent<Rigidbody>().velocity = dir * UnityEngine.Random.Range(0.8f,1.2f) * shotDamageVelocity;
                        }

                    }
                }
                // Ends at the last processed hit, whether it stopped the bullet or used up the
                // penetration count.
                ShowBulletTrails(hits[furthestHit].point);
            }
            else
            {
                // Nothing was hit, so the trail runs to full range.
                ShowBulletTrails(shootPoint.position + shootPoint.right * shotDistance);
            }
            ShootModeCanvas.instance.SetAmmoCount(this.ammoCount, this.totalAmmoCount,this);
            PlayShotSound();
            return true;
        }
        else
        {
            if (totalAmmoCount == 0 && ammoCount == 0)
            {
                PlayNoAmmoSound();
            }
        }
        return false;
    }

    /// <summary>
    /// Matches by layer name; the first matching entry wins, and unmatched layers use
    /// defaultMaxThickness.
    /// </summary>
    public float GetMaxThickness(GameObject go)
    {
        for (int i = 0; i < penetrationLayers.Count; i++)
        {
            if (LayerMask.LayerToName(go.layer) == penetrationLayers[i].layerName)
            {
                return penetrationLayers[i].maxThickness;
            }
        }
        return defaultMaxThickness;
    }

    public void ShowBulletTrails(Vector3 endPosition)
    {
        if(bulletLineCoroutine != null)
        {
            StopCoroutine(bulletLineCoroutine);
        }
        bulletLineCoroutine = StartCoroutine(animateBulletLine(shootPoint.position, endPosition));
    }

    public override bool Reload()
    {
        return base.Reload();
    }

    IEnumerator animateBulletLine(Vector3 origin, Vector3 hitPoint)
    {
        bulletLine.gameObject.SetActive(true);
        // Duration scales with trail length. A 50 unit trail gives 0.025 × 50 = 1.25, and because
        // t only travels from 0.2 to 1 it lasts 0.8 × 1.25 = 1 real second.
        float totalAnimationTime = shotTrailTime * (origin - hitPoint).magnitude;
        float startDelay = 0.2f;
        bulletLine.SetPosition(0, origin);
        bulletLine.SetPosition(1, hitPoint);
        // Steps with unscaled time after each frame, so the trail runs at real speed during
        // slowmotion.
        for (float t = startDelay; t < 1; t+=Time.unscaledDeltaTime/totalAnimationTime)
        {
            bulletLine.SetPosition(0,Vector3.Lerp(origin, hitPoint, (t-startDelay)/(1-startDelay)));
            yield return new WaitForEndOfFrame();
        }
        bulletLine.gameObject.SetActive(false);
        bulletLineCoroutine = null;
    }
    public override Type GetWeaponType()
    {
        return typeof(SniperRifleWeapon);
    }

}
