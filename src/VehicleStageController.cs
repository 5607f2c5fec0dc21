/*
 * Runs the vehicle stage. On entry it spawns the player's vehicle, shows the vehicle canvas,
 * unblocks control and re-arms the gas and dismount buttons. Gas input drives the vehicle, and a
 * dismount turns a 0 to 1 progress into a launch angle and throws the player off. Crossing the end
 * line and dismounting both block control and raise OnVehicleStagePassEvent, and OnPassStage then
 * marks the stage passed and hides the canvas. vehicleControllBlocked is the flag shared between
 * Update, the entry and both exits.
 */
using UnityEngine;

public class VehicleStageController : StageController {

    public static VehicleStageController instance;

    /// <summary>
    /// Angle range in degrees swept by the dismount progress and by the aiming arrow.
    /// </summary>
    public float minDismountAngle;
    public float maxDismountAngle = 90f;

    public PVehicle currentVehicle;
    public VehicleManager vehicleManager;

    public Transform arrow;
    public Transform vehicleEndLine;
    public Transform vehicleSpawnPoint;

    public string compositionName;
    public string vehicleName;
    
	// Update is called once per frame
	void Update () {
		
        if (stageState == StageState.active) {
            // Compared on x only. vehicleControllBlocked makes this fire once per stage entry, and
            // not after a dismount.
            if (currentVehicle.lineCrossCheck.position.x > vehicleEndLine.position.x && !vehicleControllBlocked) {
                BlockVehicleControll();

                SinglentonMonoBehaviour<EventManager>.instance.TriggerEvent(new OnVehicleStagePassEvent() { });
            }
        }
	}

    void InitializeStage() {
        GameController.instance.isAbleToRestart = true;
        vehicleManager.EquipStickmanWithVehicle(new VehicleSpawnArgs() { compositionName = compositionName, vehicleName = vehicleName, spawnPosition = vehicleSpawnPoint.position }, SPlayer.instance.GetComponent<VehicleRider>());
        // The stage keeps the vehicle the manager has just spawned for the player.
        currentVehicle = vehicleManager.currentVehicle;
        CanvasController.instance.ActivateVehicleStageCanvas(true);
        // An in-game restart enters the stage again: controls unblocked, gas shown, both buttons re-armed.
        vehicleControllBlocked = false;
        VehicleStageCanvas.instance.ActivateGasGroup();
        VehicleStageCanvas.instance.GetComponentInChildren<VehicleGasButton>(true).Initialize();
        VehicleStageCanvas.instance.GetComponentInChildren<VehicleDismountButton>(true).Initialize();
    }

    public override void OnResetToInitialStage() {
        base.OnResetToInitialStage();
        if (LevelController.instance.initializationStage.stageController.GetStageType() != GetStageType()) {
            // The canvas fades out only when the level's initial stage is of a different type.
            UIAlpha.Lerp(CanvasController.instance.vehicleStageCanvas.gameObject, false, 0.3f, true);
        }
    }

    float dismountedAngle;
    public bool vehicleControllBlocked;

    public void BlockVehicleControll() {

        vehicleControllBlocked = true;
        // Zero input stops driving the vehicle, and the camera moves to the physics ragdoll.
        currentVehicle.SetMotionInput(0);
        CameraFollow.instance.TrackSLimbsHolder(SPlayer.instance.controller.physicsController);
    }

    public void GasVehicle(float input) {
        
        currentVehicle.SetMotionInput(input);
        // The dismount group is shown once gas has been given.
        VehicleStageCanvas.instance.ActivateDismountGroup();

    }

    public void VehicleDismount(float progress) {
        BlockVehicleControll();
        // Rotates between the two z angles by progress. Example: min 0, max 90 and progress 0.5
        // give 45; a result below 0 comes back from eulerAngles in the 0 to 360 range, so -30
        // becomes 330.
        dismountedAngle = Quaternion.Slerp(Quaternion.Euler(0f, 0f, minDismountAngle), Quaternion.Euler(0f, 0f, maxDismountAngle), progress).eulerAngles.z;
        SPlayer.instance.controller.VehicleDismount(currentVehicle.mainBodyRB.velocity.magnitude, dismountedAngle, currentVehicle.dismountForce);
        vehicleManager.ClearPlayerRiderJoints();

        // The arrow stays visible for 2 s after the dismount.
        SinglentonMonoBehaviour<CoroutineManager>.instance.RunAction(() => {
            arrow.gameObject.SetActive(false);
        }, 2f);

        SinglentonMonoBehaviour<EventManager>.instance.TriggerEvent(new OnVehicleStagePassEvent() { });
    }

    public void UpdateArrowLocation(float progress) {
        arrow.position = currentVehicle.arrowAnchor.position;
        // Uses the same interpolation as the dismount, so the arrow shows the launch angle the
        // current progress would give.
        arrow.rotation = Quaternion.Slerp(Quaternion.Euler(0f, 0f, minDismountAngle), Quaternion.Euler(0f, 0f, maxDismountAngle), progress);
    }

    void OnVehicleStageEnter(OnVehicleStageEnterEvent e) {
        InitializeStage();
    }

    void OnVehicleStagePass(OnVehicleStagePassEvent e) {
        CanvasController.instance.ActivateVehicleStageCanvas(false);
    }

    public override void OnEnterStage(GameEvent _e) {
        // The cast throws InvalidCastException if any other event type is passed in.
        OnVehicleStageEnterEvent e = (OnVehicleStageEnterEvent)_e;

        base.OnEnterStage(e);

        OnVehicleStageEnter(e);
    }

    public override void OnPassStage(GameEvent _e) {
        OnVehicleStagePassEvent e = (OnVehicleStagePassEvent)_e;

        base.OnPassStage(e);

        stageState = StageState.passed;

        OnVehicleStagePass(e);
    }

    public override System.Type GetStageType() {
        return typeof(VehicleStageController);
    }

    private void OnDrawGizmos() {

        Gizmos.color = Color.cyan;
        Gizmos.DrawLine(vehicleEndLine.position - Vector3.up * 5, vehicleEndLine.position + Vector3.up * 5f);
        Gizmos.DrawLine(vehicleEndLine.position - Vector3.up * 5 + Vector3.right * 0.1f, vehicleEndLine.position + Vector3.up * 5f + Vector3.right * 0.1f);
    }
}
