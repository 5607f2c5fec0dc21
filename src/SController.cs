/*
 * Runs one stickman that is either played by an animation skeleton or simulated as a physics
 * ragdoll, with controllerState recording which side is in charge. The jump, ladder and shoot-mode
 * methods switch state, toggle body kinematics, colliders and graphics, and copy the pose between
 * the two skeletons through SUtils. Update turns horizontal input into torque only for the
 * player's own controller in physics state, while FixedUpdate runs the optional grab,
 * stabilization and active-animation steps. Jumps take two calls: PerformJump caches its
 * arguments, and PerformJumpCallback later applies them.
 */
using System.Collections.Generic;
using UnityEngine;

public class SController : MonoBehaviour {

    public SAController animationController;
    public SPController physicsController;
    public SActiveAnimation activeAnimation;
    public SALerp lerpController;
    public SAIKController ikController;
    public SWeaponController weaponController;
    public EquipmentPlayerHolder equipmentHolder;
    public SpecialEquipmentHolder specialEquipmentHolder;

    /// <summary>
    /// Set to animation, physics or shoot_mode here, and to p_to_a by SALerp during a blend;
    /// Update, FixedUpdate and PlayStunt branch on it.
    /// </summary>
    public SCState controllerState;

    public SCondition condition;

    /// <summary>
    /// Template for the default-pose and vehicle initializers; currentInitSettings holds the
    /// settings last passed to InitializeWithSettings.
    /// </summary>
    public PInitSettings startInitSettings;
    public PInitSettings currentInitSettings;

    public SPControllerSettings controllerSettings;

    public string stuntName;
    public Color hitColor;

    [Header("Input")]
    public float torqueInput;

    [HideInInspector]
    public int currentSAState;

    #region Events Related

    /// <summary>
    /// Written by PerformJump and read by PerformJumpCallback, which must therefore come after it.
    /// </summary>
    JumpArgs cachedJumpArgs;
    JumpArgs cachedLadderJumpArgs;
    #endregion

    void Awake() {
        InitializeEvents();
    }

    #region Events Testing
    public void InitializeEvents() {
    }
    #endregion

    public void InitializeWithSettings(PInitSettings settings) {
        currentInitSettings = settings;
        controllerState = SCState.animation;
        // autoGrab defaults to 1, so grabbing stays on unless a different value was stored.
        controllerSettings.useAutoGrab = PlayerPrefs.GetInt("autoGrab", 1) == 1 ? true : false;
        // The stored joint state, which defaults to 6 before the cast, is written into the start,
        // current and passed settings, so every copy read later carries it.
        startInitSettings.jointParamsState = (JointsParamsState)PlayerPrefs.GetInt("jointParamsValue", 6);
        currentInitSettings.jointParamsState = startInitSettings.jointParamsState;
        settings.jointParamsState = currentInitSettings.jointParamsState;
        animationController.Initialize();
        // With a pose, activeAnimation receives it before the physics is built; otherwise only the
        // physics is initialized.
        if(settings.applyAnimationControllerPose) {
            activeAnimation.InitializeWithPose(settings);
            physicsController.InitializePhysics(settings);
        } else {
            physicsController.InitializePhysics(settings);
        }
    }

    #region DefaultPoseActions
    public void InitializeDefaultWithPose(string poseName) {
        // Loads the named animation state before initializing, with applyAnimationControllerPose
        // forced on so that this pose is used.
        PInitSettings defaultInitSettings = startInitSettings;
        animationController.LoadAnimationState(animationController.GetState(poseName));
        defaultInitSettings.applyAnimationControllerPose = true;
        InitializeWithSettings(defaultInitSettings);
    }

    public void InitializeForVehicle(string poseName) {
        PInitSettings defaultInitSettings = startInitSettings;
        // Also takes the facing side from the pose's state and turns kinematic off.
        defaultInitSettings.orientation = animationController.GetState(poseName).orientation;
        animationController.LoadAnimationState(animationController.GetState(poseName));
        defaultInitSettings.applyAnimationControllerPose = true;
        defaultInitSettings.kinematic = false;
        InitializeWithSettings(defaultInitSettings);
    }
    #endregion

