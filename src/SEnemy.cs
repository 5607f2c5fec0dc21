/*
 * Enemy stickman that adds health, damage intake and death on top of an SController ragdoll.
 * ConfigureEnemy must run first: it removes the SPlayer and six controller components, subscribes
 * to every physics limb's collision and damage events, fills health, and then sets up the
 * controller, outfit, layers, limb masses and weapon. Collision, bullet, cut and explosion hits
 * each lower health through the health property. Its setter adjusts joint stiffness and the
 * healthbar through OnHealthChange and calls Die on the first drop to zero. Die raises
 * EnemyDeathEvent, which MGameController counts, and then leaves the body limp on an ignore layer.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SEnemy : MonoBehaviour
{
    public PInitSettings startSettings;
    public SController controller;

    public SPController p;
    public SAController a;
    public SPlayer player;

    public LayerMask dontGoThroughThingsMask;
    public LayerMask grabMask;

    public WorldHealthbar healthbar;
    public float hvalue;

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

    //public vars
    public SOrientation orientation;

    [Header("Behaviour")]
    public DamageBehaviourSettings dbs;

    int collisionGizmoId;

    public JointsParamsState currentParamsState;

    [Header("Outfit")]
    public EquipmentPlayerHolder equipmentHolder;
    public List<OutfitItemsPreset> outfitPresets;
    public OutfitItemsPreset currentPreset;

    public List<OutfitItemCache> itemsCache;
    public bool useRandomOutfit;

    [Header("Weapon")]
    public EnemyWeaponController enemyWeaponController;

    [Header("Stats")]
    public float maxHealth = 100;
    public float massModifier = 0.5f;

    public bool changeParamsStateAccordingToHealth = true;

    public void ConfigureEnemy()
    {
        // Removes the SPlayer referenced by player and six components from the controller.
        // SPlayer.ConfigurePlayer does the opposite and removes SEnemy.
        Destroy(player);
        Destroy(controller.GetComponent<VehicleRider>());
        Destroy(controller.GetComponent<SALerp>());
        Destroy(controller.GetComponent<SStageHandler>());
        Destroy(controller.GetComponent<SpecialEquipmentHolder>());
        Destroy(controller.GetComponent<LineRenderer>());
        Destroy(controller.GetComponent<HookController>());

        // Orientation is copied into both the controller's start settings and startSettings, which
        // EnemyControllerInitialize passes on.
        controller.startInitSettings.orientation = orientation;
        startSettings.orientation = orientation;

        HandleEvents();
        HandleStats();

        EnemyControllerInitialize(startSettings);
    }

    void Update()
    {
    }

    void HandleEvents()
    {
        // Each call adds one more subscription per limb, so every later hit on that limb is
        // handled once per call.
        for (int i = 0; i < controller.physicsController.physicsLimbs.Length; i++)
        {
            controller.physicsController.physicsLimbs[i].OnLimbCollision += OnLimbCollision;
            controller.physicsController.physicsLimbs[i].OnGetDamage += OnLimbGetDamage;
        }
    }

    void HandleStats()
    {
        // Writes the backing field directly, bypassing the setter, so neither OnHealthChange nor
        // Die runs during setup.
        _health = maxHealth;
    }

    void EnemyControllerInitialize(PInitSettings settings)
    {
        controller.currentInitSettings = settings;
        controller.controllerState = SCState.physics;
        controller.ikController.Initialize(startSettings.orientation);
        controller.animationController.Initialize();
        // With applyAnimationControllerPose, the active animation takes the starting pose before
        // physics is initialized from the same settings.
        if (settings.applyAnimationControllerPose)
        {
            controller.activeAnimation.InitializeWithPose(settings);
            controller.physicsController.InitializePhysics(settings);
        }
        else
        {
            controller.physicsController.InitializePhysics(settings);
        }
        // Picks one random transform from each cache. Random.Range with int arguments excludes the
        // maximum, so 3 items give index 0, 1 or 2, and each cache must be non-empty. The picks
        // replace currentPreset.items.
        if (useRandomOutfit)
        {
            List<Transform> _items = new List<Transform>();
            for (int i = 0; i < itemsCache.Count; i++)
            {
                _items.Add(
                    itemsCache[i].items[UnityEngine.Random.Range(0, itemsCache[i].items.Count)]
                );
            }
            currentPreset.items = _items;
        }
        // Items are always equipped facing right on the physics model, and the animation object's
        // graphics are hidden afterwards.
        equipmentHolder.EquipCustomItems(EquipTargetType.physics_model, controller.physicsController, currentPreset.items, SOrientation.right);
        controller.ShowSAnimationObjectGraphics(false);

        SetLimbsEnemyLayer();
        controller.physicsController.grabSettings.grabMask = grabMask;

        // Each limb's mass is its default from SUtils.physicsLimbsInfo scaled by massModifier,
        // e.g. 4 × 0.5 = 2.
        for (int i = 0; i < controller.physicsController.physicsLimbs.Length; i++)
        {
            controller.physicsController.physicsLimbs[i].rb.mass =
                SUtils.physicsLimbsInfo[controller.physicsController.physicsLimbs[i].GetName()].defaultLimbMass * massModifier;
        }

        currentParamsState = startSettings.jointParamsState;

        enemyWeaponController.Initialize(this);
        // The cast selects the WeaponSpawnPrefab overload for the null argument.
        enemyWeaponController.EquipWeapon((WeaponSpawnPrefab)null);
    }

    /// <summary>
    /// Puts every physics and animation limb on layer stickman-enemy and gives each physics limb
    /// dontGoThroughThingsMask.
    /// </summary>
    public void SetLimbsEnemyLayer()
    {
        for (int i = 0; i < controller.physicsController.physicsLimbs.Length; i++)
        {
            controller.physicsController.physicsLimbs[i].GetTransform().gameObject.layer = LayerMask.NameToLayer("stickman-enemy");
            controller.physicsController.physicsLimbs[i].dontGoThroughThings.layerMask = dontGoThroughThingsMask;
        }

        for (int i = 0; i < controller.animationController.animationLimbs.Length; i++)
        {
            controller.animationController.animationLimbs[i].GetTransform().gameObject.layer = LayerMask.NameToLayer("stickman-enemy");
        }
    }

    /// <summary>
    /// Both bounds are exclusive. With maxHealth 100, end 40 sets default_joint and end 20 sets
    /// weak_2_joint, while end 25 or any value from 50 up leaves the joints unchanged. The joints
    /// are reapplied on every change that lands within a band.
    /// </summary>
    public void OnHealthChange(float start, float end)
    {
        if (changeParamsStateAccordingToHealth)
        {
            if (end < maxHealth * 0.5f && end > maxHealth * 0.25f)
            {
                currentParamsState = JointsParamsState.default_joint;
                controller.physicsController.SetJointParams(currentParamsState);
            }
            else
            if (end < maxHealth * 0.25f)
            {
                currentParamsState = JointsParamsState.weak_2_joint;
                controller.physicsController.SetJointParams(currentParamsState);
            }
        }

        // This is skipped once dead, so the setter call inside Die leaves the bar alone, and Die
        // sets it to 0 itself.
        if (condition == SCondition.alive)
        {
            healthbar.SetValue(end / maxHealth);
        }
    }

    public void OnLimbCollision(LimbCollisionInfo info)
    {
        SinglentonMonoBehaviour<GizmosHelper>.instance.DrawLine(
            info.c.contacts[0].point, 
            info.c.contacts[0].point + PUtils.GetCollisionDamage(info.c) * 0.01f, 
            Color.red, 
            "Collision" + collisionGizmoId
        );

        // Damage is the collision damage vector's magnitude times the limb's collision modifier
        // times a multiplier, e.g. 10 × 1.5 × 2 = 30.
        Vector3 collisionDamage = PUtils.GetCollisionDamage(info.c);
        float damage = collisionDamage.magnitude * SUtils.collisionDamageModificators[info.limb.GetName()];

        // The player multiplier applies only when the other collider has a rigidbody on layer
        // stickman. Hits without a rigidbody, and every other body, use collisionMultiplier.
        bool isPlayer = false;
        if (info.c.rigidbody != null)
        {
            isPlayer = info.c.rigidbody.gameObject.layer == LayerMask.NameToLayer("stickman");
        }
        if (info.c.rigidbody != null)
        {
            if (isPlayer)
            {
                damage *= dbs.playerCollisionMultiplier;
            }
            else
            {
                damage *= dbs.collisionMultiplier;
            }
            
        }
        else
        {
            damage *= dbs.collisionMultiplier;
        }
        // Health drops on every collision, however small; the thresholds below only gate visual
        // and sound effects.
        health -= damage;

        if (damage > dbs.minCollisionDamageThreshold)
        {
            // Lerp at 0 returns minCollisionDamageThreshold, so inside this block the blood
            // particle always spawns.
            if (damage > Mathf.Lerp(dbs.minCollisionDamageThreshold, dbs.maxCollisionDamage, 0f))
            {
                SinglentonMonoBehaviour<EffectsManager>.instance.SummonParticle<BloodParticle>(
                    info.c.contacts[0].point,
                    Quaternion.FromToRotation(Vector3.right, info.c.contacts[0].normal)
                    );
            }

            // The tint fraction is (damage − min) / (max − min), clamped to 0..1. For example, min
            // 10, max 50 and damage 30 give 0.5.
            info.limb.HitColorAnimation(
                Color.Lerp(
                    info.limb.startColor,
                    controller.hitColor,
                    Mathf.Clamp01((damage - dbs.minCollisionDamageThreshold) / (dbs.maxCollisionDamage - dbs.minCollisionDamageThreshold))
                ));
        }

        if (damage > dbs.skeletonMinDamage)
        {
            // The skeleton flash is clamped to 0.3..1, but the bone crack sound gets the raw
            // value, which can exceed 1.
            float value = (damage - dbs.skeletonMinDamage) / (dbs.skeletonMaxDamage - dbs.skeletonMinDamage);
            info.limb.SkeletonAnimation(Mathf.Clamp(value, 0.3f, 1f));
            SinglentonMonoBehaviour<EffectsManager>.instance.PlayBoneCrackImpact(value, "enemy",  info.limb.GetTransform().position);
        }

        // An extra action-moment effect plays when a player-layer body deals more than 80% of
        // skeletonMaxDamage.
        if (isPlayer)
        {
            if (damage > dbs.skeletonMaxDamage * 0.8f)
            {
                SinglentonMonoBehaviour<EffectsManager>.instance.ActionMomentEffect(info.limb.GetTransform(), 3);
            }
        }
    }

    /// <summary>
    /// Dispatches on the damage type and ignores any type other than bullet, cut or explosion.
    /// Explosions use no per-limb modifier and spawn no blood.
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
                    UnityEngine.Random.Range(0.7f, 0.9f)
                ));
            limb.SkeletonAnimation((UnityEngine.Random.Range(0.7f, 0.9f)));

            SinglentonMonoBehaviour<EffectsManager>.instance.SummonParticle<BloodParticle>(
                bullet.hit.point,
                Quaternion.FromToRotation(Vector3.right, bullet.hit.normal),
                (t) =>
                {
                    // Particle scale is damage / maxCollisionDamage, clamped to 0.8..1.2 and then
                    // halved. For example, damage 100 with max 50 gives 2, then 1.2, then 0.6.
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
        // The event is raised while condition is still alive. Condition is then set to dead before
        // health = 0, so the setter's check cannot call Die again.
        SinglentonMonoBehaviour<EventManager>.instance.TriggerEvent(new EnemyDeathEvent() { enemy = this });
        condition = SCondition.dead;
        health = 0;
        healthbar.SetValue(0);
        healthbar.ShowHealthbar(false);
        controller.physicsController.Ungrab(false);
        controller.controllerSettings.useAutoGrab = false;
        currentParamsState = JointsParamsState.weak_2_joint;
        controller.physicsController.SetJointParams(currentParamsState);
        // Removes the weapon controller, then moves each limb in p.physicsLimbs to layer
        // stickman-ignore.
        Destroy(enemyWeaponController);
        for (int i = 0; i < p.physicsLimbs.Length; i++)
        {
            p.physicsLimbs[i].gameObject.layer = LayerMask.NameToLayer("stickman-ignore");
        }
        // The action-moment effect plays only when the camera is more than 20 units from the
        // spine0 limb.
        if ((CameraFollow.instance.transform.position - p.physicsLimbs[SUtils.GetLimb("spine0")].GetTransform().position).magnitude > 20)
        {
            SinglentonMonoBehaviour<EffectsManager>.instance.ActionMomentEffect(p.physicsLimbs[SUtils.GetLimb("spine0")].GetTransform(), 5);
        }
    }
}
