/*
 * Aims a cannon at a target within a radius and fires rigidbody cannonballs at it, while an
 * indicator sprite shows idle, attack or out-of-ammo. Each frame, Update may pick the player's
 * spine0 limb as the target once, checks whether the target is in range, and calls
 * UpdateBehaviour. UpdateBehaviour turns the barrel toward the target within angle limits and
 * calls Shoot when the barrel is aimed, loaded and off cooldown. Initialize must run before
 * aiming, because it fills the ammo, converts the angle limits and seeds currentRotation, which
 * both UpdateBehaviour and Shoot read.
 */
using ValdatixUtils.Common;
using UnityEngine;

public class Cannon : MonoBehaviour
{
    public Transform cannonBallPrefab;
    public Transform cannonRotationAnchor;
    public Transform cannoballSpawnAnchor;
    public float rotateSpeed;
    public Vector3 rotationOffset;
    /// <summary>
    /// Lower (x) and upper (y) world z angles for the barrel once Initialize adds the parent's
    /// angle; they are set in the inspector relative to the parent.
    /// </summary>
    public Vector2 minMaxLocalAngles;
    public Collider trunkCollider;

    private Quaternion currentRotation;

    [Header("Target")]
    public Transform target;
    public float targetTrackRadius = 15f;
    [Header("Shooting")]
    public int maxAmmoCount;
    [HideInInspector]
    public int currentAmmoCount;
    public float shootRate;
    public float shotVelocity;
    public float cannonballMass;
    public float minShootAngleThreshold;
    /// <summary>
    /// Seconds before a fired ball is destroyed; zero or below keeps the ball.
    /// </summary>
    public float cannonballDisapearTime = -1f;
    /// <summary>
    /// Set once the player's limb has been picked, so the player is not auto-selected again, even
    /// after target turns null.
    /// </summary>
    private bool playerAutoSelected;

    private bool isAimed;
    private float lastShotTime;

    [Header("Indication")]
    public SpriteRenderer indicatorSprite;
    public Color idleColor;
    public Color attackColor;
    public Color outOffAmmoColor;
    [SerializeField]
    private CannonState _cannonState;

    public enum CannonState
    {
        none,
        idle,
        attack,
        outOffAmmo
    }

