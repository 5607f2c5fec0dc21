/*
 * Runs a stage where the player runs along a track and sets a jump angle in slow motion.
 * StartRunMotion enters isRunning, and Update moves to isInZone once any tracked player point lies
 * between the start and end flag x-positions. Entering the zone starts a slow motion whose end
 * check is SlowmotionEndTrigger. While in the zone, the angle buttons change jumpAngle within its
 * limits and the arrow follows the player's spine. Leaving the zone or a forced jump sets
 * leftZone, after which the end check performs the jump and fires the pass event.
 */
using UnityEngine;

public class RunStageController : StageController
{
    public enum RunStageState
    {
        none, isRunning, isInZone, leftZone, end
    }

    /// <summary>
    /// Published by LevelController.LoadStage for event dispatch.
    /// </summary>
    public static RunStageController instance;

    public RunStageState runStageState;
    public Transform playerInitializationPoint;
    public Transform startFlag;
    public Transform endFlag;
    public Transform arrow;

    /// <summary>
    /// Player zone trackers, refreshed from the controller in InitializeStage.
    /// </summary>
    public Transform[] trackTargets;

    /// <summary>
    /// Degrees per second of real time, because Update uses unscaled delta time so steering keeps
    /// its speed under slow motion.
    /// </summary>
    public float jumpAngleChangeSensitivity;
    public float minJumpAngle;
    public float maxJumpAngle;
    public bool angleIsGlobal = false;

    public float jumpAngle;
    public float speedPercent;

    public StageFlag flag;
    public Transform flagPrefab;
    public Transform flagAnchor;

    /// <summary>
    /// When set, the zone phase ends at once and the pass event reports that no jump was performed.
    /// </summary>
    public bool forcedJump = false;

    private bool arrowIsActive = false;

    void Awake()
    {
        // The flag is spawned once: unrotated if the angle is global, otherwise aligned to the
        // stage.
        var flagTransform = Instantiate(flagPrefab, flagAnchor.position, angleIsGlobal ? Quaternion.Euler(0f, 0f, 0f) : GetStageRotation());
        flag = flagTransform.GetComponent<StageFlag>();
    }

    void Update()
    {
        if(runStageState == RunStageState.isRunning)
        {
            if(GetTrackTargetsCount() > 0)
            {
                runStageState = RunStageState.isInZone;

                // Unlocks slow motion to stop any that is running and creates the zone slow motion
                // with SlowmotionEndTrigger as its end check. It then locks slow motion so nothing
                // else can stop it before the jump.
                SinglentonMonoBehaviour<SlowmotionManager>.instance.canStopSlowmotion = true;
                SinglentonMonoBehaviour<SlowmotionManager>.instance.StopSlowmotion();
                SinglentonMonoBehaviour<SlowmotionManager>.instance.CreateSlowmotion(new SlowmotionManager.SlowmotionParams(0.05f, 0.5f, 0.0f, 0.5f, SlowmotionEndTrigger));
                SinglentonMonoBehaviour<SlowmotionManager>.instance.canStopSlowmotion = false;

                RunStageCanvas.instance.SetRunDirectionState();
            }
        }
        else if(runStageState == RunStageState.isInZone)
        {
            // This is not an else-branch, so the angle and arrow still update on the frame the
            // zone is left.
            if(GetTrackTargetsCount() <= 0 || forcedJump)
            {
                runStageState = RunStageState.leftZone;
            }

            if(RunStageCanvas.instance.rightAngleButton.state == UIButtonState.pressed)
            {
                // The right button lowers the angle. For example, sensitivity 90 over a 0.02 s
                // frame lowers it by 1.8, clamped to minJumpAngle..maxJumpAngle.
                jumpAngle = Mathf.Clamp(jumpAngle - (Time.unscaledDeltaTime * jumpAngleChangeSensitivity), minJumpAngle, maxJumpAngle);
            }
            else if(RunStageCanvas.instance.leftAngleButton.state == UIButtonState.pressed)
            {
                jumpAngle = Mathf.Clamp(jumpAngle + (Time.unscaledDeltaTime * jumpAngleChangeSensitivity), minJumpAngle, maxJumpAngle);
            }

            // The arrow sits at the animated spine, turned by jumpAngle about Z on top of the
            // stage rotation.
            SetArrowLocation(SPlayer.instance.controller.animationController.animationLimbs[SUtils.GetLimb("spine0")].GetTransform().position,
                Quaternion.Euler(0.0f, 0.0f, jumpAngle) * (angleIsGlobal ? Quaternion.Euler(0f, 0f, 0f) : GetStageRotation()));
        }
    }

    /// <summary>
    /// Performs the jump with the chosen values, hides the run canvas, fires the pass event,
    /// switches the camera to the physics body, fades the arrow out after 2 s, and allows slow
    /// motion to be stopped again.
    /// </summary>
    public void OnSlowmotionEnd()
    {
        SPlayer.instance.PerformRunJump(new RunJumpArgs() { 
            speedPercent = speedPercent,
            jumpAngle = jumpAngle
        });

        CanvasController.instance.ActivateRunStageCanvas(false);
        SinglentonMonoBehaviour<EventManager>.instance.TriggerEvent(new OnRunStagePassEvent()
        {
            jumpPerformed = !forcedJump,
            jumpDirectionAngle = jumpAngle,
            runSpeedPercent = speedPercent
        });
        CameraFollow.instance.TrackSLimbsHolder(SPlayer.instance.controller.physicsController, false, "spine0");

        SinglentonMonoBehaviour<CoroutineManager>.instance.RunAction(() =>
        {
            ActivateArrow(false);
        }, 2f);

        SinglentonMonoBehaviour<SlowmotionManager>.instance.canStopSlowmotion = true;
    }

