/*
 * Grab events from the trigger schedule a delayed check that, if it passes, calls PlayTransition.
 * PlayTransition loads the ladder stage, places the animation rig at the rung nearest the grabbing
 * hand, and starts a physics-to-animation lerp. Update pins the rig to the ladder point for as
 * long as that lerp runs. The lerp's completion callback hands visibility and playback to the
 * animation rig and allows climbing. isGrabbingLadder and delayCoroutine are the shared state; a
 * release or an in-game restart clears them so a later grab can start over.
 */
using UnityEngine;

/// <summary>
/// Hands the player from ragdoll to ladder climbing. A grab on the trigger while the stage is
/// not yet loaded starts a 1.5 s wait. If the grab still holds, the ragdoll blends into the first
/// climb pose.
/// </summary>
public class HangClimbLadder : MonoBehaviour {

    public GrabListener grabTrigger;
    
    public LadderStageController targetStage;

    /// <summary>
    /// Set by PlayTransition and cleared in the lerp's completion callback; while true, Update
    /// holds the animation rig on the ladder.
    /// </summary>
    bool doLerpAnimationTargetLocation;
    SController cachedController;
    /// <summary>
    /// Stored only by a qualifying grab in OnGrabTrigger; PlayTransition does nothing while it is
    /// null.
    /// </summary>
    GrabLimb cachedGrabLimb;

    public bool isGrabbingLadder;

    /// <summary>
    /// Handle of the pending 1.5 s check; null means no check is pending, or that the pending one
    /// was cancelled.
    /// </summary>
    Coroutine delayCoroutine;

	void Awake () {
        Initialize();    
    }

    private void Update() {
        // Progress is divided by its maximum, so GetPlayerLadderPoint receives a fraction of the
        // ladder.
        if (doLerpAnimationTargetLocation && cachedController != null) {
            cachedController.animationController.animationObjectTransform.position = targetStage.GetPlayerLadderPoint(targetStage.ladderClimbProgress / targetStage.maxLadderClimbProgress);
            cachedController.animationController.animationObjectTransform.rotation = targetStage.GetLadderRotation();
        }
    }

    void Initialize() {
        grabTrigger.OnGrabEvent += OnGrabTrigger;
        grabTrigger.OnUngrabEvent += OnUngrabTrigger;
        SinglentonMonoBehaviour<EventManager>.instance.AddListener<OnInGameRestartEvent>(OnInGameRestart);
        isGrabbingLadder = false;
    }

    private void OnDestroy() {
        grabTrigger.OnGrabEvent -= OnGrabTrigger;
    }

    public void InitializeTargetStage() {

        LevelController.instance.InitializeStage(targetStage);

    }

    public void PlayTransition(SController controller) {
        if (cachedGrabLimb == null) {
            return;
        }
        GameController.instance.isAbleToRestart = false;

        cachedController = controller;

        // World position of the hinge joint anchor on the grabbing limb, i.e. where the hand holds
        // the ladder.
        Vector3 point = cachedGrabLimb.limb.transform.TransformPoint(cachedGrabLimb.connectionHJ.anchor);

        SinglentonMonoBehaviour<GizmosHelper>.instance.DrawLine(point, point + Vector3.up, Color.red, "fsdf");

        // Stays -1 if ladderLength is 0; the clamp below then turns the progress into 0.
        int closestPointIndex = -1;
        float closestSqrDistance = Mathf.Infinity;
        Vector3 closestVectorPoint = Vector3.zero;

        // Linear scan over every ladder collider, keeping the one with the smallest squared
        // distance to the hand point.
        for (int i = 0; i < targetStage.ladderLength; i++) {
            if ((targetStage.GetLadderCollider(i) - point).sqrMagnitude < closestSqrDistance) {
                closestVectorPoint = (targetStage.GetLadderCollider(i));
                closestSqrDistance = (targetStage.GetLadderCollider(i) - point).sqrMagnitude;
                
                SinglentonMonoBehaviour<GizmosHelper>.instance.DrawLine(closestVectorPoint, closestVectorPoint + Vector3.right, Color.blue, "sfddsf");
                closestPointIndex = i;
            }
        }
        // The stage is initialized before the progress is set.
        InitializeTargetStage();

        // Starts two rungs below the nearest one, never below 0. Example: ladderLength 10 and
        // nearest index 5 give (5 - 2) / 10 = 0.3; nearest index 1 gives clamp(-1) = 0.
        targetStage.SetLadderClimbProgress((float)(Mathf.Clamp(closestPointIndex - 2, 0, int.MaxValue))/ (float)targetStage.ladderLength);
        cachedController.animationController.animationObjectTransform.position = targetStage.GetPlayerLadderPoint(targetStage.ladderClimbProgress / targetStage.maxLadderClimbProgress);
        cachedController.animationController.animationObjectTransform.rotation = targetStage.GetLadderRotation();

        cachedController.ikController.ActivateIK(true, SOrientation.right);
        // Speed 0 freezes the first climb frame, so the lerp has a fixed pose to blend toward.
        cachedController.animationController.anim.Play("climb_ladder_0");
        cachedController.animationController.anim.speed = 0f;
        
        // The ragdoll stays visible during the lerp; the callback swaps visibility to the
        // animation rig.
        cachedController.ShowSPhysicsObjectGraphics(true);
        cachedController.ShowSAnimationObjectGraphics(false);

        cachedController.lerpController.LerpPhysicsToAnimationIK(controller, () => {

            CameraFollow.instance.TrackSLimbsHolder(controller.animationController);
            cachedController.ShowSPhysicsObjectGraphics(false);
            cachedController.ShowSAnimationObjectGraphics(true);
            cachedController.animationController.anim.speed = 1f;
            // Clearing this flag releases the animation rig from Update's per-frame pinning, and
            // canClimb then hands control to the stage.
            doLerpAnimationTargetLocation = false;
            targetStage.canClimb = true;
        }, new SLerpSettings() { lerpTime = 1.5f });

        // Set after the lerp starts, so Update pins the rig from the next frame onward.
        doLerpAnimationTargetLocation = true;
    }

    public void OnInGameRestart(OnInGameRestartEvent e) {
        isGrabbingLadder = false;
        if (delayCoroutine != null) {
            // Stopping the pending check and nulling the handle both matter: the check also tests
            // the handle, so a run that still fires does nothing.
            SinglentonMonoBehaviour<CoroutineManager>.instance.Stop(delayCoroutine);
            
        }
        delayCoroutine = null;
    }

    public void OnUngrabTrigger(GrabLimb limb) {
        // Lets the next grab start a new wait.
        isGrabbingLadder = false;
    }

    public void OnGrabTrigger(GrabLimb limb, Rigidbody connectionRb) {
        Debug.Log("GRAB 1");

        // Only the player's own limb counts, only while the stage is not yet loaded, and only once until
        // release or restart.
        if (!isGrabbingLadder && SPlayer.instance != null && limb.limb.transform.GetComponentInParentRecursively<SController>() == SPlayer.instance.controller && targetStage.stageState == StageState.none) {
            Debug.Log("GRAB 2");
            cachedGrabLimb = limb;
            isGrabbingLadder = true;
            // When it fires, the check requires the trigger to still be grabbed and the handle to
            // be non-null, so a release or a restart in between cancels the transition.
            delayCoroutine = SinglentonMonoBehaviour<CoroutineManager>.instance.RunAction(() => {
                if (grabTrigger.isGrabed && delayCoroutine != null) {
                    PlayTransition(SPlayer.instance.controller);
                }

                delayCoroutine = null;

            }, 1.5f);
            
        }
    }
}
