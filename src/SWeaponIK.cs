/*
 * Holds the aim angle and places the current weapon and the arm IK targets around armsIKRoot.
 * EnterShootMode resets the IK units, turns on shoot IK, equips the weapon, then sets the starting
 * aimingAngle from the average direction from the IK root to the weapon IK limbs. UpdateWeaponIK
 * and UpdateWeaponPosition, called each frame by SWeaponController, rotate the current placement's
 * offsets by aimingAngle.
 */
using System.Collections.Generic;
using UnityEngine;

public class SWeaponIK : MonoBehaviour
{
    public SController controller;
    public Transform armsIKRoot;
    public SWeapon currentWeapon;
    public float aimingAngle = -90;
    public float minAimAngle = -200;
    public float maxAimAngle = 30;

    public void EnterShootMode()
    {
        controller.ikController.LoadIKUnitsDefaultPositions();

        controller.ikController.ActivateShootIK(controller.currentInitSettings.orientation);
        currentWeapon.EquipOnStickman(controller);

        Vector3 vectorToWeapon = Vector3.zero;
        for (int i = 0; i < SUtils.weaponIKUnits.Length; i++)
        {
            vectorToWeapon += ((controller.ikController.GetIKUnit(SUtils.weaponIKUnits[i]).ikLimb2D.transform.position - controller.ikController.armsIKRoot.position)).normalized;
        }
        // Only the direction matters to SignedAngle, so this division does not change the
        // resulting angle as long as the divisor is positive.
        vectorToWeapon /= SUtils.weaponIKLimbs.Length;
        // The Vector3 arguments become Vector2, dropping z. The result is in degrees within
        // -180..180, counterclockwise positive. An average pointing straight down while the root's
        // right points right gives -90.
        aimingAngle = Vector2.SignedAngle(controller.ikController.armsIKRoot.right, vectorToWeapon);
        RotateAim(0);

        SinglentonMonoBehaviour < GizmosHelper>.instance.DrawLine(armsIKRoot.position, armsIKRoot.position + Quaternion.Euler(0, 0, aimingAngle) * controller.ikController.armsIKRoot.right, Color.yellow, "aimingAngle");

    }

    public void UpdateWeaponPosition()
    {
        if(currentWeapon != null)
        {
            currentWeapon.weaponT.position = armsIKRoot.position + armsIKRoot.rotation * Quaternion.Euler(0, 0, currentWeapon.aimingRotationOffset) * Quaternion.Euler(0, 0, aimingAngle) * currentWeapon.currentPlacement.weaponLocalPositionOffset;
            currentWeapon.weaponT.rotation = armsIKRoot.rotation * Quaternion.Euler(0, 0, currentWeapon.aimingRotationOffset) * Quaternion.Euler(0, 0, aimingAngle) * currentWeapon.currentPlacement.weaponLocalRotationOffset;
        }
    }

    public void UpdateWeaponIK()
    {
        if(currentWeapon != null)
        {
            Dictionary<string, Vector3> localIKPositions = new Dictionary<string, Vector3>();
            for (int i = 0; i < currentWeapon.currentPlacement.ikAnchors.Length; i++)
            {
                // Dictionary.Add throws if two anchors share an ikUnitName.
                localIKPositions.Add(currentWeapon.currentPlacement.ikAnchors[i].ikUnitName, Quaternion.Euler(0, 0, aimingAngle) * currentWeapon.currentPlacement.ikAnchors[i].armsIKLocalPosition);
            }
            controller.ikController.UpdateIKLocalPositions(localIKPositions);
        }
    }
    public void RotateAim(float value)
    {
        // Keeps the angle within -200..30. For example, -190 plus -20 gives -200.
        aimingAngle = Mathf.Clamp(aimingAngle + value, minAimAngle, maxAimAngle);
    }

    public void ExitShootMode()
    {

    }
}
