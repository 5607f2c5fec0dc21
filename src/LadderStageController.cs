/*
 * Runs a ladder stage. Entering it resets the climb values, shows the ladder canvas, disables the
 * grab colliders, and allows climbing after 1.5 seconds. While the stage is active, LateUpdate
 * reads canvas input and pins the player's animation object to the path from playerPathStartPoint
 * to playerPathEndPoint at the fraction ladderClimbProgress / maxLadderClimbProgress. It also
 * records each frame's movement as playerVelocity. The stage is left by a jump, a forced drop, a
 * hang that spawns a grab unit, or by reaching the top when nextStageController is set. Reaching
 * the top lerps the physics body onto the next stage's starting pose. ConfigureLadder rebuilds the
 * endpoints, tiled graphics and sphere grab colliders from a rung count.
 */
using UnityEngine;

public class LadderStageController : StageController
{
    public Transform ladderStart, ladderEnd, playerPathStartPoint, playerPathEndPoint, ladderBody, arrow;
    public LadderOrientation ladderOrientation;
    public HangClimbLadder stageClimbTransition;

    /// <summary>
    /// ConfigureLadder builds ladderLength + 1 colliders, so 7 gives 8.
    /// </summary>
    public int ladderLength = 7;
    /// <summary>
    /// ladderClimbProgress is a world-space distance along the player path, kept in
    /// 0..maxLadderClimbProgress.
    /// </summary>
    public float ladderClimbProgress, maxLadderClimbProgress;
    public bool canClimb;
    public LadderClimbProgress climbProgress;


    [Header("Climb")]
    public float climbSpeedDst = 1.5f;
    public float ladderClimbSpeed = 1f;
    [Header("Jump")]
    public float minJumpAngle;
    public float maxJumpAngle;
    public float jumpAngle;
    public float jumpForce;
    [Header("Hang")]
    public Transform ladderGrabUnit;
    public Rigidbody attachRigidbody;
    /// <summary>
    /// Distance the hang grab unit is pushed sideways from the ladder line.
    /// </summary>
    public float hangUnitPerpendicularOffset = 0.25f;
    public SpriteRenderer ladderTiledGraphics;
    public GameObject grabCollidersHolder;
    [Header("Configuration")]
    public float ladderUnitLength = 0.75f;
    public float grabColliderRadius;
    public Vector3 startColliderOffset;
    public Vector3 ladderGraphicsOffset;
    public float ladderLengthAddition = 0.3f;
    public bool grabCollidersAreTriggers;
    /// <summary>
    /// These offsets are in the ladder's local frame; ConfigureLadder rotates them by
    /// grabCollidersHolder's rotation.
    /// </summary>
    public Vector3 ladderStartPlayerAnchorOffset = new Vector3(0, 1.197f, 0), ladderEndPlayerAnchorOffset = new Vector3(0, -1.5f, 0);

    /// <summary>
    /// playerVelocity is the displacement over one frame, not a per-second speed.
    /// </summary>
    Vector3 lastPlayerPosition, playerVelocity;
    bool arrowIsActive;

    [Header("Map")]
    public StageController nextStageController;
    SController cachedController;
    /// <summary>
    /// Set true while the transition to a next ladder is lerping and cleared in that lerp's
    /// callback.
    /// </summary>
    bool doLerpAnimationTargetLocation;

    public static LadderStageController instance;

    public enum LadderOrientation
    {
        upwards, downwards
    }

    // On ladder stage enter
    public void OnLadderStageEnter(OnLadderStageEnterEvent e)
    {
        InitializeStage();
    }

    // Initialize the stage
    public void InitializeStage()
    {
        // The values are reset before anything reads maxLadderClimbProgress.
        InitializeLadderValues();

        GameController.instance.isAbleToRestart = true;

        CanvasController.instance.ActivateLadderStageCanvas(true);
        LadderStageCanvas.instance.ActivateLadderClimbGroup(true);
        LadderStageCanvas.instance.ladderJumpButton.Initialize();

        SPlayer.instance.stageHandler.InitializeWithStage(this);

        // The grab colliders stay off while the player is on the ladder. They come back when the
        // level is reset, or two seconds after the stage is passed.
        ActivateGrabTriggerColliders(false);

        SinglentonMonoBehaviour<CoroutineManager>.instance.RunAction(() => { canClimb = true; }, 1.5f);
    }

