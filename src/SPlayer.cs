/*
 * Player stickman that keeps health, turns limb hits into damage and effects, and reports death.
 * ConfigurePlayer stores an optional custom configuration and removes SEnemy and
 * EnemyWeaponController from the object. Initialize then fills health (using a custom-health value
 * if present), subscribes to every physics limb's collision and damage events, initializes the
 * controller with its start settings and applies the outfit. Health changes update the canvas
 * health percent. Die ends shoot mode and raises OnPlayerDeathEvent, which MGameController turns
 * into a loss. The remaining public methods forward calls to controller and its holders.
 */
using UnityEngine;

public class SPlayer : MonoBehaviour
{
    public static SPlayer instance;

    public SController controller;
    public SStageHandler stageHandler;

    [SerializeField]
    float _health;
    /// <summary>
    /// OnHealthChange gets the old and the new value before _health is assigned. Die fires only on
    /// the first drop to zero or below while alive.
    /// </summary>
    public float health
    {
        get
        {
            return _health;
        }
        set
        {
            OnHealthChange(_health, value);
            _health = value;
            if (_health <= 0 && condition == SCondition.alive)
            {
                Die();
            }
        }
    }
    public SCondition condition;

    [Header("Behaviour")]
    public DamageBehaviourSettings dbs;

    public PlayerCustomConfiguration playerCustomConfiguration;

    /// <summary>
    /// Property names looked up in playerCustomConfiguration; only CUSTOM_HEALTH_STAT is read in
    /// this class.
    /// </summary>
    public const string CUSTOM_HEALTH_STAT = "custom-health";
    public const string CUSTOM_FUEL_STAT = "custom-fuel";

    [Header("Stats")]
    public float maxHealth = 100;

    public void Initialize()
    {
        // HandleStats reads playerCustomConfiguration, so ConfigurePlayer must come before
        // Initialize for a custom health to apply.
        HandleStats();
        HandleEvents();
        controller.InitializeWithSettings(controller.startInitSettings);
        CanvasController.instance.outfitCanvasManager.ApplyOutfitToPlayer(null);
    }

    public void ConfigurePlayer(PlayerCustomConfiguration _playerCustomConfiguration)
    {
        playerCustomConfiguration = _playerCustomConfiguration;
        Destroy(GetComponent<SEnemy>());
        Destroy(GetComponent<EnemyWeaponController>());
    }

    void HandleStats()
    {
        // The backing field is set directly, so the default value triggers neither a
        // health-percent update nor Die.
        _health = maxHealth;
        ApplyCustomConfiguration();
    }

    void ApplyCustomConfiguration()
    {
        // Only CUSTOM_HEALTH_STAT is read. int.Parse throws on a value that is not an integer:
        // "150" sets maxHealth and health to 150, but "150.5" throws.
        if(playerCustomConfiguration != null && playerCustomConfiguration.properties != null && playerCustomConfiguration.properties.Count > 0)
        {
            PlayerCustomProperty customHealthStat = playerCustomConfiguration.GetProperty(CUSTOM_HEALTH_STAT);
            if(customHealthStat != null)
            {
                maxHealth = int.Parse(customHealthStat.propertyValue);
                // This goes through the setter, so the canvas shows 150/150 = 1, and a value of 0
                // or less calls Die at once while condition is alive.
                health = maxHealth;
            } 
        }
    }

    void HandleEvents()
    {
        // Each call adds another subscription per limb.
        for (int i = 0; i < controller.physicsController.physicsLimbs.Length; i++)
        {
            controller.physicsController.physicsLimbs[i].OnLimbCollision += OnLimbCollision;
            controller.physicsController.physicsLimbs[i].OnGetDamage += OnLimbGetDamage;
        }
    }

    public void OnInGameRestart()
    {
        controller.physicsController.Ungrab(false);
        controller.EnableSPhysicsObject(false);
    }

    public void Ungrab()
    {
        controller.Ungrab();
    }

    public void ActivateParachute()
    {
        controller.specialEquipmentHolder.ActivateParachute();
    }

