/*
 * Makes the physics ragdoll follow the animation rig. For each limb, it takes the orientation the
 * physics limb would have relative to its animated parent, measures the signed angle to the
 * animated limb's actual orientation, and passes those angles to the physics controller as joint
 * spring targets. pToAConvertions holds, per limb, the rotation from the animation limb's up axis
 * to the physics limb's up axis. GenerateSPtoAConvertions builds that table from the current pose.
 */
using System.Collections.Generic;
using UnityEngine;

public class SActiveAnimation : MonoBehaviour {

    public SAController anim;
    public SPController phys;

    public SPtoAConvert[] pToAConvertions;

    public void InitializeWithPose(PInitSettings s) {

        SUtils.AlignPhysicsToAnimation(phys, anim, pToAConvertions);
        StepAnimation();
    }

    public void StepAnimation() {
        JointAnglesToAnimation();
    }

    void JointAnglesToAnimation() {
        // Physics limbs, animation limbs, conversions and angle offsets are all indexed in
        // parallel, so the arrays must share the same limb order.
        float[] rot = new float[SUtils.limbsCount];
        for (int i = 0; i < SUtils.limbsCount; i++) {
            SPhysicsLimb pLimb = phys.physicsLimbs[i];
            SAnimationLimb aLimb = anim.animationLimbs[i];

            Quaternion pRotation = aLimb.GetTransform().parent.rotation * pToAConvertions[i].fromToRotation * Quaternion.Euler(0f, 0f, SUtils.limbsAngleOffsets[i]);
            Quaternion aRotation = aLimb.GetTransform().rotation;

            if (pLimb.limbName.Contains("leg1")) { // fix it so legs are not affected by the z rotation of the spine
                pRotation *= anim.animationLimbs[SUtils.GetLimb("spine0")].GetTransform().localRotation * Quaternion.Euler(0f, 0f, -SUtils.limbsAngleOffsets[SUtils.GetLimb("spine0")]);
            }

            // Signed angle in degrees between the two up directions, projected to 2D.
            rot[i] = Vector2.SignedAngle(pRotation * Vector3.up, aRotation * Vector3.up);
        }
        phys.SetJointsSpringAngles(rot);
    }

    public SPtoAConvert[] GenerateSPtoAConvertions() {
        List<SPtoAConvert> c = new List<SPtoAConvert>();
        for (int i = 0; i < phys.physicsLimbs.Length; i++) {
            // Each entry records the physics limb's position in the animation limb's local space
            // and the rotation between the two up axes, both taken from the current pose.
            SPtoAConvert cv = new SPtoAConvert() { limbName = phys.physicsLimbs[i].GetName(), relativePosition = phys.physicsLimbs[i].animationLimb.GetTransform().InverseTransformPoint(phys.physicsLimbs[i].GetTransform().position), fromToRotation = Quaternion.FromToRotation(phys.physicsLimbs[i].animationLimb.GetTransform().up, phys.physicsLimbs[i].GetTransform().up) };
            c.Add(cv);
        }

        return c.ToArray();
    }
}