    // Initialize ladder starting values
    public void InitializeLadderValues()
    {
        // The path length is the full climb distance. Path points (0,0,0) and (0,6,0) give 6.
        maxLadderClimbProgress = Vector3.Distance(playerPathStartPoint.position, playerPathEndPoint.position);

        arrowIsActive = false;
        canClimb = false;
        ladderClimbProgress = 0;
    }

    public override void OnResetToInitialStage()
    {
        base.OnResetToInitialStage();
        if (LevelController.instance.initializationStage.stageController.GetStageType() != GetStageType())
        {
            UIAlpha.Lerp(CanvasController.instance.ladderStageCanvas.gameObject, false, 0.3f, true);
        }
        ActivateGrabTriggerColliders(true);
    }

    // Update is called once per frame
    void LateUpdate()
    {

        // Nothing is read or moved unless the stage is active, which also stops the pose being
        // forced after a transition sets the stage to none.
        if (stageState == StageState.active)
        {
            // Force Climb
            if (canClimb)
            {
                LadderStageCanvas.instance.GetInput();
            }

            // Force reposition the player
            SPlayer.instance.controller.animationController.animationObjectTransform.rotation = GetLadderRotation();
            // A progress of 3 out of 6 places the player at the midpoint of the path.
            SPlayer.instance.controller.animationController.animationObjectTransform.position = GetPlayerLadderPoint(ladderClimbProgress / maxLadderClimbProgress);
            // Velocity must be computed before lastPlayerPosition is overwritten on the next line;
            // swapping the two lines would always give zero.
            playerVelocity = GetPlayerLadderPoint(ladderClimbProgress / maxLadderClimbProgress) - lastPlayerPosition;
            lastPlayerPosition = GetPlayerLadderPoint(ladderClimbProgress / maxLadderClimbProgress);
        }
    }

    #region Climb

    // Return the direction of the ladder
    public Vector3 GetLadderDirection()
    {
        return (ladderEnd.position - ladderStart.position).normalized;
    }

    // Return the ladder point given a progress
    public Vector3 GetLadderPoint(float _progress)
    {
        // Clamping keeps the point between the two ladder ends for any progress value.
        return Vector3.Lerp(ladderStart.position, ladderEnd.position, Mathf.Clamp01(_progress));
    }

    public void SetLadderClimbProgress(float percent)
    {
        // Moves the given fraction of the remaining distance toward the top. With progress 2, max
        // 6 and percent 0.5 the result is 4; percent 0 leaves the progress unchanged.
        ladderClimbProgress = Mathf.Lerp(ladderClimbProgress, maxLadderClimbProgress, percent);
    }

    // Return the player ladder point given a progress
    public Vector3 GetPlayerLadderPoint(float _progress)
    {
        return Vector3.Lerp(playerPathStartPoint.position, playerPathEndPoint.position, Mathf.Clamp01(_progress));
    }

    // Return the ladder rotation
    public Quaternion GetLadderRotation()
    {
        // Rotates world up onto the ladder direction, so a vertical ladder gives the identity.
        return Quaternion.FromToRotation(Vector3.up, (ladderEnd.position - ladderStart.position).normalized);
    }

    // Forced drop
    public void ForcedDrop()
    {
        if(stageState == StageState.none)
        {
            return;
        }
        // Passing this frame's displacement lets the drop continue the player's ladder motion.
        SPlayer.instance.controller.LadderForcedDrop(playerVelocity);
        SinglentonMonoBehaviour<EventManager>.instance.TriggerEvent(new OnLadderStagePassEvent());
    }

