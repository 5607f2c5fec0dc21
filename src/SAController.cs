/*
 * Drives the animation-side rig of the stickman. It plays or cross-fades Animator states for
 * stunts, running, jumping and ladder climbing, switching IK on or off with them. It reads and
 * writes per-limb z rotations as SAState snapshots and looks up stored states by name. It also
 * shows or hides the sprite renderers, taking equipped outfit items into account. TransformState
 * separately captures and restores a transform's local position, rotation and scale.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TransformState {
    public Vector3 localPosition;
    public Vector3 localScale;
    public Quaternion localRotation;

    public TransformState(Transform t) {
        localPosition = t.localPosition;
        localScale = t.localScale;
        localRotation = t.localRotation;
    }

    public void Apply(Transform t) {
        t.localPosition = localPosition;
        t.localRotation = localRotation;
        t.localScale = localScale;
    }
}

public class SAController : MonoBehaviour, ISLimbsHolder {
    public SAnimationLimb[] animationLimbs;
    public Animator anim;
    public List<SAState> animationStates;
    public List<SpriteRenderer> allGraphics;
    public SAIKController ikController;

    public SAnimationCallbacks animationCallbacks;

    public Transform animationObjectTransform;

    [Header("Outfit")]
    public List<OutfitItem> currentModelEquipedItems;

    [Header("Vehicle")]
    public string currentAppliedPoseName;

    /// <summary>
    /// Loops over the rig's limb count but indexes s.limbs by position, so the state needs at least
    /// that many entries; each entry is mapped to its limb by name, so order within the state does
    /// not matter. Only the z rotation is set.
    /// </summary>
    public void LoadAnimationState(SAState s) {

        for (int i = 0; i < animationLimbs.Length; i++) {
            animationLimbs[SUtils.GetLimb(s.limbs[i].limbName)].GetTransform().localRotation = Quaternion.Euler(0f, 0f, s.limbs[i].rotation);
        }

    }

    public void Initialize() {
        // Fills the renderer list that ShowAllGraphics toggles; renderers added later are not in
        // it.
        allGraphics = new List<SpriteRenderer>(GetComponentsInChildren<SpriteRenderer>());
    }

    public ISLimb[] GetLimbs() {
        return animationLimbs;
    }
    public Transform[] GetGraphicsAnchors() {
        return null;
    }

    /// <summary>
    /// Stunts run with IK off, and the Animator is re-enabled first in case it was disabled.
    /// </summary>
    public void PlayStunt(string stuntName) {
        if (!anim.enabled) {
            anim.enabled = true;
        }
        ikController.ActivateIK(false, SOrientation.none);
        anim.Play(stuntName);
    }

    public void PlayStunt(string stuntName, float transitionDuration) {

        if (!anim.enabled) {
            anim.enabled = true;
        }
        ikController.ActivateIK(false, SOrientation.none);
        anim.CrossFade(stuntName, transitionDuration);
    }

    public SAState GetCurrentAnimationState() {

        SAState state = new SAState();
        state.stateName = "NewState";
        state.orientation = SOrientation.right;
        state.limbs = new List<SALimbState>();
        for (int i = 0; i < animationLimbs.Length; i++) {
            // eulerAngles.z is in the 0 to 360 range, so a pose stored as -30 reads back as 330.
            state.limbs.Add(new SALimbState() { limbName = animationLimbs[i].GetName(), rotation = animationLimbs[i].GetTransform().localRotation.eulerAngles.z });
        }

        return state;
    }

    public void ShowAllGraphics(bool show) {

        if (show) {
            // Every renderer is enabled first; the outfit loop then overrides each item's target
            // limb sprite with showParentGraphics, so the order matters.
            for (int i = 0; i < allGraphics.Count; i++) {
                allGraphics[i].enabled = true;
            }

            if (currentModelEquipedItems != null) {
                for (int i = 0; i < currentModelEquipedItems.Count; i++) {
                    currentModelEquipedItems[i].ShowGraphics(true);
                    animationLimbs[SUtils.GetLimb(currentModelEquipedItems[i].targetLimbName)].limbSpriteRenderer.enabled = currentModelEquipedItems[i].showParentGraphics;
                }
            }
        } else {

            // On hide, outfit items are hidden along with every renderer in the list.
            if (currentModelEquipedItems != null) {
                for (int i = 0; i < currentModelEquipedItems.Count; i++) {
                    currentModelEquipedItems[i].ShowGraphics(false);
                }
            }

            for (int i = 0; i < allGraphics.Count; i++) {
                allGraphics[i].enabled = false;
            }
        }
    }

    public void PlayRunAnimation(float _speedPercent) {
        // _speedPercent maps 0 to minRunSpeed and 1 to maxRunSpeed; Mathf.Lerp clamps values
        // outside 0 to 1, so 0.5 gives the midpoint.
        anim.SetFloat("RunSpeed", Mathf.Lerp(SUtils.minRunSpeed, SUtils.maxRunSpeed, _speedPercent));
        anim.CrossFade("run", 0.5f);
    }

    public void PlayRunIdleAnimation() {
        ikController.ActivateIK(true, SOrientation.right);
        anim.Play("standing_idle");
        anim.enabled = true;
        
    }

    public void PlayJumpIdleAnimation() {
        ikController.ActivateIK(true, SOrientation.right);
        anim.Play("standing_idle");
        anim.enabled = true;
    }

    public void PlayJumpAnimation(float localJumpAngle) {
        // C# % keeps the sign, so negative angles stay negative and fall into the else branch.
        localJumpAngle %= 360;
        float animWeight = -1f;

        if (localJumpAngle > 180) {
            // Angles above 180 give a weight of 0 to 0.25; for example 350 gives 10 / 120 ≈ 0.083,
            // and the blend parameter is then about 0.917.
            animWeight = Mathf.Clamp(360 - localJumpAngle, 0f, 30f) / 120;
        } else {
            // Angles from 0 to 180 give 0.25 to 1; for example 45 gives (45 + 30) / 120 = 0.625,
            // so the blend parameter is 0.375. A negative angle such as -30 clamps to 0, giving
            // 0.25.
            animWeight = ((Mathf.Clamp(localJumpAngle, 0f, 90f) + 30f) / 120);
        }
        ikController.ActivateIK(true, SOrientation.right);
        anim.enabled = true;
        anim.SetFloat("JumpFromPositionDirection", 1f - animWeight);
        anim.CrossFade("jump_from_position_blend", 0.5f);
    }

    public void PlayLadderClimbAnimation() {
        ikController.ActivateIK(true, SOrientation.right);
        anim.enabled = true;
        // Climb speed starts at 0, so the cross-fade lands on a held climb pose.
        anim.SetFloat("LadderClimbSpeed", 0);
        anim.CrossFade("climb_ladder_0", 0.5f);
    }

    /// <summary>
    /// Returns the index of the first state with that name, or -1 if none matches.
    /// </summary>
    public int GetAStateID(string stateName) {

        for (int i = 0; i < animationStates.Count; i++) {
            if (animationStates[i].stateName == stateName) {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// First match by name, or null if none matches.
    /// </summary>
    public SAState GetState(string stateName) {

        for (int i = 0; i < animationStates.Count; i++) {
            if (animationStates[i].stateName == stateName) {
                return animationStates[i];
            }
        }

        return null;
    }

    public List<OutfitItem> GetCurrentEquipedItems() {
        return currentModelEquipedItems;
    }

    public void SetCurrentEquipedItems(List<OutfitItem> items) {
        currentModelEquipedItems = items;
    }
}
