/*
 * Blends a stickman's ragdoll back into its animated pose over time. Each blend spawns a temporary
 * copy of the animation skeleton posed like the physics bodies and turns all bodies kinematic.
 * Every frame it moves the copy toward the target's live animation pose and drives the physics
 * limbs from it through SUtils.AlignPhysicsToAnimation. When the blend ends, the copy is
 * destroyed, controllerState becomes animation and the stored callback runs. The IK variant blends
 * IK targets and a few named limbs instead of every limb rotation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SALerp : MonoBehaviour {

    public SController target;
    public Transform stickmanAnimationSkeletonPrefab;

    public SLerpSettings defaultLerpSettings;

    /// <summary>
    /// Handle of the running blend; it is cleared when a blend finishes.
    /// </summary>
    Coroutine lerpCoroutine;

    System.Action cachedLerpPhysicsToAnimationCallback;
    System.Action cachedLerpAnimationToPhysicsCallback;

    public void LerpPhysicsToAnimation(SController c, System.Action callback, SLerpSettings sLerpSettings = default(SLerpSettings)) {
        // Only lerpTime is taken from the argument, and only when the argument differs from the
        // default value; the curve comes from defaultLerpSettings.
        SLerpSettings lSettings = defaultLerpSettings;
        if(!sLerpSettings.Equals(default(SLerpSettings))) //if settings != null
            lSettings.lerpTime = sLerpSettings.lerpTime;
        // The callback is kept in a field and read only when the blend ends, so a later call made
        // before then replaces it.
        cachedLerpPhysicsToAnimationCallback = callback;
        target = c;
        // Marks the controller as blending until the coroutine sets it back to animation.
        target.controllerState = SCState.p_to_a;
        lerpCoroutine = StartCoroutine(physicsToAnimationLerp(lSettings));
    }

    public void LerpPhysicsToAnimationIK(SController c, System.Action callback, SLerpSettings sLerpSettings = default(SLerpSettings)) {
        SLerpSettings lSettings = defaultLerpSettings;
        if(!sLerpSettings.Equals(default(SLerpSettings))) //if settings != null
            lSettings.lerpTime = sLerpSettings.lerpTime;
        cachedLerpPhysicsToAnimationCallback = callback;
        target = c;
        target.controllerState = SCState.p_to_a;
        lerpCoroutine = StartCoroutine(physicsToAnimationLerpIK(lSettings));
    }

    /// <summary>
    /// Creates a second animation skeleton at the target's animation object pose and copies the
    /// target's limb pose onto it; IK is left disabled on both skeletons.
    /// </summary>
    public SAController DuplicateAnimationController() {
        Transform skeleton = Instantiate(stickmanAnimationSkeletonPrefab, target.animationController.animationObjectTransform.position, target.animationController.animationObjectTransform.rotation);
        SAController skeletonAController = skeleton.GetComponent<SAController>();
        target.animationController.ikController.ActivateIK(false);
        skeletonAController.ikController.ActivateIK(false);
        SUtils.AlignAnimatoinToAnimation(target.animationController, skeletonAController);
        return skeletonAController;
    }

    IEnumerator physicsToAnimationLerp(SLerpSettings s) {
        Vector3[] startPositions = new Vector3[SUtils.limbsCount];
        Quaternion[] startRotations = new Quaternion[SUtils.limbsCount];
        // The copy spawns at the spine0 body's position with no rotation and stays hidden.
        // AlignAnimationToPhysics then gives it the ragdoll's current pose, which is where the
        // blend starts.
        Transform newSkeleton = Instantiate(stickmanAnimationSkeletonPrefab, target.physicsController.physicsLimbs[SUtils.GetLimb("spine0")].GetTransform().position, Quaternion.identity);
        SAController skeletonAController = newSkeleton.GetComponent<SAController>();
        skeletonAController.ShowAllGraphics(false);
        SUtils.AlignAnimationToPhysics(target.physicsController, newSkeleton.GetComponent<SAController>(), target.activeAnimation.pToAConvertions, null);
        Vector3 skeletonStartPosition = newSkeleton.position;
        for(int i = 0; i < SUtils.limbsCount; i++) {
            startPositions[i] = skeletonAController.animationLimbs[i].GetTransform().position;
            startRotations[i] = skeletonAController.animationLimbs[i].GetTransform().rotation;
            target.physicsController.physicsLimbs[i].rb.isKinematic = true;
        }
        float t = 0;
        float progress = 0;
        // t advances by deltaTime/lerpTime. With lerpTime 0.5 and 0.1 s frames it grows by 0.2 per
        // frame, and the last pass runs after t has stepped just past 1, so the curve is sampled
        // there. The end pose is read from the target every frame, so the blend follows a moving
        // animation.
        while(t <= 1) {
            t += Time.deltaTime / s.lerpTime;
            progress = s.lerpCurve.Evaluate(t);
            newSkeleton.position = Vector3.Lerp(skeletonStartPosition, target.animationController.transform.position, progress);
            for(int i = 0; i < SUtils.limbsCount; i++) {
                skeletonAController.animationLimbs[i].GetTransform().rotation = Quaternion.Slerp(startRotations[i], target.animationController.animationLimbs[i].GetTransform().rotation, progress);
            }
            SUtils.AlignPhysicsToAnimation(target.physicsController, skeletonAController, target.activeAnimation.pToAConvertions);
            yield return null;
        }
        Destroy(newSkeleton.gameObject);
        for(int i = 0; i < SUtils.limbsCount; i++) {
            target.physicsController.physicsLimbs[i].rb.isKinematic = true;
        }
        target.controllerState = SCState.animation;
        lerpCoroutine = null;
        if(cachedLerpPhysicsToAnimationCallback != null)
            cachedLerpPhysicsToAnimationCallback();
    }

    IEnumerator physicsToAnimationLerpIK(SLerpSettings s) {
        Transform newSkeleton = Instantiate(stickmanAnimationSkeletonPrefab, target.physicsController.physicsLimbs[SUtils.GetLimb("spine0")].GetTransform().position, Quaternion.identity);
        SAController skeletonAController = newSkeleton.GetComponent<SAController>();
        SUtils.AlignAnimationToPhysics(target.physicsController, newSkeleton.GetComponent<SAController>(), target.activeAnimation.pToAConvertions, null);
        SAIKController ikController = newSkeleton.GetComponent<SAIKController>();
        // Start targets come from the copy's default offsets and end targets from the target's,
        // each measured from its own connected animation limb.
        ikController.LoadIKUnitsDefaultPositions();
        target.ikController.LoadIKUnitsDefaultPositions();
        ikController.ActivateIK(true, target.currentInitSettings.orientation);
        Vector3 skeletonStartPosition = newSkeleton.position;
        // IK units are paired by index with target.ikController.ikUnits, so that list must hold
        // the same units in the same order, with at least as many entries.
        Vector3[] startIKPositions = new Vector3[ikController.ikUnits.Count];
        for(int i = 0; i < startIKPositions.Length; i++) {
            startIKPositions[i] = ikController.ikUnits[i].ikLimb2D.transform.position;
        }
        // These six limbs are slerped by hand; the other limbs keep the pose copied at the start
        // and whatever the IK solve gives them.
        List<string> manualSmoothLimbs = new List<string> { "spine0", "spine1", "spine2", "rleg3", "lleg3", "head" };
        Quaternion[] startSpineRotations = new Quaternion[manualSmoothLimbs.Count];
        for(int i = 0; i < startSpineRotations.Length; i++) {
            startSpineRotations[i] = skeletonAController.animationLimbs[SUtils.GetLimb(manualSmoothLimbs[i])].GetTransform().rotation;
        }
        for(int i = 0; i < SUtils.limbsCount; i++) {
            target.physicsController.physicsLimbs[i].rb.isKinematic = true;
        }
        float t = 0;
        float progress = 0;
        while(t <= 1) {
            t += Time.deltaTime / s.lerpTime;
            progress = s.lerpCurve.Evaluate(t);
            newSkeleton.position = Vector3.Lerp(skeletonStartPosition, target.animationController.transform.position, progress);
            for(int i = 0; i < manualSmoothLimbs.Count; i++) {
                skeletonAController.animationLimbs[SUtils.GetLimb(manualSmoothLimbs[i])].GetTransform().rotation = Quaternion.Slerp(startSpineRotations[i], target.animationController.animationLimbs[SUtils.GetLimb(manualSmoothLimbs[i])].GetTransform().rotation, progress);
            }
            for(int i = 0; i < startIKPositions.Length; i++) {
                ikController.ikUnits[i].ikLimb2D.transform.position = Vector3.Lerp(startIKPositions[i], target.ikController.ikUnits[i].ikLimb2D.transform.position, progress);
                ikController.ikUnits[i].ikLimb2D.UpdateIK();
            }
            SUtils.AlignPhysicsToAnimation(target.physicsController, skeletonAController, target.activeAnimation.pToAConvertions);
            yield return null;
        }
        // After the loop, the IK targets are snapped exactly onto the target's and physics is
        // aligned once more, so the end pose matches even when the curve's last sample is not 1.
        for(int i = 0; i < startIKPositions.Length; i++) {
            ikController.ikUnits[i].ikLimb2D.transform.position = target.ikController.ikUnits[i].ikLimb2D.transform.position;
            ikController.ikUnits[i].ikLimb2D.UpdateIK();
        }
        SUtils.AlignPhysicsToAnimation(target.physicsController, skeletonAController, target.activeAnimation.pToAConvertions);
        Destroy(newSkeleton.gameObject);
        for(int i = 0; i < SUtils.limbsCount; i++) {
            target.physicsController.physicsLimbs[i].rb.isKinematic = true;
        }
        target.controllerState = SCState.animation;
        lerpCoroutine = null;
        if(cachedLerpPhysicsToAnimationCallback != null)
            cachedLerpPhysicsToAnimationCallback();
    }
}