    // Hang
    public void Hang()
    {
        if(stageState == StageState.none)
        {
            return;
        }
        SPlayer.instance.controller.LadderForcedDrop(playerVelocity);
        // The grab unit is placed from the limb positions after the drop hands the player back to
        // physics.
        SpawnGrabUnits(SPlayer.instance.controller);
        SPlayer.instance.controller.physicsController.StepGrab();
        SinglentonMonoBehaviour<EventManager>.instance.TriggerEvent(new OnLadderStagePassEvent());
    }

    #endregion

    #region Jump

    // Update arrow direction
    public void UpdateArrowLocation(float _progress)
    {
        if (!arrowIsActive)
        {
            ActivateArrow(true);
        }
        // The arrow's base angle is the ladder direction measured from world right. A vertical
        // ladder gives a base of 90°, so limits of 0 and 90 sweep the arrow from 90° to 180°.
        SetArrowLocation(SPlayer.instance.controller.animationController.animationLimbs[SUtils.GetLimb("spine0")].GetTransform().position, Quaternion.Euler(0, 0, Mathf.Lerp(minJumpAngle, maxJumpAngle, _progress)) * Quaternion.FromToRotation(Vector3.right, GetLadderDirection()));
    }

    // Activate arrow
    public void ActivateArrow(bool active)
    {
        arrowIsActive = active;
        if (active)
        {
            SpriteRenderer[] renderers = arrow.GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer renderer in renderers)
            {
                Color endColor = renderer.color;
                endColor.a = 1f;
                // Fades in over 0.1 s and out over 0.3 s; only the alpha changes.
                Go.to(renderer, 0.1f, new GoTweenConfig().colorProp("color", endColor).setEaseType(GoEaseType.ExpoIn));
            }
        }
        else
        {
            SpriteRenderer[] renderers = arrow.GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer renderer in renderers)
            {
                Color endColor = renderer.color;
                endColor.a = 0f;
                Go.to(renderer, 0.3f, new GoTweenConfig().colorProp("color", endColor).setEaseType(GoEaseType.ExpoIn));
            }
        }
    }

    // Set arrow location
    public void SetArrowLocation(Vector3 position, Quaternion rotation)
    {
        arrow.position = position;
        arrow.rotation = rotation;
    }

    #endregion

    #region Hang

    // Spawn grab units
    public void SpawnGrabUnits(SController pController)
    {
        // Initialize values
        GrabLimb[] _grabLimbs = pController.physicsController.grabLimbs;
        Vector3 _sum = new Vector3(0f, 0f, 0f);

        // Aggregate grab point positions
        for (int i = 0; i < _grabLimbs.Length; i++)
        {
            _sum += _grabLimbs[i].grabPoint.position;
        }
        // The unit is placed at the average of all grab points.
        _sum /= _grabLimbs.Length;
        // Instantiate grab unit
        Transform _unit = Instantiate(ladderGrabUnit, _sum + ((GetLadderRotation() * Quaternion.Euler(0, 0, 90)) * new Vector3(0, 1, 0)).normalized * hangUnitPerpendicularOffset, Quaternion.identity);

        // With a body assigned, a FixedJoint makes the unit follow it. Otherwise the unit is made
        // kinematic so it holds still, which needs a Rigidbody on the prefab.
        if(attachRigidbody != null)
        {
            // Attach unit to body
            FixedJoint _joint = _unit.gameObject.AddComponent<FixedJoint>();
            _joint.connectedBody = attachRigidbody;
        }
        else
        {
            _unit.GetComponent<Rigidbody>().isKinematic = true;
        }
    }

    #endregion

    #region Next stage

    // Start jump motion
    public void StartJumpMotion(float _progress)
    {
        // Interpolates between the two limits, then adds the ladder's base angle. The z value
        // comes back in 0..360.
        jumpAngle = (Quaternion.Slerp(Quaternion.Euler(0, 0, minJumpAngle), Quaternion.Euler(0, 0, maxJumpAngle), _progress) * Quaternion.FromToRotation(Vector3.right, GetLadderDirection())).eulerAngles.z;
        SPlayer.instance.PerformLadderJump(new JumpArgs()
        {
            jumpAngle = jumpAngle,
            progressPercent = _progress
        });
        CanvasController.instance.ActivateLadderStageCanvas(false);
        SinglentonMonoBehaviour<CoroutineManager>.instance.RunAction(() => { ActivateArrow(false); }, 2f);
        SinglentonMonoBehaviour<EventManager>.instance.TriggerEvent(new OnLadderStagePassEvent());
    }

    void Update()
    {
        // Advancing fires only once, because GoToNextStage sets stageState to none and resets
        // climbProgress.
        if(climbProgress == LadderClimbProgress.end && nextStageController != null && stageState == StageState.active)
        {
            GoToNextStage(nextStageController);
        }
    }

    public void ClimbInput(float input)
    {
        if (stageState == StageState.none)
        {
            return;
        }
        // With progress 5.9, input 1, speed 1.5 and deltaTime 0.1, the sum 6.05 is clamped to a
        // max of 6, and that marks the end.
        float currentClimbProgress = Mathf.Clamp(ladderClimbProgress + input * climbSpeedDst * Time.deltaTime, 0, maxLadderClimbProgress);
        if (ladderClimbProgress != currentClimbProgress)
        {
            ladderClimbProgress = currentClimbProgress;

            // On the frame an end is reached, the player gets no climb input. Only middle
            // positions forward the input.
            if (ladderClimbProgress >= maxLadderClimbProgress)
            {
                climbProgress = LadderClimbProgress.end;
            }
            else if (ladderClimbProgress <= 0)
            {
                climbProgress = LadderClimbProgress.start;
            }
            else
            {
                climbProgress = LadderClimbProgress.middle;
                SPlayer.instance.LadderClimbInput(input);
            }
        }
        else
        {
            // Pushing past either end, or giving no input, leaves progress unchanged, so the
            // player gets zero input.
            SPlayer.instance.LadderClimbInput(0f);
        }

    }

    public enum LadderClimbProgress
    {
        start, middle, end
    }

    public void GoToNextStage(StageController stage)
    {
        stageState = StageState.none;
        climbProgress = LadderClimbProgress.start;
        // The next stage is chosen by its reported type. Any other type changes nothing beyond
        // deactivating this stage.
        var stageType = stage.GetStageType();
        if (stageType == typeof(RunStageController))
        {
            GoToNextRunStage((RunStageController)stage);
        }
        else if (stageType == typeof(JumpStageController))
        {
            GoToNextJumpStage((JumpStageController)stage);
        }
        else if (stageType == typeof(LadderStageController))
        {
            GoToNextLadderStage((LadderStageController)stage);
        }
    }

    public void GoToNextJumpStage(JumpStageController stage)
    {
        SinglentonMonoBehaviour<EventManager>.instance.TriggerEvent(new OnLadderStagePassEvent());
        GameController.instance.isAbleToRestart = false;

        // Initialize values
        SController pController = SPlayer.instance.controller;
        // The snapshot of the current pose must be taken before the animation object moves.
        // Physics is aligned to that snapshot, so the body starts where the player was.
        SAController tempController = pController.lerpController.DuplicateAnimationController();

        pController.animationController.animationObjectTransform.position = stage.playerInitializationPoint.position;
        pController.animationController.animationObjectTransform.rotation = stage.GetStageRotation();
        pController.animationController.PlayJumpIdleAnimation();

        SUtils.AlignPhysicsToAnimation(pController.physicsController, tempController, pController.activeAnimation.pToAConvertions);

        pController.ShowSPhysicsObjectGraphics(true);
        pController.ShowSAnimationObjectGraphics(false);

        // Over one second, physics is lerped onto the new idle pose. Only then are the graphics
        // swapped back and the stage handed to LevelController.
        pController.lerpController.LerpPhysicsToAnimationIK(pController, () => {
            pController.ShowSPhysicsObjectGraphics(false);
            pController.ShowSAnimationObjectGraphics(true);

            LevelController.instance.InitializeStage(stage);
        }, new SLerpSettings() {
            lerpTime = 1f
        });
    }

    public void GoToNextRunStage(RunStageController stage)
    {
        SinglentonMonoBehaviour<EventManager>.instance.TriggerEvent(new OnLadderStagePassEvent());
        GameController.instance.isAbleToRestart = false;

        // Initialize values
        SController pController = SPlayer.instance.controller;
        SAController tempController = pController.lerpController.DuplicateAnimationController();

        pController.animationController.animationObjectTransform.position = stage.playerInitializationPoint.position;
        pController.animationController.animationObjectTransform.rotation = stage.GetStageRotation();
        // Same sequence as the jump transition, but ending on the run idle pose.
        pController.animationController.PlayRunIdleAnimation();

        SUtils.AlignPhysicsToAnimation(pController.physicsController, tempController, pController.activeAnimation.pToAConvertions);

        pController.ShowSPhysicsObjectGraphics(true);
        pController.ShowSAnimationObjectGraphics(false);

        pController.lerpController.LerpPhysicsToAnimationIK(pController, () => {
            pController.ShowSPhysicsObjectGraphics(false);
            pController.ShowSAnimationObjectGraphics(true);

            LevelController.instance.InitializeStage(stage);
        }, new SLerpSettings()
        {
            lerpTime = 1f
        });
    }

    public void GoToNextLadderStage(LadderStageController stage)
    {
        SinglentonMonoBehaviour<EventManager>.instance.TriggerEvent(new OnLadderStagePassEvent());
        // The target ladder's progress and flags are reset. Climbing is enabled by a one-second
        // timer and again in the lerp callback.
        stage.InitializeLadderValues();
        SinglentonMonoBehaviour<CoroutineManager>.instance.RunAction(() => { stage.canClimb = true; }, 1f);
        GameController.instance.isAbleToRestart = false;

        // Initialize values
        cachedController = SPlayer.instance.controller;
        SAController tempController = cachedController.lerpController.DuplicateAnimationController();
        
        // Percent 0 leaves the progress at the 0 that InitializeLadderValues just set, so the
        // player starts at the bottom of the new path.
        stage.SetLadderClimbProgress(0f);
        cachedController.animationController.animationObjectTransform.position = stage.GetPlayerLadderPoint(stage.ladderClimbProgress / stage.maxLadderClimbProgress);
        cachedController.animationController.animationObjectTransform.rotation = stage.GetLadderRotation();

        cachedController.ikController.ActivateIK(true, SOrientation.right);
        cachedController.animationController.anim.Play("climb_ladder_0");
        // Speed 0 holds the first climb frame as the lerp target. The callback sets it back to 1.
        cachedController.animationController.anim.speed = 0f;


        cachedController.ShowSPhysicsObjectGraphics(true);
        cachedController.ShowSAnimationObjectGraphics(false);

        SUtils.AlignPhysicsToAnimation(cachedController.physicsController, tempController, cachedController.activeAnimation.pToAConvertions);

        cachedController.lerpController.LerpPhysicsToAnimationIK(cachedController, () => {
            // When the lerp completes, the camera follows the animated spine0 limb.
            CameraFollow.instance.TrackSLimbsHolder(cachedController.animationController, false, "spine0");
            cachedController.ShowSPhysicsObjectGraphics(false);
            cachedController.ShowSAnimationObjectGraphics(true);
            cachedController.animationController.anim.speed = 1f;
            doLerpAnimationTargetLocation = false;
            stage.canClimb = true;
            LevelController.instance.InitializeStage(stage);
        }, new SLerpSettings()
        {
            lerpTime = 1f
        });

        doLerpAnimationTargetLocation = true;
    }

    #endregion

    #region Configuration

    public Vector3 GetLadderCollider(int id)
    {
        // Valid ids are 0..ladderLength, matching the colliders ConfigureLadder builds. Id 2 with
        // spacing 0.75 sits 1.5 units up the ladder from startColliderOffset. Larger ids return a
        // vector of negative infinities.
        if (id <= ladderLength)
        {
            return grabCollidersHolder.transform.position + grabCollidersHolder.transform.rotation * (startColliderOffset + Vector3.up * ladderUnitLength * id);
        }
        else
        {
            return Vector3.one * float.NegativeInfinity;
        }
    }

    // Configure ladder
    public void ConfigureLadder(int length)
    {
        ladderLength = length;
        // The sprite height is the ladder length divided by the vertical world scale, plus
        // ladderLengthAddition. Length 7, spacing 0.75 and scale 1 give 5.55.
        ladderTiledGraphics.size = new Vector2(ladderTiledGraphics.size.x, ladderUnitLength * length / ladderTiledGraphics.transform.lossyScale.y + ladderLengthAddition);
        // These offsets use the holder's rotation before the holder is moved to ladderStart.
        ladderStart.position = ladderBody.position + grabCollidersHolder.transform.rotation * ladderGraphicsOffset;
        ladderEnd.position = ladderBody.position + grabCollidersHolder.transform.rotation * ladderGraphicsOffset + grabCollidersHolder.transform.rotation * Vector3.up * ladderUnitLength * length;
        playerPathStartPoint.position = ladderStart.position + grabCollidersHolder.transform.rotation * ladderStartPlayerAnchorOffset;
        playerPathEndPoint.position = ladderEnd.position + grabCollidersHolder.transform.rotation * ladderEndPlayerAnchorOffset;
        grabCollidersHolder.transform.position = ladderStart.position;

        SphereCollider[] colliders = grabCollidersHolder.GetComponentsInChildren<SphereCollider>();
        foreach (SphereCollider collider in colliders)
        {
            // Application.isEditor is also true in play mode inside the editor, so
            // DestroyImmediate runs there too.
            if (Application.isEditor)
                DestroyImmediate(collider);
            else
                Destroy(collider);
        }

        // One collider per rung, including both ends. The centers match GetLadderCollider.
        for (int i = 0; i < length + 1; i++)
        {
            SphereCollider _collider = grabCollidersHolder.AddComponent<SphereCollider>();
            _collider.radius = grabColliderRadius;
            _collider.center = startColliderOffset + Vector3.up * ladderUnitLength * i;
            _collider.isTrigger = grabCollidersAreTriggers;
        }
    }

    #endregion

    #region Mics

    public void ActivateGrabTriggerColliders(bool activate)
    {
        // GetComponentsInChildren also returns colliders on the holder itself, which is where
        // ConfigureLadder adds them.
        Collider[] colliders = grabCollidersHolder.GetComponentsInChildren<Collider>();
        foreach (Collider collider in colliders)
        {
            collider.enabled = activate;
        }
    }

    #endregion

    void OnDrawGizmos()
    {
        // Gizmos are drawn only when all four points are assigned, so a half-set-up object does
        // not throw.
        if (ladderStart != null && ladderEnd != null && playerPathStartPoint != null && playerPathEndPoint != null)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(ladderStart.position, 0.2f);
            Gizmos.DrawWireSphere(ladderEnd.position, 0.2f);
            Gizmos.DrawWireSphere(playerPathStartPoint.position, 0.1f);
            Gizmos.DrawWireSphere(playerPathEndPoint.position, 0.1f);
        }
    }

    public override void OnEnterStage(GameEvent _e)
    {
        OnLadderStageEnterEvent e = (OnLadderStageEnterEvent)_e;
        base.OnEnterStage(e);
        OnLadderStageEnter(e);
    }

    public override void OnPassStage(GameEvent _e)
    {
        OnLadderStagePassEvent e = (OnLadderStagePassEvent)_e;
        base.OnPassStage(e);
        if(stageClimbTransition != null)
        {
            // Clears the climb transition's ladder grab once the stage is passed.
            stageClimbTransition.isGrabbingLadder = false;
        }
        CanvasController.instance.ActivateLadderStageCanvas(false);
        // The grab colliders come back two seconds after passing, and the delay runs even when the
        // player hangs.
        SinglentonMonoBehaviour<CoroutineManager>.instance.RunAction(() => { ActivateGrabTriggerColliders(true); }, 2f);
    }

    public override System.Type GetStageType()
    {
        return typeof(LadderStageController);
    }
}