    public bool EnterShootMode()
    {
        return controller.weaponController.EnterShootMode(controller);
    }

    public bool ActivateHook()
    {
        return controller.specialEquipmentHolder.ActivateHook();
    }

    public void ApplyTorque(int direction)
    {
        controller.ApplyTorque(direction);
    }

    public void PerformRunJump(RunJumpArgs runJumpArgs)
    {
        controller.PerformRunJump(runJumpArgs);
    }

    public void PerformJump(JumpArgs jumpArgs)
    {
        controller.PerformJump(jumpArgs);
    }

    public void PerformLadderJump(JumpArgs jumpArgs)
    {
        controller.PerformLadderJump(jumpArgs);
    }

    public void LadderClimbInput(float input)
    {
        controller.LadderClimbInput(input);
    }

    public void OnHealthChange(float start, float end)
    {
        // This is skipped once dead. The fraction is clamped, so 150 health with maxHealth 100
        // shows 1.
        if(condition == SCondition.alive)
        {
            GameControllerCanvas.instance.SetHealthPercent(Mathf.Clamp01(end / maxHealth));
        }
    }

    public void OnLimbCollision(LimbCollisionInfo info)
    {
        // Every hit uses collisionMultiplier with no player or enemy distinction, and every hit
        // lowers health.
        Vector3 collisionDamage = PUtils.GetCollisionDamage(info.c);
        float damage = collisionDamage.magnitude * SUtils.collisionDamageModificators[info.limb.GetName()];
        damage *= dbs.collisionMultiplier;
        health -= damage;
        // Dust and an impact sound start at one fifth of the minimum threshold, e.g. above 2 when
        // the threshold is 10. The scream and tint need the full threshold.
        if (damage > dbs.minCollisionDamageThreshold * 0.2f)
        {
            SinglentonMonoBehaviour<EffectsManager>.instance.SummonParticle<DustParticle>(info.c.contacts[0].point, Quaternion.FromToRotation(Vector3.right, info.c.contacts[0].normal));
            SinglentonMonoBehaviour<EffectsManager>.instance.PlayPlayerImpact(info.c.contacts[0].point);

        }
        if (damage > dbs.minCollisionDamageThreshold)
        {

            // Lerp at 0 equals minCollisionDamageThreshold, so blood always spawns inside this
            // block.
            if (damage > Mathf.Lerp(dbs.minCollisionDamageThreshold, dbs.maxCollisionDamage, 0f))
            {
                SinglentonMonoBehaviour<EffectsManager>.instance.SummonParticle<BloodParticle>(info.c.contacts[0].point, Quaternion.FromToRotation(Vector3.right, info.c.contacts[0].normal));
            }
            SinglentonMonoBehaviour<EffectsManager>.instance.PlayPlayerScream(info.c.contacts[0].point);
            // The tint fraction is (damage − min) / (max − min), clamped to 0..1.
            info.limb.HitColorAnimation(
                Color.Lerp(
                    info.limb.startColor,
                    controller.hitColor,
                    Mathf.Clamp01((damage - dbs.minCollisionDamageThreshold) / (dbs.maxCollisionDamage - dbs.minCollisionDamageThreshold))
                ));
        }
        if (damage > dbs.skeletonMinDamage)
        {
            // The skeleton flash is clamped to 0.3..1, while the bone crack gets the raw value and
            // plays at the contact point.
            float value = (damage - dbs.skeletonMinDamage) / (dbs.skeletonMaxDamage - dbs.skeletonMinDamage);
            info.limb.SkeletonAnimation(Mathf.Clamp(value, 0.3f, 1f));
            SinglentonMonoBehaviour<EffectsManager>.instance.PlayBoneCrackImpact(value, "player", info.c.contacts[0].point);
        }
    }