    public CannonState cannonState
    {
        // The indicator colour is tweened only when the state actually changes, over 0.02 s
        // regardless of time scale; setting none stores the value without a tween.
        set
        {
            if (_cannonState != value)
            {
                if (value == CannonState.attack)
                {
                    Go.killAllTweensWithTarget(indicatorSprite);
                    Go.to(indicatorSprite, 0.02f, new GoTweenConfig().colorProp("color", attackColor).setEaseType(GoEaseType.ExpoIn).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
                }
                else if (value == CannonState.idle)
                {
                    Go.killAllTweensWithTarget(indicatorSprite);
                    Go.to(indicatorSprite, 0.02f, new GoTweenConfig().colorProp("color", idleColor).setEaseType(GoEaseType.ExpoIn).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
                }
                else if (value == CannonState.outOffAmmo)
                {
                    Go.killAllTweensWithTarget(indicatorSprite);
                    Go.to(indicatorSprite, 0.02f, new GoTweenConfig().colorProp("color", outOffAmmoColor).setEaseType(GoEaseType.ExpoIn).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
                }
            }
            _cannonState = value;
        }
        get
        {
            return _cannonState;
        }
    }

    private void Start()
    {
        Initialize();
    }

    public void Initialize()
    {
        currentAmmoCount = maxAmmoCount;
        // The limits are shifted by the parent's world z angle, so limits (-30, 60) under a parent
        // at 90 become (60, 150). The shift is applied in place, so each call of Initialize adds
        // it again.
        var rootAngle = cannonRotationAnchor.parent.rotation.eulerAngles.z;
        minMaxLocalAngles.x += rootAngle;
        minMaxLocalAngles.y += rootAngle;
        currentRotation = cannonRotationAnchor.rotation;
        cannonState = CannonState.idle;
    }

    private void Update()
    {
        // Auto-selection happens only during gameplay and only while the player's controller is in
        // its physics state.
        if (target == null && playerAutoSelected == false
        && GameController.instance.gameState == GameState.gameplay && SPlayer.instance != null && SPlayer.instance.controller.controllerState == SCState.physics)
        {
            target = SPlayer.instance.controller.physicsController.physicsLimbs[SUtils.GetLimb("spine0")].GetTransform();
            playerAutoSelected = true;
        }
        if (target != null)
        {
            // Squared distances avoid a square root: with the default radius 15, the target counts
            // as in range below 225.
            if ((target.position - cannonRotationAnchor.position).sqrMagnitude < (targetTrackRadius * targetTrackRadius))
            {
                cannonState = CannonState.attack;
                // For the auto-selected player the state still becomes attack, but aiming and
                // firing pause while the player is out of the physics state.
                if (playerAutoSelected)
                {
                    if (SPlayer.instance != null && SPlayer.instance.controller.controllerState == SCState.physics)
                    {
                        UpdateBehaviour();
                    }
                }
                else
                {
                    UpdateBehaviour();
                }

            }
            else
            {
                cannonState = CannonState.idle;
            }
        }
    }

    private void UpdateBehaviour()
    {
        Vector3 rotDir = target.position - cannonRotationAnchor.position;
        // The barrel's rest direction is +X; rotationOffset is applied on top of the rotation that
        // points +X at the target.
        Quaternion newRot = Quaternion.FromToRotation(Vector3.right, rotDir) * Quaternion.Euler(rotationOffset);
        // Slerp by deltaTime * rotateSpeed covers a fraction of the remaining angle each frame, so
        // turning slows as the barrel closes in. Only the z Euler angle is then kept and clamped
        // to the limits.
        currentRotation = Quaternion.Slerp(currentRotation, newRot, Time.deltaTime * rotateSpeed);
        currentRotation = Quaternion.Euler(0f, 0f, FUtils.ClampAngle(currentRotation.eulerAngles.z, minMaxLocalAngles.x, minMaxLocalAngles.y));

        // Measured against the unclamped newRot, so a target beyond the angle limits can keep the
        // gap at or above the threshold and stop firing.
        isAimed = Quaternion.Angle(newRot, currentRotation) < minShootAngleThreshold;
        cannonRotationAnchor.rotation = currentRotation;
        if (currentAmmoCount > 0)
        {
            // shootRate is the minimum gap in seconds: with 2 and a last shot at 10, the next shot
            // can fire after 12.
            if (isAimed && Time.time > lastShotTime + shootRate)
            {
                Shoot();
            }
        }
        else
        {
            cannonState = CannonState.outOffAmmo;
        }
    }

    private void Shoot()
    {
        // Removing rotationOffset recovers the barrel's actual firing direction along its +X axis.
        Vector3 dir = currentRotation
                    * Quaternion.Inverse(Quaternion.Euler(rotationOffset))
                    * Vector3.right;
        currentAmmoCount--;
        lastShotTime = Time.time;
        var cball = Instantiate(cannonBallPrefab, cannoballSpawnAnchor.position, Quaternion.FromToRotation(Vector3.right, dir));
        var cannonballCollider = cball.GetComponent<Collider>();
        // Collisions with the trunk are ignored for one second so the ball can leave the barrel,
        // then restored if the ball still exists.
        Physics.IgnoreCollision(trunkCollider, cannonballCollider);
        CoroutineManager.instance.RunAction(() =>
        {
            if (cannonballCollider != null)
            {
                Physics.IgnoreCollision(trunkCollider, cannonballCollider, false);
            }
        }, 1f);
        var cball_rb = cball.GetComponent<Rigidbody>();
        // Mass is overridden only when positive; otherwise the prefab's mass stays.
        if (cannonballMass > 0f)
            cball_rb.mass = cannonballMass;
        cball_rb.velocity = dir.normalized * shotVelocity;
        if (cannonballDisapearTime > 0f)
        {
            Destroy(cball.gameObject, cannonballDisapearTime);
        }
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireSphere(cannonRotationAnchor.position, targetTrackRadius);
    }

}