    void FixedUpdate() {
        if(controllerState == SCState.physics)
            HandleControllerSettingsActions();
    }

    void Update() {
        if(SPlayer.instance != null && SPlayer.instance.controller == this) {
            if(controllerState == SCState.physics) {
                if(Input.GetAxisRaw("Horizontal") != 0) {
                    // The raw axis is rounded to a whole direction: 0.6 becomes 1, while 0.4
                    // becomes 0, which ApplyControllTorque then ignores.
                    torqueInput = Mathf.RoundToInt(Input.GetAxisRaw("Horizontal"));
                    // Hanging takes priority over ground, and ground over air; ApplyTorque uses
                    // the same order.
                    if(physicsController.isGrabbing)
                        ApplyControllTorque(Mathf.RoundToInt(Input.GetAxisRaw("Horizontal")), ControllTorqueType.hanging);
                    else if(physicsController.isGrounded)
                        ApplyControllTorque(Mathf.RoundToInt(Input.GetAxisRaw("Horizontal")), ControllTorqueType.ground);
                    else
                        ApplyControllTorque(Mathf.RoundToInt(Input.GetAxisRaw("Horizontal")), ControllTorqueType.air);
                } else {
                    torqueInput = 0;
                    // Direction 0 makes ApplyControllTorque return without calling the physics
                    // controller.
                    ApplyControllTorque(0, ControllTorqueType.ground);
                }
                InGameCanvas.instance.DoUpdate();
            } else if(controllerState == SCState.shoot_mode) {
                ShootModeUpdate();
            }
        }
    }

    #region Animation Actions
    /// <summary>
    /// Plays only in physics state, so callers switch state first; PlayStuntHard skips that check
    /// and passes no transition time.
    /// </summary>
    public void PlayStunt(string name, float transitionTime = 0.2f) {
        if(controllerState == SCState.physics)
            animationController.PlayStunt(name, transitionTime);
    }

    public void PlayStuntHard(string name) {
        animationController.PlayStunt(name);
    }
    #endregion

    public void Ungrab() {
        // Release is refused until onGrabLostDelay plus 0.1 s after the last equip: equipped at 10
        // s with a 0.5 s delay, Ungrab works only after 10.6 s.
        if(Time.time > specialEquipmentHolder.lastEquipedItemTime + physicsController.grabSettings.onGrabLostDelay + 0.1f)
            physicsController.Ungrab(false);
    }

    #region Commands
    public void ApplyTorque(int direction) {
        if(physicsController.isGrabbing)
            ApplyControllTorque(direction, ControllTorqueType.hanging);
        else if(physicsController.isGrounded)
            ApplyControllTorque(direction, ControllTorqueType.ground);
        else
            ApplyControllTorque(direction, ControllTorqueType.air);
    }

    public void ApplyControllTorque(int direction, ControllTorqueType torqueType) {
        if(direction != 0)
            physicsController.ApplyControllTorque(direction, torqueType);
    }

    public void ShowSAnimationObjectGraphics(bool show) {
        animationController.ShowAllGraphics(show);
    }

    public void ShowSPhysicsObjectGraphics(bool show) {
        physicsController.ShowAllGraphics(show);
    }

    public void EnableSAnimationObject(bool enable) {
        animationController.gameObject.SetActive(enable);
    }

    public void EnableSPhysicsObject(bool enable) {
        // Enabling first drops any grab, then makes every body dynamic with its collider on;
        // disabling hides the ragdoll and makes every body kinematic with colliders off.
        if(enable) {
            physicsController.Ungrab(false);
            ShowSPhysicsObjectGraphics(true);
            for(int i = 0; i < physicsController.physicsLimbs.Length; i++) {
                physicsController.physicsLimbs[i].rb.isKinematic = false;
                physicsController.physicsLimbs[i].col.enabled = true;
            }
        } else {
            ShowSPhysicsObjectGraphics(false);
            for(int i = 0; i < physicsController.physicsLimbs.Length; i++) {
                physicsController.physicsLimbs[i].rb.isKinematic = true;
                physicsController.physicsLimbs[i].col.enabled = false;
            }
        }
    }

