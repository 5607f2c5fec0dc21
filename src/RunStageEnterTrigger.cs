/*
 * When a spine limb of the ragdoll enters the trigger while the run stage is not loaded, a check
 * runs 0.2 s later. It calls PlayTransition if no transition is running, the weapon is idle and
 * the player is not grabbing. PlayTransition snaps the animation rig to the anchor in a frozen
 * standing idle pose and lerps the ragdoll into it over 0.3 s. The run stage is initialized in the
 * lerp's completion callback. isLerping is true for the whole blend and blocks new transitions
 * during it.
 */
using UnityEngine;

public class RunStageEnterTrigger : MonoBehaviour {
    public RunStageController targetStage;
    public ColliderTrigger trigger;
    public Transform animationAnchorPoint;

    bool isLerping;

    void Awake() {
        trigger.OnTriggerEnterEvent += OnTriggerPlayerEnter;
    }

    public void InitializeTargetStage() {

        // Unlike the jump trigger, this makes no check that the stage is already current.
        LevelController.instance.InitializeStage(targetStage);

    }

    public void PlayTransition(SController controller) {
        GameController.instance.isAbleToRestart = false;
        // Cleared only in the lerp callback, together with stage initialization.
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
            InitializeTargetStage();
            isLerping = false;
        }, new SLerpSettings() { lerpTime = 0.3f});

    }

    public void OnTriggerPlayerEnter(Collider limb, ColliderTrigger _trigger) {
        if (!isLerping && limb.transform.GetComponentInParentRecursively<SPhysicsLimb>() != null) {
            // Only spine0, spine1 or spine2 start the transition; other limbs are ignored.
            string limbName = limb.transform.GetComponentInParentRecursively<SPhysicsLimb>().GetName();

            if (limbName == "spine0" || limbName == "spine1" || limbName == "spine2") {
                
                // Stage state is checked on entry. A running transition, weapon and grab state are
                // checked 0.2 s later, when the delay fires.
                if (targetStage.stageState == StageState.none) {
                    SinglentonMonoBehaviour<CoroutineManager>.instance.RunAction(() => {
                        if (!isLerping && SPlayer.instance.controller.weaponController.state == SWeaponControllerState.none && !SPlayer.instance.controller.physicsController.isGrabbing) {
                            PlayTransition(SPlayer.instance.controller);
                        }
                    }, 0.2f);
                }

            }

        }
    }
}
