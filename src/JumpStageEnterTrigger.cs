/*
 * When a spine limb of the ragdoll enters the trigger while the jump stage is not loaded, a check
 * runs 0.75 s later. If it passes, PlayTransition places the animation rig at the anchor in a
 * frozen standing idle pose and lerps the ragdoll into it over 0.5 s. The jump stage is
 * initialized only when that lerp completes. isLerping is true for the whole lerp and blocks both
 * new entries and delayed checks from starting a second transition.
 */
using UnityEngine;


public class JumpStageEnterTrigger : MonoBehaviour
{
    public JumpStageController targetStage;
    public ColliderTrigger trigger;

    public Transform animationAnchorPoint;
    bool isLerping;

    void Awake() {
        trigger.OnTriggerEnterEvent += OnTriggerPlayerEnter;
    }

    public void InitializeTargetStage() {

        // Skips the call when the jump stage is already current, so re-entering during the stage
        // does not restart it.
        if (LevelController.instance.currentStage.stageController != targetStage) {
            LevelController.instance.InitializeStage(targetStage);
        }
        
    }

    public void PlayTransition(SController controller) {
        GameController.instance.isAbleToRestart = false;
        // Cleared only in the lerp callback, so any entry during the 0.5 s blend is ignored.
        isLerping = true;

        controller.animationController.animationObjectTransform.position = animationAnchorPoint.position;

        controller.ikController.ActivateIK(true, SOrientation.right);
        controller.animationController.anim.Play("standing_idle");
        controller.animationController.anim.speed = 0f;
        
        controller.lerpController.LerpPhysicsToAnimationIK(controller, () => {
            CameraFollow.instance.TrackSLimbsHolder(controller.animationController);
            controller.ShowSPhysicsObjectGraphics(false);
            controller.ShowSAnimationObjectGraphics(true);
            controller.animationController.anim.speed = 1f;
            // The stage starts after the blend, once the animation rig is visible and playing.
            InitializeTargetStage();
            isLerping = false;
        }, new SLerpSettings() { lerpTime = 0.5f });
        
    }

    public void OnTriggerPlayerEnter(Collider limb, ColliderTrigger _trigger) {
        if (!isLerping && limb.transform.GetComponentInParentRecursively<SPhysicsLimb>() != null && targetStage.stageState == StageState.none) {
            
            // Only spine limbs count, so a hand or leg brushing the trigger does not start the
            // transition.
            string limbName = limb.transform.GetComponentInParentRecursively<SPhysicsLimb>().GetName();

            if (limbName == "spine0" || limbName == "spine1" || limbName == "spine2") {

                SinglentonMonoBehaviour<CoroutineManager>.instance.RunAction(() => {
                    // Rechecked after the delay: no transition may be running, the stage must not
                    // already be current and the weapon must be idle.
                    if (!isLerping && LevelController.instance.currentStage.stageController != targetStage && SPlayer.instance.controller.weaponController.state == SWeaponControllerState.none) {
                        PlayTransition(SPlayer.instance.controller);
                    }
                }, 0.75f);
                
            }

        }
    }
}
