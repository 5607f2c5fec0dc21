/*
 * When the player grabs the trigger while the run stage is not yet loaded, a check is scheduled
 * for 1.5 s later. If the trigger is still grabbed then, PlayTransition places the animation rig
 * at the anchor, freezes it on the first frame of the hang-to-run clip and lerps the ragdoll into
 * that pose. The run stage is initialized only when the OnHangToRunAnimation callback runs, not
 * when the transition starts. An in-game restart cancels a pending check.
 */
using UnityEngine;

public class HangClimbStand : MonoBehaviour {

    public GrabListener grabTrigger;
    public Transform animationAnchorPoint;

    public RunStageController targetStage;

    Coroutine delayCoroutine;
    

    void Awake () {
        Initialize();    
    }

    void Initialize() {
        grabTrigger.OnGrabEvent += OnGrabTrigger;
        SinglentonMonoBehaviour<EventManager>.instance.AddListener<OnInGameRestartEvent>(OnInGameRestart);
    }

    private void OnDestroy() {
        grabTrigger.OnGrabEvent -= OnGrabTrigger;
    }

    public void InitializeTargetStage() {

        LevelController.instance.InitializeStage(targetStage);

    }

    public void PlayTransition(SController controller) {
        GameController.instance.isAbleToRestart = false;
        // Turns the rig so its local right axis matches the right axis of the stage's player
        // initialization point.
        controller.animationController.animationObjectTransform.rotation = Quaternion.FromToRotation(Vector3.right, targetStage.playerInitializationPoint.right);
        controller.animationController.animationObjectTransform.position = animationAnchorPoint.position;
        
        controller.ikController.ActivateIK(true, SOrientation.right);
        // Assignment replaces any earlier handler, so only this stage's initialization is bound to
        // the callback.
        controller.animationController.animationCallbacks.OnHangToRunAnimation = () => {
            InitializeTargetStage();
        };

        
        controller.animationController.anim.Play("hang_to_run");
        // Speed 0 holds the first hang pose as a fixed lerp target; the completion callback
        // restores speed 1 so the clip plays.
        controller.animationController.anim.speed = 0f;
        

        controller.lerpController.LerpPhysicsToAnimationIK(controller, () => {
            CameraFollow.instance.TrackSLimbsHolder(controller.animationController);
            controller.ShowSPhysicsObjectGraphics(false);
            controller.ShowSAnimationObjectGraphics(true);
            controller.animationController.anim.speed = 1f;
        }, new SLerpSettings() {lerpTime = 1.0f });
    }

    public void OnInGameRestart(OnInGameRestartEvent e) {
        if (delayCoroutine != null) {
            SinglentonMonoBehaviour<CoroutineManager>.instance.Stop(delayCoroutine);

        }
        // Nulling the handle also cancels a check that still fires, because the check tests
        // delayCoroutine.
        delayCoroutine = null;
    }

    public void OnGrabTrigger(GrabLimb limb, Rigidbody connectionRb) {

        if (SPlayer.instance != null && limb.limb.transform.GetComponentInParentRecursively<SController>() == SPlayer.instance.controller && targetStage.stageState == StageState.none) {

            // The grab must come from the player's own limb; each such grab schedules a check and
            // stores its handle in delayCoroutine.
            delayCoroutine = SinglentonMonoBehaviour<CoroutineManager>.instance.RunAction(() => {
                if (grabTrigger.isGrabed && delayCoroutine != null) {
                    PlayTransition(SPlayer.instance.controller);
                }
                delayCoroutine = null;
            }, 1.5f);

            
        }
    }
}
