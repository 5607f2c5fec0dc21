/*
 * Mounts a weapon on a stickman's arm IK rig and animates its recoil by blending between two
 * stored placements. EquipOnStickman parents the weapon under the weapon IK's arms root, copies
 * the default placement into currentPlacement, scales the weapon in from zero, and builds a tween
 * chain that drives kickBackProgress up to 1 and back to 0. On each tween update, OnUpdate writes
 * a blend of defaultPlacement and kickbackPlacement into currentPlacement, and SWeaponIK reads
 * that placement to position the weapon and the hand targets. A successful Shoot restarts the
 * chain. RemoveWeapon shrinks the weapon away and destroys it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SWeapon : Weapon
{
    public Transform lArmAnchor, rArmAnchor, weaponT, shootPoint;
    public WeaponPlacement currentPlacement;
    public WeaponPlacement defaultPlacement;
    public WeaponPlacement kickbackPlacement;
    public SController currentController;
    public float aimingRotationOffset = 0;
    public float kickBackDuration = 0.005f;

    /// <summary>
    /// Public backing field plus property: the kickback tweens set the value through the property
    /// named by the string "kickBackProgress", so renaming the property breaks the tween without a
    /// compile error.
    /// </summary>
    public float _kickBackProgress = 0f;
    public float kickBackProgress
    {
        get { return _kickBackProgress; }
        set { _kickBackProgress = value; }
    }
    protected GoTweenChain kickBackChain;

    public void EquipOnStickman(SController s)
    {
        currentController = s;
        weaponT.SetParent(currentController.weaponController.weaponIK.armsIKRoot);
        // Copies the default placement into currentPlacement. The loop indexes defaultPlacement
        // and kickbackPlacement by currentPlacement's anchor index, so all three placements need
        // anchor arrays of the same length.
        LerpKickBackPlacement(0);
        // Go.from tweens from zero scale back to the current scale over 0.2 s. It runs independent
        // of time scale, so it plays at normal speed under the slowmotion that shoot mode starts.
        Go.from(this.transform, 0.2f, new GoTweenConfig().scale(0, false).setEaseType(GoEaseType.QuadInOut).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
        // The rise takes 0.25 and the fall 1.75 of kickBackDuration. With 0.005 that is 0.00125 s
        // up and 0.00875 s down, 0.01 s in all. The durations are fixed when the chain is built
        // here, so later edits to kickBackDuration do not affect this chain.
        kickBackChain = new GoTweenChain()
            .append(Go.to(this, kickBackDuration * 0.25f, new GoTweenConfig().floatProp("kickBackProgress", 1f, false).setEaseType(GoEaseType.SineIn).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate)))
            .append(Go.to(this, kickBackDuration * 1.75f, new GoTweenConfig().floatProp("kickBackProgress", 0f, false).setEaseType(GoEaseType.SineOut).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate)));
        kickBackChain.setOnUpdateHandler(OnUpdate);
        kickBackChain.play();
    }
    public void GetAnchorsFromController(ref WeaponPlacement _target)
    {
        if (currentController != null)
        {
            WeaponLimbIKAnchor[] anchors = new WeaponLimbIKAnchor[]
            {
                new WeaponLimbIKAnchor(){ikUnitName = "rarmIK"},
                new WeaponLimbIKAnchor(){ikUnitName = "larmIK"}
            };
            anchors[0].armsIKLocalPosition = rArmAnchor.position - currentController.ikController.armsIKRoot.position;
            anchors[0].armsIKLocalRotation = Quaternion.FromToRotation(Vector3.right, (rArmAnchor.position - currentController.ikController.armsIKRoot.position).normalized);

            anchors[1].armsIKLocalPosition = lArmAnchor.position - currentController.ikController.armsIKRoot.position;
            anchors[1].armsIKLocalRotation = Quaternion.FromToRotation(Vector3.right, (lArmAnchor.position - currentController.ikController.armsIKRoot.position).normalized);
            _target.ikAnchors = anchors;

            _target.weaponLocalPositionOffset = (weaponT.position - currentController.ikController.armsIKRoot.position);
            // Stores only the rotation from +X onto the weapon's right axis, so any roll about
            // that axis is not captured.
            _target.weaponLocalRotationOffset = Quaternion.FromToRotation(Vector3.right,weaponT.right);

            currentController.ikController.UpdateIKPositions(new Dictionary<string, Vector3>()
            {
                {"rarmIK", rArmAnchor.position},
                {"larmIK",lArmAnchor.position}
            });
            currentController.ikController.ActivateShootIK(currentController.startInitSettings.orientation);
        }
        else
        {
            Debug.LogError("Select current controller");
        }
    }
    public void LoadPlacement(WeaponPlacement p)
    {
        if (currentController != null)
        {
            currentPlacement = p;
            // Hands this weapon to the IK and recomputes the arm targets and the weapon transform
            // at once, instead of waiting for the controller's next Update. From here on, the
            // placement passed in is the object that LerpKickBackPlacement writes into.
            currentController.weaponController.weaponIK.currentWeapon = this;
            currentController.weaponController.weaponIK.UpdateWeaponIK();
            currentController.weaponController.weaponIK.UpdateWeaponPosition();
            currentController.ikController.ActivateShootIK(currentController.startInitSettings.orientation);
        }
    }

    public void PlayKickBack(float duration)
    {
        // Restarts the whole chain from zero, so a shot fired during a running kickback cuts it
        // short and starts over.
        kickBackChain.restart(true);
    }

    public virtual void OnStickmanEquip()
    {

    }

    public virtual void RemoveWeapon()
    {
        transform.SetParent(null);
        Go.to(transform, 0.2f, new GoTweenConfig().scale(0, false).setEaseType(GoEaseType.QuadInOut).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate).onComplete((t) =>
        {
            GameObject.Destroy(gameObject);
        }));
    }

    public void OnUpdate(AbstractGoTween t)
    {
        LerpKickBackPlacement(kickBackProgress);
    }
    public void LerpKickBackPlacement(float progress)
    {
        // Positions use LerpUnclamped and rotations use clamped Slerp, so progress outside 0..1
        // would extrapolate only the positions. For example, progress 0.5 puts every offset
        // halfway between the default and kickback values.
        currentPlacement.weaponLocalPositionOffset = Vector3.LerpUnclamped(defaultPlacement.weaponLocalPositionOffset, kickbackPlacement.weaponLocalPositionOffset, progress);
        currentPlacement.weaponLocalRotationOffset = Quaternion.Slerp(defaultPlacement.weaponLocalRotationOffset, kickbackPlacement.weaponLocalRotationOffset, progress);
        for (int i = 0; i < currentPlacement.ikAnchors.Length; i++)
        {
            currentPlacement.ikAnchors[i].armsIKLocalPosition = Vector3.LerpUnclamped(defaultPlacement.ikAnchors[i].armsIKLocalPosition, kickbackPlacement.ikAnchors[i].armsIKLocalPosition, progress);
            currentPlacement.ikAnchors[i].armsIKLocalRotation = Quaternion.Slerp(defaultPlacement.ikAnchors[i].armsIKLocalRotation, kickbackPlacement.ikAnchors[i].armsIKLocalRotation, progress);
        }

    }
    public WeaponLimbIKAnchor[] GetAnchors()
    {
        return currentPlacement.ikAnchors;
    }
    override protected void Update()
    {
        base.Update();
    }

    public override bool Reload()
    {
        if (base.Reload()) return true;
        return false;
    }

    public override bool Shoot()
    {
        if (base.Shoot())
        {
            PlayKickBack(kickBackDuration);
            return true;
        }
        return false;
    }

    public virtual Type GetWeaponType()
    {
        return typeof(SWeapon);
    }
}
/// <summary>
/// A class, so assigning a placement shares the object. Writes through currentPlacement change
/// whatever placement it refers to.
/// </summary>
[Serializable]
public class WeaponPlacement
{
    public WeaponLimbIKAnchor[] ikAnchors;
    public Vector3 weaponLocalPositionOffset;
    public Quaternion weaponLocalRotationOffset;

}