    /// <summary>
    /// Returns the rleg3 and lleg3 animation-limb transforms, in that order.
    /// </summary>
    public Transform[] GetZoneTrackers() {
        List<Transform> zoneTrackers = new List<Transform>();
        zoneTrackers.Add(animationController.animationLimbs[SUtils.GetLimb("rleg3")].GetTransform());
        zoneTrackers.Add(animationController.animationLimbs[SUtils.GetLimb("lleg3")].GetTransform());
        return zoneTrackers.ToArray();
    }
    #endregion

    #region Run Jump
    public void PerformRunJump(RunJumpArgs runJumpArgs) {
        // State is set to physics before PlayStunt, whose guard would otherwise skip the stunt,
        // and the bodies are aligned to the animated pose before the jump force is added.
        controllerState = SCState.physics;
        physicsController.SwitchOrientation(SOrientation.right);
        EnableSPhysicsObject(true);
        ShowSAnimationObjectGraphics(false);
        ikController.ActivateIK(false);
        PlayStunt("stunt_stretch_0", 0.2f);
        physicsController.RunJumpAlignToAnimation(this);
        physicsController.AddRunJumpForce(runJumpArgs);
    }
    #endregion

    /// <summary>
    /// Only switches state and launches; orientation, body kinematics and graphics are left as they
    /// are.
    /// </summary>
    public void VehicleDismount(float vehicleVelocity, float angle, float vehicleDismountForce) {
        controllerState = SCState.physics;
        physicsController.VehicleDismountJump(angle, vehicleVelocity, vehicleDismountForce);
    }

    #region Jump
    public void PerformJump(JumpArgs jumpArgs) {
        cachedJumpArgs = jumpArgs;
        // A local angle has the stage rotation removed and is read back as a 0–360 z angle:
        // jumpAngle 30 with stageRotation 50 gives 340.
        float angle = jumpArgs.angleIsGlobal ? jumpArgs.jumpAngle: (Quaternion.Euler(0, 0, jumpArgs.jumpAngle)*Quaternion.Euler(0, 0, -jumpArgs.stageRotation)).eulerAngles.z;
        animationController.PlayJumpAnimation(angle);
    }

    public void PerformLadderJump(JumpArgs jumpArgs) {
        cachedLadderJumpArgs = jumpArgs;
        controllerState = SCState.physics;
        physicsController.SwitchOrientation(SOrientation.right);
        EnableSPhysicsObject(true);
        ShowSAnimationObjectGraphics(false);
        PlayStuntHard("stunt_stretch_0");
        physicsController.RunJumpAlignToAnimation(this);
        physicsController.AddLadderJumpForce(jumpArgs);
        CameraFollow.instance.TrackSLimbsHolder(SPlayer.instance.controller.physicsController, false, "spine0");
        // The animation skeleton's rotation and climb speed are reset to 0 and 1 before the
        // stage-pass event is raised.
        animationController.transform.rotation = Quaternion.Euler(0, 0, 0);
        animationController.anim.SetFloat("LadderClimbSpeed", 1f);
        SinglentonMonoBehaviour<EventManager>.instance.TriggerEvent(new OnLadderStagePassEvent());
    }