    /// <summary>
    /// Unlisted damage types are ignored. Bullets use a fixed 0.5 tint and 0.8 skeleton strength,
    /// cuts add a circular-saw action moment, and explosions skip the per-limb modifier and the
    /// blood.
    /// </summary>
    public void OnLimbGetDamage(SPhysicsLimb limb, DamageArgs args)
    {
        if (args.GetDamageType() == typeof(BulletDamageArgs))
        {
            BulletDamageArgs bullet = (BulletDamageArgs)args;
            float damage = bullet.damage * dbs.shotMultiplier * SUtils.shotDamageModificators[limb.GetName()];
            health -= damage;

            limb.HitColorAnimation(
                Color.Lerp(
                    limb.startColor,
                    controller.hitColor,
                    0.5f
                ));
            limb.SkeletonAnimation(0.8f);
            SinglentonMonoBehaviour<EffectsManager>.instance.SummonParticle<BloodParticle>(
               bullet.hit.point,
               Quaternion.FromToRotation(Vector3.right, bullet.hit.normal),
               (t) =>
               {
                   // Scale is damage / maxCollisionDamage clamped to 0.8..1.2 and then halved, so
                   // it stays within 0.4..0.6.
                   t.SetupParticle(Mathf.Clamp(damage / dbs.maxCollisionDamage, 0.8f, 1.2f) * 0.5f);
               }
            );
        }
        else if (args.GetDamageType() == typeof(CutDamageArgs))
        {
            CutDamageArgs cut = (CutDamageArgs)args;
            // Cut damage uses collisionMultiplier together with the shot per-limb table.
            float damage = cut.damage * dbs.collisionMultiplier * SUtils.shotDamageModificators[limb.GetName()];
            health -= damage;

            limb.HitColorAnimation(
                Color.Lerp(
                    limb.startColor,
                    controller.hitColor,
                    UnityEngine.Random.Range(0.7f, 0.9f)
                ));
            limb.SkeletonAnimation((UnityEngine.Random.Range(0.5f, 0.8f)));
            SinglentonMonoBehaviour<EffectsManager>.instance.CircularSawActionMoment(limb.GetTransform(), 4);
            SinglentonMonoBehaviour<EffectsManager>.instance.SummonParticle<BloodParticle>(
               cut.c.contacts[0].point, 
               Quaternion.FromToRotation(Vector3.right, cut.c.contacts[0].normal),
               (t) => 
               {
                   t.SetupParticle(Mathf.Clamp(damage / dbs.maxCollisionDamage, 0.8f, 1.2f) * 0.5f);
               }
            );
        }
        else if (args.GetDamageType() == typeof(ExplosionDamageArgs))
        {
            ExplosionDamageArgs explosion = (ExplosionDamageArgs)args;
            float damage = explosion.damage * dbs.explosionMultiplier;
            health -= damage;

            limb.HitColorAnimation(
                Color.Lerp(
                    limb.startColor,
                    controller.hitColor,
                    UnityEngine.Random.Range(0.7f, 0.9f)
                 ));
            limb.SkeletonAnimation((UnityEngine.Random.Range(0.5f, 0.8f)));
        }
    }

    public void Die()
    {
        // Condition is set to dead before health = 0, so the setter neither calls Die again nor
        // updates the percent, hence the explicit 0 below.
        condition = SCondition.dead;
        health = 0;
        GameControllerCanvas.instance.SetHealthPercent(0f);
        // Shoot mode and slow motion end here, before the death event is raised.
        if (controller.weaponController.state == SWeaponControllerState.shoot)
        {
            controller.weaponController.EndShootMode();
            SinglentonMonoBehaviour<SlowmotionManager>.instance.StopSlowmotion();
        }
        SinglentonMonoBehaviour<EffectsManager>.instance.ActionMomentEffect(controller.physicsController.physicsLimbs[SUtils.GetLimb("spine0")].GetTransform(), 4);
        // The event is raised last, so listeners see the player already dead; MGameController
        // responds with EndGameplay(GameResult.lose).
        SinglentonMonoBehaviour<EventManager>.instance.TriggerEvent(new OnPlayerDeathEvent() { player = this });
    }
}