    /// <summary>
    /// Returns to none, stops slow motion and hides the arrow. The run canvas is faded out only
    /// when the level's start stage is not a run stage.
    /// </summary>
    public override void OnResetToInitialStage()
    {
        base.OnResetToInitialStage();

        SinglentonMonoBehaviour<SlowmotionManager>.instance.canStopSlowmotion = true;
        SinglentonMonoBehaviour<SlowmotionManager>.instance.StopSlowmotion();

        runStageState = RunStageState.none;
        ActivateArrow(false);

        if(LevelController.instance.initializationStage.stageController.GetStageType() != GetStageType())
        {
            UIAlpha.Lerp(CanvasController.instance.runStageCanvas.gameObject, false, 0.3f, true);
        }
    }

    public override void OnSwitchToNewStage()
    {
        base.OnSwitchToNewStage();
        flag.SetFlagState(StageFlagState.none);
    }

    /// <summary>
    /// Polled by the slow motion: it returns false until leftZone, then moves to end, so the jump
    /// fires once.
    /// </summary>
    public bool SlowmotionEndTrigger()
    {
        if(runStageState == RunStageState.leftZone)
        {
            runStageState = RunStageState.end;
            OnSlowmotionEnd();
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Entry to the running phase; from here Update drives the state.
    /// </summary>
    public void StartRunMotion(float _speedPercent)
    {
        speedPercent = _speedPercent;
        runStageState = RunStageState.isRunning;
        SPlayer.instance.controller.animationController.PlayRunAnimation(_speedPercent);
    }

    /// <summary>
    /// Prepares a fresh attempt: enables restart, sets up the canvas and player, refreshes the
    /// trackers, activates the flag, and starts the angle at its minimum.
    /// </summary>
    public void InitializeStage()
    {
        GameController.instance.isAbleToRestart = true;

        CanvasController.instance.ActivateRunStageCanvas(true);
        RunStageCanvas.instance.runStartButton.Initialize();
        RunStageCanvas.instance.SetBeforeRunState();

        SPlayer.instance.stageHandler.InitializeWithStage(this);
        trackTargets = SPlayer.instance.controller.GetZoneTrackers();

        flag.SetFlagState(StageFlagState.active);
        stageState = StageState.active;
        runStageState = RunStageState.none;

        forcedJump = false;
        jumpAngle = minJumpAngle;
    }

    /// <summary>
    /// Only fades sprite alpha. arrowIsActive changes at once, so SetArrowLocation does not restart
    /// the fade every frame.
    /// </summary>
    public void ActivateArrow(bool active)
    {
        arrowIsActive = active;

        if (active)
        {
            foreach (var arrowComponent in arrow.GetComponentsInChildren<SpriteRenderer>())
            {
                var color = arrowComponent.color;
                color.a = 1f;

                Go.to(arrowComponent, 0.1f, new GoTweenConfig().colorProp("color", color).setEaseType(GoEaseType.ExpoIn));
            }
        }
        else
        {
            foreach (var arrowObject in arrow.GetComponentsInChildren<SpriteRenderer>())
            {
                var color = arrowObject.color;
                color.a = 0f;

                Go.to(arrowObject, 0.3f, new GoTweenConfig().colorProp("color", color).setEaseType(GoEaseType.ExpoIn));
            }
        }
    }

    public void SetArrowLocation(Vector3 position, Quaternion rotation)
    {
        // The first placement after the arrow was hidden fades it back in.
        if (!arrowIsActive)
        {
            ActivateArrow(true);
        }

        arrow.position = position;
        arrow.rotation = rotation;
    }

    public void OnRunStageEnter()
    {
        InitializeStage();
    }

    public void OnRunStagePass()
    {
        SPlayer.instance.controller.animationController.animationObjectTransform.rotation = Quaternion.Euler(0f, 0f, 0f);
    }

    public Vector3 GetStageDirection()
    {
        return playerInitializationPoint.right;
    }

    /// <summary>
    /// Rotation that turns world right onto the spawn point's right axis.
    /// </summary>
    public Quaternion GetStageRotation()
    {
        return Quaternion.FromToRotation(Vector3.right, playerInitializationPoint.right);
    }

    /// <summary>
    /// Counts trackers strictly between the flags on x only. For example, with start 0 and end 10,
    /// a tracker at x 5 counts and one at x 10 does not.
    /// </summary>
    public int GetTrackTargetsCount()
    {
        var count = 0;

        for(int i = 0; i < trackTargets.Length; i++)
        {
            if (trackTargets[i].position.x > startFlag.position.x && trackTargets[i].position.x < endFlag.position.x)
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// The base call marks the stage active and fires its Unity event before the run setup.
    /// </summary>
    public override void OnEnterStage(GameEvent _e)
    {
        var e = (OnRunStageEnterEvent)_e;

        base.OnEnterStage(e);
        OnRunStageEnter();
    }

    public override void OnPassStage(GameEvent _e)
    {
        var e = (OnRunStagePassEvent)_e;

        base.OnPassStage(e);
        OnRunStagePass();
    }

    /// <summary>
    /// LevelController and SStageHandler compare this type to pick the run-stage branch.
    /// </summary>
    public override System.Type GetStageType()
    {
        return typeof(RunStageController);
    }
}

/// <summary>
/// Angle and speed handed to SPlayer.PerformRunJump.
/// </summary>
[System.Serializable]
public class RunJumpArgs
{
    public float jumpAngle;
    public float speedPercent;
}