    /// <summary>
    /// Called from SAnimationCallbacks.JumpFinalAnimationEvent. It switches to physics much like
    /// PerformRunJump but leaves IK as it is, then applies the jump arguments cached by
    /// PerformJump.
    /// </summary>
    public void PerformJumpCallback() {
        controllerState = SCState.physics;
        physicsController.SwitchOrientation(SOrientation.right);
        EnableSPhysicsObject(true);
        ShowSAnimationObjectGraphics(false);
        PlayStuntHard("stunt_stretch_0");
        physicsController.RunJumpAlignToAnimation(this);
        physicsController.AddJumpForce(cachedJumpArgs);
        CameraFollow.instance.TrackSLimbsHolder(SPlayer.instance.controller.physicsController, false, "spine0");
        SinglentonMonoBehaviour<EventManager>.instance.TriggerEvent(new OnJumpStagePassEvent { jumpAngle = cachedJumpArgs.jumpAngle });
    }
    #endregion

    #region Ladder Actions
    public void LadderClimbInput(float _input) {
        // IK is enabled without changing flips, the climb speed follows the input, and the camera
        // tracks the animated spine0 rather than the ragdoll.
        ikController.ActivateIK(true, SOrientation.none);
        animationController.anim.SetFloat("LadderClimbSpeed", _input);
        CameraFollow.instance.TrackSLimbsHolder(SPlayer.instance.controller.animationController, false, "spine0");
    }

    public void LadderForcedDrop(Vector3 ladderVelocity) {
        SinglentonMonoBehaviour<EventManager>.instance.TriggerEvent(new OnLadderStagePassEvent());
        controllerState = SCState.physics;
        physicsController.SwitchOrientation(SOrientation.right);
        // The physics limbs are aligned to the animated pose before they are enabled, so the drop
        // starts from the ladder pose.
        SUtils.AlignPhysicsToAnimation(physicsController, animationController, activeAnimation.pToAConvertions);
        EnableSPhysicsObject(true);
        ShowSAnimationObjectGraphics(false);
        CameraFollow.instance.TrackSLimbsHolder(SPlayer.instance.controller.physicsController, false, "spine0");
        animationController.transform.rotation = Quaternion.Euler(0, 0, 0);
        animationController.anim.SetFloat("LadderClimbSpeed", 1f);
        PlayStunt("stunt_stretch_0",0.2f);
        physicsController.AddLadderJumpForce(ladderVelocity);
    }
    #endregion

    #region ShootMode
    public void ExitShootMode() {
        // Restart is allowed again, the animator resumes, and the physics limbs take the animation
        // pose before the ragdoll is shown.
        GameController.instance.isAbleToRestart = true;
        controllerState = SCState.physics;
        animationController.anim.enabled = true;
        SUtils.AlignPhysicsToAnimation(physicsController, animationController, activeAnimation.pToAConvertions);
        ShowSPhysicsObjectGraphics(true);
        ShowSAnimationObjectGraphics(false);
    }

    public void EnterShootMode() {
        GameController.instance.isAbleToRestart = false;
        controllerState = SCState.shoot_mode;
        // The animator is stopped so it does not overwrite the pose copied from the ragdoll;
        // ShootModeUpdate repeats that copy every frame from Update while in shoot_mode.
        animationController.anim.enabled = false;
        SUtils.AlignAnimationToPhysics(physicsController, animationController, activeAnimation.pToAConvertions, SUtils.weaponIKLimbs);
        ShowSPhysicsObjectGraphics(false);
        ShowSAnimationObjectGraphics(true);
        weaponController.weaponIK.EnterShootMode();
    }

    public void ShootModeUpdate() {
        SUtils.AlignAnimationToPhysics(physicsController, animationController, activeAnimation.pToAConvertions, SUtils.weaponIKLimbs);
    }
    #endregion

    #region SUtils
    /// <summary>
    /// Runs from FixedUpdate only in physics state; each step is switched by controllerSettings,
    /// and they run in the order active animation, grab, stabilization.
    /// </summary>
    protected void HandleControllerSettingsActions() {
        if(controllerSettings.useActiveAnimation)
            activeAnimation.StepAnimation();
        if(controllerSettings.useAutoGrab)
            physicsController.StepGrab();
        if(controllerSettings.useStabilization)
            physicsController.StabilizeStickman();
    }
    #endregion
}
