/*
 * Starts a hang-to-run transition into a target jump stage once the player has held a grab point
 * for 1.5 seconds. A grab by the player's own controller, while the target stage is still in state
 * none, schedules a delayed action through CoroutineManager. That action runs the transition only
 * if the grab is still held and the pending handle was not cleared by an in-game restart. The
 * transition blocks restart, poses the animation object, lerps physics onto it, then unfreezes the
 * clip, whose callback switches the level to the target stage.
 */
using UnityEngine;

public class HangClimbJump : MonoBehaviour
{
    public GrabListener grabTrigger;
    public Transform animationAnchorPoint;
    public JumpStageController targetStage;

    /// <summary>
    /// Handle of the pending delayed check; null means nothing is scheduled. It is cleared by a
    /// restart and by the delayed action itself.
    /// </summary>
    private Coroutine delayCoroutine;

    void Awake()
    {
        Initialize();
    }

    void Initialize()
    {
        grabTrigger.OnGrabEvent += OnGrabTrigger;
        SinglentonMonoBehaviour<EventManager>.instance.AddListener<OnInGameRestartEvent>(OnInGameRestart);
    }

    void OnDestroy()
    {
        grabTrigger.OnGrabEvent -= OnGrabTrigger;
    }

    public void InitializeTargetStage()
    {
        LevelController.instance.InitializeStage(targetStage);
    }

    public void PlayTransition(SController controller)
    {
        // Restart is blocked while the transition plays.
        GameController.instance.isAbleToRestart = false;
        // Turns the animation object so its right axis matches the target stage's spawn direction.
        controller.animationController.animationObjectTransform.rotation = Quaternion.FromToRotation(Vector3.right, targetStage.playerInitializationPoint.right);
        controller.animationController.animationObjectTransform.position = animationAnchorPoint.position;

        controller.ikController.ActivateIK(true, SOrientation.right);
        // Assigned before the clip plays so the animation callback, when reached, initializes the
        // target stage through LevelController.
        controller.animationController.animationCallbacks.OnHangToRunAnimation = () =>
        {
            InitializeTargetStage();
        };

        // The clip starts but is frozen at speed 0, so the physics body can lerp onto its first
        // pose before motion resumes.
        controller.animationController.anim.Play("hang_to_run");
        controller.animationController.anim.speed = 0f;

        // After a 1 second lerp, the camera follows the animated spine, physics graphics hide,
        // animated graphics show, and the clip is unfrozen.
        controller.lerpController.LerpPhysicsToAnimationIK(controller, () =>
        {
            CameraFollow.instance.TrackSLimbsHolder(controller.animationController, false, "spine0");
            controller.ShowSPhysicsObjectGraphics(false);
            controller.ShowSAnimationObjectGraphics(true);

            controller.animationController.anim.speed = 1f;
        }, new SLerpSettings() { lerpTime = 1f });
    }

    public void OnInGameRestart(OnInGameRestartEvent e)
    {
        // Stops a pending check so a grab made before the restart cannot start a transition
        // afterwards.
        if(delayCoroutine != null)
        {
            SinglentonMonoBehaviour<CoroutineManager>.instance.Stop(delayCoroutine);
        }

        delayCoroutine = null;
    }

    public void OnGrabTrigger(GrabLimb limb, Rigidbody connectionRb)
    {
        // Only the player's own controller counts, found by walking up from the grabbing limb, and
        // only while the target stage has not started.
        if (SPlayer.instance != null && limb.limb.transform.GetComponentInParentRecursively<SController>(true) == SPlayer.instance.controller && targetStage.stageState == StageState.none)
        {
            delayCoroutine = SinglentonMonoBehaviour<CoroutineManager>.instance.RunAction(() =>
            {
                // Re-checked after 1.5 s: letting go in the meantime cancels the transition.
                if(grabTrigger.isGrabed && delayCoroutine != null)
                {
                    PlayTransition(SPlayer.instance.controller);
                }

                delayCoroutine = null;
            }, 1.5f);
        }
    }
}
