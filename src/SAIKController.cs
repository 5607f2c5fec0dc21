/*
 * Drives a set of 2D IK limbs on an animation skeleton, one SAIKUnit per limb, each matched by
 * ikUnitName. Initialize and the two activation methods set each limb's flip from the facing side.
 * The activation methods also enable limbs and solve them at once. The remaining methods move IK
 * targets by name, or back to offsets stored relative to their connected animation limbs.
 */
using Anima2D;
using System.Collections.Generic;
using UnityEngine;

public class SAIKController : MonoBehaviour{

    public SAController animationController;
    public Transform armsIKRoot;
    public List<SAIKUnit> ikUnits;

    public SOrientation orientation;

    /// <summary>
    /// Records the facing side and sets every unit's flip: right uses rightOrientationFlip, left
    /// uses its negation, and none leaves flips as they were.
    /// </summary>
    public void Initialize(SOrientation _orientation) {
        orientation = _orientation;
        for(int i = 0; i < ikUnits.Count; i++) {
            if(_orientation == SOrientation.right)
                ikUnits[i].ikLimb2D.flip = ikUnits[i].rightOrientationFlip;
            else if(_orientation == SOrientation.left)
                ikUnits[i].ikLimb2D.flip = !ikUnits[i].rightOrientationFlip;
        }
    }

	/// <summary>
	/// The orientation parameter hides the field, so the stored orientation is neither read nor
	/// changed here; when deactivating, flipping and solving are skipped.
	/// </summary>
	public void ActivateIK(bool activate, SOrientation orientation = SOrientation.none) {
        for(int i = 0; i < ikUnits.Count; i++) {
            ikUnits[i].ikLimb2D.enabled = activate;
            if(activate) {
                if(orientation == SOrientation.right)
                    ikUnits[i].ikLimb2D.flip = ikUnits[i].rightOrientationFlip;
                else if(orientation == SOrientation.left)
                    ikUnits[i].ikLimb2D.flip = !ikUnits[i].rightOrientationFlip;
                ikUnits[i].ikLimb2D.UpdateIK();
            }
        }
    }

    /// <summary>
    /// Enables only units whose name appears in SUtils.weaponIKUnits and disables every other unit.
    /// </summary>
    public void ActivateShootIK(SOrientation orientation = SOrientation.none) {
        for(int i = 0; i < ikUnits.Count; i++) {
            bool found = false;
            for(int j = 0; j < SUtils.weaponIKUnits.Length; j++) {
                if(ikUnits[i].ikUnitName == SUtils.weaponIKUnits[j]) {
                    found = true;
                    break;
                }
            }
            if(found) {
                ikUnits[i].ikLimb2D.enabled = true;
                if(orientation == SOrientation.right)
                    ikUnits[i].ikLimb2D.flip = ikUnits[i].rightOrientationFlip;
                else if(orientation == SOrientation.left)
                    ikUnits[i].ikLimb2D.flip = !ikUnits[i].rightOrientationFlip;
                ikUnits[i].ikLimb2D.UpdateIK();
            } else {
                ikUnits[i].ikLimb2D.enabled = false;
            }
        }
    }

    /// <summary>
    /// Names in data with no matching unit are ignored, and units absent from data keep their
    /// current position.
    /// </summary>
    public void UpdateIKPositions(Dictionary<string, Vector3> data) {
        for(int i = 0; i < ikUnits.Count; i++) {
            if(data.ContainsKey(ikUnits[i].ikUnitName))
                ikUnits[i].ikLimb2D.transform.position = data[ikUnits[i].ikUnitName];
        }
    }

    public void UpdateIKLocalPositions(Dictionary<string, Vector3> data) {
        for(int i = 0; i < ikUnits.Count; i++) {
            if(data.ContainsKey(ikUnits[i].ikUnitName))
                ikUnits[i].ikLimb2D.transform.localPosition = data[ikUnits[i].ikUnitName];
        }
    }

    public void LoadIKUnitsDefaultPositions() {
        for(int i = 0; i < ikUnits.Count; i++) {
            // The stored offset is rotated into the connected limb's frame but not scaled: a limb
            // at (1,0,0) turned 90° about z with offset (1,0,0) puts the target at (1,1,0).
            ikUnits[i].ikLimb2D.transform.position = ikUnits[i].connectedAnimationLimb.GetTransform().position + ikUnits[i].connectedAnimationLimb.GetTransform().rotation * ikUnits[i].defaultLocalPosition;
        }
    }

    public SAIKUnit GetIKUnit(string ikUnitName) {
        for(int i = 0; i < ikUnits.Count; i++) {
            // Returns the first unit with this name, or null when none matches.
            if(ikUnits[i].ikUnitName == ikUnitName)
                return ikUnits[i];
        }
        return null;
    }
}

[System.Serializable]
public class SAIKUnit {
    public string ikUnitName;
    public string connectedLimbName;
    public IkLimb2D ikLimb2D;
    public SAnimationLimb connectedAnimationLimb;
    public Vector3 defaultLocalPosition;
    /// <summary>
    /// Flip value used when facing right; facing left applies its negation.
    /// </summary>
    public bool rightOrientationFlip;
}
