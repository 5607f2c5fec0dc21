/*
 * Runs a jump stage. When the stage is entered, it marks itself active, allows restarting, shows
 * the jump canvas and registers with the player's stage handler. While the player aims, a 0..1
 * progress value positions an arrow at the player's spine0 limb, angled between minAngle and
 * maxAngle. StartJumpMotion turns that same progress into the jump angle it sends to the player,
 * then hides the canvas and fades the arrow two seconds later. Unless angleIsGlobal is set, every
 * angle is turned by the stage rotation, which comes from playerInitializationPoint's right axis.
 * A flag created in Awake is set active on entry and cleared when another stage takes over.
 */
using UnityEngine;

public class JumpStageController : StageController
{
    public Transform playerInitializationPoint;

    public Transform arrow;
    public Transform flagPrefab;
    public Transform flagAnchor;
    /// <summary>
    /// Not used here; it is passed to the player unchanged inside JumpArgs.
    /// </summary>
    public float jumpForceModifier;
    /// <summary>
    /// Degrees about Z. Progress 0 maps to minAngle and progress 1 to maxAngle.
    /// </summary>
    public float minAngle = -45f, maxAngle = 80f;
    public float jumpAngle; // must stay public!
    /// <summary>
    /// When true, the arrow, jump and flag ignore the stage's tilt. Quaternion.Euler(0,0,0) below
    /// is the identity.
    /// </summary>
    public bool angleIsGlobal;

    public StageFlag flag;

    public static JumpStageController instance;
    
    // Variables
    private bool arrowIsActive;

    // Other Variables
    public enum JumpStageState
    {
        none, choosingDirection, end
    }

    // Spawn the stage flag
    private void Awake()
    {
        // The flag is upright on global stages and otherwise tilted like the stage.
        Transform _flag = Instantiate(flagPrefab, flagAnchor.position, angleIsGlobal ? Quaternion.Euler(0, 0, 0) : GetStageRotation());
        flag = _flag.GetComponent<StageFlag>();
    }

    // Start jump motion
    public void StartJumpMotion(float _progress)
    {
        SPlayer.instance.controller.controllerState = SCState.animation;
        // Slerp interpolates between the two rotated endpoints, and eulerAngles.z is returned in
        // the 0..360 range. On a level, global stage, progress 0.5 gives 17.5, while progress 0
        // gives 315 rather than -45.
        jumpAngle = Quaternion.Slerp(Quaternion.Euler(0, 0, minAngle) * (angleIsGlobal ? Quaternion.Euler(0,0,0) : GetStageRotation()), Quaternion.Euler(0, 0, maxAngle) * (angleIsGlobal ? Quaternion.Euler(0, 0, 0) : GetStageRotation()), _progress).eulerAngles.z;
        SPlayer.instance.PerformJump(new JumpArgs()
        {
            jumpAngle = jumpAngle,
            progressPercent = _progress,
            jumpForceModifier = jumpForceModifier,
            angleIsGlobal = angleIsGlobal,
            stageRotation = GetStageRotation().eulerAngles.z
        });
        CanvasController.instance.ActivateJumpStageCanvas(false);
        // The arrow stays visible for two seconds after the jump starts, then fades.
        SinglentonMonoBehaviour<CoroutineManager>.instance.RunAction(() => { ActivateArrow(false); }, 2f);
    }

    // Update is called once per frame
    void Update()
    {

    }

    // Update arrow direction
    public void UpdateArrowLocation(float _progress)
    {
        if (!arrowIsActive)
        {
            // The first call after InitializeStage fades the arrow in, because InitializeStage
            // resets arrowIsActive. Later calls only move and rotate the arrow.
            ActivateArrow(true);
        }
        // Interpolating Euler angles gives the same angle as the Slerp in StartJumpMotion for the
        // same progress, for example 17.5 at 0.5 with the default limits.
        SetArrowLocation(SPlayer.instance.controller.animationController.animationLimbs[SUtils.GetLimb("spine0")].GetTransform().position, Quaternion.Euler(0, 0, Mathf.Lerp(minAngle, maxAngle, _progress)) * (angleIsGlobal ? Quaternion.Euler(0, 0, 0) : GetStageRotation()));
    }

    // Fully initialize stage
    public void InitializeStage()
    {
        GameController.instance.isAbleToRestart = true;

        CanvasController.instance.ActivateJumpStageCanvas(true);
        JumpStageCanvas.instance.jumpStartButton.Initialize();
        JumpStageCanvas.instance.ActivateJumpStartGroup(true);

        SPlayer.instance.stageHandler.InitializeWithStage(this);

        // Resetting the flag makes the next aim update fade the arrow in again.
        arrowIsActive = false;

        flag.SetFlagState(StageFlagState.active);
    }

    // Return jump direction
    public Vector3 GetStageDirection()
    {
        return playerInitializationPoint.right;
    }

    // Return stage rotation
    public Quaternion GetStageRotation()
    {
        // Gives the rotation about Z that takes world X to the initialization point's right axis.
        // A point tilted 30° gives 30° here.
        return Quaternion.FromToRotation(Vector3.right, playerInitializationPoint.right);
    }

    public override void OnResetToInitialStage()
    {
        base.OnResetToInitialStage();
        // The canvas fades out only when the level's first stage is of a different type.
        if (LevelController.instance.initializationStage.stageController.GetStageType() != GetStageType())
        {
            UIAlpha.Lerp(CanvasController.instance.jumpStageCanvas.gameObject, false, 0.3f, true);
        }
    }

    // On Switch To New Stage
    public override void OnSwitchToNewStage()
    {
        base.OnSwitchToNewStage();
        flag.SetFlagState(StageFlagState.none);
    }

    // On JumpStage enter
    public void OnJumpStageEnter()
    {
        stageState = StageState.active;
        InitializeStage();
    }

    
    // Activate arrow
    public void ActivateArrow(bool active)
    {
        // The flag changes at once, although the fade takes 0.1 s to appear or 0.3 s to disappear.
        arrowIsActive = active;
        if (active)
        {
            SpriteRenderer[] renderers = arrow.GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer renderer in renderers)
            {
                Color endColor = renderer.color;
                endColor.a = 1f;
                // Only the alpha is tweened; the existing RGB values of each child sprite are
                // kept.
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

    public override void OnEnterStage(GameEvent _e)
    {
        // Any other event type makes this cast throw InvalidCastException.
        OnJumpStageEnterEvent e = (OnJumpStageEnterEvent)_e;
        base.OnEnterStage(e);
        OnJumpStageEnter();
    }

    public override void OnPassStage(GameEvent _e)
    {
        OnJumpStagePassEvent e = (OnJumpStagePassEvent)_e;
        base.OnPassStage(e);
    }

    public override System.Type GetStageType()
    {
        return typeof(JumpStageController);
    }
}
