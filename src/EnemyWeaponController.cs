/*
 * Drives an enemy's held weapon. EquipWeapon must run first, because Update and FixedUpdate do
 * nothing while currentWeapon is null. It instantiates the prefab, applies enemy timing and mask
 * settings, and later, in a deferred CoroutineManager action, joins the weapon body to the larm2
 * and rarm2 physics limbs. Once trackTargetStartDelay has passed, each frame switches between none
 * and attacking by distance, picks an aim point on the player, turns a clamped aimingAngle toward
 * it, fires when aligned and attacking, and pushes the angle into the arm IK. Each physics step
 * applies torque to the stabilization limbs. Initialize subscribes to death events, which tear the
 * weapon down.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EnemyWeaponController : MonoBehaviour
{
    [HideInInspector]
    public SEnemy enemy;
    public SController controller;
    public SPController p;
    public SAController a;
    public SWeaponIK ik;
    public SWeapon currentWeapon;
    public WeaponSpawnPrefab[] weaponSpawnPrefabs;
    public WeaponSpawnPrefab currentSpawnPrefab;
    public LayerMask weaponTargetShotMask;
    public LayerMask weaponMask;
    /// <summary>
    /// Shared by all instances. ConfigureWeaponForEnemy multiplies shootDelay and reloadDelay by
    /// it, so the default 2 doubles both delays.
    /// </summary>
    public static float enemyWeaponTimingsMultiplier = 2f;
    public float aimingAngle;
    /// <summary>
    /// Degree limits that RotateAim clamps aimingAngle to. For a left orientation, EquipWeapon
    /// overwrites both with the swapped pair from PUtils, so they change each time such an enemy
    /// equips.
    /// </summary>
    public float minAimAngle = -200f;
    public float maxAimAngle = 30f;
    public float aimingSpeed = 5f;
    /// <summary>
    /// Shoot is called only while the absolute angle between weapon and target direction is below
    /// this many degrees.
    /// </summary>
    public float minAbleToShootAngle = 7.5f;
    /// <summary>
    /// Seconds after equipWeaponTime before UpdateWeaponControllerState runs. Until then
    /// targetController stays unset, so no aiming happens either.
    /// </summary>
    public float trackTargetStartDelay = 0.5f;
    /// <summary>
    /// Z angle of the fallback aim point, which sits at twice attackRadius from physicsArmsIKRoot.
    /// It is used when there is no player and, in GetBestAimPoint, for left orientation.
    /// </summary>
    public float defaultNoTrackAimAngle = 180f;
    private float equipWeaponTime;
    public Transform animationArmsIKRoot;
    /// <summary>
    /// Range checks and rays start here. If unassigned, EquipWeapon creates it under the spine2
    /// physics limb.
    /// </summary>
    public Transform physicsArmsIKRoot;
    /// <summary>
    /// Bodies that StabilizeStickman pushes toward world up. torqueAcceleration scales that torque.
    /// </summary>
    public Rigidbody[] stabilizationLimbs;
    public float torqueAcceleration;
    public Transform target;
    public SController targetController;
    public AimLimb[] currentPhysicsAimLimbs;
    public AimLimb[] currentAnimationAimLimbs;
    private Vector3 lastBestPosition;
    public Vector3 targetPosition;
    /// <summary>
    /// Cleared on each GetBestAimPoint call and set only when a visible physics limb is chosen.
    /// AimTarget will not shoot without it.
    /// </summary>
    public bool followTargetSuccess;
    [Header("TrackAI")]
    public float attackRadius;
    public EnemyWeapnControllerState weaponControllerState;
    /// <summary>
    /// Z angle of the fallback aim point for right orientation.
    /// </summary>
    public float rightNoTrackAimAngle;
    /// <summary>
    /// Joints created in EquipWeapon's deferred action. Null until then and after death.
    /// </summary>
    private List<FixedJoint> weaponConnectionJoints;

    /// <summary>
    /// The stored enemy is what lets OnEnemyDeath ignore deaths of other enemies, since the
    /// listener receives every EnemyDeathEvent.
    /// </summary>
    public void Initialize(SEnemy stickmanEnemy)
    {
        enemy = stickmanEnemy;
        SinglentonMonoBehaviour<EventManager>.instance.AddListener<EnemyDeathEvent>(OnEnemyDeath);
    }

    public void OnEnemyDeath(EnemyDeathEvent e)
    {
        if (e.enemy == enemy)
        {
            if (currentWeapon != null)
            {
                // The weapon object is removed five seconds later, not at once.
                Destroy(currentWeapon.weaponT.gameObject, 5f);
            }
            if (weaponConnectionJoints != null)
            {
                for (int i = 0; i < weaponConnectionJoints.Count; i++)
                {
                    Destroy(weaponConnectionJoints[i]);
                }
            }
            // Clearing the list means a repeated event for this enemy destroys no joints twice.
            weaponConnectionJoints = null;
        }
    }

    private void Update()
    {
        if (currentWeapon != null)
        {
            if (Time.time > this.equipWeaponTime + this.trackTargetStartDelay)
            {
                // Runs before UpdateTargetPosition, so its range test uses the targetPosition from
                // the previous frame.
                this.UpdateWeaponControllerState();
            }
            if (this.targetController != null)
            {
                this.UpdateTargetPosition();
                this.AimTarget();
            }
        }
    }

    /// <summary>
    /// Enters attacking when targetPosition is strictly inside attackRadius of physicsArmsIKRoot,
    /// and returns to none at or beyond it. The first call in none binds the player's controller
    /// and builds AimLimb tables for its physics and animation limbs, in SUtils.limbsNames order.
    /// </summary>
    private void UpdateWeaponControllerState()
    {
        if (this.weaponControllerState == EnemyWeapnControllerState.none)
        {
            if (this.targetController == null)
            {
                this.targetController = SPlayer.instance.controller;
                this.currentPhysicsAimLimbs = new AimLimb[SUtils.limbsCount];
                for (int i = 0; i < this.targetController.physicsController.physicsLimbs.Length; i++)
                {
                    this.currentPhysicsAimLimbs[i] = new AimLimb
                    {
                        controller = this.targetController,
                        limbName = SUtils.limbsNames[i],
                        limbType = typeof(SPhysicsLimb),
                        t = this.targetController.physicsController.physicsLimbs[i].GetTransform()
                    };
                }
                this.currentAnimationAimLimbs = new AimLimb[SUtils.limbsCount];
                for (int j = 0; j < this.targetController.animationController.animationLimbs.Length; j++)
                {
                    this.currentAnimationAimLimbs[j] = new AimLimb
                    {
                        controller = this.targetController,
                        limbName = SUtils.limbsNames[j],
                        limbType = typeof(SAnimationLimb),
                        t = this.targetController.animationController.animationLimbs[j].GetTransform()
                    };
                }
            }
            // Squared distances avoid a square root. For example, attackRadius 5 and distance 4
            // gives 16 < 25, so the state becomes attacking.
            if (this.targetController != null && (this.targetPosition - this.physicsArmsIKRoot.position).sqrMagnitude < this.attackRadius * this.attackRadius)
            {
                this.weaponControllerState = EnemyWeapnControllerState.attacking;
            }
        }
        else if (this.weaponControllerState == EnemyWeapnControllerState.attacking && (this.targetPosition - this.physicsArmsIKRoot.position).sqrMagnitude >= this.attackRadius * this.attackRadius)
        {
            this.weaponControllerState = EnemyWeapnControllerState.none;
        }
    }

    private void FixedUpdate()
    {
        if (currentWeapon != null)
        {
            StabilizeStickman();
        }
    }

    public void UpdateTargetPosition()
    {
        if (SPlayer.instance != null)
        {
            Vector3 position = this.physicsArmsIKRoot.position +
                Quaternion.Euler(0, 0, defaultNoTrackAimAngle) * Vector3.right * this.attackRadius * 2;
            // Physics and shoot_mode states aim at physics limbs; any other state aims at
            // animation limbs.
            if (this.targetController.controllerState == SCState.physics ||
                this.targetController.controllerState == SCState.shoot_mode)
            {
                position = GetBestAimPoint(ref this.currentPhysicsAimLimbs);
            }
            else
            {
                position = GetBestAimPoint(ref this.currentAnimationAimLimbs);
            }
            this.targetPosition = position;
        }
        else
        {
            // Euler(0,0,180) turns Vector3.right into (-1,0,0). With attackRadius 5, the point
            // lies 10 units to the -X side of the root.
            this.targetPosition = this.physicsArmsIKRoot.position +
                Quaternion.Euler(0, 0, defaultNoTrackAimAngle) * Vector3.right * this.attackRadius * 2;
        }
        SinglentonMonoBehaviour<GizmosHelper>.instance.DrawSphere(this.targetPosition, .3f, Color.cyan, "targetPosition");
    }

    /// <summary>
    /// The limb kind is read from the first entry's limbType. Besides returning the point, it sets
    /// followTargetSuccess and, for physics limbs, target.
    /// </summary>
    public Vector3 GetBestAimPoint(ref AimLimb[] aimLimbs)
    {
        // Left orientation uses defaultNoTrackAimAngle, right uses rightNoTrackAimAngle, and any
        // other uses 0, which is straight along +X. At twice attackRadius the point is always out
        // of range, so UpdateWeaponControllerState returns to none whenever it is used.
        Vector3 fallbackPosition = this.physicsArmsIKRoot.position +
                Quaternion.Euler(0, 0, 
                controller.currentInitSettings.orientation == SOrientation.left ? defaultNoTrackAimAngle : 
                controller.currentInitSettings.orientation == SOrientation.right ? rightNoTrackAimAngle : 0) * 
                Vector3.right * this.attackRadius * 2;
        Vector3 aimPoint = fallbackPosition;
        this.followTargetSuccess = false;
        if (aimLimbs[0].limbType == typeof(SPhysicsLimb))
        {
            // Beyond the radius it returns early with followTargetSuccess still false, so no shot
            // fires.
            if ((aimLimbs[SUtils.GetLimb("spine0")].t.position - physicsArmsIKRoot.position).sqrMagnitude >
                attackRadius * attackRadius)
            {
                return fallbackPosition;
            }
            List<SPhysicsLimb> visibleLimbs = new List<SPhysicsLimb>();
            for (int i = 0; i < SUtils.limbsCount; i++)
            {
                SinglentonMonoBehaviour<GizmosHelper>.instance.DrawLine(this.physicsArmsIKRoot.position, this.physicsArmsIKRoot.position + (this.targetController.physicsController.physicsLimbs[i].GetTransform().position - this.physicsArmsIKRoot.position), Color.red, "sss" + i);
                RaycastHit hit;
                // A limb counts as visible only when the first collider hit on
                // weaponTargetShotMask is that limb's own object. A limb behind anything else on
                // the mask is skipped.
                if (Physics.Raycast(this.physicsArmsIKRoot.position, this.targetController.physicsController.physicsLimbs[i].GetTransform().position - this.physicsArmsIKRoot.position, out hit, float.MaxValue, weaponTargetShotMask) &&
                    hit.collider.gameObject == this.targetController.physicsController.physicsLimbs[i].GetTransform().gameObject)
                {
                    visibleLimbs.Add(this.targetController.physicsController.physicsLimbs[i]);
                }
            }
            Color color0 = Color.white;
            Color color1 = Color.black;
            int[] priorities = new int[visibleLimbs.Count];
            int maxPriority = int.MinValue;
            SPhysicsLimb bestLimb = null;
            for (int i = 0; i < visibleLimbs.Count; i++)
            {
                string limbName = visibleLimbs[i].GetName();
                int priority = SUtils.limbsWeaponIKPriority[limbName];
                priorities[i] = priority;
                // Strict > keeps the earlier limb on equal priority. With no visible limbs,
                // bestLimb stays null and the fallback point is returned.
                if (priority > maxPriority)
                {
                    maxPriority = priority;
                    bestLimb = visibleLimbs[i];
                }
            }
            int minPriority = Mathf.Min(priorities);
            for (int i = 0; i < visibleLimbs.Count; i++)
            {
                if (visibleLimbs[i] == bestLimb)
                {
                    SinglentonMonoBehaviour<GizmosHelper>.instance.DrawSphere(visibleLimbs[i].GetTransform().position, 0.1f, Color.yellow, "visibleLimbs" + i);
                    target = visibleLimbs[i].GetTransform();
                    aimPoint = target.position;
                    followTargetSuccess = true;
                }
                else
                {
                    SinglentonMonoBehaviour<GizmosHelper>.instance.DrawSphere(visibleLimbs[i].GetTransform().position, 0.1f, Color.Lerp(color0, color1, (float)priorities[i] / (maxPriority - minPriority)), "visibleLimbsDebug" + i);
                }
            }
        }
        else if (aimLimbs[0].limbType == typeof(SAnimationLimb))
        {
            if ((aimLimbs[SUtils.GetLimb("spine0")].t.position - physicsArmsIKRoot.position).sqrMagnitude >
                attackRadius * attackRadius)
            {
                return fallbackPosition;
            }
            // Animation limbs always aim at spine1, with no range-to-limb or visibility test.
            // followTargetSuccess stays false here, so this mode never fires.
            aimPoint = this.targetController.animationController.animationLimbs[SUtils.GetLimb("spine1")].GetTransform().position;
        }
        return aimPoint;
    }

    public void AimTarget()
    {
        Vector3 weaponDirection = this.currentWeapon.shootPoint.right;
        Vector3 targetDirection = this.targetPosition - this.physicsArmsIKRoot.position;
        SinglentonMonoBehaviour<GizmosHelper>.instance.DrawLine(this.physicsArmsIKRoot.position, 
            this.physicsArmsIKRoot.position + targetDirection, Color.white, "targetDir");
        // The signed angle about Z, in -180..180, from the muzzle's right axis to the
        // root-to-target direction.
        float angleToTarget = Vector3.SignedAngle(weaponDirection, targetDirection, Vector3.forward);
        // Within 1° the weapon body gets heavy drag to damp it on target; otherwise light drag
        // lets it swing.
        if (Mathf.Abs(angleToTarget) < 1)
        {
            this.currentWeapon.weaponT.GetComponent<Rigidbody>().drag = 10;
            this.currentWeapon.weaponT.GetComponent<Rigidbody>().angularDrag = 10;
        }
        else
        {
            this.currentWeapon.weaponT.GetComponent<Rigidbody>().drag = 0.2f;
            this.currentWeapon.weaponT.GetComponent<Rigidbody>().angularDrag = 0.1f;
        }
        if (followTargetSuccess &&
            (Mathf.Abs(angleToTarget) < this.minAbleToShootAngle) && this.weaponControllerState == EnemyWeapnControllerState.attacking)
        {
            this.currentWeapon.Shoot();
        }
        // The step grows with the error, and Lerp clamps the fraction to 0..1. Example:
        // aimingSpeed 5, error 90°, deltaTime 0.02 gives 5·0.5·0.02 = 0.05° against the
        // error's sign.
        RotateAim((-this.aimingSpeed * Mathf.Sign(angleToTarget) * Mathf.Lerp(0, 1, Mathf.Abs(angleToTarget) / 180) * Time.deltaTime));
        // Must follow RotateAim so the IK anchors use the updated aimingAngle.
        UpdateWeaponIK();
    }

    /// <param name="spawnPrefab">if null current spawn weapon will be used</param>
    public void EquipWeapon(WeaponSpawnPrefab spawnPrefab = null)
    {
        // Null falls back to currentSpawnPrefab. If that is null or named "none", nothing is
        // equipped.
        if (spawnPrefab == null)
        {
            if (currentSpawnPrefab != null && currentSpawnPrefab.weaponName != "none")
            {
                EquipWeapon(currentSpawnPrefab.weaponPrefab);
            }
        }
        else
        {
            EquipWeapon(spawnPrefab.weaponPrefab);
        }
    }

    public void EquipWeapon(Transform _weaponPrefab)
    {
        // Starts the trackTargetStartDelay countdown checked in Update.
        this.equipWeaponTime = Time.time;
        Transform weapon = MonoBehaviour.Instantiate<Transform>(_weaponPrefab);
        this.currentWeapon = weapon.GetComponent<SWeapon>();
        this.currentWeapon.EquipOnStickman(this.controller);
        this.ConfigureWeaponForEnemy(currentWeapon);
        // IK units are reset to defaults before shoot IK is activated for the stickman's
        // orientation.
        this.controller.ikController.LoadIKUnitsDefaultPositions();
        this.controller.ikController.ActivateShootIK(this.controller.currentInitSettings.orientation);
        this.currentWeapon.EquipOnStickman(this.controller);
        if (controller.currentInitSettings.orientation == SOrientation.left)
        {
            Vector2 aimLimits = new Vector2(minAimAngle, maxAimAngle);
            minAimAngle = PUtils.SwapWeaponMinMaxAngleOrientation(aimLimits.x, aimLimits.y).x;
            maxAimAngle = PUtils.SwapWeaponMinMaxAngleOrientation(aimLimits.x, aimLimits.y).y;
        }
        Vector3 weaponDirectionForward = Vector3.zero;
        for (int i = 0; i < SUtils.weaponIKUnits.Length; i++)
        {
            weaponDirectionForward += (this.controller.ikController.GetIKUnit(SUtils.weaponIKUnits[i]).ikLimb2D.transform.position - this.controller.ikController.armsIKRoot.position).normalized;
        }
        weaponDirectionForward /= SUtils.weaponIKLimbs.Length;
        this.currentWeapon.weaponT.SetParent(null);
        // Created once, 0.2 local units up from spine2, and reused on later equips.
        if (physicsArmsIKRoot == null)
        {
            physicsArmsIKRoot = new GameObject("PhysicsArmsIKRoot").transform;
            physicsArmsIKRoot.SetParent(p.physicsLimbs[SUtils.GetLimb("spine2")].GetTransform());
            physicsArmsIKRoot.localPosition = new Vector3(0, 0.2f, 0);
        }
        // Sets the initial IK and weapon pose from the current aimingAngle before the physics
        // bodies are attached.
        UpdateWeaponIK();
        UpdateWeaponPosition();
        SinglentonMonoBehaviour<CoroutineManager>.instance.RunAction(delegate ()
        {
            // Physics limbs are aligned to the animation pose first, because a FixedJoint holds
            // the relative pose present when it is connected.
            SUtils.AlignPhysicsToAnimation(p, a, controller.activeAnimation.pToAConvertions);
            this.currentWeapon.weaponT.SetParent(null);
            this.weaponConnectionJoints = new List<FixedJoint>();
            Rigidbody weaponBody = this.currentWeapon.weaponT.gameObject.AddComponent<Rigidbody>();
            // The weapon can only move in the XY plane and rotate about Z, matching the Z-axis
            // aiming used above.
            weaponBody.constraints = RigidbodyConstraints.FreezePositionZ |
                RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
            // The small mass keeps the weapon from dragging the arm limbs it is jointed to.
            weaponBody.mass = .01f;
            weaponBody.interpolation = RigidbodyInterpolation.Interpolate;
            FixedJoint connectionJoint = weaponBody.gameObject.AddComponent<FixedJoint>();
            weaponConnectionJoints.Add(connectionJoint);
            connectionJoint.connectedBody = p.physicsLimbs[SUtils.GetLimb("larm2")].rb;
            connectionJoint.enablePreprocessing = false;
            FixedJoint connectionJoint2 = weaponBody.gameObject.AddComponent<FixedJoint>();
            weaponConnectionJoints.Add(connectionJoint2);
            connectionJoint2.connectedBody = p.physicsLimbs[SUtils.GetLimb("rarm2")].rb;
            connectionJoint2.enablePreprocessing = false;
        }, 1);
    }   

    /// <summary>
    /// EquipWeapon calls this on a freshly instantiated weapon, so the delay multiplication applies
    /// once per instance. For example, shootDelay 0.1 becomes 0.2. Ammo becomes effectively
    /// unlimited.
    /// </summary>
    public void ConfigureWeaponForEnemy(SWeapon weapon)
    {
        weapon.totalAmmoCount = int.MaxValue;
        weapon.timingType = WeaponTimingType.realTime;
        weapon.shootDelay *= EnemyWeaponController.enemyWeaponTimingsMultiplier;
        weapon.reloadDelay *= EnemyWeaponController.enemyWeaponTimingsMultiplier;

        var weaponType = weapon.GetWeaponType();
        // Concrete type comes from GetWeaponType. Only these four types receive weaponMask; any
        // other keeps its own mask.
        if (weaponType == typeof(RifleWeapon))
        {
            ((RifleWeapon)weapon).shootMask = this.weaponMask;
        }
        else if (weaponType == typeof(SniperRifleWeapon))
        {
            ((SniperRifleWeapon)weapon).shootMask = this.weaponMask;
        }
        else if (weaponType == typeof(ShotgunWeapon))
        {
            ((ShotgunWeapon)weapon).shootMask = this.weaponMask;
        }
        else if (weaponType == typeof(BazookaWeapon))
        {
            ((BazookaWeapon)weapon).shootMask = this.weaponMask;
        }
    }

    public void StabilizeStickman()
    {
        for (int i = 0; i < this.stabilizationLimbs.Length; i++)
        {
            // Tilt is the signed Z angle from the limb's up axis to world up. Positive torque
            // about Z turns it back toward upright.
            float tiltAngle = Vector3.SignedAngle(this.stabilizationLimbs[i].transform.up, Vector3.up, Vector3.forward);
            // Past 60° no torque is added; only drag is lowered.
            if (Mathf.Abs(tiltAngle) > 60f)
            {
                this.stabilizationLimbs[i].angularDrag = 0.05f;
            }
            else if (Mathf.Abs(tiltAngle) > 30f)
            {
                this.stabilizationLimbs[i].maxAngularVelocity = 10f;
                // Torque grows with tilt^1.5. For example, tilt 40° gives about 253, times
                // torqueAcceleration and fixedDeltaTime, and angular speed is capped at 10.
                this.stabilizationLimbs[i].AddTorque(new Vector3(0f, 0f, this.torqueAcceleration * Mathf.Sign(tiltAngle) * Mathf.Pow(Mathf.Abs(tiltAngle), 1.5f) * Time.fixedDeltaTime));
                this.stabilizationLimbs[i].angularDrag = 0.05f;
            }
            else
            {
                // Within 30° spin is cancelled and higher drag holds the pose.
                this.stabilizationLimbs[i].angularVelocity = Vector3.zero;
                this.stabilizationLimbs[i].angularDrag = 1f;
            }
        }
    }

    public void RotateAim(float value)
    {
        // For example, with limits -200..30, an angle of 25 moved by +10 ends at 30.
        this.aimingAngle = Mathf.Clamp(this.aimingAngle + value, this.minAimAngle, this.maxAimAngle);
    }

    public void UpdateWeaponPosition()
    {        
        // The local placement offset is rotated by the arms root rotation, then
        // aimingRotationOffset, then aimingAngle. The position and rotation below share that
        // chain.
        this.currentWeapon.weaponT.position = this.animationArmsIKRoot.position + this.animationArmsIKRoot.rotation * Quaternion.Euler(0f, 0f, this.currentWeapon.aimingRotationOffset) * Quaternion.Euler(0f, 0f, this.aimingAngle) * this.currentWeapon.currentPlacement.weaponLocalPositionOffset;
        this.currentWeapon.weaponT.rotation = this.animationArmsIKRoot.rotation * Quaternion.Euler(0f, 0f, this.currentWeapon.aimingRotationOffset) * Quaternion.Euler(0f, 0f, this.aimingAngle) * this.currentWeapon.currentPlacement.weaponLocalRotationOffset;
        if (controller.currentInitSettings.orientation == SOrientation.left)
        {
            var weaponRotation = this.currentWeapon.weaponT.rotation;
            // Mirrors for left orientation: Y gains 180 and Z becomes 180 minus Z, so a Z of 30
            // becomes 150.
            this.currentWeapon.weaponT.rotation = Quaternion.Euler(weaponRotation.eulerAngles.x, weaponRotation.eulerAngles.y + 180,
                -weaponRotation.eulerAngles.z + 180);
        }
    }

    public void UpdateWeaponIK()
    {
        Dictionary<string, Vector3> localIKPositions = new Dictionary<string, Vector3>();
        for (int i = 0; i < this.currentWeapon.currentPlacement.ikAnchors.Length; i++)
        {
            // Each anchor's arms-IK local position is rotated about Z by aimingAngle and keyed by
            // ikUnitName. Dictionary.Add throws if two anchors share a name.
            localIKPositions.Add(this.currentWeapon.currentPlacement.ikAnchors[i].ikUnitName, Quaternion.Euler(0f, 0f, this.aimingAngle) * this.currentWeapon.currentPlacement.ikAnchors[i].armsIKLocalPosition);
        }
        this.controller.ikController.UpdateIKLocalPositions(localIKPositions);
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.white;
        // Editor-only view of attackRadius, drawn around animationArmsIKRoot while the object is
        // selected.
        Gizmos.DrawWireSphere(this.animationArmsIKRoot.position, attackRadius);
    }
}
